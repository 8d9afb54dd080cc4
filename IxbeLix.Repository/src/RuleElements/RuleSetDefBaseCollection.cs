using System;
using System.ComponentModel;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of rule sets and rule set folders, see <see cref="RuleSetDefBase"/>.
	/// </summary>
	[Serializable]
	public class RuleSetDefBaseCollection : RuleElementDefCollection
	{
		/// <summary>
		/// Public only for the XML serializer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleSetDefBaseCollection() { }

		internal RuleSetDefBaseCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// The casts cover both rule sets and rule set folders. Any other element type throws
		/// InvalidCastException.
		/// </summary>
		public new RuleSetDefBase this[int index]
		{
			get { return (RuleSetDefBase)base[index]; }
			set { base[index] = value; }
		}

		public new RuleSetDefBase this[string name]
		{
			get { return (RuleSetDefBase)base[name]; }
			set { base[name] = value; }
		}

		public RuleSetDefBase Add(RuleSetDefBase value)
		{
			return (RuleSetDefBase)base.Add(value);
		}
	}
}
