using System;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// A princess ability: its texts, icons and cooldown, and whether the player fires it from the
	/// battle screen.
	/// </summary>
	[Serializable]
	public class AbilityDef : TinyDefinition
	{
		public string nameToken;
		public string descriptionToken;
		public string uiAbilityIcon;
		public string uiAbilityIconDisabled;
		public float coolDown;
		public bool activatedFromUi;
		/// <summary>Where the ability stands among the princess's abilities on screen, lowest first.</summary>
		public int uiSortOrder;

		public string Name
		{
			get { return TinyLoc.GetText(nameToken); }
		}

		public string Desc
		{
			get { return TinyLoc.GetText(descriptionToken); }
		}

		/// <summary>
		/// The cooldown as the ability card shows it, in whole seconds ("12s").
		/// </summary>
		public string CoolDownString
		{
			get { return TinyLoc.GetText("ui_ability_cooldown").Replace("{SECONDS}", Math.Round(coolDown).ToString()); }
		}
	}
}
