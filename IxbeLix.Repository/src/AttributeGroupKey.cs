#region using directives
using System.Xml.Serialization;
#endregion

namespace IxbeLix.Repository
{
	/// <summary>
	/// This class represents an attribute group name/guid pair
	/// </summary>
	/// <remarks>
	/// <para>This class is needed because we need to be able to determine the GUID associated with a 
	/// entry in a list of rule set names passed as part of a ConfigurableExecutionParameters object. 
	/// All of the check functions in the rule engine dictionaryitem.cs file use GUIDs to compare in 
	/// places because objects can be moved or renamed. In the same way, rule sets can be renamed or 
	/// moved between categories so they need to use a GUID as a primary key for comparison.</para>
	/// <para>This object is easy to use if you already have the GUID for the rule you wish to initialize. 
	/// However, the new methods (Execute(RuleToExecute)) take a list of strings which completely messes 
	/// up our primary comparison mechanism for parameters. So, this class was put in place to facilitate 
	/// translation of that list into valid Guid-rulename pairs for dictionary and parameter processing. 
	/// The name attribute is required to make this object XML serializable.</para>
	/// </remarks>
	[System.Serializable]
	[XmlType( Namespace = "http://www.ixbelix.com/XmlSchema/Schema" )]
	public class AttributeGroupKey
	{
	    string _name;
	    /// <summary>
	    /// Guid.Empty marks "not assigned". The Guid getter refuses to return it.
	    /// </summary>
	    System.Guid _guid = System.Guid.Empty;

		/// <summary>This method is required for XmlSerialization support.</summary>
		public AttributeGroupKey()
		{
		}

		/// <summary>Initializes an instance of the AttributeGroupKey class with the passed name-guid pair.</summary>
        /// <param name="name">The attribute group name.</param>
        /// <param name="guid">The attribute group guid.</param>
		public AttributeGroupKey( string name, System.Guid guid )
		{
			// The name is stored as given, including null. Only the guid takes part in identity.
			_name = name;
			_guid = guid;
		}

		/// <summary>Gets or sets the attribute name.</summary>
		public string Name
		{
			get{ return _name; }
			set { _name = value; }
		}

		/// <summary>Gets or sets the attribute guid.</summary>
		public System.Guid Guid
		{
			// This throws whenever no non-empty guid was set, including when XmlSerializer reads
			// the property on an instance made with the parameterless constructor.
			get{ if( _guid == System.Guid.Empty ) { throw new RuleRepositoryException( "Guid has not been assigned - you must use (string, Guid) constructor" );} else { return _guid;}}
			set { _guid = value;}
		}

		/// <summary>Hash on the Guid Value</summary>
		public override int GetHashCode()
		{
			// Hashing uses only the guid, matching Equals, so keys with the same guid and
			// different names collide and compare equal. It throws if the guid is unassigned.
			return this.Guid.GetHashCode();
		}

		/// <summary>Equals by Hash Comparison.</summary>
		public override bool Equals(object obj)
		{
		    if ( !(obj is AttributeGroupKey) )
		    {
		        return false;
		    }

		    // This also accepts subclasses of AttributeGroupKey. Both sides' Guid getters run, so
		    // an unassigned guid on either side throws rather than returning false.
		    return ((AttributeGroupKey)obj).Guid == this.Guid;
		}

        public static bool operator ==(AttributeGroupKey a, AttributeGroupKey b)
        {
            // The casts to object compare references, avoiding a recursive call to this operator.
            // Two nulls are equal, and null never equals an instance.
            if ((object)a == null || (object)b == null)
                return (object)a == (object)b;
            return a.Guid == b.Guid;
        }
        public static bool operator !=(AttributeGroupKey a, AttributeGroupKey b)
        {
            // This mirrors operator ==: null differs from any instance, and two nulls are equal.
            if ((object)a == null || (object)b == null)
                return (object)a != (object)b;
            return a.Guid != b.Guid;
        }

        /// <summary>Gets the string form of the attribute guid.</summary>
        public override string ToString()
		{
			// Returns the guid text only, not the name. It throws when the guid is unassigned.
			return this.Guid.ToString();
		}
	}
}
