/*
 * Sends the player actions to the API server and applies each successful JSON response to
 * PlayerManager state and to the open screens. Every call is asynchronous: the request goes out
 * through TinyApiServer.SendRequest, and the lambda runs later with the raw JSON. That JSON is
 * parsed with JsonUtility into the matching response type before anything checks success. The
 * chest methods share one guard, InnerScreenHome.curChestServerAction, so only one chest request
 * can be in flight at a time. Some methods apply the result themselves, while others pass the
 * parsed response to the caller to handle.
 */
using System;
using UnityEngine;
using System.Linq;
using PRIDALIN;

namespace PRIDALIN.ArenaStars
{
	public static class PlayerDataMediator
	{
		/// <summary>
		/// Fire-and-forget: the success branch is empty, so no local state changes whichever way
		/// the server answers.
		/// </summary>
		public static void SetCurrentTeam(int currentTeamIndex)
		{
			SetCurrentTeamRequest baseRequest = new SetCurrentTeamRequest { teamIndex = currentTeamIndex };
			TinyApiServer.SendRequest("player/setCurrentTeam", baseRequest, jsonData =>
			{
				BaseServerResponse serverResponse = JsonUtility.FromJson<BaseServerResponse>(jsonData);

				//respond to success
				if (serverResponse.success)
				{
				}
			});
		}

		/// <summary>
		/// Sends the team's current cards; the reply goes to SaveTeamResponse, which stores the
		/// server's copy of the team.
		/// </summary>
		public static void UpdateTeamInstRequest(TeamInst team)
		{
		    var saveTeamRequestData = new SaveTeamRequestData
		    {
		        teamIndex = team.teamIndex,
		        princessCardDefId = team.princessCardDefId,
		        engineCardDefId = team.engineCardDefId,
		        equippedCardsDefIds = team.EquippedCardsDefIds().ToArray()
		    };

		    TinyApiServer.SendRequest("player/saveTeam", saveTeamRequestData, SaveTeamResponse);
		}

		public static void SaveTeamResponse(string responseJSON)
		{
			SaveTeamInstanceResponse response = JsonUtility.FromJson<SaveTeamInstanceResponse>( responseJSON );
			if (response.success)
			{
				// The server's returned team is applied, not the local object that was sent.
				PlayerManager.CreateUpdateTeamInstance(response.team);
			}
		}

		/// <summary>
		/// Parses the reply only; success and failure have the same effect.
		/// </summary>
		public static void DeleteTeamInstResponse(string response)
		{
			BaseServerResponse serverResponse = JsonUtility.FromJson<BaseServerResponse>(response);

			//respond to success
			if (serverResponse.success)
			{ 

			}
		}

		public static void UpgradeCard(CardInst card, Action<UpgradeCardResponse> completeCallback)
		{
		    var request = new UpgradeCardRequest
		    {
		        cardDefId = card.cardDefId
		    };

		    // Switches the princess edit screen's preview to this card only when that screen
		    // exists, the card is a hero, and it is not already the current princess. It runs
		    // before the request, without waiting for the reply.
		    if( ScreenPrincessEdit.instance != null && PlayerManager.CurrentPrincessCardInst.cardDefId != card.cardDefId && card.CardDef.cardType == eCardType.Hero)
		    {
		        ScreenPrincessEdit.instance.SetCurrentPrincessVisualAndStats(card.cardDefId);
		    }

			TinyApiServer.SendRequest("player/upgradeCard", request, (responseJSON) =>
			{			
				UpgradeCardResponse response = JsonUtility.FromJson<UpgradeCardResponse>( responseJSON );
				if (response.success)
				{
					PlayerManager.SetPlayerLevelAndXpFromServer( response.newLevel, response.newXp);
					// overwrite is true, so an existing instance with this key is updated in place
					// rather than replaced.
					PlayerManager.cards.AddInst(response.card, true);
					PlayerManager.SetSoftCurrencyFromServer( response.newSoftCurrencyBalance );
					PlayerManager.SyncStats(response.stats);
					// Runs only on success; on failure the caller gets no callback.
					completeCallback.SafeInvoke(response);
				}
			});
		}

