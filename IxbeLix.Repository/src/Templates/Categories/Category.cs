using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Templates.Categories
{
	/// <summary>
	/// Base class for all Template Categories.  Categories are the mechanism for often the
	/// "selection" of fields, properties, etc for a particular node in the tree, e.g. Select a field,
	/// select an entity, etc.
	/// </summary>
	[System.Serializable()]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.Runtime.Serialization.KnownType(typeof(AssignableFieldCategory))]
	[System.Runtime.Serialization.KnownType(typeof(ClassificationCategory))]
	[System.Runtime.Serialization.KnownType(typeof(CollectionContextCategory))]
	[System.Runtime.Serialization.KnownType(typeof(CollectionMemberContextCategory))]
	[System.Runtime.Serialization.KnownType(typeof(ContextCategory))]
	[System.Runtime.Serialization.KnownType(typeof(ContextReference))]
	[System.Runtime.Serialization.KnownType(typeof(DataFolderCategory))]
	[System.Runtime.Serialization.KnownType(typeof(DeclareVariableCategory))]
	[System.Runtime.Serialization.KnownType(typeof(FieldContextCategory))]
	[System.Runtime.Serialization.KnownType(typeof(EndPointCategory))]
	[System.Runtime.Serialization.KnownType(typeof(EntityContextCategory))]
	[System.Runtime.Serialization.KnownType(typeof(EntityReferenceCategory))]
	[System.Runtime.Serialization.KnownType(typeof(FieldCategory))]
	[System.Runtime.Serialization.KnownType(typeof(PlaceholderCategory))]
	[System.Runtime.Serialization.KnownType(typeof(RuleAppCategory))]
	[System.Runtime.Serialization.KnownType(typeof(RuleSetCategory))]
	[System.Runtime.Serialization.KnownType(typeof(SqlQueryCategory))]
	[System.Runtime.Serialization.KnownType(typeof(TableCategory))]
	[System.Runtime.Serialization.KnownType(typeof(TemplateCategory))]
	[System.Runtime.Serialization.KnownType(typeof(UdfLibraryCategory))]
	[System.Runtime.Serialization.KnownType(typeof(UdfDefCategory))]
	[System.Runtime.Serialization.KnownType(typeof(ValueListCategory))]
	[System.Runtime.Serialization.KnownType(typeof(ValueListItemCategory))]
	[System.Runtime.Serialization.KnownType(typeof(ValueListQueryCategory))]
	[System.Runtime.Serialization.KnownType(typeof(VocabularyCategory))]
	[System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[System.Runtime.Serialization.DataContract()]
	public abstract class Category : System.Runtime.Serialization.ISerializable
	{
		// Name is the whole identity of a category; it is the only value written by GetObjectData
		// and the only one read back by the serialization constructor.
		[System.Runtime.Serialization.DataMember()]
		public readonly string Name;
		// HashCode is always recomputed from Name in both constructors, so it stays consistent
		// with Name and is never read from serialized data.
		[System.Runtime.Serialization.DataMember()]
		public readonly int HashCode;
		/// <summary>
		/// Type of the category.
		/// </summary>
		public abstract CategoryType CategoryType { get; }
		/// <summary>
		/// Default Constructor used for serialization.
		/// </summary>
		protected Category() : this(string.Empty) { }
		/// <summary>
		/// Constructor providing category name.
		/// </summary>
		protected Category(String name)
		{
			Name = name;
			// A null name throws here, so every derived constructor must pass a non-null string;
			// the default constructor passes an empty string.
			HashCode = Name.GetHashCode();
		}

		/// <summary>
		/// Category serialization constructor.
		/// </summary>
		protected Category(SerializationInfo info, StreamingContext context)
		{
			Name = (String)info.GetValue("Name", typeof(String));
			// The stored hash is rebuilt after deserialization rather than restored, because
			// string hash codes are not guaranteed to be stable between runtimes.
			HashCode = Name.GetHashCode();
		}

		/// <summary>
		/// Serialization method implemention ISerializable.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Derived classes that add fields override this and must call the base first so that
			// Name is always present for the serialization constructor.
			info.AddValue("Name", Name);
		}
		/// <summary>
		/// Provides name fo Category.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Get Category for a specified native type string.
		/// Supports Primitive types ONLY and not call EntityTypes or others
		/// </summary>
		/// <param name="type">Native data Type</param>
		/// <returns>Returns primitive for primitive data types.</returns>
		public static Category FromNativeType(string type)
		{
			//Remove "[]" if type is [] enumerable
			if (type.EndsWith("[]")) 
				type = type.Substring(0, type.Length - 2);

			//for strongly typed classes, we support any native type that maps to an
			//IxbeLix Primitive
			if (type == TemplateLiterals.TypeNames.BOOLEAN_TYPE_NAME)
				return TemplateCategories.Primitive.Boolean;
			// A char is treated as a one-character string, so it maps to the String category.
			if (type == TemplateLiterals.TypeNames.STRING_TYPE_NAME || type == TemplateLiterals.TypeNames.CHAR_TYPE_NAME)
				return TemplateCategories.Primitive.String;
			// Every signed and unsigned integer width maps to the single Integer category; the
			// actual range of the native type is not kept.
			if (type == TemplateLiterals.TypeNames.INT16_TYPE_NAME ||
				type == TemplateLiterals.TypeNames.INT32_TYPE_NAME ||
				type == TemplateLiterals.TypeNames.INT64_TYPE_NAME ||
				type == TemplateLiterals.TypeNames.UINT16_TYPE_NAME ||
				type == TemplateLiterals.TypeNames.UINT32_TYPE_NAME ||
				type == TemplateLiterals.TypeNames.UINT64_TYPE_NAME ||
				type == TemplateLiterals.TypeNames.BYTE_TYPE_NAME ||
				type == TemplateLiterals.TypeNames.SBYTE_TYPE_NAME) return TemplateCategories.Primitive.Integer;
			// DateTime maps to Date here, not to the DateTime category that FromDataType uses.
			if (type == TemplateLiterals.TypeNames.DATETIME_TYPE_NAME)
				return TemplateCategories.Primitive.Date;
			// Decimal, double and float all map to the Decimal category.
			if (type == TemplateLiterals.TypeNames.DECIMAL_TYPE_NAME ||
				type == TemplateLiterals.TypeNames.DOUBLE_TYPE_NAME ||
				type == TemplateLiterals.TypeNames.FLOAT_TYPE_NAME)
				return TemplateCategories.Primitive.Decimal;

			//don't support the type.
			throw new ApplicationException(String.Format("Template loader does not support {0} '{1}'", "data type", type));
		}


		/// <summary>
		/// FromDataType
		/// </summary>
		/// <param name="type">DataType requested</param>
		/// <returns>Category or null if not found.</returns>
		public static Category FromDataType(DataType type)
		{
			// Uses the single-value categories; any unsupported data type throws instead of
			// returning null.
			return FromDataType(type, false);
		}
		/// <summary>
		/// Returns an appropriate Template Category matching the IxbeLix datatype
		/// </summary>
		/// <param name="type">IxbeLix DataType</param>
		public static Category FromDataType(DataType type, bool isMultiSelect)
		{
			// The multi-select flag only matters for primitive types; Complex, Entity and
			// EntityReference ignore it. Any other data type throws.
			switch (type)
			{
				case DataType.Boolean:
					if (!isMultiSelect)
						return TemplateCategories.Primitive.Boolean;
					return TemplateCategories.Primitive.MultiSelectBoolean;
				case DataType.Complex:
					return TemplateCategories.SchemaElement.Field.ComplexField;
				case DataType.Date:
					if (!isMultiSelect)
						return TemplateCategories.Primitive.Date;
					return TemplateCategories.Primitive.MultiSelectDate;
				case DataType.DateTime:
					if (!isMultiSelect)
						return TemplateCategories.Primitive.DateTime;
					return TemplateCategories.Primitive.MultiSelectDateTime;
				// Entity and EntityReference share one category, so templates cannot tell them
				// apart by category alone.
				case DataType.Entity:
				case DataType.EntityReference:
					return TemplateCategories.SchemaElement.Entity;
				case DataType.Integer:
					if (!isMultiSelect)
						return TemplateCategories.Primitive.Integer;
					return TemplateCategories.Primitive.MultiSelectInteger;
				case DataType.Number:
					if (!isMultiSelect)
						return TemplateCategories.Primitive.Decimal;
					return TemplateCategories.Primitive.MultiSelectDecimal;
				case DataType.String:
					if (!isMultiSelect)
						return TemplateCategories.Primitive.String;
					return TemplateCategories.Primitive.MultiSelectString;
				default:
					throw new ApplicationException(String.Format("Template loader does not support {0} '{1}'", "IxbeLix Datatype", type));
			}
		}

		// Returns the fixed template Guid for a multi-select primitive category name, or
		// Guid.Empty for any other name, including null.
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static Guid GetGuidForMultiValueCategory(string category)
		{
			// Each check compares the category name as a string with the name of the multi-select
			// category.
			if (category == TemplateCategories.Primitive.MultiSelectBoolean)
				return TemplateLiterals.TemplateGuids.MultiSelectBoolean;
			if (category == TemplateCategories.Primitive.MultiSelectDate)
				return TemplateLiterals.TemplateGuids.MultiSelectDate;
			if (category == TemplateCategories.Primitive.MultiSelectDateTime)
				return TemplateLiterals.TemplateGuids.MultiSelectDateTime;
			if (category == TemplateCategories.Primitive.MultiSelectDecimal)
				return TemplateLiterals.TemplateGuids.MultiSelectDecimal;
			if (category == TemplateCategories.Primitive.MultiSelectInteger)
				return TemplateLiterals.TemplateGuids.MultiSelectInteger;
			if (category == TemplateCategories.Primitive.MultiSelectString)
				return TemplateLiterals.TemplateGuids.MultiSelectString;

			return Guid.Empty;
		}


		/// <summary>
		/// Finds the required category (i.e. Context category) based upon the interrogation of the current definition (context)
		/// </summary>
		public static Category FindRequiredCategory(RuleAppCategory appCategory, RuleRepositoryDefBase def)
		{
			//When adding Rule Set to a rule set, the category that was required for my template was the "Rule App" context,
			//Not the rule set folder
			if (def is EntityDef)
				return new EntityContextCategory(appCategory, def as EntityDef);
			// A decision is given an entity context, the same as an entity, so decision templates
			// are found under entity context categories.
			if (def is DecisionDef)
				return new EntityContextCategory(appCategory, def as DecisionDef);
			// Fields and rule sets build their names from their parent's category, so the
			// recursion walks up def.Parent until it reaches an entity, decision or rule
			// application.
			if (def is FieldDef)
				return new FieldCategory(FindRequiredCategory(appCategory, def.Parent), def as FieldDef);
			// Rule set roots and folders are skipped so a rule set's category is named after its
			// owning context rather than after the folder that holds it.
			if (def is RuleSetDef)
				return new RuleSetCategory(FindRequiredCategory(appCategory, def.Parent), def as RuleSetDef);
			else if (def is RuleApplicationDef)
				return new RuleAppCategory(def as RuleApplicationDef);
			else if (def is RuleSetRootDef || def is RuleSetFolderDef)
				return FindRequiredCategory(appCategory, def.Parent);
			// A null def, or a def of a type not listed above, ends up here. A def whose parent
			// chain leaves the known types also ends here.
			throw new IxbeLix.Common.Exceptions.RuleException("Unexpected def found while determining category '" + (def == null ? "null" : def.GetType().Name) + "'");
		}
	}
}
