using UnityEngine;
using UnityEngine.Playables;

public class Cinematic : MonoBehaviour
{
    /// <summary>
    /// Chooses which blood-wipe transition a skip plays.
    /// </summary>
    public enum BloodTransition
    {
        Text,
        NoText,
    }

    public PlayableDirector _playableDirector;
    public GameObject _jasonInstance;
    public GameObject _victimInstance;
    public GameObject _jasonRoot;   // If this is set, it will create a new Jason object, and remove any existing one.
    public GameObject _victimRoot;

    public bool _skippable;
    public bool _showRatingsSelectOnSkip;
    /// <summary>
    /// Only Text and NoText start a transition; nothing else stops the timeline on skip.
    /// </summary>
    public BloodTransition _bloodTransitionForSkip;

    public bool _spawnCurrentWeapon = true;
    public bool _removeExistingWeapons = true;
}
