// Stand-in for Unity Cloud Build's manifest data: there is no cloud build, so it holds nothing.
public class UnityCloudBuildManifestInfo
{
}
