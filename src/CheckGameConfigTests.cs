/*
 * Checks a game configuration built by MockGameConfigCreator by walking it from the top down: the
 * game, its series, episodes and levels, then victims, characters, weapons, loot and the daily
 * settings. The tests share state through instance fields. The first test creates gameConfig, and
 * later tests flatten the series, episode and level lists into arrays that the tests after them
 * read. This chain relies on NUnit running the tests in ascending Order on one fixture instance,
 * so a later test run alone, or after an earlier test failed, finds those fields null.
 */
using System;
using System.Linq;
using Config;
using NUnit.Framework;
using UnityEngine;
using Victims;
using Object = UnityEngine.Object;

public class CheckGameConfigTests
{
  /// <summary>
  /// Game_HasSeriesTest fills allSeries for every series, episode and level check.
  /// </summary>
  GameConfig gameConfig;
  SeriesConfig[] allSeries;
  /// <summary>
  /// Filled by Series_HasEpisodesTest (Order 120) with the episodes of every series, flattened in
  /// series order.
  /// </summary>
  EpisodeConfig[] allEpisodes;
  /// <summary>
  /// Filled by Episodes_HaveLevelsTest (Order 220) with the levels of every episode of every
  /// series.
  /// </summary>
  LevelConfig[] allLevels;

  [Test, Order(1)]
  public void Game_ConfigExistTest()
  {
    // The config the program runs with, made as the start makes it.
    gameConfig = new MockGameConfigCreator().CreateGameConfig(1);
    Assert.That(gameConfig != null);
  }

  [Test, Order(10)]
  public void Game_ConfigTest()
  {
    // Each Assert.That throws on false, so the first failed check ends the test and the checks
    // below it are not run.
    Assert.That(!string.IsNullOrEmpty(gameConfig.SaveGameFilename));
    Assert.That(gameConfig.StandaloneDefaultSettings != null);
    Assert.That(gameConfig.Loot != null);
    Assert.That(gameConfig.Daily != null);
    Assert.That(gameConfig.Store != null);
    Assert.That(gameConfig.Achievements != null);
    Assert.That(gameConfig.Leaderboards != null);
    Assert.That(gameConfig.FinalKillConfig != null);
    Assert.That(gameConfig.WeaponList != null);
    Assert.That(gameConfig.Characters != null);
    Assert.That(gameConfig.StartingWeapon != null);
    Assert.That(gameConfig.UnarmedWeapon != null);
    Assert.That(!string.IsNullOrEmpty(gameConfig.FemaleDefaultFinalVictimText));
    Assert.That(!string.IsNullOrEmpty(gameConfig.MaleDefaultFinalVictimText));
  }

  [Test, Order(20)]
  public void Game_HasSeriesTest()
  {
    Assert.That(gameConfig.Series != null);
    Assert.That(gameConfig.Series.Count > 0);
    Assert.That(gameConfig.Series.All(s => s != null));
    allSeries = gameConfig.Series.ToArray();
  }

  [Test, Order(100)]
  public void Series_ConfigTest()
  {
    Assert.That(allSeries.All(s => !string.IsNullOrEmpty(s.InternalID)));
    Assert.That(allSeries.All(s => !string.IsNullOrEmpty(s.Name_BabelID)));
  }

  [Test, Order(110)]
  public void Series_IdsAreUniqueTest()
  {
    // Grouping by ID leaves one group per distinct ID; IDs "a", "b", "a" give group "a" with count
    // 2, so All fails.
    Assert.That(allSeries.GroupBy(s => s.InternalID).All(g => g.Count() == 1));
  }

  [Test, Order(120)]
  public void Series_HasEpisodesTest()
  {
    foreach (var s in allSeries)
    {
      Assert.That(s.Episodes != null);
      Assert.That(s.Episodes.Count > 0);
      Assert.That(s.Episodes.All(c => c != null));
    }
    // Flattened only after every series passed the checks above, so no null episode list reaches
    // SelectMany.
    allEpisodes = allSeries.SelectMany(s => s.Episodes).ToArray();
  }

  [Test, Order(200)]
  public void Episodes_ConfigTest()
  {
    Assert.That(allEpisodes.All(e => !string.IsNullOrEmpty(e.InternalID)));
    Assert.That(allEpisodes.All(e => !string.IsNullOrEmpty(e.Name_BabelID)));
    // RandomVictims must exist and be non-empty for every episode, while SpecialVictims may be
    // null (see AllSpecialVictims).
    Assert.That(allEpisodes.All(e => e.DefaultCharacter != null));
    Assert.That(allEpisodes.All(e => e.RandomVictims != null));
    Assert.That(allEpisodes.All(e => e.RandomVictims.Count > 0));
  }

