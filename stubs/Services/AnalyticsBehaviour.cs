// Stand-in for the scene's analytics counter behaviour: a plain holder of the values set on it.
using UnityEngine;

public class AnalyticsBehaviour : MonoBehaviour
{
    public static AnalyticsBehaviour Instance;

    public int RewindCount;

    private void Awake()
    {
        Instance = this;
    }
}
