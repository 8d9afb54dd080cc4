using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents a collection of <see cref="TypeMapping"/>'s.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class TypeMappingCollection : RuleRepositoryDefCollection, IEnumerable<TypeMapping>
    {
        #region Constructors

        /// <summary>
        /// Constructs a new instance of the <see cref="TypeMappingCollection"/> class.
        /// </summary>
        public TypeMappingCollection()
        {
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="TypeMappingCollection"/> class.
        /// </summary>
        /// <param name="parent">The parent of the collection.</param>
        public TypeMappingCollection(IParent parent) : base(parent)
        { }

        #endregion

		#region Methods

		/// <summary>
		/// Adds a <see cref="TypeMapping"/> to the <see cref="TypeMappingCollection"/>.
		/// </summary>
		/// <param name="mapping">The <see cref="TypeMapping"/> to add.</param>
		public void Add(TypeMapping mapping)
		{
			// Typed wrapper so that only TypeMapping instances are added through this path.
			base.Add(mapping);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the <see cref="TypeMapping"/> at the specified index in the collection.
		/// </summary>
		/// <param name="index">The index to retrieve</param>
		/// <returns>A <see cref="TypeMapping"/></returns>
		public TypeMapping this[int index]
		{
			// The cast throws InvalidCastException if the base list holds something other than a
			// TypeMapping.
			get { return (TypeMapping) base[index]; }
			set { base[index] = value; }
		}

		/// <summary>
		/// Gets the <see cref="TypeMapping"/> with the specified name in the collection.
		/// </summary>
		/// <param name="typeName">The name of the <see cref="TypeMapping"/> to find.</param>
		/// <returns>A <see cref="TypeMapping"/>.</returns>
		public TypeMapping this[string typeName]
		{
			// Linear search by Name with exact, case-sensitive comparison; the first match wins
			// when names repeat, and a missing name returns null instead of throwing.
			get
			{
				foreach (TypeMapping mapping in this)
				{
					if (mapping.Name == typeName)
						return mapping;
				}

				return null;
			}
		}

		#endregion

		#region Utility Methods

        /// <summary>
        /// Copies into a new array a <see cref="TypeMappingCollection"/> of
        /// <see cref="TypeMapping"/> instances.
        /// </summary>
		/// <returns>A strongly-typed array of <see cref="TypeMapping"/> instances.</returns>
		public TypeMapping[] ToArray()
		{
			// Throws InvalidCastException if any stored item is not a TypeMapping.
			return (TypeMapping[]) InnerList.ToArray( typeof (TypeMapping) );
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Each mapping's text already ends in CRLF, so no separator is added between mappings.
			foreach (TypeMapping tm in this)
			{
				sb.Append(tm.ToString());
			}
			return sb.ToString();
		}

        /// <summary>
        /// Creates a copy of this <see cref="TypeMappingCollection"/>.
        /// </summary>
        /// <returns></returns>
        public TypeMappingCollection Copy()
        {
            // A deep copy made by serializing to XML and back, so the non-serialized BaseType and
            // DerivedTypes on each mapping are lost in the copy.
            return XmlSerializationUtility.Copy( this );
        }

        #endregion

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <remarks>
        /// A <see cref="TypeMapping"/> enumerator is returned.
        /// </remarks>
        /// <returns>An enumerator that iterates through the collection.</returns>
        IEnumerator<TypeMapping> IEnumerable<TypeMapping>.GetEnumerator()
        {
            // Gives a typed enumerator so foreach over IEnumerable<TypeMapping> needs no casts.
            return ( new GenericEnumerator<TypeMapping>( this ) );
        }
    }
}
