/*
 * Maps a primitive rule set parameter's repository data type to the public DataType and writes
 * values directly into its state element after session and idle checks. Reads are left to the base
 * getter.
 */
using System;

using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Rule set parameter holding a primitive value; unlike PrimitiveField, an unknown data type
	/// throws.
	/// </summary>
	public class PrimitiveRuleSetParameter : RuleSetParameter
	{
		internal PrimitiveRuleSetParameter(Guid containerId, IInfo valueInfo, IElementContext tracker)
			: base( containerId, valueInfo, tracker )
		{
		}

		public override DataType DataType
		{
			get
			{
				// Checks run in order and the first match wins.
				var dt = (PrimitiveDataTypeInfo)((IValueInfo)Info).DataType;
				if (dt.IsString) return DataType.String;
				if (dt.IsInteger) return DataType.Integer;
				if (dt.IsDecimal) return DataType.Number;
				if (dt.IsBoolean) return DataType.Boolean;
				if (dt.IsDateTime) return DataType.DateTime;
				if (dt.IsDate) return DataType.Date;
				// Any type outside these six throws, naming the runtime type of the info object.
				throw IntegrationExceptionFactory.SDKUnexpectedPrimitiveDataType(Info.GetType().Name);
			}
		}

		public override ElementValue Value
		{
			get { return base.Value; }

			set
			{
				// A parameter cut off from its session is rejected before any state is touched.
				if (!IsConnectedToSession)
					throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "primitive ruleset parameter");
				if (IsFromSDK && !IsIdle)
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

				// Unlike PrimitiveField's setter, there is no calculated-field check, and
				// exceptions from SetValue pass up without logging or wrapping.
				var se = StateElement;
				// A null ElementValue is stored as a null value instead of throwing.
				var val = (value != null) ? value : ElementValue.Create( null );
				var objVal = val.GetValue( false );
				se.SetValue( objVal, Context.Scope, Context.FrameId, Context.ValueStack );
			}
		}
	}
}
