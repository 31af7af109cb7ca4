using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// The battle stage. Its ground is an ellipse around the world origin (groundRadiusX wide,
	/// groundRadiusZ deep); taps are kept inside it. A flipped view turns the stage around so it
	/// faces the turned camera.
	/// </summary>
	public class Arena : MonoBehaviour
	{
		public float groundRadiusX = 8f;
		public float groundRadiusZ = 3.5f;
		public ArenaDefinition arenaDef;

		public void SetContent(ArenaDefinition def)
		{
			arenaDef = def;
		}

		public void SetFlip(bool flip)
		{
			transform.rotation = Quaternion.Euler(0f, flip ? 180f : 0f, 0f);
		}

		/// <summary>
		/// The point on the ground (y = 0) nearest to pos that lies within the ellipse shrunk by
		/// margin on each axis.
		/// </summary>
		public Vector3 KeepRadiallyBound(Vector3 pos, float margin)
		{
			Vector3 centre = transform.position;
			float rx = Mathf.Max(0.01f, groundRadiusX - margin);
			float rz = Mathf.Max(0.01f, groundRadiusZ - margin);
			float dx = pos.x - centre.x;
			float dz = pos.z - centre.z;
			float d = (dx * dx) / (rx * rx) + (dz * dz) / (rz * rz);
			if (d > 1f)
			{
				float scale = 1f / Mathf.Sqrt(d);
				dx *= scale;
				dz *= scale;
			}
			return new Vector3(centre.x + dx, 0f, centre.z + dz);
		}

		public void Cleanup()
		{
			arenaDef = null;
			Destroy(gameObject);
		}
	}
}
