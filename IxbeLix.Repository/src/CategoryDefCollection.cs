using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The categories of a rule application, see <see cref="CategoryDef"/>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class CategoryDefCollection : RuleRepositoryDefCollection, IEnumerable<CategoryDef>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CategoryDefCollection() { }

		internal CategoryDefCollection(IParent parent) : base(parent) { }

		public new CategoryDef this[int index]
		{
			get { return (CategoryDef)base[index]; }
			set { base[index] = value; }
		}

		public new CategoryDef this[string name]
		{
			get { return (CategoryDef)base[name]; }
			set { base[name] = value; }
		}

		public new CategoryDef this[Guid guid]
		{
			get { return (CategoryDef)base[guid]; }
			set { base[guid] = value; }
		}

		public CategoryDef Add(CategoryDef value)
		{
			return (CategoryDef)base.Add(value);
		}

		/// <summary>
		/// Tells whether a category has the given name.
		/// </summary>
		public bool Contains(string categoryName)
		{
			return IndexOf(categoryName) >= 0;
		}

		/// <summary>
		/// Returns the index of the category with the given name, or -1.
		/// </summary>
		public int IndexOf(string categoryName)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Name == categoryName)
					return i;
			}
			return -1;
		}

		IEnumerator<CategoryDef> IEnumerable<CategoryDef>.GetEnumerator()
		{
			return new GenericEnumerator<CategoryDef>(this);
		}
	}
}
