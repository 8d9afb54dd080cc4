namespace IxbeLix.Runtime.Engine.Data
{
	internal sealed class XPathValueAccessor : AdHocValueAccessor
	{
		#region Members

		public void AddInnerXml(string xml)
		{
			Add(".", xml);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Once "." is present every later key is inserted just before it, so "." stays last in
		/// _keys and each insert shifts it back one position.
		/// </summary>
		public override void Add(string key, object value)
		{
			// This method is necessary to support an oddity with how the "." inner XML value
			// is expected to be first in the list...plus "." "bumps" the number of other items.

            var pos = _keys.IndexOf(".");
			if (pos == -1)
			{
				base.Add(key, value);
				return;
			}

			// Keys are stored lower-cased for lookup, while _keys keeps the original spelling for
			// positional access.
			_items.Add(key.ToLowerInvariant(), value);
			_keys.Insert(pos, key);
		}

		#endregion
	}
}
