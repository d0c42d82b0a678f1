/*
 * Builds a victim from a VictimDesign by cloning the design's body prefab and then giving the
 * body, arms, legs, head and hair their materials. Each part follows the same order: Setup, then
 * one AddMaterial per slot, then ApplyMaterials. Clothing and guts materials are new copies made
 * by Tinted, so each victim owns its tinted materials and the shared assets are left alone. The
 * skin and the design's face and hair materials are used as they are.
 */
using Config;
using UnityEngine;

namespace Victims
{
    /// <summary>
    /// Makes a victim from a design: a copy of the design's body prefab whose parts get the
    /// design's meshes and materials. Clothing is drawn with the config's material, texture and
    /// tint; a bare part shows the skin.
    /// </summary>
    public class VictimBuilder
    {
        public VictimSetupBehaviour BuildFromDesign(VictimDesign design, string name)
        {
            VictimSetupBehaviour victim = Object.Instantiate(design.Body);
            // When name is null, the clone keeps the name Unity gives it, the prefab's name with
            // "(Clone)" appended.
            if (name != null)
            {
                victim.gameObject.name = name;
            }

            Material skin = design.Skin;
            // A shirtless outfit shows the skin without reading ShirtOutside. The guts below still
            // read design.ShirtOutside whenever GutsIsSkin is false.
            Material shirtOutside = design.Outfit.IsShirtless ? skin : Clothing(design.ShirtOutside, skin);
            // The guts take the look of the skin or of the shirt outside, per the outfit.
            Material guts = design.Outfit.GutsIsSkin
                ? Tinted(design.Guts, skin.mainTexture, skin.color)
                : Tinted(design.Guts, design.ShirtOutside.Texture, design.ShirtOutside.Color);

            var body = victim.Body;
            body.Setup();
            body.AddMaterial(VictimMaterialType.ShirtOutside, shirtOutside);
            body.AddMaterial(VictimMaterialType.Skin, skin);
            body.AddMaterial(VictimMaterialType.Guts, guts);
            body.AddMaterial(VictimMaterialType.ShirtInside, Clothing(design.ShirtInside, skin));
            // Without a decal, the body gets no ShirtDecal slot at all.
            if (design.ShirtDecal != null)
            {
                body.AddMaterial(VictimMaterialType.ShirtDecal, design.ShirtDecal);
            }
            body.ApplyMaterials();

            // Made once outside the loop, so both arms share the same two tinted copies.
            Material upperArm = Clothing(design.UpperArm, skin);
            Material lowerArm = Clothing(design.LowerArm, skin);
            foreach (var arm in new[] { victim.LeftArm, victim.RightArm })
            {
                arm.Setup();
                arm.AddMaterial(VictimMaterialType.Skin, skin);
                arm.AddMaterial(VictimMaterialType.LowerArm, lowerArm);
                arm.AddMaterial(VictimMaterialType.UpperArm, upperArm);
                arm.AddMaterial(VictimMaterialType.Guts, guts);
                arm.ApplyMaterials();
            }

            var legs = victim.Legs;
            legs.Setup();
            legs.AddMaterial(VictimMaterialType.UpperLegs, Clothing(design.UpperLegs, skin));
            legs.AddMaterial(VictimMaterialType.Shoes, Clothing(design.Shoes, skin));
            legs.AddMaterial(VictimMaterialType.LowerLegs, Clothing(design.LowerLegs, skin));
            legs.AddMaterial(VictimMaterialType.Guts, guts);
            legs.ApplyMaterials();

            var head = victim.Head;
            head.Setup();
            head.AddMaterial(VictimMaterialType.Skin, skin);
            head.AddMaterial(VictimMaterialType.Eyes, design.Eyes);
            head.AddMaterial(VictimMaterialType.Eyebrows, design.Eyebrows);
            head.AddMaterial(VictimMaterialType.Mouth, design.Mouth);
            // Glasses are added only when a mesh is set, using design.Glasses as their material.
            if (design.GlassesMesh != null)
            {
                head.AddGlasses(design.GlassesMesh, design.Glasses);
            }
            if (design.Stubble != null)
            {
                head.AddStubble(design.Stubble);
            }
            head.ApplyMaterials();

            var hair = victim.Hair;
            // With no hair mesh, the hair object is hidden and none of its materials are set.
            if (design.HairMesh == null)
            {
                hair.gameObject.SetActive(false);
            }
            else
            {
                hair.ChangeHair(design.HairMesh);
                hair.Setup();
                hair.AddMaterial(VictimMaterialType.HairPrimary, design.HairPrimary);
                hair.AddMaterial(VictimMaterialType.HairSecondary, design.HairSecondary);
                hair.ApplyMaterials();
            }

            return victim;
        }

        private static Material Clothing(MaterialConfig clothing, Material skin)
        {
            // A missing clothing config makes that slot show the shared skin material itself, not
            // a copy. For example, a null Shoes config gives bare feet.
            return clothing == null ? skin : Tinted(clothing.Material, clothing.Texture, clothing.Color);
        }

        private static Material Tinted(Material source, Texture texture, Color color)
        {
            // The Material copy constructor copies the source's shader and properties, and then
            // only the texture and the tint are replaced.
            var material = new Material(source);
            material.mainTexture = texture;
            material.color = color;
            return material;
        }
    }
}
