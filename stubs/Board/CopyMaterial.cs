// Stand-in for an effect component of the game's cinematic and victim prefabs, whose code is not in the source: it would copy a victim's look onto a cinematic prop; here it keeps the victim it was given.
using UnityEngine;
using Victims;

public class CopyMaterial : MonoBehaviour
{
    public VictimSetupBehaviour Source;

    public void Copy(VictimSetupBehaviour victim)
    {
        Source = victim;
    }
}
