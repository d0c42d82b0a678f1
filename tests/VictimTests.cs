using System.Collections.Generic;
using Config;
using NUnit.Framework;
using UnityEngine;
using Victims;

public class VictimTests : GameTestBase
{
    static MaterialConfig Cloth(string name, Color color)
    {
        var m = ScriptableObject.CreateInstance<MaterialConfig>();
        m.Material = new Material((Shader)null) { name = name };
        m.Texture = new Texture2D(1, 1) { name = name };
        m.Color = color;
        return m;
    }

    static T Part<T>(Transform root, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(root);
        return go.AddComponent<T>();
    }

    /// <summary>A victim body prefab with every part and renderer its config needs.</summary>
    static VictimSetupBehaviour Body()
    {
        var root = CinematicTests.Asset("Body prefab");
        var v = root.AddComponent<VictimSetupBehaviour>();
        root.AddComponent<Animator>();
        root.AddComponent<AnimationBehaviour>();
        root.AddComponent<ShakeObject>();
        v.Scale = root.transform;
        v.Head = Part<VictimHeadBehaviour>(root.transform, "Head");
        v.Head.MeshRenderer = v.Head.gameObject.AddComponent<MeshRenderer>();
        v.Head.EyesMeshRenderer = Part<MeshRenderer>(v.Head.transform, "Eyes");
        v.Head.EyebrowsMeshRenderer = Part<MeshRenderer>(v.Head.transform, "Eyebrows");
        v.Head.MouthMeshRenderer = Part<MeshRenderer>(v.Head.transform, "Mouth");
        v.Head.GlassesMeshRenderer = Part<MeshRenderer>(v.Head.transform, "Glasses");
        v.Head.GlassesMeshFilter = v.Head.GlassesMeshRenderer.gameObject.AddComponent<MeshFilter>();
        v.Head.StubbleMeshRenderer = Part<MeshRenderer>(v.Head.transform, "Stubble");
        v.Head.GlassesMeshRenderer.gameObject.SetActive(false);
        v.Head.StubbleMeshRenderer.gameObject.SetActive(false);
        v.Body = Part<VictimBodyBehaviour>(root.transform, "Torso");
        v.Body.SkinnedMeshRenderer = v.Body.gameObject.AddComponent<SkinnedMeshRenderer>();
        v.Body.ShirtDecalMeshRenderer = Part<SkinnedMeshRenderer>(v.Body.transform, "Decal");
        v.Hair = Part<VictimHairBehaviour>(root.transform, "Hair");
        v.Hair.MeshRenderer = v.Hair.gameObject.AddComponent<MeshRenderer>();
        v.Hair.MeshFilter = v.Hair.gameObject.AddComponent<MeshFilter>();
        v.LeftArm = Part<VictimArmBehaviour>(root.transform, "LeftArm");
        v.RightArm = Part<VictimArmBehaviour>(root.transform, "RightArm");
        v.Legs = Part<VictimLegsBehaviour>(root.transform, "Legs");
        foreach (VictimPartBehaviourBase limb in new VictimPartBehaviourBase[] { v.LeftArm, v.RightArm, v.Legs })
        {
            var renderer = limb.gameObject.AddComponent<SkinnedMeshRenderer>();
            limb.GetType().GetField("SkinnedMeshRenderer").SetValue(limb, renderer);
        }
        return v;
    }

    /// <summary>
    /// A victim config with one choice for each part: dressed, in glasses, with hair; or (bare) shirtless with its
    /// guts showing clothing, barefoot and bald.
    /// </summary>
    public static VictimConfig Config(string id, Gender gender, bool bare)
    {
        var c = ScriptableObject.CreateInstance<VictimConfig>();
        c.InternalID = id;
        c.Gender = gender;
        c.FinalVictimText_BabelID = "victim_" + id;
        return Dress(c, bare);
    }

    public static VictimConfig Dress(VictimConfig c, bool bare)
    {
        c.Bodies = new List<VictimSetupBehaviour> { Body() };
        c.SkinMaterials = new List<Material> { new Material((Shader)null) { name = "Skin", color = Color.yellow } };
        c.GutsMaterial = new Material((Shader)null) { name = "Guts" };
        var outfit = ScriptableObject.CreateInstance<OutfitConfig>();
        outfit.IsShirtless = outfit.IsBarefoot = bare;
        outfit.GutsIsSkin = !bare;
        outfit.ShirtOutside = new List<MaterialConfig> { Cloth("ShirtOutside", Color.red) };
        outfit.ShirtInside = new List<MaterialConfig> { Cloth("ShirtInside", Color.blue) };
        outfit.ShirtDecals = new List<Material> { new Material((Shader)null) { name = "Decal" } };
        outfit.UpperArm = new List<MaterialConfig> { Cloth("UpperArm", Color.green) };
        outfit.LowerArm = new List<MaterialConfig> { Cloth("LowerArm", Color.green) };
        outfit.UpperLegs = new List<MaterialConfig> { Cloth("UpperLegs", Color.black) };
        outfit.LowerLegs = new List<MaterialConfig> { Cloth("LowerLegs", Color.black) };
        outfit.Shoes = new List<MaterialConfig> { Cloth("Shoes", Color.white) };
        c.Outfits = new List<OutfitConfig> { outfit };
        var face = ScriptableObject.CreateInstance<FaceConfig>();
        face.EyeMaterials = new List<Material> { new Material((Shader)null) { name = "Eyes" } };
        face.EyebrowMaterials = new List<Material> { new Material((Shader)null) { name = "Eyebrows" } };
        face.Mouths = new List<Material> { new Material((Shader)null) { name = "Mouth" } };
        face.PercentChanceGlasses = bare ? 0 : 100;
        face.GlassesMeshes = new List<Mesh> { new Mesh { name = "Glasses" } };
        face.GlassesMaterials = new List<Material> { new Material((Shader)null) { name = "Lenses" } };
        c.Faces = new List<FaceConfig> { face };
        var hair = ScriptableObject.CreateInstance<HairstyleConfig>();
        hair.Meshes = bare ? new List<Mesh>() : new List<Mesh> { new Mesh { name = "Bob" } };
        hair.PrimaryMaterials = new List<Material> { new Material((Shader)null) { name = "Blonde" } };
        hair.SecondaryMaterials = new List<Material> { new Material((Shader)null) { name = "Roots" } };
        c.Hairstyles = new List<HairstyleConfig> { hair };
        return c;
    }

