/*
 * A tracer visual that, on Awake, fills its non-serialized component references from a name-keyed
 * dictionary that InstaFinderUtils builds over this GameObject. SetContent resets the timer and
 * placement flag, stores the defender, and shows one of two team trace objects depending on
 * whether the team matches the local player's team. Tick adds up time, moves the effect above the
 * defender on its first call, and reports when lifeTime has elapsed. SetContent has to run before
 * Tick, because Tick reads the stored defender's transform.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public class TracerEffect : MonoBehaviour
    {
        /// <summary>
        /// Not serialized; Awake fills each of these by using the field's own name as the
        /// dictionary key.
        /// </summary>
        [System.NonSerialized] public AudioSource blueTrail_AudioSource;
        [System.NonSerialized] public AudioSource redFire_AudioSource;
        [System.NonSerialized] public ParticleSystem blueTrail_ParticleSystem;
        [System.NonSerialized] public ParticleSystem blueGlow_ParticleSystem;
        [System.NonSerialized] public ParticleSystem redFire_ParticleSystem;
        [System.NonSerialized] public ParticleSystem redGlow_ParticleSystem;
        [System.NonSerialized] public ParticleSystemRenderer blueTrail_ParticleSystemRenderer;
        [System.NonSerialized] public ParticleSystemRenderer blueGlow_ParticleSystemRenderer;
        [System.NonSerialized] public ParticleSystemRenderer redFire_ParticleSystemRenderer;
        [System.NonSerialized] public ParticleSystemRenderer redGlow_ParticleSystemRenderer;
        [System.NonSerialized] public TracerEffect TracerEffectPrefab_TracerEffect;
        [System.NonSerialized] public Transform TracerEffectPrefab_Transform;
        [System.NonSerialized] public Transform TeamOneTrace_Transform;
        [System.NonSerialized] public Transform BlueProjectileTrail_Transform;
        [System.NonSerialized] public Transform blueTrail_Transform;
        [System.NonSerialized] public Transform blueGlow_Transform;
        [System.NonSerialized] public Transform TeamTwoTrace_Transform;
        [System.NonSerialized] public Transform RedProjectileTrail_Transform;
        [System.NonSerialized] public Transform redFire_Transform;
        [System.NonSerialized] public Transform redGlow_Transform;
        /// <summary>
        /// Seconds after which Tick returns true; compared with the accumulated _life.
        /// </summary>
        public float lifeTime;
        /// <summary>
        /// Height in world units added above the defender's position when the effect is placed.
        /// </summary>
        public float yOffset = 0.6f;
        /// <summary>
        /// Seconds accumulated by Tick since the last SetContent.
        /// </summary>
        private float _life;
        /// <summary>
        /// Set once Tick has placed the effect, so the position is taken only on the first Tick
        /// after SetContent.
        /// </summary>
        private bool _leapt;
        /// <summary>
        /// Unit the effect is placed over, stored by SetContent.
        /// </summary>
        private UnitAvatar _defender;

        void Awake()
        {
            System.Collections.Generic.Dictionary<string, Component> dic;
            // The lookup is built once from this GameObject, and every Set call below reads that
            // same dictionary.
            InstaFinderUtils.Dic(gameObject, out dic);
            InstaFinderUtils.Set(ref blueTrail_AudioSource, "blueTrail_AudioSource", dic);
            InstaFinderUtils.Set(ref redFire_AudioSource, "redFire_AudioSource", dic);
            InstaFinderUtils.Set(ref blueTrail_ParticleSystem, "blueTrail_ParticleSystem", dic);
            InstaFinderUtils.Set(ref blueGlow_ParticleSystem, "blueGlow_ParticleSystem", dic);
            InstaFinderUtils.Set(ref redFire_ParticleSystem, "redFire_ParticleSystem", dic);
            InstaFinderUtils.Set(ref redGlow_ParticleSystem, "redGlow_ParticleSystem", dic);
            InstaFinderUtils.Set(ref blueTrail_ParticleSystemRenderer, "blueTrail_ParticleSystemRenderer", dic);
            InstaFinderUtils.Set(ref blueGlow_ParticleSystemRenderer, "blueGlow_ParticleSystemRenderer", dic);
            InstaFinderUtils.Set(ref redFire_ParticleSystemRenderer, "redFire_ParticleSystemRenderer", dic);
            InstaFinderUtils.Set(ref redGlow_ParticleSystemRenderer, "redGlow_ParticleSystemRenderer", dic);
            InstaFinderUtils.Set(ref TracerEffectPrefab_TracerEffect, "TracerEffectPrefab_TracerEffect", dic);
            InstaFinderUtils.Set(ref TracerEffectPrefab_Transform, "TracerEffectPrefab_Transform", dic);
            InstaFinderUtils.Set(ref TeamOneTrace_Transform, "TeamOneTrace_Transform", dic);
            InstaFinderUtils.Set(ref BlueProjectileTrail_Transform, "BlueProjectileTrail_Transform", dic);
            InstaFinderUtils.Set(ref blueTrail_Transform, "blueTrail_Transform", dic);
            InstaFinderUtils.Set(ref blueGlow_Transform, "blueGlow_Transform", dic);
            InstaFinderUtils.Set(ref TeamTwoTrace_Transform, "TeamTwoTrace_Transform", dic);
            InstaFinderUtils.Set(ref RedProjectileTrail_Transform, "RedProjectileTrail_Transform", dic);
            InstaFinderUtils.Set(ref redFire_Transform, "redFire_Transform", dic);
            InstaFinderUtils.Set(ref redGlow_Transform, "redGlow_Transform", dic);
        }

        /// <summary>
        /// Returns false when a defender was given and the effect is ready to tick, and true when
        /// defender is null, in which case neither trace is toggled. Example: teamId 2 with local
        /// team 2 shows TeamOneTrace and hides TeamTwoTrace, while teamId 1 does the reverse.
        /// </summary>
        public bool SetContent(int teamId, UnitAvatar defender)
        {
            // State is reset first, so a reused instance starts its lifetime and placement afresh.
            _leapt = false;
            _defender = defender;
            _life = 0;
            if (_defender != null)
            {
                // Team one here means the local player's side, not team id 1: any teamId equal to
                // the local player's team selects it.
                if (teamId == Game.instance.myPlayerData.team)
                {
                    TeamOneTrace_Transform.SetActive(true);
                    TeamTwoTrace_Transform.SetActive(false);
                }
                else
                {
                    TeamOneTrace_Transform.SetActive(false);
                    TeamTwoTrace_Transform.SetActive(true);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true once the accumulated time reaches lifeTime. Example: with lifeTime 0.5 and
        /// dt 0.2 it returns false, false, then true on the third call at 0.6.
        /// </summary>
        public bool Tick(float dt)
        {
            _life += dt;

            if (_leapt == false)
            {
                // Only the first Tick places the effect; later ticks leave it where it is even if
                // the defender moves.
                _leapt = true;
                transform.position = _defender.transform.position + Vector3.up * yOffset;
            }

            // Because of >=, a lifeTime of 0 ends on the very first Tick.
            return _life >= lifeTime;
        }
    }

}