		public static void CheckMatchResults(Action<MatchResultsResponse> onComplete)
		{
			AuthenticatedServerRequest baseRequest = new AuthenticatedServerRequest();

			TinyApiServer.SendRequest("player/checkMatchResults", baseRequest, response =>
			{
				MatchResultsResponse serverResponse = JsonUtility.FromJson<MatchResultsResponse>(response);

				//respond to success
				if (serverResponse.success)
				{
					// Read before the setters below, so a tier increase can be detected after they
					// run.
					int oldHighestTier = PlayerManager.HighestArenaTier;

					ArenaStars.ChestsUpdated(serverResponse.chests);

					PlayerManager.SetSoftCurrencyFromServer(serverResponse.newSoftCurrencyBalance);
					PlayerManager.SetArenaTierFromServer(serverResponse.newTier);
					PlayerManager.SetTrophiesFromServer(serverResponse.newTrophyAmount, serverResponse.newHighestTrophies);
					PlayerManager.UpdateQuests(serverResponse.quests);
					PlayerManager.playerData.dailyCrownsData = serverResponse.dailyCrownsData;

					PlayerManager.playerData.wins = serverResponse.newWins;
					PlayerManager.playerData.losses = serverResponse.newLosses;
					PlayerManager.playerData.draws = serverResponse.newDraws;

					PlayerManager.playerData.trainingBattlesWon = serverResponse.trainingBattlesWon;

					// Offers and packages are merged by key with overwrite; entries the server
					// leaves out are kept.
					for (int i = 0; i < serverResponse.offerData.Length; ++i)
					{
						PlayerManager.offerData.AddInst(serverResponse.offerData[i], true);
					}

					for (int i = 0; i < serverResponse.packageData.Length; ++i)
					{
						PlayerManager.packageData.AddInst(serverResponse.packageData[i], true);
					}

					// If the tier was upgraded we should be playing the animation now
					bool foundMax;
					ArenaDefinition pointsTier = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier, out foundMax);
					// When the highest tier read after the update exceeds the one read before and
					// the current arena is not the top one, the overlay is set back to the
					// previous arena (tier - 1): a full bar and the current arena's
					// trophyUpperLimit. The device flag is saved, and the store is refreshed. For
					// example, going from highest 3 to 4 shows the tier-3 arena names.
					if (oldHighestTier < PlayerManager.HighestArenaTier && !foundMax)
					{
						// So update the UI as if hadn't
						bool isTopArena;
						ArenaDefinition oldArenaDef = DefManager.arenaDefs.GetArenaForTierNumber(PlayerManager.ArenaTier - 1, out isTopArena);
						ScreenOverlay.instance.ArenaTierLabel_UILabel.text = oldArenaDef.TierName;
						ScreenOverlay.instance.ArenaLabel_UILabel.text = oldArenaDef.Name;
						ScreenOverlay.instance.ArenaBarFill_UISprite.fillAmount = 1;
						ScreenOverlay.instance.trophyCurVal_UILabel.text = pointsTier.trophyUpperLimit.ToString();

						PlayerManager.persistentDeviceData.showUnlockedTier = true;
						PlayerManager.persistentDeviceData.Save();
						ScreenMain.instance.UpdateStoreSection();
						ScreenMain.instance.RefreshStoreButton();
					}
				}

				// Invoked whether or not the request succeeded, so callers must check success.
				onComplete.SafeInvoke(serverResponse);
			}, null);
		}

