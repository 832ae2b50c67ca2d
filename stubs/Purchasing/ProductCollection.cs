// Stand-in for Unity IAP (UnityEngine.Purchasing): the products the store was initialised with.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        public Product[] all
        {
            get { return byId.Values.ToArray(); }
        }

        public Product WithID(string id)
        {
            return id != null && byId.TryGetValue(id, out var product) ? product : null;
        }

        internal void Add(ProductDefinition definition)
        {
            if (!byId.ContainsKey(definition.id))
            {
                byId[definition.id] = new Product(definition);
            }
        }
    }
}
