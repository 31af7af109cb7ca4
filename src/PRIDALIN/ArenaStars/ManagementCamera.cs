using System;
using System.Collections;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The camera that looks at the management diorama (the team's display units, the princess and
	/// the chest) behind the main screen. CenterOnBounds glides it until the bounds fill its view;
	/// centeringToBounds is true while it is on its way.
	/// </summary>
	public class ManagementCamera : MonoBehaviour
	{
		/// <summary>Seconds a glide to new bounds takes.</summary>
		public const float CENTER_TIME = 0.5f;

		[NonSerialized] public Camera cam;
		[NonSerialized] public Transform t;
		[NonSerialized] public bool centeringToBounds;

		Coroutine _centerCR;

		void Awake()
		{
			t = transform;
			cam = GetComponent<Camera>();
			if (cam == null)
			{
				cam = gameObject.AddComponent<Camera>();
			}
		}

		/// <summary>
		/// Glides to where the bounds just fit the view, the camera keeping its rotation. A new call
		/// replaces a glide under way, and the replaced glide's onDone never runs. The glide runs on
		/// the shared runner, so it goes on (and onDone comes after it) while the main screen that
		/// holds the camera is put away, as it is under the chest opening.
		/// </summary>
		public void CenterOnBounds(Bounds bounds, Action onDone = null)
		{
			MonoBehaviorUtility.StopCR(ref _centerCR);
			centeringToBounds = true;
			_centerCR = MonoBehaviorUtility.StartCR(CenterCR(bounds, onDone));
		}

		/// <summary>
		/// Where the camera must stand to frame the bounds: an orthographic camera stands in front of
		/// the centre and sizes its view to the larger half extent; a perspective camera backs off
		/// along its own forward axis until the bounds fill its field of view.
		/// </summary>
		void FramingFor(Bounds bounds, out Vector3 position, out float orthoSize)
		{
			float aspect = Mathf.Max(0.01f, cam.aspect);
			float halfHeight = Mathf.Max(bounds.extents.y, bounds.extents.x / aspect);
			orthoSize = cam.orthographicSize;
			if (cam.orthographic)
			{
				orthoSize = Mathf.Max(0.01f, halfHeight);
				position = new Vector3(bounds.center.x, bounds.center.y, t.position.z);
				return;
			}
			float distance = halfHeight / Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) + bounds.extents.z;
			position = bounds.center - t.forward * distance;
		}

		IEnumerator CenterCR(Bounds bounds, Action onDone)
		{
			Vector3 targetPos;
			float targetSize;
			FramingFor(bounds, out targetPos, out targetSize);
			Vector3 startPos = t.position;
			float startSize = cam.orthographicSize;
			AnimationCurve curve = TinyUI.curves.transIn;

			float time = 0f;
			while (time < CENTER_TIME)
			{
				time += Time.unscaledDeltaTime;
				float p = Mathf.Clamp01(time / CENTER_TIME);
				float eased = curve != null && curve.length > 0 ? curve.Evaluate(p) : p;
				t.position = Vector3.LerpUnclamped(startPos, targetPos, eased);
				if (cam.orthographic)
				{
					cam.orthographicSize = Mathf.LerpUnclamped(startSize, targetSize, eased);
				}
				yield return null;
			}
			t.position = targetPos;
			if (cam.orthographic)
			{
				cam.orthographicSize = targetSize;
			}
			_centerCR = null;
			centeringToBounds = false;
			onDone.SafeInvoke();
		}
	}
}
