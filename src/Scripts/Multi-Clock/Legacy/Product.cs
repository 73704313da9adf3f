using UnityEngine;

namespace MiviRo
{
    public class Product
    {
        private string sKU;
        public string SKU
        {
            get { return sKU; }
            set { sKU = value; }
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