  [Test, Order(210)]
  public void Episodes_IdsAreUniqueTest()
  {
    Assert.That(allEpisodes.GroupBy(e => e.InternalID).All(g => g.Count() == 1));
  }

  [Test, Order(220)]
  public void Episodes_HaveLevelsTest()
  {
    Assert.That(allEpisodes.All(e => e.Levels != null));
    Assert.That(allEpisodes.All(e => e.Levels.Count > 0));
    Assert.That(allEpisodes.All(e => e.Levels.All(l => l != null)));
    // Built from allSeries rather than allEpisodes, but it yields the same levels in series,
    // episode, level order.
    allLevels = allSeries
    .SelectMany(s => s.Episodes)
    .SelectMany(e => e.Levels)
    .ToArray();
  }

  [Test, Order(300)]
  public void Levels_ConfigTest()
  {
    Assert.That(allLevels.All(l => l.LevelDecorationPrefab != null));
    Assert.That(allLevels.All(l => l.XmlFile != null));
    Assert.That(allLevels.All(l => !string.IsNullOrEmpty(l.InternalID)));
    Assert.That(allLevels.All(l => !string.IsNullOrEmpty(l.Name_BabelID)));
    Assert.That(allLevels.All(l => l.Floor != null));

  }

  [Test, Order(410)]
  public void Levels_IdsAreUniqueTest()
  {
    // Level IDs must be unique across the whole game, not only within one episode.
    var allLevelIds = allLevels.Select(l => l.InternalID).ToArray();
    // Only groups with more than one entry are kept, so an empty result means no duplicate ID.
    var nonUnique = allLevelIds
    .GroupBy(l => l)
    .Where(g => g.Count() > 1)
    .ToArray();

    Assert.That(nonUnique.Length == 0);
  }

  [Test, Order(1010)]
  public void SpecialVictims_ConfigTest()
  {
    // Runs TestSpecialVictimConfig on each distinct special victim, which checks it as non-generic
    // and so also requires an integer InternalID.
    AllSpecialVictims().ForEach(TestSpecialVictimConfig);
  }

  [Test, Order(1010)]
  public void GenericVictims_ConfigTest()
  {
    // Random victims of all episodes plus those of the daily config. Nulls are asserted before
    // Distinct, which would otherwise merge several nulls into one.
    var generic = allEpisodes.SelectMany(e => e.RandomVictims).Concat(gameConfig.Daily.RandomVictims).ToList();
    Assert.That(generic.All(v => v != null));
    // Distinct with the default equality comparer, so a victim config that several episodes share
    // is checked once.
    generic.Distinct().ToList().ForEach(TestGenericVictimConfig);
  }

  /// <summary>
  /// Special victims of the episodes and the daily levels; an episode may have none.
  /// </summary>
  System.Collections.Generic.List<VictimConfig> AllSpecialVictims()
  {
    // Episodes whose SpecialVictims is null are skipped instead of failing.
    var special = allEpisodes.Where(e => e.SpecialVictims != null).SelectMany(e => e.SpecialVictims);
    if (gameConfig.Daily.SpecialVictims != null)
      special = special.Concat(gameConfig.Daily.SpecialVictims);
    var list = special.ToList();
    Assert.That(list.All(v => v != null));
    // Duplicate entries are removed here, so SpecialVictims_IdsAreUniqueTest fails only when
    // different configs share an ID.
    return list.Distinct().ToList();
  }

  void TestSpecialVictimConfig(VictimConfig vc)
  {
    TestVictimConfig(vc, false);
  }

  void TestGenericVictimConfig(VictimConfig vc)
  {
    TestVictimConfig(vc, true);
  }

