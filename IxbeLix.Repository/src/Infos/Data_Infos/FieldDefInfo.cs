using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Repository.Constraints;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.ValueLists;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A field found by importing an external schema: the field def the schema describes, the source
	/// name and namespace it was mapped from, its restriction facets, and whether it is selected for
	/// use. On synchronization the facets become constraints and value lists on the bound field.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	public class FieldDefInfo : FieldDef
	{
		private static readonly string EnumerationFacet = typeof(XmlSchemaEnumerationFacet).Name;

		private RestrictionInfo[] _restrictions = new RestrictionInfo[0];
		private SubstitutionGroupInfo _substitutionGroupInfo = new SubstitutionGroupInfo();

		public FieldDefInfo()
		{
		}

		/// <summary>
		/// Creates a field named <paramref name="name"/> of the container named
		/// <paramref name="containerName"/>, mapped from the source field
		/// <paramref name="mappedSourceFieldName"/>. The container name only tells where the field
		/// was declared; the field takes its parent when it is added to the container's fields.
		/// </summary>
		public FieldDefInfo(string containerName, string name, DataType dataType, string mappedSourceFieldName)
			: base(name, dataType)
		{
			MappedSourceFieldName = mappedSourceFieldName;
		}

		/// <summary>
		/// Whether the field is taken over into the rule application on synchronization; an imported field is
		/// selected until it is turned off.
		/// </summary>
		public bool IsSelected { get; set; } = true;

		/// <summary>
		/// The name of the element, attribute or column the field was imported from.
		/// </summary>
		public string MappedSourceFieldName { get; set; }

		/// <summary>
		/// The XML namespace of the source element or attribute, or null when it has none.
		/// </summary>
		public string Namespace { get; set; }

		/// <summary>
		/// True when the field was imported from an XML attribute.
		/// </summary>
		public bool IsAttribute { get; set; }

		/// <summary>
		/// The qualified name of the field's simple type; generated value lists are named after it.
		/// </summary>
		public string SimpleTypeFullName { get; set; }

		/// <summary>
		/// The restriction facets of the field's simple type.
		/// </summary>
		public RestrictionInfo[] Restrictions
		{
			get { return _restrictions; }
			set { _restrictions = value ?? new RestrictionInfo[0]; }
		}

		public SubstitutionGroupInfo SubstitutionGroupInfo
		{
			get { return _substitutionGroupInfo; }
			set { _substitutionGroupInfo = value ?? new SubstitutionGroupInfo(); }
		}

		/// <summary>
		/// Returns a plain field def with this field's name, types, collection and read-only settings,
		/// and its child fields converted the same way.
		/// </summary>
		public FieldDef ConvertToFieldDef()
		{
			var fieldDef = new FieldDef(Name, DataType, DataTypeEntityName);
			fieldDef.IsCollection = IsCollection;
			fieldDef.ReadOnly = ReadOnly;
			foreach (FieldDefInfo childField in Fields)
			{
				fieldDef.Fields.Add(childField.ConvertToFieldDef());
			}
			return fieldDef;
		}

		/// <summary>
		/// An entity type is valid for this field when it is the field's own entity type, or an
		/// entity of the same schema that substitutes for it.
		/// </summary>
		public bool IsEntityTypeValid(string entityTypeName)
		{
			if (entityTypeName == DataTypeEntityName)
				return true;

			EntityDefsInfo entityDefsInfo = (ThisEntity as EntityDefInfo)?.ThisEntityDefsInfo;
			EntityDefInfo entity = entityDefsInfo?.EntityDefInfos[entityTypeName];
			return entity != null && SubstitutionGroupInfo.SubClassMappedEntityNames.Contains(entity.MappedSourceEntityName);
		}

		/// <summary>
		/// Adds to <paramref name="fieldDef"/> the constraints this field's facets call for, leaving
		/// out those it already has. Enumerations become one limit-to-value-list constraint only when
		/// the endpoint creates constraints for enumeration fields.
		/// </summary>
		public void CreateConstraintsFromRestrictions(FieldDef fieldDef, ISchemaEndPoint schemaEndPoint)
		{
			foreach (FieldConstraintDef constraint in GetRestrictionConstraints(schemaEndPoint))
			{
				// The expression names the field, so the constraint is parented before it is compared.
				constraint.SetParent(fieldDef.Constraints);
				if (!fieldDef.Constraints.Cast<FieldConstraintDef>().Any(existing => existing.GetType() == constraint.GetType() && existing.TypeAndExpressionAreEqual(constraint)))
					fieldDef.Constraints.Add(constraint);
			}
		}

		/// <summary>
		/// When the endpoint binds enumeration fields to value lists and this field has enumeration
		/// facets, binds <paramref name="fieldDef"/> to a value list of those values, named after the
		/// simple type and kept in <paramref name="generatedValueLists"/> so that fields of one type
		/// share one list.
		/// </summary>
		public void CreateValueListFromRestrictions(FieldDef fieldDef, ISchemaEndPoint schemaEndPoint, IDictionary<string, InlineValueListDef> generatedValueLists)
		{
			if (!schemaEndPoint.BindEnumerationFieldsToValueLists)
				return;

			RestrictionInfo[] enumerations = Restrictions.Where(restriction => restriction.Name == EnumerationFacet).ToArray();
			if (enumerations.Length == 0)
				return;

			string valueListName = GetValueListName(fieldDef);

			InlineValueListDef valueList;
			if (!generatedValueLists.TryGetValue(valueListName, out valueList))
			{
				valueList = new InlineValueListDef(valueListName);
				foreach (RestrictionInfo enumeration in enumerations)
				{
					valueList.Items.Add(new ValueListItemDef(enumeration.Value, enumeration.Value));
				}
				valueList.Attributes[ReservedIxbeLixAttributeGroupKey]["SchemaSyncRestrictionValidationSourceId"] = valueListName;
				valueList.Attributes[ReservedIxbeLixAttributeGroupKey]["SchemaSyncRestrictionEndpointGuid"] = schemaEndPoint.Guid.ToString();
				generatedValueLists[valueListName] = valueList;
			}

			fieldDef.ValueList = new ValueListReferenceDef(valueListName);
		}

		/// <summary>
		/// The name of the value list this field's enumeration facets give, or null when it has none.
		/// </summary>
		public string GetSchemaOriginatedValueListIfAnyName()
		{
			if (!Restrictions.Any(restriction => restriction.Name == EnumerationFacet))
				return null;
			return GetValueListName(this);
		}

		/// <summary>
		/// Generated value lists are named after the simple type, or after the field when the type
		/// has no name.
		/// </summary>
		private string GetValueListName(FieldDef fieldDef)
		{
			return string.IsNullOrEmpty(SimpleTypeFullName)
				? ValueListReferenceDef.CreateValueListName(fieldDef)
				: SimpleTypeFullName.Substring(SimpleTypeFullName.LastIndexOf(':') + 1);
		}

		/// <summary>
		/// Describes each constraint this field's facets call for that <paramref name="fieldDef"/>
		/// does not have.
		/// </summary>
		public IEnumerable<string> GetRestrictionSyncIssues(FieldDef fieldDef, ISchemaEndPoint schemaEndPoint)
		{
			foreach (FieldConstraintDef constraint in GetRestrictionConstraints(schemaEndPoint))
			{
				// The expression names the field, so the constraint is parented before it is compared.
				constraint.SetParent(fieldDef.Constraints);
				if (!fieldDef.Constraints.Cast<FieldConstraintDef>().Any(existing => existing.GetType() == constraint.GetType() && existing.TypeAndExpressionAreEqual(constraint)))
					yield return string.Format("Field '{0}' is missing the schema restriction '{1}'.", fieldDef.Name, constraint.GetType().Name);
			}
		}

		/// <summary>
		/// One constraint per handled facet; a length facet gives a minimum and a maximum length.
		/// </summary>
		private IEnumerable<FieldConstraintDef> GetRestrictionConstraints(ISchemaEndPoint schemaEndPoint)
		{
			foreach (RestrictionInfo restriction in Restrictions)
			{
				if (restriction.Name == EnumerationFacet)
				{
					if (schemaEndPoint.CreateConstraintsForEnumerationFields)
						yield return new LimitToValueListDef();
				}
				else if (restriction.Name == typeof(XmlSchemaPatternFacet).Name)
					yield return new PatternMaskDef(restriction.Value);
				else if (restriction.Name == typeof(XmlSchemaMaxLengthFacet).Name)
					yield return new MaximumLengthDef(int.Parse(restriction.Value));
				else if (restriction.Name == typeof(XmlSchemaMinLengthFacet).Name)
					yield return new MinimumLengthDef(int.Parse(restriction.Value));
				else if (restriction.Name == typeof(XmlSchemaLengthFacet).Name)
				{
					yield return new MinimumLengthDef(int.Parse(restriction.Value));
					yield return new MaximumLengthDef(int.Parse(restriction.Value));
				}
				else if (restriction.Name == typeof(XmlSchemaMinInclusiveFacet).Name)
					yield return new GreaterThanOrEqualDef(restriction.Value);
				else if (restriction.Name == typeof(XmlSchemaMaxInclusiveFacet).Name)
					yield return new LessThanOrEqualDef(restriction.Value);
				else if (restriction.Name == typeof(XmlSchemaMinExclusiveFacet).Name)
					yield return new GreaterThanDef(restriction.Value);
				else if (restriction.Name == typeof(XmlSchemaMaxExclusiveFacet).Name)
					yield return new LessThanDef(restriction.Value);
			}
		}
	}
}
