using System.Linq;
using System.Collections.Generic;
using Config;
using NUnit.Framework;
using UnityEngine;
using Victims;

public class VictimTests : GameTestBase
{
    static Material M(string name)
    {
        return new Material((Shader)null) { name = name };
    }

    static List<T> L<T>(params T[] items)
    {
        return new List<T>(items);
    }

    static List<MaterialConfig> Cloth(string name, Color color)
    {
        var m = ScriptableObject.CreateInstance<MaterialConfig>();
        m.Material = M(name);
        m.Texture = new Texture2D(1, 1) { name = name };
        m.Color = color;
        return L(m);
    }

    /// <summary>A victim body prefab with every part and renderer its config needs.</summary>
    static VictimSetupBehaviour Body()
    {
        var v = CinematicTests.Asset("Body prefab").AddComponent<VictimSetupBehaviour>();
        v.gameObject.AddComponent<Animator>();
        v.gameObject.AddComponent<AnimationBehaviour>();
        v.gameObject.AddComponent<ShakeObject>();
        v.Scale = v.transform;
        Stage.Fill(v, 2);
        v.Head.GlassesMeshRenderer.gameObject.SetActive(false);
        v.Head.StubbleMeshRenderer.gameObject.SetActive(false);
        return v;
    }

    /// <summary>
    /// A victim config with one choice for each part: dressed, in glasses, with hair; or (bare) shirtless with its
    /// guts showing clothing, barefoot and bald.
    /// </summary>
    static VictimConfig Config(string id, Gender gender, bool bare)
    {
        var c = ScriptableObject.CreateInstance<VictimConfig>();
        c.InternalID = id;
        c.Gender = gender;
        c.FinalVictimText_BabelID = "victim_" + id;
        c.Bodies = L(Body());
        c.SkinMaterials = L(new Material((Shader)null) { name = "Skin", color = Color.yellow });
        c.GutsMaterial = M("Guts");
        var o = ScriptableObject.CreateInstance<OutfitConfig>();
        o.IsShirtless = o.IsBarefoot = bare;
        o.GutsIsSkin = !bare;
        o.ShirtOutside = Cloth("ShirtOutside", Color.red);
        o.ShirtInside = Cloth("ShirtInside", Color.blue);
        o.ShirtDecals = L(M("Decal"));
        o.UpperArm = Cloth("UpperArm", Color.green);
        o.LowerArm = Cloth("LowerArm", Color.green);
        o.UpperLegs = Cloth("UpperLegs", Color.black);
        o.LowerLegs = Cloth("LowerLegs", Color.black);
        o.Shoes = Cloth("Shoes", Color.white);
        c.Outfits = L(o);
        var f = ScriptableObject.CreateInstance<FaceConfig>();
        f.EyeMaterials = L(M("Eyes"));
        f.EyebrowMaterials = L(M("Eyebrows"));
        f.Mouths = L(M("Mouth"));
        f.PercentChanceGlasses = bare ? 0 : 100;
        f.GlassesMeshes = L(new Mesh { name = "Glasses" });
        f.GlassesMaterials = L(M("Lenses"));
        c.Faces = L(f);
        var h = ScriptableObject.CreateInstance<HairstyleConfig>();
        h.Meshes = bare ? L<Mesh>() : L(new Mesh { name = "Bob" });
        h.PrimaryMaterials = L(M("Blonde"));
        h.SecondaryMaterials = L(M("Roots"));
        c.Hairstyles = L(h);
        return c;
    }

    /// <summary>
    /// The built look: each shown renderer's materials (by name), part by part, a hidden part as "-"; the meshes set;
    /// the colours of the shirt and the guts.
    /// </summary>
    static string Look(VictimSetupBehaviour v)
    {
        var body = v.Body.SkinnedMeshRenderer.sharedMaterials;
        return string.Join(" / ", v.GetComponentsInChildren<Renderer>(true).Select(r =>
            !r.gameObject.activeInHierarchy || !r.enabled ? "-" : string.Join(" ", r.sharedMaterials.Select(m => m.name))))
            + " / " + string.Join(" ", v.GetComponentsInChildren<MeshFilter>(true).Where(f => f.mesh != null).Select(f => f.mesh.name))
            + " / " + body[0].color + " " + body[2].color;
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
        Assert.That(victim.name == "Victim" && victim != random.Bodies[0], Is.True);
        Assert.That(victim.Body.SkinnedMeshRenderer.sharedMaterials[0].mainTexture, Is.SameAs(design.ShirtOutside.Texture));
        // Order of the parts: head (skin, eyes, eyebrows, mouth, glasses, stubble), body (and decal), hair, arms, legs.
        Assert.That(Look(victim), Is.EqualTo("Skin / Eyes / Eyebrows / Mouth / Lenses / - / ShirtOutside Skin Guts ShirtInside / Decal"
            + " / Blonde Roots / Skin LowerArm UpperArm Guts / Skin LowerArm UpperArm Guts / UpperLegs Shoes LowerLegs Guts / Glasses Bob / "
            + Color.red + " " + Color.yellow));

        // A special victim by its ID: shirtless (bare arms), the guts in the shirt's colour, barefoot, bald, no glasses.
        design = picker.PickVictimDesign(new[] { random }, new[] { special }, 7);
        Assert.That(design.Gender, Is.EqualTo(Gender.Male));
        Assert.That(Look(new VictimBuilder().BuildFromDesign(design, null)), Is.EqualTo("Skin / Eyes / Eyebrows / Mouth / - / - / Skin Skin Guts Skin / -"
            + " / - / Skin Skin Skin Guts / Skin Skin Skin Guts / UpperLegs Skin LowerLegs Guts /  / "
            + Color.yellow + " " + Color.red));
        Assert.Throws<System.InvalidOperationException>(() => picker.PickVictimDesign(new[] { random }, new[] { special }, 8));
    }
}
