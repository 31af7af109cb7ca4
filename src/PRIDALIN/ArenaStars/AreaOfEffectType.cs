namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Shape of the area an effect hits. Annulus and AnnulusSector are rings, optionally limited to
	/// an angle.
	/// </summary>
	public enum AreaOfEffectType
	{
		Target,	//Targets just 1 unit, or if there is no target, does nothing
		Point,	//Heals all units within range of target location, including own
		Line,	//Linecast to a certain distance
		Circle,	//Default Projectile
		Cone,	//Wide cone
		HorizontalRay,	//Horizontal Boxcast
		Annulus,
		AnnulusSector,
		Arena,	//Effect all units in arena of team specified
		ReverseCone,	//Enemies are inside a cone
		/// <summary>
		/// Differs from Circle because it tests the distance from the centre against the radius.
		/// </summary>
		StrictCircle,	//A true circle check: centered with a radius
		Global
	}
}
