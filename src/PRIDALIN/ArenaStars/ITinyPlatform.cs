/*
 * Declares what a platform layer supplies: identity, sign-in and account linking, purchase checks,
 * store and leaderboard links, achievements, and ads. Account, purchase and rewarded-video calls
 * report back through callbacks rather than return values, so any follow-up work belongs inside
 * the callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Common Interface for a platform in general, to abstract away the services needed
	/// </summary>
	public interface ITinyPlatform
	{
		eTinyPlatformType GetPlatformType();
		string GetPlatformId();

		void Initialize();
		bool Authenticated();
		void ForceLogout();

		void SocialAuthDone();

		/// <summary>
		/// The callback gets the created player data plus two strings.
		/// </summary>
		void CreatePlayer( CreatePlayerData data, Action<PlayerClientData, string, string> callback );
		void Login( Action<PlayerClientData> callback );
		void LinkSocialAccount( Action<bool, bool> onFinished );
		void UnlinkSocialAccount( Action<bool> onFinished );

		void VerifyPurchasePayload( string identifier, string purchasePayloadJson, Action<PurchaseResult> callback );

		void ShowMoreGames();
		void Rate();
		void ShowLeaderboard();
		/// <summary>
		/// Progress is normalized, so a half-done achievement passes 0.5.
		/// </summary>
		void SubmitAchProgress( string achId, float normalizedProgress );

		void CheckForAccount( Action<PlayerClientData, string> callback );

		void OpenGameURL();

		bool Ads_Supported();
		void Ads_Init();
		void Ads_SetNetworks( System.Collections.Generic.List<eAdNetwork> NetworkList, System.Collections.Generic.List<eAdNetwork> InterstitalList );
		void Ads_ShowVideo( Action<bool> callback, eAdNetwork Network );
		/// <summary>
		/// The callback may be omitted; it defaults to null.
		/// </summary>
		void Ads_ShowInterstitial( eAdNetwork Network, Action callback = null );
		bool Ads_IsVideoReady();
		bool Ads_IsInterstialReady();
		/// <summary>
		/// Overload of the check above that asks about one given network.
		/// </summary>
		bool Ads_IsInterstialReady( eAdNetwork Network );
		void Ads_ShowBanner( BannerPosition position );
		void Ads_HideBanner();
		bool Ads_IsShowingBanner();

		bool Ads_IsShowingInterstitial();
	}
}
