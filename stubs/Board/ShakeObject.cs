// Stand-in for an effect component of the game's victim prefabs, whose code is not in the source: it would shake the model; here it only holds its enabled state.
using UnityEngine;

public class ShakeObject : MonoBehaviour
{
}
