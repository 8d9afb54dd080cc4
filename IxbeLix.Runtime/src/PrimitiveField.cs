/*
 * Wraps a field that holds one primitive value. Reads and writes go to the field's state element
 * with the context's scope, frame id and value stack, and only after checking that the element
 * still belongs to the session and, for SDK elements, that the engine is idle. Child fields,
 * collections, rulesets and schema elements all throw, since a primitive has none; lookup of a
 * child by name searches classifications only.
 */
using System;
using System.Dynamic;
using System.Linq;

using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime
{
	public class PrimitiveField : Field
	{
		internal PrimitiveField(Guid containerId, IInfo valueInfo, IElementContext context)
			: base(containerId, valueInfo, context)
		{
		}

		/// <summary>
		/// Matches display names case-insensitively and returns null when none matches.
		/// </summary>
		internal override Element GetChildElement(String name)
		{
			return Classifications.FirstOrDefault(c => c.DisplayName.ToLowerInvariant() == name.ToLowerInvariant());
		}

		public override Boolean IsCalculated => ((IFieldInfo)Info).IsCalculatedField;

		/// <summary>
		/// Null for fields that are not calculated.
		/// </summary>
		public override String SourceExpression => IsCalculated ? ((IFieldInfo)Info).CalculationSourceExpression : null;

		internal override String ContextPropertiesKey
		{
			get
			{
				var sc = StateElement.Container;
				// Prefixing the container id keeps keys distinct for same-named fields in
				// different containers.
				return String.Format("{0}+{1}", sc.ContainerId, Name);
			}
		}

		public override Collection<SchemaChildElement> GetSchemaElements() =>
			throw IntegrationExceptionFactory.SDKPrimitiveFieldsHaveNoChildElements();

		public override Collection<Field> Fields =>	throw IntegrationExceptionFactory.SDKPrimitiveFieldsHaveNoChildFields();

		public override Collection<Collection> Collections => throw IntegrationExceptionFactory.SDKPrimitiveFieldsHaveNoChildCollections();

		public override Collection<RuleSet> RuleSets => throw IntegrationExceptionFactory.SDKPrimitiveFieldsHaveNoRuleSets();

		/// <summary>
		/// Checks run in a fixed order, so the first matching flag wins, and a type that matches
		/// none of them maps to None.
		/// </summary>
		public override DataType DataType
			{
				get
				{
				var dt = (PrimitiveDataTypeInfo)((IValueInfo)Info).DataType;
					if (dt.IsString) return DataType.String;
					if (dt.IsInteger) return DataType.Integer;
					if (dt.IsDecimal) return DataType.Number;
					if (dt.IsBoolean) return DataType.Boolean;
					if (dt.IsDateTime) return DataType.DateTime;
					if (dt.IsDate) return DataType.Date;
					return DataType.None;
				}
			}

		public override ElementValue Value
		{
				get
				{
				// Read failures are logged to the session for SDK elements and then rethrown
				// unchanged.
				return ElementValue.ForPrimitiveValue(() =>
				{
					if (!IsConnectedToSession)
						throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "primitive field");
					if (IsFromSDK && !IsIdle)
						throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

					var se = StateElement;
					try
					{
						return se.GetValue( Context.Scope, Context.FrameId, Context.ValueStack );
					}
					catch( Exception e )
					{
						if( IsFromSDK )
							RuleSession.LogException( this, e );
						throw;
					}
				});
				}
				set
				{
					if (!IsConnectedToSession)
						throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "primitive field");
					if (IsFromSDK && !IsIdle)
						throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

					// Calculated fields reject writes, but only after the session and idle checks
					// have passed.
					if (IsCalculated)
						throw new InvalidOperationException("Cannot set the value of a calculated field.");

					try
					{
						var se = StateElement;
						// A null assignment becomes an ElementValue wrapping null, so the state
						// element receives a null object value.
						var val = (value != null) ? value : ElementValue.Create( null );
						var objVal = val.GetValue( false );
						se.SetValue( objVal, Context.Scope, Context.FrameId, Context.ValueStack );
					}
					catch(Exception ex)
					{
						if( IsFromSDK )
							RuleSession.LogException( this, ex );
						// Unlike the getter, the setter repackages any failure as an integration
						// exception.
						throw IntegrationExceptionFactory.PackageAsIntegrationException( ex );
					}
				}
			}

		/// <summary>
		/// Dynamic assignment to "Value" accepts raw objects by wrapping them in an ElementValue;
		/// any other member name goes to the base.
		/// </summary>
		internal override Boolean TrySetMember(SetMemberBinder binder, Object value)
		{
			if (binder.Name == "Value")
			{
				if (value is ElementValue)
				{
					Value = (ElementValue)value;
				}
				else
				{
					Value = ElementValue.ForPrimitiveValue(() => value);
				}
				return true;
			}
			return base.TrySetMember(binder, value);
		}
	}
}
