using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	public partial class InnerScreenTeam
	{
		/// <summary>
		/// Fills the princess slide-out with the current team's princess: her skeleton in the skin
		/// she wears, idling; her name; her level and card progress; and the upgrade button, shown
		/// once her progress reaches the amount her level needs (never at her top level). She then
		/// flashes white.
		/// </summary>
		public static void SetCurrentPrincess()
		{
			CardInst cardInst = PlayerManager.CurrentPrincessCardInst;
			CardDef cardDef = cardInst.CardDef;
			PrincessDef princessDef = TinyDefinition.LookupDefinition<PrincessDef>(cardDef.typeDefId);

			instance._princessAnimation = new TinySpineAnimationInst(null, princessDef.animationDef, princessDef, instance.CurPrincess_SkeletonAnimation, false);
			instance._princessAnimation.Initialize(eUnitFacingDirection.Right, PlayerManager.GetEquippedSkinNameForHero(princessDef.id));
			instance._princessAnimation.PlayAnimation(eSpineAnimationType.Idle, 0f, 1f, true, null);

			instance.CurPrincessFancyName_UILabel.text = cardDef.Name;

			bool maxed;
			var progression = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(cardInst.level, cardDef.rarity, out maxed);
			if (maxed)
			{
				currentPrincessProgress.SetContent(cardInst.level, cardInst.progress, 0, true, cardDef.rarity);
				canUpgradePrincess = false;
			}
			else
			{
				currentPrincessProgress.SetContent(cardInst.level, cardInst.progress, progression.amount, false, cardDef.rarity);
				canUpgradePrincess = cardInst.progress >= progression.amount;
			}
			SetPrincessUpgradeButton(null);

			GAME.RunCR(instance.FlashCurrentPrincessCR());
		}
	}
}
