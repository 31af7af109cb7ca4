/*
 * Constraints are updatable and also expose an integer Order.
 */
namespace Spine {
	public interface IConstraint : IUpdatable {
		int Order { get; }
	}
}
