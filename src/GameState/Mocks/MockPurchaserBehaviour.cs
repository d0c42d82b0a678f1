using UnityEngine;

namespace GameState.Mocks
{
    /// <summary>
    /// Inspector switch for MockPurchaser, placed on the GameStateBehaviour's object. Purchases
    /// fail unless PurchasesSucceed is set.
    /// </summary>
    public class MockPurchaserBehaviour : MonoBehaviour
    {
        public bool PurchasesSucceed;
    }
}
