/*
 * Keeps a Unity asset listing store products by tier. Each ProductData builds its store id from a
 * fixed prefix plus its tier. GetProductData finds an entry by tier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace WOK.Data
{
    [Serializable]
    public class ProductData
    {
        /// <summary>
        /// A private field with an initializer. It is the same for every entry unless code inside
        /// the class changes it.
        /// </summary>
        private string productIdPrefix = "com.wok.";
        public string ProductTier;
        /// <summary>
        /// Computed on each read. For example, ProductTier "gold" gives "com.wok.gold".
        /// </summary>
        public string ProductId { get { return productIdPrefix + ProductTier; } } 
        public ProductType ProductType;
    }
   
    [CreateAssetMenu(fileName = "ProductsCatalogue", menuName = "ScriptableObjects/ProductsCatalogue", order = 1)]
    public class ProductsCatalogue : ScriptableObject
    {
        public List<ProductData> Products = new List<ProductData>();

        /// <summary>
        /// List.Find returns the first entry whose tier matches exactly, so duplicates after the
        /// first are never returned. With no match it logs an error and still returns null, so
        /// callers must check the result.
        /// </summary>
        public ProductData GetProductData(string tier)
        {
            ProductData productData = Products.Find(p => p.ProductTier == tier);
            if(productData == null)
            {
                Debug.LogError("Unable to load product for tier: " + tier);
            }
            return productData;
        }
    }
}
