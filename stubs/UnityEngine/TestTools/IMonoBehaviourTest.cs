// Stand-in for UnityEngine.TestTools.IMonoBehaviourTest (Unity's test framework): a behaviour that says when its test is finished.
namespace UnityEngine.TestTools
{
    public interface IMonoBehaviourTest
    {
        bool IsTestFinished { get; }
    }
}
