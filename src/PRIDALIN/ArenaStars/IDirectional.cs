/*
 * Implementers report which way they face as an eUnitFacingDirection value.
 */
namespace PRIDALIN.ArenaStars
{
	public interface IDirectional
	{
		eUnitFacingDirection FacingDirection();
	}
}
