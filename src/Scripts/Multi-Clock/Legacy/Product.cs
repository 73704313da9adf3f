/*
 * Data holder pairing a store SKU with a Resources path and an ownership flag; the constructor
 * sets IsOwned to false, and all three stay settable.
 */
using UnityEngine;

namespace MiviRo
{
    public class Product
    {
        private string sku;
        public string SKU
        {
            get { return sku; }
            set { sku = value; }
        }

        private bool isOwned;
        public bool IsOwned
        {
            get { return isOwned; }
            set { isOwned = value; }
        }

        private string resourcesPath;
        public string ResourcesPath
        {
            get { return resourcesPath; }
            set { resourcesPath = value; }
        }


        public Product(string SKU, string Path)
        {
            this.SKU = SKU;
            this.ResourcesPath = Path;

            this.IsOwned = false;
        }
    }
}
