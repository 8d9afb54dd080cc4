/*
 * Declares the attributes that mark assemblies, types and members for build-time import:
 * availability, inclusion of methods, properties, fields and base methods, write rules, a
 * serializer name and free-form import arguments. Each class derives from
 * IxbeLixImportAttributeBase and reports its kind through the abstract IxbeLixImportAttributeType
 * property, so readers can switch on that value instead of testing types. Constructor arguments go
 * into private fields that are exposed read-only. ImportUtility rebuilds attributes loaded from
 * other assemblies as these local types. It creates an instance through a public or private
 * parameterless constructor and copies instance fields by matching name, so the field names are
 * part of the contract.
 */
using System;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;

namespace IxbeLix.Repository.Import.Control
{
	#region IxbeLixImportSerializer Attribute Class
	/// <summary>
	/// Assembly-level attribute that is allowed once per assembly and names a serializer type by
	/// its fully qualified name.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=false, Inherited=false)]
	internal sealed class IxbeLixImportSerializerAttribute : IxbeLixImportAttributeBase
	{
		/// <summary>
		/// Stays null when the instance comes from the private constructor, until ImportUtility
		/// copies the remote field of the same name over it.
		/// </summary>
		private string _serializerName = null;

		public string SerializerName
		{ get { return (_serializerName); } }

		/// <summary>
		/// ImportUtility reaches this hidden constructor through Activator.CreateInstance with
		/// nonPublic set to true, because no public parameterless constructor exists.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private IxbeLixImportSerializerAttribute()
		{ }

		/// <summary>
		/// The name is stored as given, with no check, so null or an empty string passes through.
		/// </summary>
		public IxbeLixImportSerializerAttribute(string fullyQualifiedSerializerTypeName)
		{
			this._serializerName = fullyQualifiedSerializerTypeName;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType
		{
			get { return (IxbeLixImportAttributeType.Serializer); }
		}
	}
	#endregion
	#region IxbeLixIncludeMethods, IxbeLixIncludeProperties and IxbeLixIncludeFields Attribute Classes
	/// <summary>
	/// Inherited is true, so GetCustomAttributes(true) on a derived type also returns a base type's
	/// setting. At most one may sit on a type.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple=false, Inherited=true)]
	internal sealed class IxbeLixImportIncludeMethodsAttribute : IxbeLixImportAttributeBase
	{
		private bool _includeMethods;

		public bool IncludeMethods
		{
			get { return(this._includeMethods); }
		}

		/// <summary>
		/// Chaining to this(true) makes the bare attribute mean "include" and leaves false as the
		/// explicit opt-out. The sibling Include classes follow the same pattern.
		/// </summary>
		public IxbeLixImportIncludeMethodsAttribute() : this(true)
		{ }

		public IxbeLixImportIncludeMethodsAttribute(bool includeMethodsByDefault)
		{
			this._includeMethods = includeMethodsByDefault;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType 
		{ get { return(IxbeLixImportAttributeType.IncludeMethods); } }
	}

	/// <summary>
	/// Same shape as the methods attribute, but it governs properties.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple=false, Inherited=true)]
	internal sealed class IxbeLixImportIncludePropertiesAttribute : IxbeLixImportAttributeBase
	{
		private bool _includeProperties; 

		public bool IncludeProperties
		{ get { return(this._includeProperties); } }

		public IxbeLixImportIncludePropertiesAttribute() : this(true)
		{ }

		public IxbeLixImportIncludePropertiesAttribute(bool includePropertiesByDefault)
		{
			this._includeProperties = includePropertiesByDefault;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType 
		{ get { return(IxbeLixImportAttributeType.IncludeProperties); } }
	}

	/// <summary>
	/// Same shape again, for fields.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple=false, Inherited=true)]
	internal sealed class IxbeLixImportIncludeFieldsAttribute : IxbeLixImportAttributeBase
	{
		private bool _includeFields;

		public bool IncludeFields
		{ get { return(this._includeFields); } }

		public IxbeLixImportIncludeFieldsAttribute() : this(true)
		{ }

		public IxbeLixImportIncludeFieldsAttribute(bool includeFieldsByDefault)
		{
			this._includeFields = includeFieldsByDefault;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType 
		{ get { return(IxbeLixImportAttributeType.IncludeFields); } }
	}

	/// <summary>
	/// Indicates whether base methods (inherited from non-Object parent classes) should be included in the import.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple=false, Inherited=true)]
	internal sealed class IxbeLixImportIncludeBaseMethodsAttribute : IxbeLixImportAttributeBase
	{
		private bool _includeBaseMethods;

		public bool IncludeBaseMethods
		{ get { return(this._includeBaseMethods); } }

		public IxbeLixImportIncludeBaseMethodsAttribute() : this(true)
		{ }

		public IxbeLixImportIncludeBaseMethodsAttribute(bool includeBaseMethodsByDefault)
		{
			this._includeBaseMethods = includeBaseMethodsByDefault;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType 
		{ get { return(IxbeLixImportAttributeType.IncludeBaseMethods); } }
	}

	#endregion
	#region IxbeLixAvailable Attribute Class
	/// <summary>
	/// Indicates whether an assembly, class, method or field is available for build-time import.  Defaults to true if used 
	/// w/o arguments or set to false if used with the boolean value false.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field,
		AllowMultiple=false, Inherited=true)]
	internal sealed class IxbeLixImportAvailableAttribute : IxbeLixImportAttributeBase
	{
		/// <summary>
		/// Unlike the type-level include flags, this attribute can sit on methods, properties and
		/// fields, so a member can carry its own value.
		/// </summary>
		private bool _available;
	
