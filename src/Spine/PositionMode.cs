/*
 * A position is given as Fixed (0) or Percent (1).
 */
namespace Spine {
	public enum PositionMode {
		Fixed, Percent
	}
}
