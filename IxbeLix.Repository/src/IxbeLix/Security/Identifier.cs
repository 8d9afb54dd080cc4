namespace IxbeLix.Security
{
	using System;
	using System.Reflection;
	using System.Runtime.Serialization;

	#region Supported by Serialization
	/// <summary>
	/// An identifier for use with entitlements.
	/// </summary>
	[DataContractAttribute(Namespace="http://www.ixbelix.example/XmlSchema/Schema"), Serializable]
	public struct Identifier : IComparable<Identifier>, IComparable
	{
		/// <summary>
		/// This field is the only serialized state. Deserialization sets it directly without the
		/// checks in the Value setter.
		/// </summary>
		[Obfuscation, DataMember]
		string _value;		

		/// <summary>
		/// Gets no-value identifier.
		/// </summary>
		public static readonly Identifier NoValue;

		/// <summary>
		/// Creates an identifier with an integer value.
		/// </summary>
		/// <param name="value">An integer value.</param>
		public Identifier(int value) : this(value.ToString())
		{ }

		/// <summary>
		/// Creates an identifier with a GUID value.
		/// </summary>
		/// <param name="value">A GUID value.</param>
		public Identifier(Guid value) : this(value.ToString())
		{ }

		/// <summary>
		/// Creates an identifier with a <i>value</i> string argument.
		/// </summary>
		/// <param name="value">A string value.</param>
		public Identifier(string value)
		{
			// All fields of a struct must be assigned before the setter can be called.
			_value = null;
			this.Value = value;
		}
		#endregion		

		#region Accessor Properties		

		public string Value 
		{
			get {return _value;}
			set
			{
				// Only null and empty strings are rejected here. Any other string must parse as an
				// int or a Guid.
				if(value == null || value == string.Empty) 
                    throw new InvalidIdentifierValueException(value);
				// Try converting to an Int, then a Guid, assign if successful
				try
				{
					int.Parse(value);
				}
				catch
				{
					try
					{
						// Only the int or Guid check matters. The original string is stored
						// unchanged, so " 5" and "5" are different values.
						new Guid(value);
					}
					catch
					{
						throw new InvalidIdentifierValueException(value);
					}
				}
				_value = value;
			}
		}

		/// <summary>
		/// Converts to an Int32 value.
		/// </summary>
		/// <returns>An integer value</returns>
		public int ToInt32()
		{
			// Throws on a Guid-valued identifier, and on NoValue because its value is null.
			return int.Parse(_value);
		}

		/// <summary>
		/// Converts to a Guid value.
		/// </summary>
		/// <returns>A GUID value</returns>
		public Guid ToGuid()
		{
			return new Guid(_value);
		}
		#endregion

		#region Overridden object-methods (Equals, ==, !=, HashCode)
		/// <summary>
		/// Returns a value indicating whether this identifier equals the specified object.
		/// </summary>
		/// <param name="obj">The object to use for comparison.</param>
		/// <returns><b>true</b> if the objects are equal; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj) 
		{
			if(null == obj || GetType() != obj.GetType()) 
				return false;
			// Equality is an ordinal, case-sensitive string comparison. CompareTo ignores case, so
			// two Guids differing only in case are unequal but compare as 0.
			return this.Value == ((Identifier) obj).Value;
		}

		/// <summary>
		/// Returns the hash code for this identifier.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode() 
		{ 
			// NoValue has a null value, so it hashes like an empty string.
			if(Value == null)
				return string.Empty.GetHashCode();
			return Value.GetHashCode();
		}

		/// <summary>
		/// Determines whether two specified identifiers have the same value.
		/// </summary>
		/// <param name="obj1">The first identifier to compare.</param>
		/// <param name="obj2">The second identifier to compare.</param>
		/// <returns><b>true</b> if <i>obj1</i> and <i>obj2</i> represent the same value; otherwise, <b>false</b>.</returns>
		public static bool operator== (Identifier obj1,Identifier obj2) 
		{
			return obj1.Equals(obj2);
		}

		/// <summary>
		/// Determines whether two specified identifiers have different values.
		/// </summary>
		/// <param name="obj1">The first identifier to compare.</param>
		/// <param name="obj2">The second identifier to compare.</param>
		/// <returns><b>true</b> if <i>obj1</i> and <i>obj2</i> do not represent the same value; otherwise, <b>false</b>.</returns>
		public static bool operator!= (Identifier obj1,Identifier obj2) 
		{ return !(obj1 == obj2); }

		/// <summary>
		/// Returns a <b>String</b> containing the value of this structure.
		/// </summary>
		/// <returns>A string containing this structure's value</returns>
		public override string ToString()
		{
			return Value;
		}
		#endregion	
	
		#region Implementation of IComparable
		public int CompareTo(Identifier other)
		{
			return String.Compare(_value,other._value,StringComparison.CurrentCultureIgnoreCase);
		}
		public int CompareTo(object obj)
		{
			// A null argument sorts before every identifier.
			if(obj == null) return 1;
			if(!(obj is Identifier)) throw new ArgumentException("Argument must be of type Identifier.");
			return String.Compare(_value,((Identifier)obj)._value,StringComparison.CurrentCultureIgnoreCase);			
		}		
		#endregion
	}
}
