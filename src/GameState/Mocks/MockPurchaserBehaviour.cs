using UnityEngine;

namespace GameState.Mocks
{
    /// <summary>
    /// MockPurchaser's store, placed on the GameStateBehaviour's object. Purchases fail unless a
    /// test's own code sets PurchasesSucceed; the scene cannot serialise it.
    /// </summary>
    public class MockPurchaserBehaviour : MonoBehaviour
    {
        [System.NonSerialized]
        public bool PurchasesSucceed;
    }
}
