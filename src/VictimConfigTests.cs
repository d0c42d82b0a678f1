/*
 * Builds the game config the way the program does at start and checks every victim config it
 * references for missing assets. Victim configs are gathered from each episode's random and
 * special lists and from each level's final victim, then reduced to distinct entries. Each config
 * goes through a chain of checks: top-level lists, then the body prefabs and their part renderers,
 * faces, hairstyles and outfits down to individual materials. Several parts are checked only when
 * a flag or chance makes them reachable, such as glasses, stubble, sleeves or shoes.
 */
using System.Collections.Generic;
using System.Linq;
using Config;
using NUnit.Framework;
using UnityEngine;
using Victims;
using Assert = NUnit.Framework.Assert;

public class VictimConfigTests
{
    [Test]
    [Order(13001)]
    public void VictimConfigSetupTest()
    {
        // The config the program runs with, made as the start makes it.
        GameConfig gameConfig = new MockGameConfigCreator().CreateGameConfig(1);
        List<VictimConfig> allVictimConfigs = new List<VictimConfig>();
        Assert.That(gameConfig != null);
        var allEpisodes = gameConfig.Series.SelectMany(s => s.Episodes);
        foreach (var e in allEpisodes)
        {
            // All throws if RandomVictims or SpecialVictims is itself null, so both lists must
            // exist on every episode.
            Assert.That(e.RandomVictims.All(v => v != null), "null random victim config in episode: " + e.InternalID);
            Assert.That(e.SpecialVictims.All(v => v != null), "null special victim config in episode: " + e.InternalID);
        }
        // Only levels that set a final victim contribute here.
        var finalVictimForLevels = allEpisodes
            .SelectMany(e => e.Levels)
            .Where(l => l.FinalVictim != null)
            .Select(l => l.FinalVictim)
            .ToList();
        allVictimConfigs.AddRange(allEpisodes.SelectMany(e => e.RandomVictims));
        allVictimConfigs.AddRange(allEpisodes.SelectMany(e => e.SpecialVictims));
        allVictimConfigs.AddRange(finalVictimForLevels);

        // Removes duplicates under the default equality comparer, so a config listed by several
        // episodes is checked once.
        allVictimConfigs = allVictimConfigs.Distinct().ToList();
        foreach (var vc in allVictimConfigs)
        {
            CheckTopLevel(vc);
            CheckBodies(vc.Bodies);
            CheckFaces(vc.Faces);
            CheckHairstyles(vc.Hairstyles, vc.InternalID);
            CheckOutfits(vc.Outfits);
            Assert.IsNotNull(vc.SkinMaterials);
            Assert.That(vc.SkinMaterials.Count > 0);
        }
    }

    private void CheckOutfits(IEnumerable<OutfitConfig> outfits)
    {
        foreach (var o in outfits)
        {
            CheckOutfit(o);
        }
    }

    /// <summary>
    /// The outfit's flags decide which slots must be filled. A shirtless outfit skips both shirt
    /// layers and both arm lists. A short-sleeve outfit checks the upper arm but not the lower arm.
    /// A bikini skips the upper legs, shorts skip the lower legs, and barefoot skips the shoes.
    /// </summary>
    private void CheckOutfit(OutfitConfig outfit)
    {
        if (!outfit.IsShirtless)
        {
            Assert.IsNotNull(outfit.ShirtInside, "shirt inside: " + outfit.name);
            CheckMaterials(outfit.ShirtInside);
            Assert.IsNotNull(outfit.ShirtOutside, "shirt outside: " + outfit.name);
            CheckMaterials(outfit.ShirtOutside);
        }

        if (!outfit.IsShirtless && !outfit.IsSleeveless)
        {
            CheckMaterials(outfit.UpperArm);
        }

        // The lower arm is needed only when the outfit has full sleeves, meaning it is not
        // short-sleeved, not sleeveless and not shirtless.
        if (!outfit.IsShortSleeve && !outfit.IsSleeveless && !outfit.IsShirtless)
        {
            CheckMaterials(outfit.LowerArm);
        }

        if (!outfit.IsBikini)
        {
            CheckMaterials(outfit.UpperLegs);
        }

        if (!outfit.IsShorts)
        {
            CheckMaterials(outfit.LowerLegs);
        }

        if (!outfit.IsBarefoot)
        {
            CheckMaterials(outfit.Shoes);
        }
    }

