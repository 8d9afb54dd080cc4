using System;
using System.Reflection;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// Runtime types are not XML-serialized, and their names are kept as written so they can be
    /// resolved.
    /// </summary>
    internal interface IInheritanceMapping
	{
		
		/// <summary>
		/// Gets or sets the derived types.
		/// </summary>
		/// <value>The derived types.</value>
        [Obfuscation(Exclude=true)]
        [XmlIgnore]
        Type[] DerivedTypes { get; set; }

		/// <summary>
		/// Gets or sets the type of the base.
		/// </summary>
		/// <value>The type of the base.</value>
        [Obfuscation(Exclude=true)]
        [XmlIgnore]
        Type BaseType { get; set; }
    }
}
