/*
 * Read-only Locked flag for UI elements that can be locked.
 */
using UnityEngine;

public interface UILockedInterface
{
    bool Locked { get; }
}
