using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

/// <summary>
/// The definitions: the shipped server/defs packed as data.tar.gz, read back as the client reads
/// it, loaded into DefManager, looked up by id, and validated.
/// </summary>
public class DefsTests
{
	static string DefsFolder
	{
		get
		{
			string dir = System.AppContext.BaseDirectory;
			while (dir != null && !Directory.Exists(Path.Combine(dir, "server", "defs")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			return Path.Combine(dir, "server", "defs");
		}
	}

	/// <summary>
	/// data.tar.gz as the server packs it: every file under server/defs, named by its path there.
	/// </summary>
	static byte[] PackDefs()
	{
		string root = DefsFolder;
		using (var ms = new MemoryStream())
		{
			using (var gzip = new GZipOutputStream(ms))
			using (var tar = new TarOutputStream(gzip, Encoding.UTF8))
			{
				foreach (string path in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
				{
					byte[] data = File.ReadAllBytes(path);
					TarEntry entry = TarEntry.CreateTarEntry(Path.GetRelativePath(root, path).Replace('\\', '/'));
					entry.Size = data.Length;
					tar.PutNextEntry(entry);
					tar.Write(data, 0, data.Length);
					tar.CloseEntry();
				}
			}
			return ms.ToArray();
		}
	}

	/// <summary>
	/// The client's reading of data.tar.gz (ArenaStars.ReadDataFromTarGzFile): each entry whose
	/// name holds ".json", keyed by the name without it.
	/// </summary>
	static Dictionary<string, string> ReadDataFromTarGzFile(byte[] tarGzData)
	{
		var defsByName = new Dictionary<string, string>();
		using (var ms = new MemoryStream(tarGzData))
		using (var gzipInput = new GZipInputStream(ms))
		using (var tarInput = new TarInputStream(gzipInput, Encoding.UTF8))
		{
			TarEntry tarEntry = tarInput.GetNextEntry();
			while (tarEntry != null)
			{
				int size = (int)tarEntry.Size;
				byte[] data = new byte[size];
				int read = 0;
				while (read < size)
				{
					read += tarInput.Read(data, read, size - read);
				}
				if (tarEntry.Name.Contains(".json"))
				{
					defsByName[tarEntry.Name.Replace(".json", string.Empty)] = Encoding.UTF8.GetString(data);
				}
				tarEntry = tarInput.GetNextEntry();
			}
		}
		return defsByName;
	}

	/// <summary>
	/// What ArenaStars.LoadJSONDefs does with the files: each DefManager field from the file of its
	/// type's name, in the same order, then initialized.
	/// </summary>
	static void LoadJSONDefs(Dictionary<string, string> files)
	{
		TinyDefinition.FlushAllDefs();
		DefManager.initialized = false;
		DefManager.localNotifDefs = TinyDefinition.LoadJSONFile<TinyLocalNotifDataFile>(files);
		DefManager.teamFighterData = TinyDefinition.LoadJSONFile<TeamFighterDataFile>(files);
		DefManager.minionData = TinyDefinition.LoadJSONFile<MinionDataFile>(files);
		DefManager.manakinData = TinyDefinition.LoadJSONFile<ManakinDataFile>(files);
		DefManager.princessData = TinyDefinition.LoadJSONFile<PrincessDataFile>(files);
		DefManager.abilityData = TinyDefinition.LoadJSONFile<AbilityDataFile>(files);
		DefManager.arenaDefs = TinyDefinition.LoadJSONFile<ArenaDataFile>(files);
		DefManager.engineData = TinyDefinition.LoadJSONFile<EngineDataFile>(files);
		DefManager.projectileData = TinyDefinition.LoadJSONFile<ProjectileDataFile>(files);
		DefManager.propData = TinyDefinition.LoadJSONFile<PropDataFile>(files);
		DefManager.statusEffectData = TinyDefinition.LoadJSONFile<StatusEffectDataFile>(files);
		DefManager.chestDataFile = TinyDefinition.LoadJSONFile<ChestDataFile>(files);
		DefManager.spineAnimationDataFile = TinyDefinition.LoadJSONFile<ProcessedSpineAnimationDataFile>(files);
		DefManager.globalGameDefs = TinyDefinition.LoadJSONFile<GlobalGameDefs>(files);
		DefManager.battleDefsFile = TinyDefinition.LoadJSONFile<BattleDefsFile>(files);
		DefManager.shopDefsFile = TinyDefinition.LoadJSONFile<ShopDefsFile>(files);
		DefManager.unitProgressionFile = TinyDefinition.LoadJSONFile<UnitProgressionsFile>(files);
		DefManager.cardDataFile = TinyDefinition.LoadJSONFile<CardDataFile>(files);
		DefManager.aiDataFile = TinyDefinition.LoadJSONFile<AIDataFile>(files);
		DefManager.newsDataFile = TinyDefinition.LoadJSONFile<NewsDataFile>(files);
		DefManager.questDataFile = TinyDefinition.LoadJSONFile<QuestDataFile>(files);
		DefManager.achievementDataFile = TinyDefinition.LoadJSONFile<AchievementDataFile>(files);
		DefManager.initialized = true;
	}

	static Dictionary<string, string> LoadShipped()
	{
		var files = ReadDataFromTarGzFile(PackDefs());
		LoadJSONDefs(files);
		return files;
	}

	[Fact]
	public void ShippedDefsLoadFromTarGzAndLookUpById()
	{
		EngineLoop.ResetScene();
		LoadShipped();

		// Every field is filled and the shipped data validates clean.
		foreach (var field in typeof(DefManager).GetFields())
		{
			object file = field.GetValue(null);
			Assert.True(file != null, field.Name + " was not loaded");
			var validate = file.GetType().GetMethod("Validate");
			if (validate != null)
			{
				var results = (TinyDataValidationResults)validate.Invoke(file, null);
				Assert.True(results.IsValid, field.Name + ": " + results);
			}
		}

		// A starting card, looked up the way CardInst and the roster do.
		var card = new CardInst(DefManager.globalGameDefs.startingEquippedCardDefIds[0]);
		Assert.Equal(eCardType.Troop, card.CardDef.cardType);
		var fighter = TinyDefinition.LookupDefinition<TeamFighterDef>(card.CardDef.typeDefId);
		Assert.NotNull(fighter);
		Assert.Equal(UnitType.TeamFighter, fighter.UnitType);

		// A hero card leads to its princess and her abilities.
		CardDef hero = TinyDefinition.GetDefs<CardDef>().Find(c => c.cardType == eCardType.Hero && c.enabled);
		var princess = TinyDefinition.LookupDefinition<PrincessDef>(hero.typeDefId);
		Assert.NotEmpty(princess.abilityDefIds);
		Assert.All(princess.abilityDefIds, id => Assert.NotNull(TinyDefinition.LookupDefinition<AbilityDef>(id)));

		// Chests, sequences and the defs other files list (levels, icons) are registered too.
		Assert.NotNull(TinyDefinition.LookupDefinition<ChestDef>(ChestDef.ID_TUTORIAL_CHEST));
		Assert.NotNull(TinyDefinition.LookupDefinition<PlayerProfileIconDef>(1));
		Assert.NotEmpty(TinyDefinition.GetDefs<PlayerLevelDef>());
		Assert.Single(DefManager.newsDataFile.GetSortedAvailableNews());

		// A team built from the starting cards deals its hand from the battle player's settings.
		var team = new TeamInst();
		team.SetSerializedData();
		var player = new PlayerInfo(0, DefManager.battleDefsFile.playerDef, team);
		Assert.Equal(DefManager.battleDefsFile.playerDef.maxMana, player.GetMaxMana());
		Assert.Contains(player.GetTeamFighterAtIndex(0), DefManager.globalGameDefs.startingEquippedCardDefIds);
	}

	[Fact]
	public void ValidationReportsBrokenDefs()
	{
		EngineLoop.ResetScene();
		var files = LoadShipped();

		// A chest sequence pointing at a chest that doesn't exist, and a repeated chest id.
		var chests = JsonUtility.FromJson<ChestDataFile>(files["ChestDataFile"]);
		chests.chestSequence[0].chestDefId = 99;
		chests.chestDefs[1].id = chests.chestDefs[0].id;
		var chestResults = chests.Validate();
		Assert.Equal(2, chestResults.ErrorCount);
		Assert.Contains(chestResults.messages, m => m.message.Contains("chestDefId value of 99"));
		Assert.Contains(chestResults.messages, m => m.message.Contains("Duplicate Def id"));

		// A card whose type def is missing.
		var cards = JsonUtility.FromJson<CardDataFile>(files["CardDataFile"]);
		cards.cardDefs[0].typeDefId = 42;
		var cardResults = cards.Validate();
		Assert.False(cardResults.IsValid);
		Assert.Contains(cardResults.messages, m => m.message.Contains("invalid typeDefId of 42"));

		// The same card, disabled, is not checked.
		cards.cardDefs[0].enabled = false;
		Assert.True(cards.Validate().IsValid);
	}

	[Fact]
	public void RewardTiersResolveAgainstTheArenaLadder()
	{
		EngineLoop.ResetScene();
		LoadShipped();

		int chestId = DefManager.chestDataFile.chestDefs[0].id;
		var messages = new List<TinyDataMessage>();
		// A tier above the ladder clamps to the top arena; a tier below it has none; -1 is no tier.
		RewardInst.ValidateRewardInsts("above", new[] { new RewardInst { rewardType = eRewardType.Chest, defId = chestId, amount = 1, tier = 50 } }, messages);
		RewardInst.ValidateRewardInsts("none", new[] { new RewardInst { rewardType = eRewardType.Chest, defId = chestId, amount = 1, tier = -1 } }, messages);
		Assert.Empty(messages);
		RewardInst.ValidateRewardInsts("below", new[] { new RewardInst { rewardType = eRewardType.Chest, defId = chestId, amount = 1, tier = -3 } }, messages);
		Assert.Single(messages);
		Assert.Contains("ArenaDefinition wasnt found", messages[0].message);

		bool top;
		Assert.Equal(0, DefManager.arenaDefs.GetArenaForTierNumber(0, out top).tierNumber);
		Assert.False(top);
		Assert.Equal(2, DefManager.arenaDefs.GetArenaForTierNumber(2, out top).tierNumber);
		Assert.True(top);
	}

	[Fact]
	public void CardLevelsStopAtTheTopOfTheirRarity()
	{
		EngineLoop.ResetScene();
		LoadShipped();

		CardDef common = TinyDefinition.GetDefs<CardDef>().Find(c => c.rarity == eRarityType.Common && c.cardType == eCardType.Troop);
		int top = DefManager.unitProgressionFile.GetMaxLevel(eRarityType.Common);
		bool isTop;
		var below = DefManager.unitProgressionFile.GetProgressionForLevelAndRarity(top - 1, eRarityType.Common, out isTop);
		Assert.False(isTop);

		// One below the top: not maxed, the next level is; the leftover counts past this level's need.
		var card = new CardInst(common.id) { level = top - 1, progress = below.amount + 3 };
		int leftover;
		Assert.False(card.MaxLevel(out leftover));
		Assert.Equal(3, leftover);
		Assert.True(card.NextLevelIsMax());

		// At and beyond the top it stays maxed with nothing left over.
		card.level = top;
		Assert.True(card.MaxLevel(out leftover));
		Assert.Equal(0, leftover);
		card.level = top + 2;
		Assert.True(card.MaxLevel(out leftover));
	}
}
