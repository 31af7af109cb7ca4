using System;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

// The main screen's management camera as the team screen drives it: centring on one set of bounds,
// then on another before the first glide ends (the fighter editor opened, then the princess).
public class ScreensTests
{
	[Fact]
	public void ManagementCameraFramesTheLastBoundsAndOnlyItsCallbackRuns()
	{
		EngineLoop.ResetScene();
		var go = new GameObject("ManagementCamera");
		go.AddComponent<Camera>();
		var camera = go.AddComponent<ManagementCamera>();
		camera.t.position = new Vector3(0f, 2f, -20f);

		int fightersDone = 0, princessDone = 0;
		camera.CenterOnBounds(new Bounds(new Vector3(-3f, 1f, 0f), new Vector3(8f, 3f, 1f)), () => fightersDone++);
		EngineLoop.Run(0.1f);
		Assert.True(camera.centeringToBounds);
		var princess = new Bounds(new Vector3(2f, 1f, 3f), new Vector3(4f, 4f, 1f));
		camera.CenterOnBounds(princess, () => princessDone++);
		Assert.True(EngineLoop.RunUntil(() => !camera.centeringToBounds, 600));
		EngineLoop.Run(0.2f);

		Assert.Equal(0, fightersDone);
		Assert.Equal(1, princessDone);
		// The princess bounds sit on the camera's axis, far enough back that their half height
		// (or half width over the aspect) fills half the field of view.
		var cam = camera.cam;
		float halfHeight = Mathf.Max(princess.extents.y, princess.extents.x / cam.aspect);
		float expected = halfHeight / Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) + princess.extents.z;
		Vector3 toCenter = princess.center - camera.t.position;
		Assert.Equal(expected, toCenter.magnitude, 3);
		Assert.Equal(0f, Vector3.Cross(toCenter.normalized, camera.t.forward).magnitude, 3);
	}
}
