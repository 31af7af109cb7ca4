// Stand-in for the Unity engine (not the engine itself): a particle system's modules and its play state. No particle is simulated; the system is alive while it plays (for its duration, or for ever when it loops) and for one particle lifetime after it stops emitting.
using UnityEngine.Rendering;

namespace UnityEngine
{
    // A particle system always comes with its renderer, as in the engine.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public partial class ParticleSystem
    {
        // Module settings live on the system; the module structs only point at it, so a write through a copy lands here.
        float durationField = 5f;
        bool loopField = true;
        bool playOnAwakeField = true;
        MinMaxCurve startSizeField = new MinMaxCurve(1f);
        MinMaxCurve startLifetimeField = new MinMaxCurve(5f);
        MinMaxGradient startColorField = new MinMaxGradient(Color.white);
        MinMaxGradient colorOverLifetimeField = new MinMaxGradient(Color.white);
        bool colorOverLifetimeEnabled;
        ParticleSystemStopAction stopActionField;

        // Play state in the engine's clock: started (a play began), the time it began and, once stopped, when emission ended.
        bool started;
        bool emitting;
        float playTime;
        float stopTime;

        public MainModule main { get { return new MainModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            started = true;
            emitting = true;
            playTime = Time.time;
            if (withChildren) ForChildren(p => p.Play(false));
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            UpdateState();
            if (emitting)
            {
                emitting = false;
                stopTime = Time.time;
            }
            if (withChildren) ForChildren(p => p.Stop(false));
        }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            UpdateState();
            bool alive = started && (emitting || Time.time - stopTime < startLifetimeField.Evaluate());
            if (!alive && withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    if (child != this && child.IsAlive(false)) return true;
                }
            }
            return alive;
        }

        void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
            {
                if (child != this) action(child);
            }
        }

        /// <summary>A system set to play on awake starts the first time it is looked at while active; one that does not loop stops emitting once its duration has passed.</summary>
        void UpdateState()
        {
            if (!started && playOnAwakeField && gameObject.activeInHierarchy)
            {
                started = true;
                emitting = true;
                playTime = Time.time;
            }
            if (emitting && !loopField && Time.time - playTime >= durationField)
            {
                emitting = false;
                stopTime = playTime + durationField;
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public bool loop { get { return system.loopField; } set { system.loopField = value; } }
            public MinMaxCurve startSize { get { return system.startSizeField; } set { system.startSizeField = value; } }
            public MinMaxGradient startColor { get { return system.startColorField; } set { system.startColorField = value; } }
            public ParticleSystemStopAction stopAction { get { return system.stopActionField; } set { system.stopActionField = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.colorOverLifetimeEnabled; } set { system.colorOverLifetimeEnabled = value; } }
            public MinMaxGradient color { get { return system.colorOverLifetimeField; } set { system.colorOverLifetimeField = value; } }
        }

        /// <summary>A value given as a constant, a range between two constants, or a curve scaled by a multiplier.</summary>
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;
            public float curveMultiplier;
            public AnimationCurve curve;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = constant;
                constantMax = constant;
                curveMultiplier = 1f;
                curve = null;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
                curve = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                mode = ParticleSystemCurveMode.Curve;
                constantMin = 0f;
                constantMax = 0f;
                curveMultiplier = multiplier;
                this.curve = curve;
            }

            /// <summary>The constant value; it is the upper constant of a range, as the engine keeps both in one place.</summary>
            public float constant { get { return constantMax; } set { constantMax = value; } }

            /// <summary>The value at the start of a particle's life (a range gives its upper end).</summary>
            public float Evaluate()
            {
                if (mode == ParticleSystemCurveMode.Curve && curve != null) return curve.Evaluate(0f) * curveMultiplier;
                return constantMax;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>A colour given as one colour, two colours, or a gradient.</summary>
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin;
            public Color colorMax;
            public Gradient gradient;

            public MinMaxGradient(Color color)
            {
                mode = ParticleSystemGradientMode.Color;
                colorMin = color;
                colorMax = color;
                gradient = null;
            }

            public MinMaxGradient(Color min, Color max)
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
                gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                mode = ParticleSystemGradientMode.Gradient;
                colorMin = Color.white;
                colorMax = Color.white;
                this.gradient = gradient;
            }

            public Color color { get { return colorMax; } set { colorMax = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }

    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }
    public enum ParticleSystemSortMode { None, Distance, OldestInFront, YoungestInFront }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public partial class ParticleSystemRenderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public ParticleSystemSortMode sortMode { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public Mesh mesh { get; set; }
    }
}
