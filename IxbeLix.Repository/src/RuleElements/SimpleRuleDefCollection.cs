using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="SimpleRuleDef"/> definitions, the conditions of an <see cref="ExclusiveRuleDef"/>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SimpleRuleDefCollection : RuleRepositoryDefCollection, IEnumerable<SimpleRuleDef>
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor. It is hidden from editor
		/// completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SimpleRuleDefCollection() { }

		internal SimpleRuleDefCollection(IParent parent) : base(parent) { }

		public new SimpleRuleDef this[int index]
		{
			// Casts the base item, so an item of another type held by the base throws
			// InvalidCastException.
			get { return (SimpleRuleDef)base[index]; }
			set { base[index] = value; }
		}

		public new SimpleRuleDef this[string name]
		{
			get { return (SimpleRuleDef)base[name]; }
			set { base[name] = value; }
		}

		public new SimpleRuleDef this[Guid guid]
		{
			get { return (SimpleRuleDef)base[guid]; }
			set { base[guid] = value; }
		}

		public SimpleRuleDef Add(SimpleRuleDef value)
		{
			return (SimpleRuleDef)base.Add(value);
		}

		/// <summary>
		/// Reached through IEnumerable&lt;SimpleRuleDef&gt;, e.g. by LINQ, so callers get typed
		/// items without casting.
		/// </summary>
		IEnumerator<SimpleRuleDef> IEnumerable<SimpleRuleDef>.GetEnumerator()
		{
			return new GenericEnumerator<SimpleRuleDef>(this);
		}
	}
}
