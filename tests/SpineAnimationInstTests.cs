/*
 * Plays an Attack on a TinySpineAnimationInst built from a def and a skeleton JSON registered
 * under the def's spineFile. The engine and the instance are ticked together in 0.1 s steps. The
 * test expects one Attack event by 0.4 s, and the completion callback and a fall back to None once
 * the 0.5 s length is reached.
 */
using System.Collections.Generic;
using PRIDALIN.ArenaStars;
using Spine.Unity;
using UnityEngine;
using Xunit;

// Waits for TinySpineAnimationInst to come into the build (it needs UnitAvatar and UnitDef);
// Tests.csproj leaves this file out until then.
public class SpineAnimationInstTests
{
    [Fact]
    public void PlayedAnimationReachesTheGamesHandlersAfterItsDuration()
    {
        EngineLoop.ResetScene();
        // Registered under the same path as def.spineFile below, so the instance finds this JSON
        // when it loads the unit.
        Resources.Register("units/spine_inst_unit", new TextAsset(@"{ ""events"": { ""Attack"": {} },
            ""animations"": { ""Attack"": { ""events"": [ { ""time"": 0.2, ""name"": ""Attack"" }, { ""time"": 0.5, ""name"": ""Attack"" } ] } } }"));
        var def = new TinySpineAnimationDef
        {
            spineFile = "units/spine_inst_unit",
            animations = new List<ProcessedSpineAnimationData>
            {
                new ProcessedSpineAnimationData
                {
                    // The length is 0.5 s, and one Attack event sits at 0.2 s.
                    animationType = eSpineAnimationType.Attack, name = "Attack", length = 0.5f,
                    events = new List<ProcessedSpineEventData> { new ProcessedSpineEventData { eventType = eSpineAnimationEventType.Attack, time = 0.2f } }
                }
            }
        };
        var skeleton = new GameObject("Unit").AddComponent<SkeletonAnimation>();
        var anim = new TinySpineAnimationInst(null, def, null, skeleton);
        anim.Initialize(eUnitFacingDirection.Right);
        var events = new List<eSpineAnimationEventType>();
        bool completed = false;
        // The handler records only each event's type, so the assertions compare the order and
        // count of types.
        anim.AddAnimationEventHandler(e => events.Add(e.eventType));

        // The returned value is the def's length for Attack, 0.5.
        float length = anim.PlayAnimation(eSpineAnimationType.Attack, 0f, 1f, false, () => completed = true);
        Assert.Equal(0.5f, length);

        // Four 0.1 s frames reach 0.4 s, which is past the 0.2 s event but before the 0.5 s
        // length. So there is one Attack, no completion, and Attack is still current.
        for (int frame = 0; frame < 4; frame++) { EngineLoop.Tick(0.1f); anim.Tick(0.1f); }
        Assert.Equal(new[] { eSpineAnimationEventType.Attack }, events);
        Assert.False(completed);
        Assert.Equal(eSpineAnimationType.Attack, anim.CurrentAnimation());

        // The fifth frame reaches 0.5 s, so the animation completes and CurrentAnimation reports
        // None.
        EngineLoop.Tick(0.1f); anim.Tick(0.1f);
        Assert.True(completed);
        Assert.Equal(eSpineAnimationType.None, anim.CurrentAnimation());
    }
}
