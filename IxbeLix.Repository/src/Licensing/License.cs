/*
 * Holds the licensed products; GetProducts returns the live list, so callers add to it or remove
 * from it directly.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Licensing
{
	internal class License
	{
		private List<Product> _products;

		public List<Product> GetProducts()
		{
			return _products;
		}

		public License()
		{
			_products = new List<Product>();
		}
	}
}
