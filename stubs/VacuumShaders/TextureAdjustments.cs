// Stand-in for VacuumShaders Texture Adjustments: RenderAll gives a plain copy of the source at its size (the pixels of
// a Texture2D source) and renders no adjustment.
using UnityEngine;

namespace VacuumShaders.TextureAdjustments
{
    public abstract class AdjustmentBase
    {
    }

    public class Adjust_HueSaturateLightness : AdjustmentBase
    {
        public Adjust_HueSaturateLightness(bool enabled)
        {
        }
    }

    public class Adjust_BlurGaussian : AdjustmentBase
    {
        public Adjust_BlurGaussian(bool enabled)
        {
        }
    }

    public class Adjust_BrightnessContrast : AdjustmentBase
    {
        public Adjust_BrightnessContrast(bool enabled)
        {
        }
    }

    public static class TextureAdjustments
    {
        public static void RenderAll(Texture source, ref Texture2D destination, AdjustmentBase[] adjustments)
        {
            if (source == null)
            {
                return;
            }
            if (destination == null || destination.width != source.width || destination.height != source.height)
            {
                destination = new Texture2D(source.width, source.height);
            }
            Texture2D source2D = source as Texture2D;
            if (source2D != null)
            {
                destination.SetPixels(source2D.GetPixels());
            }
        }
    }
}