		public bool Available
		{ get { return(this._available); } }

		public IxbeLixImportAvailableAttribute() : this(true)
		{ }

		public IxbeLixImportAvailableAttribute(bool availableToImport)
		{
			this._available = availableToImport;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType 
		{ get { return(IxbeLixImportAttributeType.Available); } }
	}
	#endregion
	#region IxbeLixInclude Attribute Class
	/// <summary>
	/// Indicates whether an assembly, class, method or field should be included in the import deployment to be consumed by the client.
	/// Defaults to true if used w/o arguments or set to false if used with the boolean value false.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, 
		AllowMultiple=false, Inherited=true)]
	internal sealed class IxbeLixImportIncludeAttribute : IxbeLixImportAttributeBase
	{
		/// <summary>
		/// Kept apart from _available: one flag covers build-time availability and this one covers
		/// inclusion in the client deployment.
		/// </summary>
		private bool _include;

		public bool Include
		{ get { return(this._include); } }

		public IxbeLixImportIncludeAttribute() : this(true)
		{ }

		public IxbeLixImportIncludeAttribute(bool includedForImport)
		{
			this._include = includedForImport;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType 
		{ get { return(IxbeLixImportAttributeType.Include); } }
	}
	#endregion
	#region IxbeLixWriteAll and IxbeLixWrite Attribute Classes
	/// <summary>
	/// Only this write attribute can also be placed on an assembly. AllowMultiple is false, so each
	/// target holds one flag.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property,
		AllowMultiple=false, Inherited=true)]
	internal sealed class IxbeLixImportRuleWriteAllAttribute : IxbeLixImportAttributeBase
	{
		private bool _ruleWriteAll;

		public bool RuleWriteAll
		{ get { return(this._ruleWriteAll); } }

		/// <summary>
		/// This version of the constructor will set the internal flag to true, indicating that all values for all properties/fields should be written.
		/// </summary>
		public IxbeLixImportRuleWriteAllAttribute() : this(true)
		{ }

		/// <summary>
		/// The constructor argument is stored as RuleWriteAll; the parameter name plays no other
		/// part.
		/// </summary>
		public IxbeLixImportRuleWriteAllAttribute(bool rulesRefreshAllFields)
		{
			this._ruleWriteAll = rulesRefreshAllFields;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType 
		{ get { return(IxbeLixImportAttributeType.RuleWriteAll); } }
	}

	/// <summary>
	/// AllowMultiple is true, so one member can carry several rules, each with its own path, target
	/// and recursion flag.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property, 
		AllowMultiple=true, Inherited=true)]
	internal sealed class IxbeLixImportRuleWriteAttribute : IxbeLixImportAttributeBase
	{
		private string _path;
		private IxbeLixImportRuleWriteTarget _target;
		private bool _enableRecursion;

		public string Path
		{ get { return(this._path); } }

		public bool EnableRecursion
		{ get { return(this._enableRecursion); } }

		public IxbeLixImportRuleWriteTarget Target
		{ get { return(this._target); } }

		/// <summary>
		/// Through this constructor, _path is null, _target is the enum's default value and
		/// _enableRecursion is false until the fields are copied.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private IxbeLixImportRuleWriteAttribute()
		{ }

		/// <summary>
		/// No argument is checked, so a null or empty path is kept as it is.
		/// </summary>
		public IxbeLixImportRuleWriteAttribute(string path, IxbeLixImportRuleWriteTarget target, bool enableRecursion)
		{
			this._path = path;
			this._target = target;
			this._enableRecursion = enableRecursion;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType 
		{ get { return(IxbeLixImportAttributeType.RuleWrite); } }		
	}
	#endregion
	#region IxbeLixImport Attribute Class
	/// <summary>
	/// Targets All and allows repeats, so any element can carry several arguments side by side.
	/// </summary>
	[Obfuscation]
	[AttributeUsage(AttributeTargets.All, AllowMultiple=true, Inherited=true)]
	internal sealed class IxbeLixImportAttribute : IxbeLixImportAttributeBase
	{
		private string _argument;

		public string Argument
		{ get { return(this._argument); } }

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private IxbeLixImportAttribute()
		{ }

		public IxbeLixImportAttribute(string argument)
		{
			this._argument = argument;
		}

		public override IxbeLixImportAttributeType IxbeLixImportAttributeType 
		{ get { return(IxbeLixImportAttributeType.Import); } }
	}
	#endregion
	#region IxbeLixImportAttributeBase
	/// <summary>
	/// Base class for all local IxbeLix attributes.
	/// </summary>
	[Obfuscation]
	internal abstract class IxbeLixImportAttributeBase : Attribute
	{
		/// <summary>
		/// Protected, so only the derived attribute classes can construct it.
		/// </summary>
		protected IxbeLixImportAttributeBase()
		{ }

		/// <summary>
		/// Each subclass overrides this with a constant and no backing field, so the field copying
		/// in ImportUtility carries nothing for it.
		/// </summary>
		public abstract IxbeLixImportAttributeType IxbeLixImportAttributeType
		{
			get;
		}
	}
	#endregion
}