		//Here be dragons. All the chest server actions are asynchronous, and the user can potentially request a chest action after changing
		//the scene and invoking another server action, causing the UI to stop responding. The below chest actions include the maintenance of
		//the UI state (InnerScreenHome.curChestServerAction), but the singleton stuff is the responsibility of the caller.
		public static void AbandonExtraChests()
		{
			// A call made while another chest action is pending is dropped silently, with no
			// callback.
			if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None)
			{
				InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.Abandon;

				AuthenticatedServerRequest baseRequest = new AuthenticatedServerRequest();

				TinyApiServer.SendRequest("player/abandonChest", baseRequest, (string response) =>
				{
				    ChestResponse serverResponse = JsonUtility.FromJson<ChestResponse>(response);

				    //respond to success
				    if (serverResponse.success)
				    {
				        ArenaStars.ChestsUpdated(serverResponse.chests);
				        InnerScreenHome.instance.ChestActionComplete();
				    }
				    else
				    {
				        InnerScreenHome.instance.ChestActionFailed();
				    }
				}, null);
			}
		}

		/// <summary>
		/// The guard and action state work as in AbandonExtraChests.
		/// </summary>
		public static void OpenChest(ChestInst inst, bool purchasedOpen = false, Action onServerResponse = null)
		{
			if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None)
			{
				InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.Open;
			    var request = new ChestOpenRequest
			    {
			        chestId = inst.id,
			        purchasedOpen = purchasedOpen
			    };

			    TinyApiServer.SendRequest("player/openChest", request, (response) =>
			    {
			        ChestRewardResponse serverResponse = JsonUtility.FromJson<ChestRewardResponse>(response);

			        // Called before the response is handled and on both success and failure.
			        onServerResponse.SafeInvoke();

			        //respond to success
			        if (serverResponse.success)
			        {
			            ArenaStars.ChestsUpdated(serverResponse.chests);
			            ArenaStars.OnRewardReceived(serverResponse.rewardData, inst.chestDefId, eMainSelectionType.Home);
			            
			            // -1 means no hard-currency balance came back, so the current value is
			            // kept.
			            if (serverResponse.hardCurrencyBalance != -1)
				        {
				            PlayerManager.SetHardCurrencyFromServer(serverResponse.hardCurrencyBalance);
				        }

			            InnerScreenHome.instance.ChestActionComplete();
			        }
			        else
			        {
			            // On failure the chest update gets null instead of a server list.
			            ArenaStars.ChestsUpdated(null);
			            InnerScreenHome.instance.ChestActionFailed();
			        }
			    });
			}
		}

		/// <summary>
		/// Here completion is signalled before the reward is handed on; OpenChest does it in the
		/// reverse order.
		/// </summary>
		public static void RushChest(ChestInst inst)
		{
			if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None)
			{
				InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.Rush;

				ChestRequest request = new ChestRequest
				{
					chestId = inst.id
				};

				TinyApiServer.SendRequest("player/rushChest", request, (response) =>
				{
				    ChestRewardResponse serverResponse = JsonUtility.FromJson<ChestRewardResponse>(response);

				    //respond to success
				    if (serverResponse.success)
				    {
				        ArenaStars.ChestsUpdated(serverResponse.chests);
				        if (serverResponse.hardCurrencyBalance != -1)
				        {
				            PlayerManager.SetHardCurrencyFromServer(serverResponse.hardCurrencyBalance);
				        }

				        InnerScreenHome.instance.ChestActionComplete();
				        ArenaStars.OnRewardReceived(serverResponse.rewardData, inst.chestDefId, eMainSelectionType.Home);
				    }
				    else
				    {
				        InnerScreenHome.instance.ChestActionFailed();
				    }
				});
			}
		}

		public static void UnlockChest(ChestInst inst, Action onServerResponse = null)
		{
			if (InnerScreenHome.curChestServerAction == InnerScreenHome.eChestServerAction.None)
			{
				InnerScreenHome.curChestServerAction = InnerScreenHome.eChestServerAction.Unlock;

				ChestRequest request = new ChestRequest
				{
					chestId = inst.id
				};

				TinyApiServer.SendRequest("player/unlockChest", request, (response) =>
				{
				    ChestResponse serverResponse = JsonUtility.FromJson<ChestResponse>(response);

				    //respond to success
				    if (serverResponse.success)
				    {
				        ArenaStars.ChestsUpdated(serverResponse.chests);
				        InnerScreenHome.instance.ChestActionComplete();
				    }
				    else
				    {
				        InnerScreenHome.instance.ChestActionFailed();
				    }

				    // Called after the screen has been told of success or failure.
				    onServerResponse.SafeInvoke();
				});
			}
		}

		/// <summary>
		/// Does not apply any result locally; the caller gets the parsed response and must check
		/// success and apply its data.
		/// </summary>
		public static void CollectDailyCrownsReward(Action<CollectDailyCrownsRewardResponse> callback)
		{
			CollectDailyCrownsRewardRequest request = new CollectDailyCrownsRewardRequest();

			TinyApiServer.SendRequest("player/collectDailyCrownsReward", request, (jsonResponse) =>
			{
				CollectDailyCrownsRewardResponse serverResponse = JsonUtility.FromJson<CollectDailyCrownsRewardResponse>(jsonResponse);
				callback.SafeInvoke(serverResponse);
			});
		}

		/// <summary>
		/// Like CollectDailyCrownsReward: the parsed response is passed on as is, success or not.
		/// </summary>
		public static void CollectQuestReward(long questId, Action<CollectQuestRewardResponse> callback)
		{
			CollectQuestRewardRequest request = new CollectQuestRewardRequest{ questId = questId };

			TinyApiServer.SendRequest("player/collectQuestReward", request, (jsonResponse) =>
			{
				CollectQuestRewardResponse serverResponse = JsonUtility.FromJson<CollectQuestRewardResponse>(jsonResponse);
				callback.SafeInvoke(serverResponse);
			});
		}
	}
}
