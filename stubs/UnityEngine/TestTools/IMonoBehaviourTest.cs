// Stand-in for UnityEngine.TestTools.IMonoBehaviourTest (Unity's test framework): the interface a test behaviour implements; nothing asks it whether its test is finished.
namespace UnityEngine.TestTools
{
    public interface IMonoBehaviourTest
    {
    }
}
