/*
 * Two mixing directions: In is 0 and Out is 1.
 */
namespace Spine {
	public enum MixDirection {
		In, Out
	}
}
