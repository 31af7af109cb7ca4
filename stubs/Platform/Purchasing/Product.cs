// Stand-in for Unity IAP (UnityEngine.Purchasing): products, their definitions, metadata and collection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public override bool Equals(object obj) { return obj is ProductDefinition d && d.id == id; }
        public override int GetHashCode() { return id.GetHashCode(); }
    }

    /// <summary>What the store says of a product. The stand-in store knows no prices: they stay empty.</summary>
    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        public override string ToString()
        {
            return string.Format("Product {0} ({1}), available: {2}, receipt: {3}", definition.id, definition.type, availableToPurchase, hasReceipt);
        }
    }

    public class ProductCollection
    {
        readonly Product[] _products;

        internal ProductCollection(IEnumerable<Product> products) { _products = products.ToArray(); }

        public Product[] all { get { return _products; } }
        /// <summary>
        /// Each read builds a new set from the array, so adding to or removing from the set
        /// returned leaves the collection unchanged; Unity IAP instead returns the collection's own
        /// set.
        /// </summary>
        public HashSet<Product> set { get { return new HashSet<Product>(_products); } }

        public Product WithID(string id) { return Array.Find(_products, p => p.definition.id == id); }
        public Product WithStoreSpecificID(string id) { return Array.Find(_products, p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }
}
