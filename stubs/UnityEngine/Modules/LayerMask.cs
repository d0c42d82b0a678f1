// Stand-in for UnityEngine.LayerMask: a fixed layer table of Unity's built-in layers and the layers the game names.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] _layers = new string[32];

        static LayerMask()
        {
            _layers[0] = "Default";
            _layers[1] = "TransparentFX";
            _layers[2] = "Ignore Raycast";
            _layers[4] = "Water";
            _layers[5] = "UI";
            _layers[8] = "Player";
            _layers[9] = "UIWeapon";
            _layers[10] = "UICharacter";
            _layers[11] = "BloodTransition";
            _layers[12] = "CutsceneUI";
            _layers[13] = "Cutscene Actor";
        }

        // -1 for a name the table does not hold, as in Unity.
        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : System.Array.IndexOf(_layers, layerName);
        }
    }
}
