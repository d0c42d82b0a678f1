// Stand-in for Unity Cloud Build's manifest behaviour: a plain holder; there is no cloud build, so there is no manifest unless one is set.
using UnityEngine;

public class UnityCloudBuildManifestBehaviour : MonoBehaviour
{
    public UnityCloudBuildManifestInfo ManifestInfo;
}