    /// <summary>
    /// Iterating throws if the list is null, so every list that reaches here must exist even when
    /// it is empty.
    /// </summary>
    private void CheckMaterials(IEnumerable<MaterialConfig> materials)
    {
        foreach (var m in materials)
        {
            CheckMaterial(m);
        }
    }

    private void CheckMaterial(MaterialConfig m)
    {
        Assert.IsNotNull(m.Material, "MaterialConfig material: " + m.name);
        Assert.IsNotNull(m.Texture, "MaterialConfig texture : " + m.name);
    }

    /// <summary>
    /// A hairstyle is skipped only when all three lists are null, empty or start with a null entry.
    /// Otherwise all three must be complete. For example, empty Meshes with one primary material
    /// and one secondary material is not skipped, and it then fails on the Meshes count.
    /// </summary>
    private void CheckHairstyles(IEnumerable<HairstyleConfig> hairstyles, string victimID)
    {
        foreach (var h in hairstyles)
        {
            if (h.Meshes == null || h.Meshes.Count == 0 || h.Meshes[0] == null)
            {
                if (h.PrimaryMaterials == null || h.PrimaryMaterials.Count == 0 || h.PrimaryMaterials[0] == null)
                {
                    if (h.SecondaryMaterials == null || h.SecondaryMaterials.Count == 0 || h.SecondaryMaterials[0] == null)
                    {
                        continue;
                    }
                }
            }

            Assert.IsNotNull(h.Meshes);
            Assert.That(h.Meshes.Count > 0);
            Assert.That(h.Meshes.All(m => m != null), "hair meshes: " + h.name + " in victim ID: " + victimID);
            Assert.IsNotNull(h.PrimaryMaterials);
            Assert.That(h.PrimaryMaterials.Count > 0);
            Assert.That(h.PrimaryMaterials.All(m => m != null), "hair primary material : " + h.name + " in victim ID: " + victimID);
            Assert.IsNotNull(h.SecondaryMaterials);
            Assert.That(h.SecondaryMaterials.Count > 0);
            Assert.That(h.SecondaryMaterials.All(m => m != null), "hair secondary material : " + h.name + " in victim ID: " + victimID);
        }
    }

    /// <summary>
    /// Eyes, eyebrows and mouths are required on every face. Glasses meshes and materials are
    /// checked only when PercentChanceGlasses is above zero, and stubble only when
    /// PercentChanceStubble is above zero.
    /// </summary>
    private void CheckFaces(IEnumerable<FaceConfig> faces)
    {
        foreach (var f in faces)
        {
            Assert.IsNotNull(f.EyeMaterials);
            Assert.That(f.EyeMaterials.Count > 0);
            Assert.That(f.EyeMaterials.All(m => m != null), "face eye material : " + f.name);
            Assert.IsNotNull(f.EyebrowMaterials);
            Assert.That(f.EyebrowMaterials.Count > 0);
            Assert.That(f.EyebrowMaterials.All(m => m != null), "face eyebrow material : " + f.name);
            if (f.PercentChanceGlasses > 0)
            {
                Assert.IsNotNull(f.GlassesMeshes);
                Assert.That(f.GlassesMeshes.Count > 0);
                Assert.That(f.GlassesMeshes.All(m => m != null), "face glasses mesh : " + f.name);
                Assert.IsNotNull(f.GlassesMaterials);
                Assert.That(f.GlassesMaterials.Count > 0);
                Assert.That(f.GlassesMaterials.All(m => m != null), "face glasses material : " + f.name);
            }

            Assert.IsNotNull(f.Mouths);
            Assert.That(f.Mouths.Count > 0);
            Assert.That(f.Mouths.All(m => m != null), "face mouths: " + f.name);
            if (f.PercentChanceStubble > 0)
            {
                Assert.IsNotNull(f.StubbleMaterials);
                Assert.That(f.StubbleMaterials.Count > 0);
                Assert.That(f.StubbleMaterials.All(m => m != null), "face stubble: " + f.name);
            }
        }
    }

