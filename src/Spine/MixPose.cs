/*
 * Three mix poses: Setup 0, Current 1, CurrentLayered 2.
 */
namespace Spine {
	public enum MixPose {
		Setup,
		Current,
		CurrentLayered
	}
}