  void TestVictimConfig(VictimConfig vc, bool isGeneric)
  {
    // Only special victims need a numeric ID: "42" passes, "bob" fails; generic victims skip this
    // check.
    if (!isGeneric)
      Assert.That(int.TryParse(vc.InternalID, out _), "Victim config does not have an integer InternalID: " + vc.InternalID);
    Assert.That(vc.Bodies != null);
    Assert.That(vc.Bodies.Count > 0);

    // Every body prefab must pass the part and renderer checks in TestVictimBodySetup.
    vc.Bodies.ForEach(TestVictimBodySetup);

    Assert.That(vc.Faces != null);
    Assert.That(vc.Faces.Count > 0);
    Assert.That(vc.Faces.All(f => f.EyebrowMaterials != null));
    Assert.That(vc.Faces.All(f => f.EyebrowMaterials.Count > 0));
    Assert.That(vc.Faces.All(f => f.EyeMaterials != null));
    Assert.That(vc.Faces.All(f => f.EyeMaterials.Count > 0));
    foreach (var fc in vc.Faces)
    {
      // Glasses assets are required only when a face can roll glasses; a chance of 0 or less needs
      // none.
      if (fc.PercentChanceGlasses > 0)
      {
        Assert.That(fc.GlassesMaterials != null);
        Assert.That(fc.GlassesMaterials.Count > 0);
        Assert.That(fc.GlassesMeshes != null);
        Assert.That(fc.GlassesMeshes.Count > 0);
      }

      if (fc.PercentChanceStubble > 0)
      {
        Assert.That(fc.StubbleMaterials != null);
        Assert.That(fc.StubbleMaterials.Count > 0);
      }
    }
    Assert.That(vc.Faces.All(f => f.Mouths != null));
    Assert.That(vc.Faces.All(f => f.Mouths.Count > 0));

    Assert.That(vc.GutsMaterial != null);

    Assert.That(vc.Hairstyles != null);
    Assert.That(vc.Hairstyles.Count > 0);
    // Each hairstyle needs at least one mesh, primary material and secondary material, with no
    // null entries in any of them.
    Assert.That(vc.Hairstyles.All(h => h.Meshes.All(m => m != null)));
    Assert.That(vc.Hairstyles.All(h => h.Meshes.Count > 0));
    Assert.That(vc.Hairstyles.All(h => h.PrimaryMaterials.All(m => m != null)));
    Assert.That(vc.Hairstyles.All(h => h.PrimaryMaterials.Count > 0));
    Assert.That(vc.Hairstyles.All(h => h.SecondaryMaterials.All(m => m != null)));
    Assert.That(vc.Hairstyles.All(h => h.SecondaryMaterials.Count > 0));

    Assert.That(vc.Outfits != null);
    Assert.That(vc.Outfits.Count > 0);

    // Sleeve flags relax the arm checks. A short-sleeve outfit still needs upper arms, and a
    // sleeveless one needs neither upper nor lower arms.
    Assert.That(vc.Outfits.Where(o => !o.IsSleeveless && !o.IsShortSleeve).All(o => o.LowerArm != null));
    Assert.That(vc.Outfits.Where(o => !o.IsSleeveless && !o.IsShortSleeve).All(o => o.LowerArm.Count > 0));
    Assert.That(vc.Outfits.Where(o => !o.IsSleeveless).All(o => o.UpperArm != null));
    Assert.That(vc.Outfits.Where(o => !o.IsSleeveless).All(o => o.UpperArm.Count > 0));
    Assert.That(vc.Outfits.Where(o => !o.IsBikini).All(o => o.UpperLegs != null));
    Assert.That(vc.Outfits.Where(o => !o.IsBikini).All(o => o.UpperLegs.Count > 0));
    Assert.That(vc.Outfits.Where(o => !o.GutsIsSkin).All(o => o.ShirtOutside != null));
    Assert.That(vc.Outfits.Where(o => !o.GutsIsSkin).All(o => o.ShirtOutside.Count > 0));
    Assert.That(vc.Outfits.Where(o => !o.IsShorts).All(o => o.LowerLegs != null));
    Assert.That(vc.Outfits.Where(o => !o.IsShorts).All(o => o.LowerLegs.Count > 0));
    Assert.That(vc.Outfits.All(o => o.UpperLegs != null));
    Assert.That(vc.Outfits.All(o => o.UpperLegs.Count > 0));
    Assert.That(vc.Outfits.Where(o => !o.IsShirtless).All(o => o.ShirtInside != null));
    Assert.That(vc.Outfits.Where(o => !o.IsShirtless).All(o => o.ShirtInside.Count > 0));
    Assert.That(vc.Outfits.Where(o => !o.IsShirtless).All(o => o.ShirtOutside != null));
    Assert.That(vc.Outfits.Where(o => !o.IsShirtless).All(o => o.ShirtOutside.Count > 0));
    Assert.That(vc.Outfits.Where(o => !o.IsBarefoot).All(o => o.Shoes != null));
    Assert.That(vc.Outfits.Where(o => !o.IsBarefoot).All(o => o.Shoes.Count > 0));

    Assert.That(vc.SkinMaterials != null);
    Assert.That(vc.SkinMaterials.Count > 0);
  }

  void TestVictimBodySetup(VictimSetupBehaviour b)
  {
    // The parts are asserted before their renderers are read, so a missing part shows as a failed
    // assertion rather than a NullReferenceException.
    Assert.That(b.Body != null);
    Assert.That(b.Head != null);
    Assert.That(b.Hair != null);
    Assert.That(b.LeftArm != null);
    Assert.That(b.RightArm != null);
    Assert.That(b.Legs != null);
    Assert.That(b.Body.SkinnedMeshRenderer != null);
    Assert.That(b.Body.ShirtDecalMeshRenderer != null);
    Assert.That(b.Head.MeshRenderer != null);
    Assert.That(b.Head.EyesMeshRenderer != null);
    Assert.That(b.Head.EyebrowsMeshRenderer != null);
    Assert.That(b.Head.MouthMeshRenderer != null);
    Assert.That(b.Head.GlassesMeshRenderer != null);
    Assert.That(b.Head.GlassesMeshFilter != null);
    Assert.That(b.Head.StubbleMeshRenderer != null);
    Assert.That(b.Hair.MeshFilter != null);
    Assert.That(b.Hair.MeshRenderer != null);
    Assert.That(b.LeftArm.SkinnedMeshRenderer != null);
    Assert.That(b.RightArm.SkinnedMeshRenderer != null);
    Assert.That(b.Legs.SkinnedMeshRenderer != null);
  }

