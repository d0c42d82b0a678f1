/*
 * Contract for objects that refresh their text through one DoLocalization call.
 */
using UnityEngine;

public interface ILocalizable
{
    void DoLocalization ();
}
