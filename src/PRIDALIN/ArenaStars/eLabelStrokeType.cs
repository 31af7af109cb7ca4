namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Text outline colour
	/// </summary>
	public enum eLabelStrokeType
	{
		None = 0,
		Black = 1,
		White = 2,
		Orange = 3,
		Purple = 4,
		Red = 5,
		Green = 6,
		Blue = 7,
		Grey = 8,
	}
}
