/*
 * A single contract: a parameterless Update method that returns nothing.
 */
namespace Spine {
	public interface IUpdatable {
		void Update ();
	}
}
