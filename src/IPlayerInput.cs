using UnityEngine;

//make sure the player cant check again w/ another input
public interface IPlayerInput
{
    /// <summary>
    /// Implementers must clear this when the check ends, or later input stays blocked.
    /// </summary>
    bool AlreadyChecking { get; set; }

}
