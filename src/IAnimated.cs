/*
 * Exposes an Animator plus a float and name for the last trigger.
 */
using UnityEngine;

public interface IAnimated
{
    float LastTriggerCalled { get; set; }
    string LastTriggerName { get; set; }

    Animator Animate { get; set; }

}