  [Test, Order(1020)]
  public void SpecialVictims_IdsAreUniqueTest()
  {
    // IDs must be unique across the special victims of all episodes and the daily config together.
    Assert.That(AllSpecialVictims().GroupBy(v => v.InternalID).All(g => g.Count() == 1));
  }

  [Test, Order(2000)]
  public void Characters_ConfigTest()
  {
    // Characters itself was already asserted non-null in Game_ConfigTest (Order 10).
    Assert.That(gameConfig.Characters.Count > 0);
    Assert.That(gameConfig.Characters.All(c => c != null));
    Assert.That(gameConfig.Characters.All(c => !string.IsNullOrEmpty(c.InternalID)));
    Assert.That(gameConfig.Characters.All(c => !string.IsNullOrEmpty(c.Name_BabelID)));
    Assert.That(gameConfig.Characters.All(c => c.DefaultWeapon != null));
    Assert.That(gameConfig.Characters.All(c => c.Prefab != null));
  }

  [Test, Order(2010)]
  public void Characters_IdsAreUniqueTest()
  {
    Assert.That(gameConfig.Characters.GroupBy(c => c.InternalID).All(g => g.Count() == 1));
  }

  [Test, Order(2020)]
  public void Weapons_ConfigTest()
  {
    var allWeapons = gameConfig.WeaponList.AllWeapons;
    Assert.That(allWeapons.Length > 0);
    Assert.That(allWeapons.All(w => w != null));
    Assert.That(allWeapons.All(w => !string.IsNullOrEmpty(w.InternalID)));
    Assert.That(allWeapons.All(w => !string.IsNullOrEmpty(w.Name_BabelID)));
    // The starting and unarmed weapons must both be entries of AllWeapons, compared with the
    // array's default equality.
    Assert.That(allWeapons.Contains(gameConfig.StartingWeapon));
    Assert.That(allWeapons.Contains(gameConfig.UnarmedWeapon));
    // Every weapon but the bare hands has a model, and each has its kill scenes.
    Assert.That(allWeapons.Where(w => w != gameConfig.UnarmedWeapon).All(w => w.WeaponPrefab != null));
    // The && chain stops at a null AnimationPrefabs list, so that weapon fails the check instead
    // of throwing.
    Assert.That(allWeapons.All(w => w.AnimationPrefabs != null && w.AnimationPrefabs.Count > 0 && w.AnimationPrefabs.All(a => a != null)));
  }

  [Test, Order(2030)]
  public void Weapons_IdsAreUniqueTest()
  {
    Assert.That(gameConfig.WeaponList.AllWeapons.GroupBy(w => w.InternalID).All(g => g.Count() == 1));
  }

  [Test, Order(2040)]
  public void Loot_ConfigTest()
  {
    var loot = gameConfig.Loot;
    Assert.That(loot.LootUnlockAmount > 0);
    Assert.That(loot.LootDropSize > 0);
    Assert.That(loot.DailyLootDropSize > 0);
    // Percent chances must lie in 0 to 100 inclusive: 0 and 100 pass, while 101 or -1 fail.
    Assert.That(loot.PercentChanceTier2Drop >= 0 && loot.PercentChanceTier2Drop <= 100);
    Assert.That(loot.PercentChanceTier3Drop >= 0 && loot.PercentChanceTier3Drop <= 100);
    Assert.That(loot.TradePercentChanceOfTier3 >= 0 && loot.TradePercentChanceOfTier3 <= 100);
  }

  [Test, Order(2040)]
  public void DailyDeath_ConfigTest()
  {
    var daily = gameConfig.Daily;
    // The daily config needs a positive streak length and at least one level file, and none of
    // those files may be null.
    Assert.That(daily.StreakLength > 0);
    Assert.That(daily.LevelDecorationPrefab != null);
    Assert.That(daily.Floor != null);
    Assert.That(daily.RandomVictims != null);
    Assert.That(daily.RandomVictims.Count > 0);
    Assert.That(daily.DailyLevelXmlFiles != null);
    Assert.That(daily.DailyLevelXmlFiles.Count > 0);
    Assert.That(daily.DailyLevelXmlFiles.All(x => x != null));
  }
}
