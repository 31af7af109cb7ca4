/*
 * Builds a unit's skeleton from a JSON registered as a resource, through a TinySpineAnimationDef,
 * and plays Attack straight on Spine's AnimationState. Stepping time in fixed frames, it checks
 * the order and times of events and completion. It then checks the def's lookups: bone positions
 * and the empty answers for an animation the def lacks.
 */
using System.Collections.Generic;
using PRIDALIN.ArenaStars;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class SpineTests
{
    // A unit's skeleton: Attack lasts 0.5 s (its latest key) with an "Attack" event at 0.2 s and a
    // "Sound" at 0.4 s; Idle lasts 1 s with a "Sound" at 0.5 s.
    const string UnitJson = @"{
        ""skins"": { ""default"": {}, ""gold"": {} },
        ""events"": { ""Attack"": {}, ""Sound"": { ""int"": 7 } },
        ""animations"": {
            ""Attack"": { ""bones"": { ""root"": { ""rotate"": [ { ""time"": 0, ""angle"": 0 }, { ""time"": 0.5, ""angle"": 30 } ] } },
                          ""events"": [ { ""time"": 0.2, ""name"": ""Attack"" }, { ""time"": 0.4, ""name"": ""Sound"" } ] },
            ""Idle"": { ""slots"": { ""body"": { ""color"": [ { ""time"": 1, ""color"": ""ffffffff"" } ] } },
                        ""events"": [ { ""time"": 0.5, ""name"": ""Sound"", ""int"": 3 } ] }
        } }";

    /// <summary>
    /// 0.1 s frames land exactly on the 0.2, 0.4 and 0.5 s keys, so each logged time rounds to its
    /// key.
    /// </summary>
    const float Frame = 0.1f;

    /// <summary>
    /// Resets the scene and registers the JSON under spineFile when one is given; a null json skips
    /// registration. The def names Attack (0.5 s, two Attack events at 0.2 and 0.3 s, each with a
    /// Melee_Point_0 position) and an event-less Idle (1 s).
    /// </summary>
    static SkeletonAnimation NewUnit(string spineFile, string json, out TinySpineAnimationDef def)
    {
        EngineLoop.ResetScene();
        if (json != null) Resources.Register(spineFile, new TextAsset(json));
        def = new TinySpineAnimationDef
        {
            spineFile = spineFile,
            animations = new List<ProcessedSpineAnimationData>
            {
                new ProcessedSpineAnimationData
                {
                    animationType = eSpineAnimationType.Attack, name = "Attack", length = 0.5f,
                    events = new List<ProcessedSpineEventData>
                    {
                        new ProcessedSpineEventData { eventType = eSpineAnimationEventType.Attack, time = 0.2f,
                            boneTypes = { eSpineBoneType.Melee_Point_0 }, bonePositions = { new Vector3(1f, 2f, 0f) } },
                        new ProcessedSpineEventData { eventType = eSpineAnimationEventType.Attack, time = 0.3f,
                            boneTypes = { eSpineBoneType.Melee_Point_0 }, bonePositions = { new Vector3(5f, 5f, 0f) } },
                    }
                },
                new ProcessedSpineAnimationData { animationType = eSpineAnimationType.Idle, name = "Idle", length = 1f },
            }
        };
        // The def is initialised before its skeletonDataAsset is read two lines below.
        def.Initialize();
        // As TinySpineAnimationInst.Initialize binds a unit's skeleton to its def.
        var skeleton = new GameObject("Unit").AddComponent<SkeletonAnimation>();
        skeleton.skeletonDataAsset = def.skeletonDataAsset;
        // overwrite: true makes Spine rebuild the skeleton from the asset just assigned.
        skeleton.Initialize(overwrite: true);
        return skeleton;
    }

    [Fact]
    public void UnitAnimationFiresItsEventsAndCompletesAfterItsDurationInFrames()
    {
        var unit = NewUnit("units/spine_test_unit", UnitJson, out var def);
        var log = new List<string>();
        // Each entry is name@time:int. Attack declares no int and logs 0. Sound takes its default
        // 7 from the skeleton's event list, since Idle's override of 3 is never played.
        unit.AnimationState.Event += (entry, e) => log.Add(e.Data.Name + "@" + Time.time.ToString("0.0") + ":" + e.Int);

        TrackEntry attack = unit.state.SetAnimation(0, def.GetAnimationName(eSpineAnimationType.Attack), false);
        attack.Complete += entry => log.Add("Complete@" + Time.time.ToString("0.0"));
        float start = Time.time;
        // The duration comes from the latest key in the JSON (the 0.5 s rotate) and must match the
        // def's stated length.
        Assert.Equal(def.GetAnimationLength(eSpineAnimationType.Attack), attack.Animation.Duration);

        // Ten frames run well past the 0.5 s end. The log still holds a single Complete because
        // the animation does not loop.
        EngineLoop.Run(1f, Frame);

        // Formats the expected stamps like the handler's, offset from the time Attack was set.
        string at(float t) => (start + t).ToString("0.0");
        Assert.Equal(new[] { "Attack@" + at(0.2f) + ":0", "Sound@" + at(0.4f) + ":7", "Complete@" + at(0.5f) }, log);
        // Both def events are Attack on Melee_Point_0; the lookup must return the 0.2 s one's
        // (1,2,0), not the 0.3 s one's (5,5,0).
        Assert.Equal(new Vector3(1f, 2f, 0f), def.GetSkeletonBonePosition(eSpineAnimationType.Attack, eSpineAnimationEventType.Attack, eSpineBoneType.Melee_Point_0));
        // Death is absent from the def, so the name is null and the event list is empty rather
        // than an error.
        Assert.Null(def.GetAnimationName(eSpineAnimationType.Death));
        Assert.Empty(def.GetEventsForAnimation(eSpineAnimationType.Death));
    }
}
