/*
 * Shared base for store products, holding the store SKU and a Steam app ID.
 */
namespace Config.Store
{
    public class ProductConfigBase : ConfigBase
    {
        public string StoreSKU;
        public int SteamAppID;
    }
}
