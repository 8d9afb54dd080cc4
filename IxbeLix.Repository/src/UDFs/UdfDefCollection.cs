using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.UDFs
{
	/// <summary>
	/// The user-defined functions of a UDF library.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class UdfDefCollection : RuleRepositoryDefCollection, IEnumerable<UdfDef>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UdfDefCollection() { }

		internal UdfDefCollection(IParent parent) : base(parent) { }

		public new UdfDef this[int index]
		{
			get { return (UdfDef)base[index]; }
			set { base[index] = value; }
		}

		public new UdfDef this[string name]
		{
			get { return (UdfDef)base[name]; }
			set { base[name] = value; }
		}

		public new UdfDef this[Guid guid]
		{
			get { return (UdfDef)base[guid]; }
			set { base[guid] = value; }
		}

		public UdfDef Add(UdfDef value)
		{
			return (UdfDef)base.Add(value);
		}

		/// <summary>
		/// Returns the user-defined function with the given name, or null when there is none.
		/// </summary>
		public UdfDef GetElement(string elementName)
		{
			foreach (UdfDef current in this)
			{
				if (current.Name == elementName)
					return current;
			}
			return null;
		}

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _udfAdded;
		/// <summary>
		/// Event raised after a user-defined function has been added.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler UdfAdded
		{
			add { _udfAdded += value; }
			remove { _udfAdded -= value; }
		}

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _udfRemoved;
		/// <summary>
		/// Event raised after a user-defined function has been removed.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler UdfRemoved
		{
			add { _udfRemoved += value; }
			remove { _udfRemoved -= value; }
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if (_udfAdded != null)
				_udfAdded(this, new RuleRepositoryDefChangeEventArgs((UdfDef)value));
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if (_udfRemoved != null)
				_udfRemoved(this, new RuleRepositoryDefChangeEventArgs((UdfDef)value));
		}

		IEnumerator<UdfDef> IEnumerable<UdfDef>.GetEnumerator()
		{
			return new GenericEnumerator<UdfDef>(this);
		}
	}
}
