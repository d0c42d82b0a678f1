/*
 * Each frame re-runs the hue, blur and contrast adjustments on the CPU from the renderer's
 * original texture, then puts the result back on that renderer's material.
 */
using UnityEngine;
using VacuumShaders.TextureAdjustments;

//----
//This example renders texture using CPU
//----
public class Example_1_Texture : MonoBehaviour
{
    //Active material
    private Material activeMaterial;
    private Texture originalTexture;

    Texture2D adjustedTexture;

    //--
    //Adjustments (CPU)
    public Adjust_HueSaturateLightness hue = new Adjust_HueSaturateLightness(true);
    public Adjust_BlurGaussian blur = new Adjust_BlurGaussian(true);
    public Adjust_BrightnessContrast contrast = new Adjust_BrightnessContrast(true);

    void Start()
    {
        activeMaterial = GetComponent<Renderer>().material;

        // Kept apart because Update overwrites mainTexture, so every frame starts from the
        // unadjusted source instead of re-adjusting the previous result.
        originalTexture = activeMaterial.mainTexture;

    }


    void Update()
    {
        //Adjust texture using CPU
        TextureAdjustments.RenderAll(originalTexture, ref adjustedTexture, new AdjustmentBase[] { hue, blur, contrast });

        //Assign result
        activeMaterial.mainTexture = adjustedTexture;
    }

}
