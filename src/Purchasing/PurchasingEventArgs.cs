using System;

namespace Purchasing
{
    /// <summary>
    /// OwnedSKUs lists the products the player already owns at the store.
    /// </summary>
    public class InitializationSuccessEventArgs : EventArgs
    {
        public string[] OwnedSKUs;
    }

    public class InitializationFailedEventArgs : EventArgs
    {
    }

    public class PurchaseSuccessEventArgs : EventArgs
    {
        public string SKU;
    }

    public class PurchaseFailedEventArgs : EventArgs
    {
        public string SKU;
    }
}