    /// <summary>
    /// Each body prefab must link all six part behaviours, and each part must then have its own
    /// renderers.
    /// </summary>
    private void CheckBodies(IEnumerable<VictimSetupBehaviour> bodies)
    {
        foreach (var b in bodies)
        {
            Assert.IsNotNull(b.Head);
            Assert.IsNotNull(b.Body);
            Assert.IsNotNull(b.Hair);
            Assert.IsNotNull(b.LeftArm);
            Assert.IsNotNull(b.RightArm);
            Assert.IsNotNull(b.Legs);
            CheckHead(b.Head);
            CheckBody(b.Body);
            CheckHair(b.Hair);
            CheckArm(b.LeftArm);
            CheckArm(b.RightArm);
            CheckLegs(b.Legs);
        }
    }
    

    private void CheckLegs(VictimLegsBehaviour legs)
    {
        Assert.IsNotNull(legs.SkinnedMeshRenderer, "legs mesh: " + legs.name);
    }

    private void CheckArm(VictimArmBehaviour arm)
    {
        Assert.IsNotNull(arm.SkinnedMeshRenderer, "arm mesh: " + arm.name);
    }

    private void CheckHair(VictimHairBehaviour hair)
    {
        Assert.IsNotNull(hair.MeshRenderer, "hair mesh: " + hair.name);
        Assert.IsNotNull(hair.MeshFilter, "hair mesh filter: " + hair.name);
    }

    private void CheckBody(VictimBodyBehaviour body)
    {
        Assert.IsNotNull(body.SkinnedMeshRenderer, "body mesh renderer: " + body.name);
        Assert.IsNotNull(body.ShirtDecalMeshRenderer, "body decal mesh renderer: " + body.name);
    }

    /// <summary>
    /// The glasses and stubble renderers are required even on faces that never use them, because
    /// the head toggles those objects rather than creating them.
    /// </summary>
    private void CheckHead(VictimHeadBehaviour head)
    {
        Assert.IsNotNull(head.MeshRenderer, "hair mesh renderer: " + head.name);
        Assert.IsNotNull(head.EyesMeshRenderer, "eyes mesh renderer: " + head.name);
        Assert.IsNotNull(head.EyebrowsMeshRenderer, "eyebrows mesh renderer: " + head.name);
        Assert.IsNotNull(head.MouthMeshRenderer, "mouth mesh renderer: " + head.name);
        Assert.IsNotNull(head.GlassesMeshRenderer, "glasses mesh renderer: " + head.name);
        Assert.IsNotNull(head.GlassesMeshFilter, "glasses mesh filter: " + head.name);
        Assert.IsNotNull(head.StubbleMeshRenderer, "stubble mesh renderer: " + head.name);
    }

    /// <summary>
    /// Every list must be non-null and non-empty; an empty list here would leave nothing to pick
    /// from.
    /// </summary>
    private void CheckTopLevel(VictimConfig vc)
    {
        Assert.IsNotNull(vc.Bodies);
        Assert.That(vc.Bodies.Count > 0);
        Assert.IsNotNull(vc.Faces);
        Assert.That(vc.Faces.Count > 0);
        Assert.IsNotNull(vc.GutsMaterial);
        Assert.IsNotNull(vc.Hairstyles);
        Assert.That(vc.Hairstyles.Count > 0);
        Assert.IsNotNull(vc.Outfits);
        Assert.That(vc.Outfits.Count > 0);
        Assert.IsNotNull(vc.SkinMaterials);
        Assert.That(vc.SkinMaterials.Count > 0);
    }
}
