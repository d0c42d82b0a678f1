// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: the hint and solution player, holding whether a hint plays.
using UnityEngine;

public class SolutionPlayerBehaviour : MonoBehaviour
{
    public static SolutionPlayerBehaviour Instance;

    public bool PlayingHint;

    private void Awake()
    {
        Instance = this;
    }

    public void PlayTurn(bool playingHint)
    {
        PlayingHint = playingHint;
    }

    public void ReturnToGame()
    {
        PlayingHint = false;
    }
}
