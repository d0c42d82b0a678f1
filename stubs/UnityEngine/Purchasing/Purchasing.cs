// Stand-in for the UnityEngine.Purchasing namespace (Unity IAP): the game imports it and calls nothing in it.
namespace UnityEngine.Purchasing
{
}
