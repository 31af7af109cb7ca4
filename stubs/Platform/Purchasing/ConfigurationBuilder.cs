// Stand-in for Unity IAP (UnityEngine.Purchasing): the configuration builder, the standard module and the product catalog.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule _instance;
        public static StandardPurchasingModule Instance() { return _instance ?? (_instance = new StandardPurchasingModule()); }
    }

    public class ConfigurationBuilder
    {
        readonly HashSet<ProductDefinition> _products = new HashSet<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public HashSet<ProductDefinition> products { get { return _products; } }

        /// <summary>Adds a product; a second one with the same id is ignored.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    /// <summary>The products set up in the editor's IAP catalog; this build carries none.</summary>
    public class ProductCatalog
    {
        public class Item
        {
            public string id;
            public ProductType type;
        }

        public readonly List<Item> allProducts = new List<Item>();

        public static ProductCatalog LoadDefaultCatalog() { return new ProductCatalog(); }
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
        {
            foreach (var item in catalog.allProducts)
                builder.AddProduct(item.id, item.type);
        }
    }
}
