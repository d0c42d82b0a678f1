namespace GameState.Models.Products
{
    /// <summary>
    /// Store-side price and text for one SKU. PrepareForSale rejects it unless its StoreSKU matches
    /// the product's.
    /// </summary>
    public class ProductMetadata
    {
        /// <summary>
        /// Values are fixed at construction. Only the title and description setters are open to
        /// subclasses.
        /// </summary>
        public ProductMetadata(string storeSKU, decimal localizedPrice, string localizedPriceString, 
            string currencyCode, string localizedTitle, string localizedDescription)
        {
            this.StoreSKU = storeSKU;
            this.LocalizedPrice = localizedPrice;
            this.LocalizedPriceString = localizedPriceString;
            this.CurrencyCode = currencyCode;
            this.LocalizedTitle = localizedTitle;
            this.LocalizedDescription = localizedDescription;
        }

        public string StoreSKU
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the cost of the product in the local currency. Specified as a decimal
        /// such as 0.99.
        /// </summary>
        public decimal LocalizedPrice
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the cost of the product in the local currency as a display string.
        /// </summary>
        public string LocalizedPriceString
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the localized ISO currency code of the product. For example, "USD" for
        /// United States dollars. 
        /// </summary>
        public string CurrencyCode
        {
            get;
            private set;
        }

        public string LocalizedTitle { get; protected set; }
        public string LocalizedDescription { get; protected set; }
    }
}