    static string Names(Renderer r)
    {
        return string.Join(" ", System.Array.ConvertAll(r.sharedMaterials, m => m.name));
    }

    [Test]
    public void AVictimIsPickedDesignedAndBuiltWithTheDesignsMaterialsAndMeshes()
    {
        var random = Config("random", Gender.Female, false);
        var special = Config("7", Gender.Male, true);
        var picker = new VictimPicker();

        var design = picker.PickVictimDesign(new[] { random }, new[] { special }, null);
        Assert.That(design.Body == random.Bodies[0] && design.Gender == Gender.Female && design.FinalVictimText == "victim_random", Is.True);
        var victim = new VictimBuilder().BuildFromDesign(design, "Victim");
        Assert.That(victim.name, Is.EqualTo("Victim"));
        Assert.That(victim, Is.Not.SameAs(random.Bodies[0]));
        Assert.That(Names(victim.Body.SkinnedMeshRenderer), Is.EqualTo("ShirtOutside Skin Guts ShirtInside"));
        var shirt = victim.Body.SkinnedMeshRenderer.sharedMaterials[0];
        Assert.That(shirt.mainTexture == design.ShirtOutside.Texture && shirt.color == Color.red, Is.True);
        Assert.That(victim.Body.SkinnedMeshRenderer.sharedMaterials[2].color, Is.EqualTo(Color.yellow), "guts take the skin's look");
        Assert.That(Names(victim.Body.ShirtDecalMeshRenderer), Is.EqualTo("Decal"));
        Assert.That(Names(victim.LeftArm.SkinnedMeshRenderer) + " / " + Names(victim.RightArm.SkinnedMeshRenderer), Is.EqualTo("Skin LowerArm UpperArm Guts / Skin LowerArm UpperArm Guts"));
        Assert.That(Names(victim.Legs.SkinnedMeshRenderer), Is.EqualTo("UpperLegs Shoes LowerLegs Guts"));
        Assert.That(Names(victim.Head.MeshRenderer) + " " + Names(victim.Head.EyesMeshRenderer) + " " + Names(victim.Head.EyebrowsMeshRenderer) + " " + Names(victim.Head.MouthMeshRenderer), Is.EqualTo("Skin Eyes Eyebrows Mouth"));
        Assert.That(victim.Head.GlassesMeshFilter.mesh.name + " " + Names(victim.Head.GlassesMeshRenderer) + " " + victim.Head.GlassesMeshRenderer.gameObject.activeSelf, Is.EqualTo("Glasses Lenses True"));
        Assert.That(victim.Head.StubbleMeshRenderer.gameObject.activeSelf, Is.False);
        Assert.That(victim.Hair.MeshFilter.mesh.name + " " + Names(victim.Hair.MeshRenderer), Is.EqualTo("Bob Blonde Roots"));

        // A special victim by its ID: shirtless, the guts in the shirt's colour, barefoot and bald.
        design = picker.PickVictimDesign(new[] { random }, new[] { special }, 7);
        Assert.That(design.Gender, Is.EqualTo(Gender.Male));
        victim = new VictimBuilder().BuildFromDesign(design, null);
        Assert.That(Names(victim.Body.SkinnedMeshRenderer), Is.EqualTo("Skin Skin Guts Skin"));
        Assert.That(victim.Body.SkinnedMeshRenderer.sharedMaterials[2].color, Is.EqualTo(Color.red));
        Assert.That(victim.Body.ShirtDecalMeshRenderer.enabled, Is.False);
        Assert.That(Names(victim.Legs.SkinnedMeshRenderer), Is.EqualTo("UpperLegs Skin LowerLegs Guts"));
        Assert.That(victim.Hair.gameObject.activeSelf || victim.Head.GlassesMeshRenderer.gameObject.activeSelf, Is.False);
        Assert.Throws<System.InvalidOperationException>(() => picker.PickVictimDesign(new[] { random }, new[] { special }, 8));
    }
}
