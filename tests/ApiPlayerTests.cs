using System.Linq;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's requests with the client's own request and response classes: create an account,
/// log in and load the player data, unlock and open a chest, upgrade a card, and the error the
/// client handles when gems run short.
/// </summary>
public class ApiPlayerTests : ApiTestBase
{
	PlayerClientData CreateAndLogIn(GameServer.ApiServer server, string guid)
	{
		TinyApiServer.Initialize(server.Url, CLIENT_VERSION, callbacks);
		var created = JsonUtility.FromJson<EditorCreateAccountResponse>(Send("editor/createPlayer",
			new EditorCreateAccountRequest { guid = guid, name = "Tester", settings = new ArenaStarPlayerSettings() }));
		Assert.False(created.alreadyExists);
		Assert.True(string.IsNullOrEmpty(created.nameErrorToken));
		Assert.Equal(guid, created.guid);

		var login = JsonUtility.FromJson<EditorLoadPlayerResponse>(Send("editor/login", new EditorLoadPlayerRequest { guid = guid }));
		Assert.False(login.notFound);
		PlayerClientData pcd = login.playerData;
		Assert.Equal(created.playerData.id, pcd.id);
		TinyApiServer.SetPlayerIdAndToken(pcd.id, pcd.authToken);
		return pcd;
	}

	[Fact]
	public void NewPlayerOpensTheStartingChestAndUpgradesACard()
	{
		EngineLoop.ResetScene();
		var server = StartServer();
		var pcd = CreateAndLogIn(server, "device-2");

		// The data PlayerManager.Initialize reads: match keys, the team's cards, a locked chest.
		Assert.Equal((int)TTServerConnection.ENCRYPTION_KEY_SIZE, System.Convert.FromBase64String(pcd.clientWriteKeyEncoded).Length);
		Assert.Equal((int)TTServerConnection.ENCRYPTION_KEY_SIZE, System.Convert.FromBase64String(pcd.serverWriteKeyEncoded).Length);
		TeamInst team = pcd.teams.Single(t => t.teamIndex == pcd.teamId);
		Assert.All(team.EquippedCardsDefIds(), id => Assert.Contains(pcd.cards, c => c.cardDefId == id));
		ChestInst chest = pcd.chests.Single();
		Assert.Equal(-1, chest.openedAfterUnixTime);
		Assert.NotEmpty(pcd.quests);

		// An unknown guid is not found, and the same guid can't make a second account.
		Assert.True(JsonUtility.FromJson<EditorLoadPlayerResponse>(Send("editor/login", new EditorLoadPlayerRequest { guid = "nobody" })).notFound);
		Assert.True(JsonUtility.FromJson<EditorCreateAccountResponse>(Send("editor/createPlayer", new EditorCreateAccountRequest { guid = "device-2", name = "Again" })).alreadyExists);

		// Unlocking starts the timer the definition gives; opening before it runs out fails.
		var unlocked = JsonUtility.FromJson<ChestResponse>(Send("player/unlockChest", new ChestRequest { chestId = chest.id }));
		Assert.True(unlocked.success);
		int openTime = server.defs.ChestOpenTime(chest.chestDefId);
		Assert.InRange(unlocked.chests[0].openedAfterUnixTime - unlocked.serverTime, openTime - 1, openTime);
		Assert.False(JsonUtility.FromJson<ChestRewardResponse>(Send("player/openChest", new ChestOpenRequest { chestId = chest.id })).success);

		// Once the server clock passes the timer the chest opens free, with its fixed contents.
		server.options.timeOffsetSeconds += openTime + 1;
		var opened = JsonUtility.FromJson<ChestRewardResponse>(Send("player/openChest", new ChestOpenRequest { chestId = chest.id }));
		Assert.True(opened.success);
		Assert.Empty(opened.chests);
		Assert.Equal(pcd.hardCurrency, opened.hardCurrencyBalance);
		Assert.Equal(pcd.softCurrency + 100, opened.rewardData.serverSoftCurrencyBalance);
		CardInst knight = opened.rewardData.updatedCards.Single(c => c.cardDefId == 3);
		Assert.Equal(4, knight.progress);

		// The upgrade takes the progression's cards and gold and raises the level.
		var upgrade = JsonUtility.FromJson<UpgradeCardResponse>(Send("player/upgradeCard", new UpgradeCardRequest { cardDefId = 3 }));
		Assert.True(upgrade.success);
		Assert.Equal(2, upgrade.card.level);
		Assert.Equal(2, upgrade.card.progress);
		Assert.Equal(opened.rewardData.serverSoftCurrencyBalance - 5, upgrade.newSoftCurrencyBalance);
		Assert.Contains(upgrade.stats, s => s.stat == ePlayerStatType.CardUpgrades && s.value == 1);
		// Two cards left, and level 2 needs four: refused.
		Assert.False(JsonUtility.FromJson<UpgradeCardResponse>(Send("player/upgradeCard", new UpgradeCardRequest { cardDefId = 3 })).success);
	}

	/// <summary>
	/// Opening a locked chest for gems costs its whole open time; without the gems the server
	/// answers with the error case, which goes to ServerErrorCallback with the text's token.
	/// </summary>
	[Fact]
	public void BuyingAChestOpenWithoutEnoughGemsIsAnError()
	{
		EngineLoop.ResetScene();
		var server = StartServer();
		var pcd = CreateAndLogIn(server, "device-3");
		var account = server.state.FindById(pcd.id);
		ChestInst chest = pcd.chests.Single();
		int cost = server.defs.GemCost(server.defs.ChestOpenTime(chest.chestDefId));
		account.data.hardCurrency = cost - 1;

		Assert.Null(Send("player/openChest", new ChestOpenRequest { chestId = chest.id, purchasedOpen = true }, () => callbacks.serverError != null));
		Assert.True(callbacks.serverError.error);
		Assert.True(callbacks.serverError.localizedMessage);
		Assert.Equal("ui_not_enough_hard_currency", callbacks.serverError.message);
		Assert.Single(account.data.chests);

		account.data.hardCurrency = cost;
		var bought = JsonUtility.FromJson<ChestRewardResponse>(Send("player/openChest", new ChestOpenRequest { chestId = chest.id, purchasedOpen = true }));
		Assert.True(bought.success);
		Assert.Equal(0, bought.hardCurrencyBalance);
	}
}
