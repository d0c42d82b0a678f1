/*
 * Builds a complete GameConfig entirely in code, with blank objects where authored art and prefabs
 * would go. CreateGameConfig drives it: weapons come first, characters take default weapons from
 * that list, and series take default characters for their episodes, so those calls must run in
 * that order. Counters captured by LINQ lambdas hand out weapons and characters in sequence, which
 * works because each Select is run at once, in order, by its ToList. CreatePlaceholderPrefab puts
 * its objects under one hidden root held in _prefabRoot, shared by all later calls on the same
 * instance. Episode and level counts come from UnityEngine.Random, so the config differs from run
 * to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Persistence.Compressors;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Victims;

/// <summary>
/// The only state is the lazily made prefab root, so one instance keeps all of its placeholder
/// objects under a single hierarchy.
/// </summary>
public class MockGameConfigCreator
{
	/// <summary>
	/// Builds the lists in dependency order, then patches them: the store products are made only
	/// after the series exist because they read each episode's Locked flag and default character.
	/// Episode products get Steam IDs 1000, 1001, … counted over locked episodes only, in series
	/// order. Character products get 2000, 2001, … counted over characters that no episode uses as
	/// its default.
	/// </summary>
	public GameConfig CreateGameConfig(int numSeries)
	{
		var gameConfig = ScriptableObject.CreateInstance<GameConfig>();
		gameConfig.GameConfigVersion = 1;
		gameConfig.WeaponList = CreateWeaponConfigs(100, 49, 74);
		// CreateWeapons locks every weapon, so this unlocks the first Tier1 weapon.
		gameConfig.WeaponList.Tier1[0].Locked = false;
        // Twenty characters; character 0 is the only one left unlocked.
        gameConfig.Characters = CreateCharacterConfigs(20, gameConfig.WeaponList.AllWeapons.ToList());
		gameConfig.Series = CreateSeriesConfig(numSeries, 8, 12, 6, 14, gameConfig.Characters, gameConfig.WeaponList.AllWeapons.ToList());
        gameConfig.Loot = CreateLootConfig();
        gameConfig.Daily = CreateDailyConfig();
        gameConfig.Store = CreateStoreConfig();
		gameConfig.FinalKillConfig = ScriptableObject.CreateInstance<FinalKillConfig>();
		// The store sells every locked episode and every character that comes with no episode; the
		// last episode and the last character need the purchase. A recipe trades three Tier1 weapons
		// for a Tier2 one, and the last level has one event of each schedule.
		var episodes = gameConfig.Series[0].Episodes;
		// Only the first series is touched here; its last episode is also the one that holds the
		// level events set below.
		episodes[episodes.Count - 1].RequiresPurchase = true;
		gameConfig.Characters[gameConfig.Characters.Count - 1].RequiresPurchase = true;
		var allEpisodes = gameConfig.Series.SelectMany(s => s.Episodes).ToList();
		gameConfig.Store.EpisodesForSale = allEpisodes.Where(e => e.Locked).Select((e, i) => {
			var product = CreateProduct<Config.Store.EpisodeProductConfig>("product_" + e.InternalID, 1000 + i);
			product.Episode = e;
			return product;
		}).ToList();
		// Lazy query, run by the ToList below. With one series of 8 episodes, characters 0 to 7
		// are episode defaults and 8 to 19 go on sale.
		var standaloneCharacters = gameConfig.Characters.Where(c => allEpisodes.All(e => e.DefaultCharacter != c));
		gameConfig.Store.StandaloneCharactersForSale = standaloneCharacters.Select((c, i) => {
			var product = CreateProduct<Config.Store.CharacterProductConfig>("product_" + c.InternalID, 2000 + i);
			product.Character = c;
			return product;
		}).ToList();
		var tier1 = gameConfig.WeaponList.Tier1;
		gameConfig.Loot.WeaponTradeRecipes = new List<WeaponTradeRecipeConfig>()
		{
			new WeaponTradeRecipeConfig()
			{
				// Needs at least 23 Tier1 weapons and one Tier2 weapon; CreateWeaponConfigs is
				// given 100 and 49.
				Weapon1 = tier1[20], Weapon2 = tier1[21], Weapon3 = tier1[22], Prize = gameConfig.WeaponList.Tier2[0]
			}
		};
		var lastLevels = episodes[episodes.Count - 1].Levels;
		var schedules = new[] { GameEventSchedule.Once, GameEventSchedule.OneTimeEver };
		// One event per schedule, with IDs such as event_Once, each firing at level start and
		// owning its own placeholder object with a MockGameEventBehaviour.
		lastLevels[lastLevels.Count - 1].LevelEvents = schedules.Select((schedule) => {
			var gameEvent = ScriptableObject.CreateInstance<GameEventConfig>();
			gameEvent.InternalID = "event_" + schedule;
			gameEvent.TriggerType = TriggerType.LevelStart;
			gameEvent.Schedule = schedule;
			gameEvent.GameEventControl = CreatePlaceholderPrefab("GameEvent_" + schedule).AddComponent<MockGameEventBehaviour>();
			return gameEvent;
		}).ToList();
		gameConfig.StartingWeapon = gameConfig.WeaponList.AllWeapons[0];
		gameConfig.UnarmedWeapon = gameConfig.WeaponList.AllWeapons[0];
		// The save file is written uncompressed, as plain text.
		gameConfig.SaveFileCompressionType = CompressionType.PlainText;
		gameConfig.SaveGameFilename = "f13_save.sav";
		gameConfig.StartingWeapon = gameConfig.WeaponList.AllWeapons[0];
		gameConfig.UnarmedWeapon = gameConfig.WeaponList.AllWeapons[0];
		gameConfig.FemaleDefaultFinalVictimText = "test girl text";
		gameConfig.MaleDefaultFinalVictimText = "test boy text";
        gameConfig.Achievements = CreateAchievementConfigs(1);
        gameConfig.Leaderboards = CreateLeaderboardConfigs(1);
        gameConfig.StandaloneDefaultSettings = ScriptableObject.CreateInstance<SettingsConfig>();
        // Stores the enum name as text, i.e. "English".
        gameConfig.StandaloneDefaultSettings.Language = Languages.English.ToString();
		return gameConfig;
	}

    public LootConfig CreateLootConfig()
    {
        // A new asset on each call, filled with fixed values; the weapon trade recipes are added
        // afterwards by CreateGameConfig.
        var lootConfig = ScriptableObject.CreateInstance<LootConfig>();
        lootConfig.InternalID = "loot tunables";
        lootConfig.StartingCurrency = 0;
    	lootConfig.ReplayLevelModifier = 0.9f;
    	lootConfig.TradePercentChanceOfTier3 = 3.5f;
        lootConfig.WatchAdAmount = 20;
        lootConfig.LootUnlockAmount = 100;
        lootConfig.LootDropSize = 1;
        lootConfig.WinAmount = 20;
        lootConfig.LoseAmount = 5;
        lootConfig.PercentChanceTier2Drop = 4.32f;
        lootConfig.PercentChanceTier3Drop = 1.1f;
        lootConfig.CurrencyRollsOver = false;
        lootConfig.GrindAmountPerKill = 1;
        lootConfig.GrindMultipleModifier = 2;
        lootConfig.GrindDifficultyModifier = 0.9f;
        lootConfig.GrindOneEasyHitChance = 0.25f;
        lootConfig.GrindOneEasyHitMinRoundsBeforeActive = 3;
        lootConfig.DailyLootDropSize = 5;
        lootConfig.DailyGuaranteedGold = 1;
        return lootConfig;
    }

    public DailyConfig CreateDailyConfig()
    {
        // Built with its own floor and its own female random victim, separate from those shared by
        // the series levels.
        var dailyConfig = new DailyConfig
        {
            InternalID = "daily",
            StreakLength = 13,
            LevelDecorationPrefab = CreatePlaceholderPrefab("DailyDecorations").AddComponent<DecorationsBehaviour>(),
            Floor = CreateFloorConfig(),
            RandomVictims = new List<VictimConfig>() { CreateVictimConfig("FakeVictim", Gender.Female) },
            SpecialVictims = new List<VictimConfig>(),
            DailyLevelXmlFiles = Enumerable.Range(0, 3).Select((i) => new TextAsset() { name = "daily_" + i }).ToList()
        };
        return dailyConfig;
    }

	public Config.Store.StoreConfig CreateStoreConfig()
	{
		var storeConfig = ScriptableObject.CreateInstance<Config.Store.StoreConfig>();
        storeConfig.InternalID = "test_store";
		// One weapon pack, which the store's weapon pack popup needs.
		var weaponPack = CreateProduct<Config.Store.WeaponPackProductConfig>("weapon_pack", 0);
		weaponPack.Price = 199;
		weaponPack.PackSize = 3;
		weaponPack.NumGuaranteedTier2 = 1;
		weaponPack.PercentChanceTier2 = 20;
		weaponPack.PercentChanceTier3 = 5;
		storeConfig.WeaponPacksForSale = new List<Config.Store.WeaponPackProductConfig>() { weaponPack };
        return storeConfig;
	}

	/// <summary>
	/// One id serves as the internal ID, the name key and the store SKU. The type parameter lets
	/// callers set the fields of the concrete product type afterwards.
	/// </summary>
	public T CreateProduct<T>(string id, int steamAppID) where T : Config.Store.ProductConfigBase
	{
		var product = ScriptableObject.CreateInstance<T>();
		product.InternalID = id;
		product.Name_BabelID = id;
		product.StoreSKU = id;
		product.SteamAppID = steamAppID;
		return product;
	}

	public List<SeriesConfig> CreateSeriesConfig(int numSeries,
		int minEpisodesPerSeries, int maxEpisodesPerSeries, 
		int minLevelsPerEpisode, int maxLevelsPerEpisode, 
		List<CharacterConfig> characters, List<WeaponConfig> weapons)
	{
		// Shared by every series and episode: each episode takes the next character until the list
		// runs out, and from then on every episode gets characters[0].
		int charIndex = 0;

		// Every level shares one floor; every episode the same random victim and the special victim "1" that
		// level maps may name.
		var floor = CreateFloorConfig();
		var randomVictims = new List<VictimConfig>() { CreateVictimConfig("FakeVictim", Gender.Female) };
		var specialVictims = new List<VictimConfig>() { CreateVictimConfig("1", Gender.Male) };

		// Levels in different episodes get text assets with the same names ("0", "1", …), though
		// each call makes a separate asset.
		System.Func<string, TextAsset> createXml = (n) => {
			return new TextAsset(){ name = n };
		};
		// Unlike CreatePlaceholderPrefab, these objects are made at scene root, active and without
		// a RectTransform.
		System.Func<string, DecorationsBehaviour> createDecoPrefab = (n) => {
			return new GameObject("LevelGO_" + n).AddComponent<DecorationsBehaviour>();
		};

		return Enumerable.Range(0, numSeries).Select((si) => {
			var seriesConfig = ScriptableObject.CreateInstance<SeriesConfig>();
			seriesConfig.InternalID = "TestSeries_" + si;
			seriesConfig.Name_BabelID = "series_" + si;
			// Only the first series, first episode of each series and first level of each unlocked
			// episode start unlocked. Prices grow with the index: series 2 costs 2000, episode 3 costs
			// 1500.
			seriesConfig.Locked = si > 0;
			seriesConfig.Price = si * 1000;

			// Unity's integer Random.Range excludes its maximum, so each series gets 8 to 11
			// episodes and each episode 6 to 13 levels with the arguments CreateGameConfig passes.
			seriesConfig.Episodes = Enumerable.Range(0, UnityEngine.Random.Range(minEpisodesPerSeries, maxEpisodesPerSeries))
				.Select((ei) => {
					var episodeConfig = ScriptableObject.CreateInstance<EpisodeConfig>();
					episodeConfig.InternalID = "TestEpisode_" + si + "_" + ei;
					episodeConfig.Name_BabelID = "episode_" + si + "_" + ei;
					// Within every series, including locked ones, episode 0 is unlocked.
					episodeConfig.Locked = ei > 0;
					episodeConfig._EpisodeSelectScreenPrefab = CreateEpisodeCoverPrefab("EpisodeCover_" + si + "_" + ei);
					episodeConfig.Price = ei * 500;
					// Takes a character only while charIndex is in range, so the counter never
					// runs past the list.
					episodeConfig.DefaultCharacter = charIndex >= characters.Count ? characters[0] : characters[charIndex++];

					episodeConfig.Levels = Enumerable.Range(0, UnityEngine.Random.Range(minLevelsPerEpisode, maxLevelsPerEpisode))
						.Select((li) => {
							var levelConfig = ScriptableObject.CreateInstance<LevelConfig>();
							levelConfig.InternalID = "TestLevel_" + si + "_" + ei + "_" + li;
							levelConfig.Name_BabelID = "level_" + si + "_" + ei + "_" + li;
							levelConfig.Difficulty = LevelDifficulty.Medium;
							// Reads episodeConfig.Locked, so that flag must be set before the
							// levels are built.
							levelConfig.Locked = li > 0 || episodeConfig.Locked;
							levelConfig.Price = 0;
							levelConfig.XmlFile = createXml(li.ToString());
							levelConfig.LevelDecorationPrefab = createDecoPrefab(li.ToString());
							levelConfig.Floor = floor;

							return levelConfig;
						}).ToList();

					
					episodeConfig.DefaultBonusKillCinematics = new List<GameObject>();
					episodeConfig.RandomVictims = randomVictims;
					episodeConfig.SpecialVictims = specialVictims;
					return episodeConfig;		
				})
				.ToList();
			// Needs at least one episode; the minimum passed in is 8.
			seriesConfig.PlayCreditsEpisode = seriesConfig.Episodes[seriesConfig.Episodes.Count - 1];
			return seriesConfig;
		}).ToList();
	}

	// Placeholder art: each prefab is a blank object under one inactive root held out of every scene.
	private GameObject _prefabRoot;

	/// <summary>
	/// The root is made on first use. It is inactive, so components on its children don't wake, and
	/// it survives scene loads. Unity's == also reports a destroyed root as null, which makes a new
	/// one here.
	/// </summary>
	private GameObject CreatePlaceholderPrefab(string name)
	{
		if (_prefabRoot == null)
		{
			_prefabRoot = new GameObject("MockPrefabs");
			_prefabRoot.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(_prefabRoot);
		}
		return CreateChild(_prefabRoot.transform, name);
	}

	private static GameObject CreateChild(Transform parent, string name)
	{
		// RectTransform lets UI components such as Image and TextMeshProUGUI go on any child. With
		// worldPositionStays false the child keeps its default local position.
		var child = new GameObject(name, typeof(RectTransform));
		child.transform.SetParent(parent, false);
		return child;
	}

	private static T CreatePart<T>(Component parent, string name) where T : Component
	{
		return CreateChild(parent.transform, name).AddComponent<T>();
	}

	private static Material CreateMaterial(string name)
	{
		return new Material((Shader)null) { name = name };
	}

	public FloorConfig CreateFloorConfig()
	{
		var floor = ScriptableObject.CreateInstance<FloorConfig>();
		// One material serves all three surfaces.
		floor.TopMaterial = floor.RightEdgeMaterial = floor.BottomEdgeMaterial = CreateMaterial("Floor");
		return floor;
	}

	/// <summary>
	/// A victim with one choice of each part, all blank: a body prefab with every part and renderer (glasses and
	/// stubble hidden until added), a skin, a face without glasses or stubble, a hairstyle and a full outfit.
	/// </summary>
	public VictimConfig CreateVictimConfig(string id, Gender gender)
	{
		var config = ScriptableObject.CreateInstance<VictimConfig>();
		config.InternalID = id;
		config.Gender = gender;
		config.FinalVictimText_BabelID = "";
		// This single material is reused for skin, guts, face, hair and clothing.
		var material = CreateMaterial("Victim_" + id);
		var body = CreatePlaceholderPrefab("Victim_" + id).AddComponent<VictimSetupBehaviour>();
		body.gameObject.AddComponent<Animator>();
		body.gameObject.AddComponent<AnimationBehaviour>();
		body.gameObject.AddComponent<ShakeObject>();
		// The body scales through its own root transform.
		body.Scale = body.transform;
		var head = body.Head = CreatePart<VictimHeadBehaviour>(body, "Head");
		head.MeshRenderer = CreatePart<MeshRenderer>(head, "Skin");
		head.EyesMeshRenderer = CreatePart<MeshRenderer>(head, "Eyes");
		head.EyebrowsMeshRenderer = CreatePart<MeshRenderer>(head, "Eyebrows");
		head.MouthMeshRenderer = CreatePart<MeshRenderer>(head, "Mouth");
		head.GlassesMeshRenderer = CreatePart<MeshRenderer>(head, "Glasses");
		head.GlassesMeshFilter = head.GlassesMeshRenderer.gameObject.AddComponent<MeshFilter>();
		head.StubbleMeshRenderer = CreatePart<MeshRenderer>(head, "Stubble");
		head.GlassesMeshRenderer.gameObject.SetActive(false);
		head.StubbleMeshRenderer.gameObject.SetActive(false);
		body.Body = CreatePart<VictimBodyBehaviour>(body, "Body");
		body.Body.SkinnedMeshRenderer = CreatePart<SkinnedMeshRenderer>(body.Body, "Mesh");
		body.Body.ShirtDecalMeshRenderer = CreatePart<SkinnedMeshRenderer>(body.Body, "ShirtDecal");
		body.Hair = CreatePart<VictimHairBehaviour>(body, "Hair");
		body.Hair.MeshRenderer = CreatePart<MeshRenderer>(body.Hair, "Mesh");
		body.Hair.MeshFilter = body.Hair.MeshRenderer.gameObject.AddComponent<MeshFilter>();
		body.LeftArm = CreatePart<VictimArmBehaviour>(body, "LeftArm");
		body.LeftArm.SkinnedMeshRenderer = CreatePart<SkinnedMeshRenderer>(body.LeftArm, "Mesh");
		body.RightArm = CreatePart<VictimArmBehaviour>(body, "RightArm");
		body.RightArm.SkinnedMeshRenderer = CreatePart<SkinnedMeshRenderer>(body.RightArm, "Mesh");
		body.Legs = CreatePart<VictimLegsBehaviour>(body, "Legs");
		body.Legs.SkinnedMeshRenderer = CreatePart<SkinnedMeshRenderer>(body.Legs, "Mesh");
		config.Bodies = new List<VictimSetupBehaviour>() { body };
		config.SkinMaterials = new List<Material>() { material };
		config.GutsMaterial = material;
		var face = ScriptableObject.CreateInstance<FaceConfig>();
		// The chained assignment gives all three fields the same list instance, so adding to one
		// list changes the others too.
		face.EyeMaterials = face.EyebrowMaterials = face.Mouths = new List<Material>() { material };
		config.Faces = new List<FaceConfig>() { face };
		var hairstyle = ScriptableObject.CreateInstance<HairstyleConfig>();
		hairstyle.Meshes = new List<Mesh>() { new Mesh() { name = "Hair" } };
		hairstyle.PrimaryMaterials = hairstyle.SecondaryMaterials = new List<Material>() { material };
		config.Hairstyles = new List<HairstyleConfig>() { hairstyle };
		var cloth = ScriptableObject.CreateInstance<MaterialConfig>();
		cloth.Material = material;
		// A 1×1 texture, the smallest valid one.
		cloth.Texture = new Texture2D(1, 1);
		cloth.Color = Color.white;
		var cloths = new List<MaterialConfig>() { cloth };
		var outfit = ScriptableObject.CreateInstance<OutfitConfig>();
		// All seven outfit slots share the one cloths list instance.
		outfit.ShirtOutside = outfit.ShirtInside = outfit.UpperArm = outfit.LowerArm = cloths;
		outfit.UpperLegs = outfit.LowerLegs = outfit.Shoes = cloths;
		config.Outfits = new List<OutfitConfig>() { outfit };
		return config;
	}

	public GameObject CreateEpisodeCoverPrefab(string name)
	{
		// Hierarchy: cover > Text > Title and Subtitle, cover > Foreground, and cover >
		// LevelSelect > Frame > Button.
		var cover = CreatePlaceholderPrefab(name).AddComponent<UIEpisodeAlbumCoverItem>();
		cover._animator = cover.gameObject.AddComponent<Animator>();
		cover._text = CreateChild(cover.transform, "Text");
		cover._title = CreateChild(cover._text.transform, "Title").AddComponent<TMPro.TextMeshProUGUI>();
		cover._subtitle = CreateChild(cover._text.transform, "Subtitle").AddComponent<TMPro.TextMeshProUGUI>();
		cover._forground = CreateChild(cover.transform, "Foreground").AddComponent<UnityEngine.UI.Image>();
		// The level select button's grandparent is the part shown or hidden with level select.
		var levelSelect = CreateChild(CreateChild(cover.transform, "LevelSelect").transform, "Frame");
		cover._levelSelectButton = CreateChild(levelSelect.transform, "Button").AddComponent<UnityEngine.UI.Button>();
		return cover.gameObject;
	}

	private static PlayableDirector CreateDirector(Component parent, string name)
	{
		var director = CreatePart<PlayableDirector>(parent, name);
		// Each director gets its own new, empty TimelineAsset.
		director.playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
		return director;
	}

	/// <summary>
	/// A level kill scene: an empty timeline, a root for the character and one for the victim, and a weapon anchor.
	/// </summary>
	private GameObject CreateKillScenePrefab(string name)
	{
		var scene = CreatePlaceholderPrefab(name).AddComponent<Cinematic>();
		scene._playableDirector = CreateDirector(scene, "Timeline");
		scene._jasonRoot = CreateChild(scene.transform, "JasonRoot");
		scene._victimRoot = CreateChild(scene.transform, "VictimRoot");
		// Setting a tag throws in Unity unless "weapon" is defined in the project's tags.
		CreateChild(scene.transform, "WeaponAnchor").tag = "weapon";
		return scene.gameObject;
	}

	/// <summary>
	/// A bonus kill scene: empty idle, hit and miss timelines, a stand-in character holding a weapon anchor and a
	/// stand-in victim, both replaced when it plays.
	/// </summary>
	private GameObject CreateBonusKillPrefab(string name)
	{
		var scene = CreatePlaceholderPrefab(name).AddComponent<BonusKillCinematic>();
		scene._idle = CreateDirector(scene, "Idle");
		scene._hit = CreateDirector(scene, "Hit");
		scene._miss = CreateDirector(scene, "Miss");
		scene._animate = CreateChild(scene.transform, "Animate");
		scene._defaultJason = CreateChild(scene.transform, "Jason");
		CreateChild(scene._defaultJason.transform, "WeaponAnchor").tag = "weapon";
		// The victim sits under Animate, while the character sits directly under the scene root.
		scene._defaultVictim = CreateChild(scene._animate.transform, "Victim");
		return scene.gameObject;
	}

	public List<CharacterConfig> CreateCharacterConfigs(int numCharacters, List<WeaponConfig> weapons)
	{
		// Character i gets weapons[i] while the list lasts; after that every character gets
		// weapons[0].
		int weaponIndex = 0;
		return Enumerable.Range(0, numCharacters).Select((i) => {
			var config = ScriptableObject.CreateInstance<CharacterConfig>();
			config.Prefab = CreatePlaceholderPrefab("Character_" + i).AddComponent<CharacterBehaviour>();
			config.Prefab.CharacterAnimator = config.Prefab.gameObject.AddComponent<Animator>();
			config.Prefab.Scale = config.Prefab.WeaponParent = config.Prefab.transform;
			config.AnimatorOverrideController = new AnimatorOverrideController();
			config.InternalID = "character_" + i;
			config.Price = 0;
			config.Name_BabelID = "character_name_" + i;
			config.Locked = i > 0;
			config.DefaultWeapon = weaponIndex >= weapons.Count() ? weapons[0] : weapons[weaponIndex++];
			config.Description_BabelID = "character_description_" + i;
			return config;
		}).ToList();
	}

	public WeaponListsConfig CreateWeaponConfigs(int numTier1, int numTier2, int numTier3)
	{
		var weaponListsConfig = ScriptableObject.CreateInstance<WeaponListsConfig>();
		weaponListsConfig.Tier1 = CreateWeapons(GameState.Models.WeaponTier.Tier1, numTier1);
		weaponListsConfig.Tier2 = CreateWeapons(GameState.Models.WeaponTier.Tier2, numTier2);
		weaponListsConfig.Tier3 = CreateWeapons(GameState.Models.WeaponTier.Tier3, numTier3);
		// The last three Tier1 weapons in reverse order; with 100 that is indices 99, 98 and 97.
		// Any numTier1 below 3 throws an index error.
		weaponListsConfig.FirstWeaponDropOptions = new List<WeaponConfig>()
		{
			weaponListsConfig.Tier1[numTier1 - 1],
			weaponListsConfig.Tier1[numTier1 - 2],
			weaponListsConfig.Tier1[numTier1 - 3]
		};
		return weaponListsConfig;
	}

	public List<WeaponConfig> CreateWeapons(GameState.Models.WeaponTier tier, int numWeapons)
	{
		// One weapon object, one kill-scene list and one bonus kill are made per tier and shared
		// by every weapon of that tier.
		var weaponPrefab = CreatePlaceholderPrefab("Weapon_" + tier);
		weaponPrefab.AddComponent<MeshRenderer>();
		var killScenes = new List<GameObject>() { CreateKillScenePrefab("KillScene_" + tier) };
		var bonusKill = new BonusKillInfo() { Prefab = CreateBonusKillPrefab("BonusKill_" + tier) };
		return Enumerable.Range(0, numWeapons).Select((i) => {
			var config = ScriptableObject.CreateInstance<WeaponConfig>();
			// For example, weapon_Tier2_7. Name_BabelID below leaves out the tier, so names repeat
			// across tiers.
			config.InternalID = string.Format("weapon_{0}_{1}", tier.ToString(), i);
			// Price rises by 5 per index: weapon 10 costs 50.
			config.Price = i * 5;
			config.Name_BabelID = "weapon_" + i;
			config.Locked = true;
			config.Tier = tier;
			config.WeaponPrefab = weaponPrefab;
			config.AnimationPrefabs = killScenes;
			// A new list per weapon, but each one holds the same BonusKillInfo.
			config.BonusKillAnimations = new List<BonusKillInfo>() { bonusKill };
			return config;
		}).ToList();
	}

    public AchievementsConfig CreateAchievementConfigs(int numAchievements)
    {
        var achievementsConfig = ScriptableObject.CreateInstance<AchievementsConfig>();
        // A single achievement, ach_allweap_0.
        achievementsConfig.AllWeapons = CreateAchievementsList(1, "allweap").First();
        achievementsConfig.BloodLustRanks = CreateAchievementsList(5, "blranks");
        achievementsConfig.BodyCounts = CreateAchievementsList(5, "bodycount");
        achievementsConfig.EpisodeCompleteds = CreateAchievementsList(12, "epcomp");
        achievementsConfig.GrindSessionScores = CreateAchievementsList(5, "grindscore");
        achievementsConfig.GrindTotalScores = CreateAchievementsList(5, "grindtotal");
        achievementsConfig.WeaponCounts = CreateAchievementsList(5, "weapcount");
        // One unique achievement of each type, e.g. ach_FirstTrade_0.
        achievementsConfig.Unique = Enum.GetValues(typeof(AchievementType)).Cast<AchievementType>().Select((type) => {
            // CreateAchievementsList marks every achievement CompleteEpisode1, so the real type is
            // set afterwards.
            var achievement = CreateAchievementsList(1, type.ToString()).First();
            achievement.Type = type;
            return achievement;
        }).ToList();
        return achievementsConfig;
    }

    public List<Achievement> CreateAchievementsList(int num, string prefix)
    {
        return Enumerable.Range(0, num).Select((i) => {
            var new_achievement = ScriptableObject.CreateInstance<Achievement>();
            string id = string.Format("ach_{0}_{1}", prefix, i);
            new_achievement.AppStoreID = id;
            new_achievement.GooglePlayID = id;
            // Every list achievement has this type; callers that need another type overwrite it.
            new_achievement.Type = AchievementType.CompleteEpisode1;
            // Thresholds 1, 2, 3...: ach_bodycount_3 is won at a body count of 4.
            new_achievement.ValueInt = i + 1;

            return new_achievement;  
        }).ToList();

    }
	public LeaderboardsConfig CreateLeaderboardConfigs(int numLeaderboards)
	{
		var lbConfigs = ScriptableObject.CreateInstance<LeaderboardsConfig>();
		lbConfigs.List = Enumerable.Range(0, numLeaderboards).Select((i) => {
			var new_leaderboard = new Leaderboard();
			// IDs run ach_0, ach_1, …, and every leaderboard has type BloodlustRank.
			string id = "ach_" + i;
			new_leaderboard.AppStoreID = id;
			new_leaderboard.GooglePlayID = id;
			new_leaderboard.Type = LeaderboardType.BloodlustRank;

			return new_leaderboard;  
		}).ToList();
		return lbConfigs;
	}
}

/// <summary>
/// The mock config's level event control: it only marks its event fired, as the base does.
/// </summary>
public class MockGameEventBehaviour : GameState.GameEvents.GameEventBehaviourBase
{
}
