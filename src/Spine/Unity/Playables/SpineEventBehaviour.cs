/*
 * Delegate for handlers that take a Spine Event and return nothing.
 */
namespace Spine.Unity.Playables {
	public delegate void SpineEventDelegate (Event e);
}
