/*
 * Base for each game's data model, deserialized from the game data response, with a way to merge
 * product updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Store.Model;
using TaltaTix.AssetBundle;

namespace TaltaTix.UserAuthentication
{
    public class BaseGameDataModel : ResponseData
    {
        [JsonProperty("version")]       public string Version { get; private set; }
        [JsonProperty("game_products")] public GameProduct[] GameProducts { get; private set; }
        [JsonProperty("asset_bundles")] public AssetBundleConfig AssetBundle {get; private set;}
      
        /// <summary>
        /// Merges by ProductID. A known ID replaces the stored product, an unknown ID is added and
        /// also returned, and null entries are skipped. Example: stored A and B with updates B2
        /// (B's ID), C and null gives GameProducts A, B2 and C, and returns only C. The array is
        /// rebuilt from the dictionary values. Duplicate IDs already present in GameProducts throw
        /// from Dictionary.Add.
        /// </summary>
        public List<GameProduct> UpdateGameProducts(GameProduct[] updatedProducts)
        {
            var newProducts = new List<GameProduct>();
            var productMap = new Dictionary<string, GameProduct>();
            foreach (var product in this.GameProducts)
            {
                productMap.Add(product.ProductID, product);
            }

            foreach (var newProduct in updatedProducts)
            {
                if (newProduct == null)
                {
                    continue;
                }
                
                if (productMap.ContainsKey(newProduct.ProductID))
                {
                    productMap[newProduct.ProductID] = newProduct;
                }
                else
                {
                    productMap.Add(newProduct.ProductID, newProduct);
                    newProducts.Add(newProduct);
                }
            }

            this.GameProducts = productMap.Values.ToArray();
            return newProducts;
        }
    }
}
