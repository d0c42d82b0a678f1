// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: the reader of a level's map file.
using UnityEngine;

public class XmlReaderBehaviour : MonoBehaviour
{
}
