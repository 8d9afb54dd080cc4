/*
 * Wraps one field of a running rule session so that rule code and the engine can read it, write it
 * and test it. The abstract members leave Value, the data type and the child elements to each
 * subclass. This base works out the field's definition, validations, read-only and validity flags,
 * and value list from the info object, the state element container and the session. A large set of
 * operator overloads lets a field stand in for a number, bool, date or string. Each overload reads
 * Value and lets ElementValue do the conversion or arithmetic. Nothing is cached, so every use
 * sees the current value.
 */
using System;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Data;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Base for every runtime field. Rule code can use a field directly in arithmetic, comparison,
	/// bitwise, date and text expressions, and each operator reads Value again on every use.
	/// Operands of type Field must be non-null for every operator except == and !=, because all the
	/// others dereference Value.
	/// </summary>
	public abstract class Field : SchemaChildElement, ISchemaElementContainer, ITestableField
	{
		/// <summary>
		/// Each concrete field supplies this. Nothing in this base reads it: IsValid checks the
		/// data type through the info object instead.
		/// </summary>
		public abstract DataType DataType { get; }

		/// <summary>
		/// This member and the abstract Fields, Collections and RuleSets below are left for each
		/// concrete field to return the elements beneath it. This base never calls any of them.
		/// </summary>
		public abstract Collection<SchemaChildElement> GetSchemaElements();

		public abstract Collection<Field> Fields { get; }
		
		public abstract Collection<Runtime.Collection> Collections { get; }

		public abstract Collection<RuleSet> RuleSets { get; }

		/// <summary>
		/// Every other member of this class goes through this one property. IsNull, ToString, the
		/// string conversion and every operator read it, and SetValue writes it. A getter with cost
		/// or side effects runs again on each of those uses. In a binary operator the left
		/// operand's Value is read before the right one's, because C# evaluates operands left to
		/// right.
		/// </summary>
		public abstract ElementValue Value { get; set; }

		/// <summary>
		/// The constructor is internal, so only types in this assembly can derive from Field. The
		/// container id, info and context go to the base unchanged. The ContainerId, Info and
		/// Context members used throughout this class are inherited from there.
		/// </summary>
		internal Field(Guid containerId, IInfo valueInfo, IElementContext context) :
			base(containerId, valueInfo, context)
		{
		}

		/// <summary>
		/// The lookup result is cast to the interface. A def of another kind throws
		/// InvalidCastException, while a null result passes through as null.
		/// </summary>
		internal IFieldOrParameterDef GetFieldOrParameterDef()
		{
			// The whole rule application def is fetched through the context on every call, and
			// nothing is cached here. Repeated calls therefore repeat the lookup.
			return (IFieldOrParameterDef)Context.RuleAppInfo.GetRuleApplicationDef().LookupItemReturnNull(DefGuid);
		}

		/// <summary>
		/// This is a hard cast, so an info that is not an IFieldInfo throws InvalidCastException
		/// here. IsReadOnly and IsValid treat such an info as a writable, valid field.
		/// </summary>
		internal bool DisplayDuringTesting => ((IFieldInfo)Info).DisplayDuringTesting;

		#region Element overrides

		/// <summary>
		/// The def is identified by the source def guid of the value info, not by the id of the
		/// info itself.
		/// </summary>
		internal override Guid DefGuid => ((IValueInfo)Info).SourceDefGuid;

		/// <summary>
		/// Only an EntityField has an entity type name to report. Every other field returns null
		/// through the null-conditional access instead of throwing.
		/// </summary>
		string ITestableField.DataTypeEntityName => (this as EntityField)?.DataTypeEntityName;

		/// <summary>
		/// This forwards to the internal property. The testing interface therefore sees the same
		/// flag, and the same InvalidCastException when the info is not a field info.
		/// </summary>
		bool ITestableField.DisplayDuringTesting => DisplayDuringTesting;

		/// <summary>
		/// Returns true with no check of the info, the data type or the value.
		/// </summary>
		bool ITestableField.SupportsRegressionTester => true;

        /// <summary>
        /// Replaces the base name with the value info's name. The hard cast throws
        /// InvalidCastException when Info is not an IValueInfo. DefGuid uses the same cast, so both
        /// fail together on such an info.
        /// </summary>
        public override string Name
        {
            get
            {
				return ((IValueInfo)Info).Name;
            }
        }

		/// <summary>
		/// Same lookup as GetFieldOrParameterDef, but it casts to the concrete FieldDef. A
		/// parameter def or another non-FieldDef item therefore throws.
		/// </summary>
		public FieldDef GetDef()
		{
			// A guid with no matching item yields null, and casting null never throws, so callers
			// must test the result before using it.
			return (FieldDef)Context.RuleAppInfo.GetRuleApplicationDef().LookupItemReturnNull(DefGuid);
		}
		#endregion

		#region Public API
        /// <summary>
        /// Returns false here, and a subclass may override it.
        /// </summary>
        public virtual bool IsCalculated
        {
            get { return false; }
        }

        /// <summary>
        /// Null by default, and a subclass may override it. Nothing in this base reads it.
        /// </summary>
        public virtual string SourceExpression
        {
            get { return null; }
        }

        /// <summary>
        /// Returns active validations only, the same as GetValidations(true).
        /// </summary>
        public Collection<Validation> GetValidations()
		{
			return GetValidations(true);
		}

        /// <summary>
        /// A validation is kept only when both its container id and its info id match this field.
        /// The same field definition in another container instance is therefore excluded.
        /// </summary>
        public virtual Collection<Validation> GetValidations(bool activeOnly)
        {
            // The session's full validation list is filtered on every call, so the cost grows with
            // the number of validations in the whole session, not with this field. Each
            // validation's TargetField must be non-null, because the predicate dereferences it.
            return new Collection<Validation>(RuleSession.GetValidations(activeOnly)
                .Where(delegate(Validation validation) { return validation.TargetField.ContainerId == ContainerId && validation.TargetField.InfoId == Info.InfoId; }));
        }

		/// <summary>
		/// Classifications owned by this field's state element, looked up by name ignoring case.
		/// </summary>
		public Collection<Classification> Classifications => GetElements<IClassificationInfo, Classification>(
					StateElement.Container.ContainerInfo.Classifications.Where((info => info.ClassificationOwnerInfoId == StateElement.InfoId)),
					(info, name) => info.ClassificationName.Equals(name, StringComparison.OrdinalIgnoreCase), 
					info => StateElement.Container.GetElement(info));

		/// <summary>
		/// A field is read-only if any one of three flags is set: read-only state value, an
		/// authored read-only flag, or a calculated field. An info that is not an IFieldInfo is
		/// never read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
                // This is a soft cast. Any info that is not an IFieldInfo skips all three checks
                // and reaches the final false.
                var iFieldInfo = Info as IFieldInfo;

                if (iFieldInfo != null)
                {
                    // The three checks are independent, and any flag that is set returns true at
                    // once. Their order only decides which flag is read first, not the result.
                    if (iFieldInfo.StateValueIsReadOnly)
                    {
                        return true;
                    }
                    
                    if (iFieldInfo.HasAuthoredReadOnlyFlag)
                    {
                        return true;
                    }
                    
                    // This reads the flag from the info, not from the virtual IsCalculated
                    // property. A subclass override of IsCalculated therefore does not change the
                    // read-only result.
                    if (iFieldInfo.IsCalculatedField)
                    {
                        return true;
                    }
                }

                return false;
			}
		}

		/// <summary>
		/// The flag is read straight from the info on each call. The field's current value plays no
		/// part.
		/// </summary>
		public bool IsTemp
		{
			get
			{
				// Hard cast. This throws for an info that is not an IFieldInfo, unlike IsReadOnly
				// and IsValid, which fall back quietly.
				return ((IFieldInfo) Info).IsMarkedAsTempField;
			}
		}
		
		public bool IsNull
		{
			get 
			{
				// A field counts as null when its value says so, not because of any info flag. If
				// Value returns a null reference, this throws NullReferenceException.
				return Value.IsNull;
			}
		}

		/// <summary>
		/// Any CLR value is wrapped through ElementValue.Create, and the result goes through the
		/// Value setter.
		/// </summary>
		public void SetValue(object value)
		{
			// No check against DataType or IsReadOnly happens here. Whether a read-only or
			// calculated field accepts the write is left to Create and to the subclass setter.
			Value = ElementValue.Create(value);
		}

		/// <summary>
		/// An info that is not an IFieldInfo is always valid. Otherwise the explicit invalid flag
		/// is checked first, and if it is set the entity is never consulted.
		/// </summary>
		public bool IsValid
		{
			get
			{
				// This is a soft cast, so a non-field info reaches the early true below without
				// touching any state.
				var fieldInfo = Info as IFieldInfo;

				if (fieldInfo == null)
				{
					return true;
				}

				// The invalid flag lives in a separate state element. Its stored value is read in
				// the current scope, frame and value stack, then converted to bool.
				if (fieldInfo.HasIsInvalidFieldInfo)
				{
					// GetElement is looked up in this field's own container, so the flag found
					// belongs to this instance of the field.
					var stateElement = StateElement.Container.GetElement(fieldInfo.IsInvalidFieldInfo);

					// ImplicitCaster turns the stored object into a bool. A true flag ends the
					// check as invalid before any entity is loaded, so an entity's own validity
					// can never override an explicit invalid flag.
					if (ImplicitCaster.Convert<bool>(stateElement.GetValue(Context.Scope, Context.FrameId, Context.ValueStack)))
					{
						return false;
					}
				}

				// Only authored entity types pass validity down from the entity. A null entity
				// counts as valid.
				if (fieldInfo.DataType.IsContainer && ((IContainerInfo)fieldInfo.DataType).IsAuthoredEntity)
				{
					// ToEntity turns the field's value into its entity. For example, if the flag
					// is false and the field holds an authored entity whose IsValid is false, the
					// field is invalid. The same check is skipped for a container type that is not
					// authored, so that field stays valid.
					var entity = Value.ToEntity();

					if (entity != null)
					{
						return entity.IsValid;
					}
				}

				// Reached when no flag is set and the type is not an authored entity, or when the
				// value converted to a null entity.
				return true;
			}
		}

		/// <summary>
		/// Uses the concrete FieldInfo type. Another IFieldInfo implementation reports no value
		/// list here.
		/// </summary>
		public bool HasValueList
		{
			get
			{
				// This only reports whether a list is associated. A state-resolved list can still
				// give null from AssociatedValueList even when this returns true.
				var fieldInfo = Info as FieldInfo;

				return (fieldInfo != null && fieldInfo.HasAssociatedValueList);
			}			
		}

		/// <summary>
		/// Returns null when the info is not a field info, when no list is associated, or when a
		/// state-resolved list currently holds null.
		/// </summary>
		public ValueList AssociatedValueList
		{
			get
			{
				// This is a soft cast first, so a non-field info goes straight to the final null.
				var fieldInfo = Info as IFieldInfo;

				if (fieldInfo != null)
				{
					// Cast to the concrete type. An IFieldInfo that is not a FieldInfo throws
					// InvalidCastException here, while HasValueList returns false for it.
					var info = (FieldInfo)fieldInfo;

					if (info.HasAssociatedValueList)
					{
						var valueListInfo = info.AssociatedValueList;

						// A state-resolved list is read from another field's current value in this
						// scope and frame. A static list is fetched from session data by its name.
						if (valueListInfo.RequiresStateToResolve)
						{
							// ValueListFieldInfo identifies the other field whose state holds the
							// list object to use.
							var valueListField = info.ValueListFieldInfo;

							var element = StateElement.Container.GetElement(valueListField);

							// This is a hard cast of the stored object. A value of another type
							// throws InvalidCastException, while null passes the cast and falls
							// through to the final null.
							var obj = (ValueList)element.GetValue(Context.Scope, Context.FrameId, Context.ValueStack);

							if (obj != null)
							{
								return obj;
							}
						}
						else
						{
							// The list is fetched by its name from session data each time. No null
							// check is made here, so whatever GetValueList returns for an unknown
							// name is returned as it is.
							var valueList = RuleSession.Data.GetValueList(valueListInfo.ValueList.Name);

							return valueList;
						}
					}
				}

				return null;
			}
		}
		#endregion

		#region Operators
		/// <summary>
		/// These overrides keep base equality and hashing. They exist alongside the user-defined ==
		/// and != so both stay consistent.
		/// </summary>
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(Field lhs, Field rhs)
        {
            // ReferenceEquals is used so that these null checks do not call this operator again.
            // Two nulls are equal, and exactly one null is unequal.
            if (ReferenceEquals(lhs, null) && ReferenceEquals(rhs, null))
            {
                return true;
            }

            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
            {
                return false;
            }

            // The right operand is passed as Element, so the comparison goes through Element's
            // Equals rather than the operators defined here.
            return lhs.Equals((Element)rhs);
        }

        /// <summary>
        /// This is the negation of ==, so the two operators can never disagree, including for null
        /// operands. null != null is false, and a field != null is true.
        /// </summary>
        public static bool operator !=(Field lhs, Field rhs)
        {
            return !(lhs == rhs);
        }

		/// <summary>
		/// Field-to-Field and Field-to-ElementValue arithmetic stays in ElementValue. The engine's
		/// own operators then decide the result type.
		/// </summary>
		public static ElementValue operator +(Field lhs, Field rhs)
		{
			// Both Values are read, left first, and the sum comes back as an ElementValue. The
			// result can be assigned to another field's Value without a conversion step.
			return lhs.Value + rhs.Value;
		}

		public static ElementValue operator +(Field lhs, ElementValue rhs)
		{
			// The right operand is already an ElementValue, so only the left field is read.
			return lhs.Value + rhs;
		}

		public static ElementValue operator +(ElementValue lhs, Field rhs)
		{
			// This is the mirror form, with the plain ElementValue on the left and the field read
			// second.
			return lhs + rhs.Value;
		}

		public static ElementValue operator -(Field lhs, Field rhs)
        {
            // Subtraction follows the addition pattern, and ElementValue decides the result type.
            // Operand order matters: lhs minus rhs.
            return lhs.Value - rhs.Value;
        }

        public static ElementValue operator -(Field lhs, ElementValue rhs)
        {
            return lhs.Value - rhs;
        }

        public static ElementValue operator -(ElementValue lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

		public static ElementValue operator *(Field lhs, Field rhs)
        {
            // Multiplication stays in ElementValue too. Any overflow or precision rule is the one
            // that type applies.
            return lhs.Value * rhs.Value;
        }

        public static ElementValue operator *(Field lhs, ElementValue rhs)
        {
            return lhs.Value * rhs;
        }

        public static ElementValue operator *(ElementValue lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static ElementValue operator /(Field lhs, Field rhs)
        {
            // A zero divisor read from a field goes to ElementValue's division operator. Nothing
            // here checks for zero before dividing.
            return lhs.Value / rhs.Value;
        }

        public static ElementValue operator /(Field lhs, ElementValue rhs)
        {
            return lhs.Value / rhs;
        }

        public static ElementValue operator /(ElementValue lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

		public static ElementValue operator %(Field lhs, Field rhs)
        {
            // The remainder follows the same path as division. Whether a zero divisor throws is up
            // to ElementValue.
            return lhs.Value % rhs.Value;
        }

        public static ElementValue operator %(Field lhs, ElementValue rhs)
        {
            return lhs.Value % rhs;
        }

        public static ElementValue operator %(ElementValue lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }
		
		/// <summary>
		/// Field-to-Field comparisons return bool. The mixed Field and ElementValue comparisons
		/// below return ElementValue, as the ElementValue operator produces.
		/// </summary>
		public static bool operator >(Field lhs, Field rhs)
        {
            // Both fields' values are read, left first, and compared. The declared bool return
            // lets the result go straight into an if or a ternary.
            return lhs.Value > rhs.Value;
        }

		/// <summary>
		/// This returns ElementValue, not bool. The caller must convert it before using it as a
		/// condition.
		/// </summary>
		public static ElementValue operator >(Field lhs, ElementValue rhs)
        {
            return lhs.Value > rhs;
        }

		public static ElementValue operator >(ElementValue lhs, Field rhs)
        {
            // This is the mirror form with the plain ElementValue on the left, and the caller
            // again receives an ElementValue.
            return lhs > rhs.Value;
        }

        public static bool operator >=(Field lhs, Field rhs)
        {
            // The Field-to-Field >= also returns bool, unlike its mixed forms below.
            return lhs.Value >= rhs.Value;
        }

        public static ElementValue operator >=(Field lhs, ElementValue rhs)
        {
            // The result stays an ElementValue, as with the mixed > form.
            return lhs.Value >= rhs;
        }

        public static ElementValue operator >=(ElementValue lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator <(Field lhs, Field rhs)
        {
            // Strict less-than between two fields returns bool. Values that compare equal give
            // false.
            return lhs.Value < rhs.Value;
        }

		public static ElementValue operator <(Field lhs, ElementValue rhs)
        {
            return lhs.Value < rhs;
        }

		public static ElementValue operator <(ElementValue lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

		public static bool operator <=(Field lhs, Field rhs)
        {
            // Less-or-equal between two fields returns bool, and it is true when the values
            // compare equal.
            return lhs.Value <= rhs.Value;
        }

        public static ElementValue operator <=(Field lhs, ElementValue rhs)
        {
            return lhs.Value <= rhs;
        }

        public static ElementValue operator <=(ElementValue lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

		/// <summary>
		/// Conversion to bool used by rule conditions. The nullable form below keeps a null value
		/// as null instead of forcing a bool.
		/// </summary>
		public static implicit operator bool(Field value)
        {
            // What a null value becomes here is decided by ToBoolean, not by this operator.
            return value.Value.ToBoolean();
        }

		public static implicit operator bool?(Field value)
        {
            return value.Value.ToNullableBoolean();
        }

        /// <summary>
        /// Non-short-circuit logical AND and OR with bool operands. Both sides are always
        /// evaluated.
        /// </summary>
        public static bool operator &(Field lhs, bool rhs)
        {
            // A bool operand selects this overload, while an int operand selects the bitwise int
            // form further down. So field & true is logical and field & 1 is bitwise.
            return lhs.Value & rhs;
        }

		public static bool operator &(bool lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        /// <summary>
        /// The bool? forms use lifted three-valued logic. For example, null &amp; false gives
        /// false, and null &amp; true gives null.
        /// </summary>
        public static bool? operator &(Field lhs, bool? rhs)
        {
            // If the field's value converts to true and rhs is null, the result is null. With rhs
            // false, the result is false.
            return lhs.Value & rhs;
        }

        public static bool? operator &(bool? lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static bool operator |(Field lhs, bool rhs)
        {
            // Logical OR with a plain bool: a field holding false OR true gives true. The field is
            // read even when rhs is true, because | does not short-circuit.
            return lhs.Value | rhs;
        }

        public static bool operator |(bool lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static bool? operator |(Field lhs, bool? rhs)
        {
            // Three-valued OR: null | true gives true and null | false gives null. For example, a
            // field whose value converts to a null bool? gives true when ORed with true.
            return lhs.Value | rhs;
        }

        public static bool? operator |(bool? lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        /// <summary>
        /// Together with the &amp; and | operators this lets a field be used in &amp;&amp; and ||
        /// expressions.
        /// </summary>
        public static bool operator true(Field value)
        {
            // Value is converted to bool by ElementValue for this test. The same conversion
            // decides whether the field counts as true in an if or a loop condition.
            return value.Value;
        }

        public static bool operator false(Field value)
        {
            return value.Value;
        }

        /// <summary>
        /// Implicit numeric conversions delegate to ElementValue conversions. Range and null
        /// handling are whatever those conversions do.
        /// </summary>
        public static implicit operator long(Field value)
        {
            // Because the conversions are implicit, a field can be passed straight to a method
            // that takes long. The value is read at the moment of the call, not when the field was
            // obtained.
            return value.Value;
        }

        public static implicit operator long?(Field value)
        {
            // The nullable form can carry a missing value, which the non-nullable form above has
            // no way to express.
            return value.Value;
        }

        public static implicit operator int(Field value)
        {
            // With implicit conversions to many numeric types, passing a field where several of
            // them fit can be ambiguous to the compiler. Each operator overload below names its
            // exact operand type.
            return value.Value;
        }

        public static implicit operator int?(Field value)
        {
            return value.Value;
        }

        public static implicit operator short(Field value)
        {
            return value.Value;
        }

        public static implicit operator short?(Field value)
        {
            return value.Value;
        }

        /// <summary>
        /// A negative stored number is handled by ElementValue's ulong conversion, not here.
        /// </summary>
        public static implicit operator ulong(Field value)
        {
            return value.Value;
        }

        public static implicit operator ulong?(Field value)
        {
            return value.Value;
        }

        public static implicit operator uint(Field value)
        {
            return value.Value;
        }

        public static implicit operator uint?(Field value)
        {
            return value.Value;
        }

        public static implicit operator ushort(Field value)
        {
            return value.Value;
        }

        public static implicit operator ushort?(Field value)
        {
            return value.Value;
        }

        /// <summary>
        /// byte holds 0 to 255. What happens to a value outside that range is up to ElementValue's
        /// conversion.
        /// </summary>
        public static implicit operator byte(Field value)
        {
            return value.Value;
        }

        public static implicit operator byte?(Field value)
        {
            return value.Value;
        }

        /// <summary>
        /// The result is a UTF-16 code unit. For example, a code of 65 is 'A'.
        /// </summary>
        public static implicit operator char(Field value)
        {
            return value.Value;
        }

        public static implicit operator char?(Field value)
        {
            return value.Value;
        }

        /// <summary>
        /// The long overloads return long. The nullable overloads are lifted, so a null operand
        /// gives a null result.
        /// </summary>
        public static long operator +(Field lhs, long rhs)
        {
            // When the addition is done in long, long.MaxValue + 1 wraps to long.MinValue in an
            // unchecked context and throws OverflowException in a checked one.
            return lhs.Value + rhs;
        }

        public static long operator +(long lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static long? operator +(Field lhs, long? rhs)
        {
            // For example, a field holding 5 plus a long? of 3 gives 8, while a long? of null
            // gives null, not 5.
            return lhs.Value + rhs;
        }

        public static long? operator +(long? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        /// <summary>
        /// int operands give int results. In an unchecked context an overflow wraps, so
        /// int.MaxValue + 1 gives int.MinValue.
        /// </summary>
        public static int operator +(Field lhs, int rhs)
        {
            return lhs.Value + rhs;
        }

        public static int operator +(int lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static int? operator +(Field lhs, int? rhs)
        {
            // A field holding 2 plus an int? of 40 gives 42, and an int? of null gives null.
            return lhs.Value + rhs;
        }

        public static int? operator +(int? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

		/// <summary>
		/// short, ushort, byte and char operands produce int, following C# numeric promotion. For
		/// example, a field holding 200 plus a byte of 100 gives the int 300, not a byte.
		/// </summary>
		public static int operator +(Field lhs, short rhs)
        {
            return lhs.Value + rhs;
        }

        public static int operator +(short lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static int? operator +(Field lhs, short? rhs)
        {
            // The nullable short form still yields int?, not short?. For example, a field holding
            // 2 plus a short? of 3 gives the int? 5.
            return lhs.Value + rhs;
        }

        public static int? operator +(short? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        /// <summary>
        /// ulong operands keep unsigned results. Mixing them with a signed value needs the
        /// ElementValue conversion to choose ulong.
        /// </summary>
        public static ulong operator +(Field lhs, ulong rhs)
        {
            return lhs.Value + rhs;
        }

        public static ulong operator +(ulong lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static ulong? operator +(Field lhs, ulong? rhs)
        {
            // A null ulong? gives null. Otherwise the sum is unsigned 64-bit: 10 + 5 gives 15UL.
            return lhs.Value + rhs;
        }

        public static ulong? operator +(ulong? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        /// <summary>
        /// uint results are unsigned. In an unchecked context 3u - 5u wraps to 4294967294.
        /// </summary>
        public static uint operator +(Field lhs, uint rhs)
        {
            return lhs.Value + rhs;
        }

        public static uint operator +(uint lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static uint? operator +(Field lhs, uint? rhs)
        {
            // A null uint? gives null, and otherwise 7 + 8 gives 15u.
            return lhs.Value + rhs;
        }

        public static uint? operator +(uint? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static int operator +(Field lhs, ushort rhs)
        {
            // ushort follows short, and the result widens to int. For example, a field holding
            // 65535 plus a ushort of 1 gives the int 65536, not 0.
            return lhs.Value + rhs;
        }

        public static int operator +(ushort lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static int? operator +(Field lhs, ushort? rhs)
        {
            return lhs.Value + rhs;
        }

        public static int? operator +(ushort? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

		public static int operator +(Field lhs, byte rhs)
        {
            return lhs.Value + rhs;
        }

        public static int operator +(byte lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static int? operator +(Field lhs, byte? rhs)
        {
            // The nullable byte form yields int?. A field holding 255 plus a byte? of 1 gives 256,
            // and a null byte? gives null.
            return lhs.Value + rhs;
        }

        public static int? operator +(byte? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        /// <summary>
        /// A char operand is added as its UTF-16 code. 'A' + a field holding 1 gives the int 66,
        /// not a string.
        /// </summary>
        public static int operator +(Field lhs, char rhs)
        {
            return lhs.Value + rhs;
        }

        public static int operator +(char lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static int? operator +(Field lhs, char? rhs)
        {
            // In the lifted char form a null char? gives null. Otherwise the sum is a code number:
            // a field holding 1 plus 'a' gives 98.
            return lhs.Value + rhs;
        }

        public static int? operator +(char? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }
		
		public static long operator -(Field lhs, long rhs)
        {
            // long subtraction: a field holding 3 minus a long 5 gives -2.
            return lhs.Value - rhs;
        }

        public static long operator -(long lhs, Field rhs)
        {
            // This form computes lhs minus the field, so 10 minus a field holding 4 gives 6.
            return lhs - rhs.Value;
        }

        public static long? operator -(Field lhs, long? rhs)
        {
            return lhs.Value - rhs;
        }

        public static long? operator -(long? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static int operator -(Field lhs, int rhs)
        {
            // int subtraction wraps in an unchecked context, so int.MinValue - 1 gives
            // int.MaxValue.
            return lhs.Value - rhs;
        }

        public static int operator -(int lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static int? operator -(Field lhs, int? rhs)
        {
            return lhs.Value - rhs;
        }

        public static int? operator -(int? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

		public static int operator -(Field lhs, short rhs)
        {
            // The result widens to int, so a field holding 3 minus a short of 5 gives the int -2.
            return lhs.Value - rhs;
        }

        public static int operator -(short lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static int? operator -(Field lhs, short? rhs)
        {
            return lhs.Value - rhs;
        }

        public static int? operator -(short? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        /// <summary>
        /// Unsigned subtraction that goes below zero wraps in an unchecked context and throws
        /// OverflowException in a checked one.
        /// </summary>
        public static ulong operator -(Field lhs, ulong rhs)
        {
            return lhs.Value - rhs;
        }

        public static ulong operator -(ulong lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static ulong? operator -(Field lhs, ulong? rhs)
        {
            // A null ulong? gives null. A non-null rhs larger than the field's value wraps or
            // throws, as the ulong form above describes.
            return lhs.Value - rhs;
        }

        public static ulong? operator -(ulong? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static uint operator -(Field lhs, uint rhs)
        {
            return lhs.Value - rhs;
        }

        public static uint operator -(uint lhs, Field rhs)
        {
            // With the field on the right, 10u minus a field holding 3 gives 7u.
            return lhs - rhs.Value;
        }

        public static uint? operator -(Field lhs, uint? rhs)
        {
            return lhs.Value - rhs;
        }

        public static uint? operator -(uint? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static int operator -(Field lhs, ushort rhs)
        {
            // ushort operands widen to int before subtracting. So 3 - 5 gives the int -2 instead
            // of wrapping as an unsigned result would.
            return lhs.Value - rhs;
        }

        public static int operator -(ushort lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static int? operator -(Field lhs, ushort? rhs)
        {
            return lhs.Value - rhs;
        }

        public static int? operator -(ushort? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

		public static int operator -(Field lhs, byte rhs)
        {
            // byte subtraction also yields int: a field holding 0 minus a byte of 1 gives -1.
            return lhs.Value - rhs;
        }

        public static int operator -(byte lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static int? operator -(Field lhs, byte? rhs)
        {
            return lhs.Value - rhs;
        }

        public static int? operator -(byte? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static int operator -(Field lhs, char rhs)
        {
            // Subtracting a char uses its code. A field holding 100 minus 'a', whose code is 97,
            // gives 3.
            return lhs.Value - rhs;
        }

        public static int operator -(char lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static int? operator -(Field lhs, char? rhs)
        {
            return lhs.Value - rhs;
        }

        public static int? operator -(char? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }
		
		public static long operator *(Field lhs, long rhs)
        {
            // In an unchecked context a long product that overflows wraps. For example,
            // 4611686018427387904 * 4 gives 0.
            return lhs.Value * rhs;
        }

        public static long operator *(long lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static long? operator *(Field lhs, long? rhs)
        {
            return lhs.Value * rhs;
        }

        public static long? operator *(long? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int operator *(Field lhs, int rhs)
        {
            // An int product of 65536 * 65536 wraps to 0 in an unchecked context and throws in a
            // checked one.
            return lhs.Value * rhs;
        }

        public static int operator *(int lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int? operator *(Field lhs, int? rhs)
        {
            return lhs.Value * rhs;
        }

        public static int? operator *(int? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int operator *(Field lhs, short rhs)
        {
            // short operands widen, so 300 * 300 gives the int 90000, well outside the short
            // range.
            return lhs.Value * rhs;
        }

        public static int operator *(short lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int? operator *(Field lhs, short? rhs)
        {
            return lhs.Value * rhs;
        }

        public static int? operator *(short? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static ulong operator *(Field lhs, ulong rhs)
        {
            // A ulong product of 3 and 5 is 15UL. The field's value has to convert to ulong
            // through ElementValue first.
            return lhs.Value * rhs;
        }

        public static ulong operator *(ulong lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static ulong? operator *(Field lhs, ulong? rhs)
        {
            return lhs.Value * rhs;
        }

        public static ulong? operator *(ulong? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static uint operator *(Field lhs, uint rhs)
        {
            return lhs.Value * rhs;
        }

        public static uint operator *(uint lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static uint? operator *(Field lhs, uint? rhs)
        {
            return lhs.Value * rhs;
        }

        public static uint? operator *(uint? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int operator *(Field lhs, ushort rhs)
        {
            // ushort widens, so a field holding 65535 times 2 gives the int 131070.
            return lhs.Value * rhs;
        }

        public static int operator *(ushort lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int? operator *(Field lhs, ushort? rhs)
        {
            return lhs.Value * rhs;
        }

        public static int? operator *(ushort? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int operator *(Field lhs, byte rhs)
        {
            // byte widens, so a field holding 16 times a byte of 16 gives the int 256.
            return lhs.Value * rhs;
        }

        public static int operator *(byte lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int? operator *(Field lhs, byte? rhs)
        {
            return lhs.Value * rhs;
        }

        public static int? operator *(byte? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int operator *(Field lhs, char rhs)
        {
            // A field holding 2 times 'A' gives 130, because 'A' takes part as its code, 65.
            return lhs.Value * rhs;
        }

        public static int operator *(char lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static int? operator *(Field lhs, char? rhs)
        {
            return lhs.Value * rhs;
        }

        public static int? operator *(char? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }
		
		/// <summary>
		/// Integral division truncates toward zero, so 7 / 2 is 3 and -7 / 2 is -3. A zero divisor
		/// throws DivideByZeroException, and a null nullable operand gives null instead.
		/// </summary>
		public static long operator /(Field lhs, long rhs)
        {
            return lhs.Value / rhs;
        }

        public static long operator /(long lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static long? operator /(Field lhs, long? rhs)
        {
            // A null divisor gives null and is never checked for zero, so 7 / null is null, not an
            // exception.
            return lhs.Value / rhs;
        }

        public static long? operator /(long? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static int operator /(Field lhs, int rhs)
        {
            // Besides a zero divisor, int.MinValue / -1 also throws OverflowException.
            return lhs.Value / rhs;
        }

        public static int operator /(int lhs, Field rhs)
        {
            // Here the field is the divisor: 10 divided by a field holding 4 gives 2, and a field
            // holding 0 throws.
            return lhs / rhs.Value;
        }

        public static int? operator /(Field lhs, int? rhs)
        {
            return lhs.Value / rhs;
        }

        public static int? operator /(int? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static int operator /(Field lhs, short rhs)
        {
            // The division is done after widening to int. A field holding -32768 divided by a
            // short of -1 therefore gives the int 32768.
            return lhs.Value / rhs;
        }

        public static int operator /(short lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static int? operator /(Field lhs, short? rhs)
        {
            return lhs.Value / rhs;
        }

        public static int? operator /(short? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static ulong operator /(Field lhs, ulong rhs)
        {
            // Unsigned division also truncates, so 7UL / 2 gives 3UL, and there is no negative
            // case.
            return lhs.Value / rhs;
        }

        public static ulong operator /(ulong lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static ulong? operator /(Field lhs, ulong? rhs)
        {
            return lhs.Value / rhs;
        }

        public static ulong? operator /(ulong? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static uint operator /(Field lhs, uint rhs)
        {
            return lhs.Value / rhs;
        }

        public static uint operator /(uint lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static uint? operator /(Field lhs, uint? rhs)
        {
            return lhs.Value / rhs;
        }

        public static uint? operator /(uint? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static int operator /(Field lhs, ushort rhs)
        {
            // The ushort divisor widens to int, and a divisor of 0 still throws
            // DivideByZeroException.
            return lhs.Value / rhs;
        }

        public static int operator /(ushort lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static int? operator /(Field lhs, ushort? rhs)
        {
            return lhs.Value / rhs;
        }

        public static int? operator /(ushort? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static int operator /(Field lhs, byte rhs)
        {
            // A byte divisor widens to int too, so 255 / 2 gives the int 127.
            return lhs.Value / rhs;
        }

        public static int operator /(byte lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static int? operator /(Field lhs, byte? rhs)
        {
            return lhs.Value / rhs;
        }

        public static int? operator /(byte? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static int operator /(Field lhs, char rhs)
        {
            // A char divisor counts as its code. A field holding 130 divided by 'A' gives 2.
            return lhs.Value / rhs;
        }

        public static int operator /(char lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static int? operator /(Field lhs, char? rhs)
        {
            return lhs.Value / rhs;
        }

        public static int? operator /(char? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }
		
		/// <summary>
		/// Integral remainder takes the sign of the dividend, so -7 % 3 is -1. A zero divisor
		/// throws DivideByZeroException.
		/// </summary>
		public static long operator %(Field lhs, long rhs)
        {
            return lhs.Value % rhs;
        }

        public static long operator %(long lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static long? operator %(Field lhs, long? rhs)
        {
            // For example, a field holding 7 % a long? of 4 gives 3, and a null long? gives null.
            return lhs.Value % rhs;
        }

        public static long? operator %(long? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static int operator %(Field lhs, int rhs)
        {
            return lhs.Value % rhs;
        }

        public static int operator %(int lhs, Field rhs)
        {
            // The field is the divisor here. The sign follows the dividend, so 7 % a field holding
            // -3 gives 1.
            return lhs % rhs.Value;
        }

        public static int? operator %(Field lhs, int? rhs)
        {
            return lhs.Value % rhs;
        }

        public static int? operator %(int? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static int operator %(Field lhs, short rhs)
        {
            // The result is widened to int: a field holding 10 % a short of 4 gives the int 2.
            return lhs.Value % rhs;
        }

        public static int operator %(short lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static int? operator %(Field lhs, short? rhs)
        {
            return lhs.Value % rhs;
        }

        public static int? operator %(short? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static ulong operator %(Field lhs, ulong rhs)
        {
            // Unsigned remainder: 10UL % 4 gives 2UL.
            return lhs.Value % rhs;
        }

        public static ulong operator %(ulong lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static ulong? operator %(Field lhs, ulong? rhs)
        {
            return lhs.Value % rhs;
        }

        public static ulong? operator %(ulong? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static uint operator %(Field lhs, uint rhs)
        {
            return lhs.Value % rhs;
        }

        public static uint operator %(uint lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static uint? operator %(Field lhs, uint? rhs)
        {
            return lhs.Value % rhs;
        }

        public static uint? operator %(uint? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static int operator %(Field lhs, ushort rhs)
        {
            // ushort widens to int, so the remainder is an int. A field holding 65535 % 256 gives
            // 255.
            return lhs.Value % rhs;
        }

        public static int operator %(ushort lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static int? operator %(Field lhs, ushort? rhs)
        {
            return lhs.Value % rhs;
        }

        public static int? operator %(ushort? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static int operator %(Field lhs, byte rhs)
        {
            // A field holding 300 % a byte of 256 gives the int 44.
            return lhs.Value % rhs;
        }

        public static int operator %(byte lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static int? operator %(Field lhs, byte? rhs)
        {
            return lhs.Value % rhs;
        }

        public static int? operator %(byte? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static int operator %(Field lhs, char rhs)
        {
            // The char divisor counts as its code. A field holding 100 % 'A' gives 35.
            return lhs.Value % rhs;
        }

        public static int operator %(char lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static int? operator %(Field lhs, char? rhs)
        {
            return lhs.Value % rhs;
        }

        public static int? operator %(char? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        /// <summary>
        /// Comparisons with a non-nullable number return plain bool.
        /// </summary>
        public static bool operator >(Field lhs, long rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(long lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        /// <summary>
        /// Lifted comparisons return false whenever either side is null. This means neither x &gt;
        /// null nor x &lt;= null is true.
        /// </summary>
        public static bool operator >(Field lhs, long? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(long? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, int rhs)
        {
            // For example, a field holding 5 > 3 is true, while 5 > 5 is false.
            return lhs.Value > rhs;
        }

        public static bool operator >(int lhs, Field rhs)
        {
            // The operands are reversed here: 3 > a field holding 5 is false.
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, int? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(int? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, short rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(short lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, short? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(short? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, ulong rhs)
        {
            // In ulong, 9223372036854775808 > 1 is true. The same bits read as a long are negative
            // and would compare below 1.
            return lhs.Value > rhs;
        }

        public static bool operator >(ulong lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, ulong? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(ulong? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, uint rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(uint lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, uint? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(uint? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, ushort rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(ushort lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, ushort? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(ushort? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, byte rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(byte lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, byte? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(byte? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, char rhs)
        {
            // This compares against the code: a field holding 66 > 'A' is true, because 'A' is 65.
            return lhs.Value > rhs;
        }

        public static bool operator >(char lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, char? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(char? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }
		
		public static bool operator <(Field lhs, long rhs)
        {
            // A field holding 3 < 5 is true, and 5 < 5 is false.
            return lhs.Value < rhs;
        }

        public static bool operator <(long lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, long? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(long? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, int rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(int lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, int? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(int? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

		public static bool operator <(Field lhs, short rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(short lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, short? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(short? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, ulong rhs)
        {
            // Unsigned less-than: 0UL is below every other ulong.
            return lhs.Value < rhs;
        }

        public static bool operator <(ulong lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, ulong? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(ulong? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, uint rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(uint lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, uint? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(uint? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, ushort rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(ushort lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, ushort? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(ushort? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, byte rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(byte lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, byte? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(byte? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, char rhs)
        {
            // A field holding 64 < 'A' is true, because 'A' is 65.
            return lhs.Value < rhs;
        }

        public static bool operator <(char lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, char? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(char? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }
		
		public static bool operator >=(Field lhs, long rhs)
        {
            // Equal operands satisfy >=, so a field holding 5 >= 5 is true.
            return lhs.Value >= rhs;
        }

        public static bool operator >=(long lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, long? rhs)
        {
            // In the lifted forms !(x >= null) is true while x < null is false. Negating a
            // comparison is therefore not the same as the opposite comparison when null is
            // possible.
            return lhs.Value >= rhs;
        }

        public static bool operator >=(long? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, int rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(int lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, int? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(int? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, short rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(short lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, short? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(short? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, ulong rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(ulong lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, ulong? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(ulong? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, uint rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(uint lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, uint? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(uint? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, ushort rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(ushort lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, ushort? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(ushort? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, byte rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(byte lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, byte? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(byte? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, char rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(char lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, char? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(char? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }
		
		public static bool operator <=(Field lhs, long rhs)
        {
            // <= is true for equal operands: 5 <= 5 is true, and 6 <= 5 is false.
            return lhs.Value <= rhs;
        }

        public static bool operator <=(long lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, long? rhs)
        {
            // Lifted <= gives false even when both sides are null, so null <= null is false.
            return lhs.Value <= rhs;
        }

        public static bool operator <=(long? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, int rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(int lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, int? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(int? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, short rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(short lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, short? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(short? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, ulong rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(ulong lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, ulong? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(ulong? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, uint rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(uint lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, uint? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(uint? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, ushort rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(ushort lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, ushort? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(ushort? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, byte rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(byte lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, byte? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(byte? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, char rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(char lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, char? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(char? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

		/// <summary>
		/// Only int shift counts are defined. For an int left operand only the low 5 bits of the
		/// count are used, so a shift by 33 acts as a shift by 1.
		/// </summary>
		public static int operator <<(Field lhs, int rhs)
		{
			return lhs.Value << rhs;
		}

		public static int operator >>(Field lhs, int rhs)
		{
			// >> on an int keeps the sign, so -8 >> 1 gives -4. The count is masked to its low 5
			// bits, as with <<.
			return lhs.Value >> rhs;
		}
		
		/// <summary>
		/// Bitwise operators on integral values. The narrow types are promoted to int, as with
		/// arithmetic.
		/// </summary>
		public static long operator &(Field lhs, long rhs)
        {
            return lhs.Value & rhs;
        }

        public static long operator &(long lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static long? operator &(Field lhs, long? rhs)
        {
            // Lifted & on long? gives null when either side is null. This differs from bool? &,
            // where false & null gives false.
            return lhs.Value & rhs;
        }

        public static long? operator &(long? lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static int operator &(Field lhs, int rhs)
        {
            // For example, a field holding 12 & 10 gives 8, because binary 1100 & 1010 is 1000.
            return lhs.Value & rhs;
        }

        public static int operator &(int lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static int? operator &(Field lhs, int? rhs)
        {
            return lhs.Value & rhs;
        }

        public static int? operator &(int? lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

		public static int operator &(Field lhs, short rhs)
        {
            // A short is widened to int first, so a negative short is sign-extended. A field
            // holding 255 & a short of -1 gives 255.
            return lhs.Value & rhs;
        }

        public static int operator &(short lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static int? operator &(Field lhs, short? rhs)
        {
            return lhs.Value & rhs;
        }

        public static int? operator &(short? lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static ulong operator &(Field lhs, ulong rhs)
        {
            // ulong AND: 6UL & 3 gives 2UL.
            return lhs.Value & rhs;
        }

        public static ulong operator &(ulong lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static ulong? operator &(Field lhs, ulong? rhs)
        {
            return lhs.Value & rhs;
        }

        public static ulong? operator &(ulong? lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static uint operator &(Field lhs, uint rhs)
        {
            return lhs.Value & rhs;
        }

        public static uint operator &(uint lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static uint? operator &(Field lhs, uint? rhs)
        {
            return lhs.Value & rhs;
        }

        public static uint? operator &(uint? lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static int operator &(Field lhs, ushort rhs)
        {
            return lhs.Value & rhs;
        }

        public static int operator &(ushort lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static int? operator &(Field lhs, ushort? rhs)
        {
            return lhs.Value & rhs;
        }

        public static int? operator &(ushort? lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

		public static int operator &(Field lhs, byte rhs)
        {
            // A field holding 0x1F0 & a byte of 0xFF gives 0xF0 as an int.
            return lhs.Value & rhs;
        }

        public static int operator &(byte lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static int? operator &(Field lhs, byte? rhs)
        {
            return lhs.Value & rhs;
        }

        public static int? operator &(byte? lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static int operator &(Field lhs, char rhs)
        {
            // This masks the code unit. A field holding 0xDF & 'a' gives 65, the code of 'A'.
            return lhs.Value & rhs;
        }

        public static int operator &(char lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }

        public static int? operator &(Field lhs, char? rhs)
        {
            return lhs.Value & rhs;
        }

        public static int? operator &(char? lhs, Field rhs)
        {
            return lhs & rhs.Value;
        }
		
		public static long operator |(Field lhs, long rhs)
        {
            // | sets bits: a field holding 12 | 3 gives 15.
            return lhs.Value | rhs;
        }

        public static long operator |(long lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static long? operator |(Field lhs, long? rhs)
        {
            return lhs.Value | rhs;
        }

        public static long? operator |(long? lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static int operator |(Field lhs, int rhs)
        {
            // An int operand selects this bitwise form over the bool | form above, so field | 1 is
            // bitwise and field | true is logical.
            return lhs.Value | rhs;
        }

        public static int operator |(int lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static int? operator |(Field lhs, int? rhs)
        {
            return lhs.Value | rhs;
        }

        public static int? operator |(int? lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static int operator |(Field lhs, short rhs)
        {
            return lhs.Value | rhs;
        }

        public static int operator |(short lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static int? operator |(Field lhs, short? rhs)
        {
            return lhs.Value | rhs;
        }

        public static int? operator |(short? lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static ulong operator |(Field lhs, ulong rhs)
        {
            // ulong OR: 8UL | 1 gives 9UL.
            return lhs.Value | rhs;
        }

        public static ulong operator |(ulong lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static ulong? operator |(Field lhs, ulong? rhs)
        {
            return lhs.Value | rhs;
        }

        public static ulong? operator |(ulong? lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static uint operator |(Field lhs, uint rhs)
        {
            return lhs.Value | rhs;
        }

        public static uint operator |(uint lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static uint? operator |(Field lhs, uint? rhs)
        {
            return lhs.Value | rhs;
        }

        public static uint? operator |(uint? lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static int operator |(Field lhs, ushort rhs)
        {
            return lhs.Value | rhs;
        }

        public static int operator |(ushort lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static int? operator |(Field lhs, ushort? rhs)
        {
            return lhs.Value | rhs;
        }

        public static int? operator |(ushort? lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static int operator |(Field lhs, byte rhs)
        {
            return lhs.Value | rhs;
        }

        public static int operator |(byte lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static int? operator |(Field lhs, byte? rhs)
        {
            return lhs.Value | rhs;
        }

        public static int? operator |(byte? lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }

        public static int operator |(Field lhs, char rhs)
        {
            return lhs.Value | rhs;
        }

        public static int operator |(char lhs, Field rhs)
        {
            // 'A' | a field holding 32 gives 97, the code of 'a'.
            return lhs | rhs.Value;
        }

        public static int? operator |(Field lhs, char? rhs)
        {
            return lhs.Value | rhs;
        }

        public static int? operator |(char? lhs, Field rhs)
        {
            return lhs | rhs.Value;
        }
		
		public static long operator ^(Field lhs, long rhs)
        {
            // ^ keeps the bits that differ: a field holding 12 ^ 10 gives 6.
            return lhs.Value ^ rhs;
        }

        public static long operator ^(long lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static long? operator ^(Field lhs, long? rhs)
        {
            // A null nullable operand gives null, whatever the other side holds.
            return lhs.Value ^ rhs;
        }

        public static long? operator ^(long? lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int operator ^(Field lhs, int rhs)
        {
            // A field holding 5 ^ -1 gives -6, the bitwise complement of 5.
            return lhs.Value ^ rhs;
        }

        public static int operator ^(int lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int? operator ^(Field lhs, int? rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static int? operator ^(int? lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int operator ^(Field lhs, short rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static int operator ^(short lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int? operator ^(Field lhs, short? rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static int? operator ^(short? lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static ulong operator ^(Field lhs, ulong rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static ulong operator ^(ulong lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static ulong? operator ^(Field lhs, ulong? rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static ulong? operator ^(ulong? lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static uint operator ^(Field lhs, uint rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static uint operator ^(uint lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static uint? operator ^(Field lhs, uint? rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static uint? operator ^(uint? lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int operator ^(Field lhs, ushort rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static int operator ^(ushort lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int? operator ^(Field lhs, ushort? rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static int? operator ^(ushort? lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int operator ^(Field lhs, byte rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static int operator ^(byte lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int? operator ^(Field lhs, byte? rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static int? operator ^(byte? lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int operator ^(Field lhs, char rhs)
        {
            // A field holding 32 ^ 'a' gives 65, the code of 'A'.
            return lhs.Value ^ rhs;
        }

        public static int operator ^(char lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }

        public static int? operator ^(Field lhs, char? rhs)
        {
            return lhs.Value ^ rhs;
        }

        public static int? operator ^(char? lhs, Field rhs)
        {
            return lhs ^ rhs.Value;
        }
		
		/// <summary>
		/// Date conversions and comparisons go through ElementValue's DateTime conversion. A lifted
		/// comparison with a null date is always false.
		/// </summary>
		public static implicit operator DateTime(Field value)
        {
            return value.Value;
        }

        public static implicit operator DateTime?(Field value)
        {
            return value.Value;
        }

        public static bool operator >(Field lhs, DateTime rhs)
        {
            // When the comparison is done between DateTime values, only ticks count and Kind is
            // ignored. A local and a UTC value with the same ticks compare equal.
            return lhs.Value > rhs;
        }

		public static bool operator >(DateTime lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

		public static bool operator >(Field lhs, DateTime? rhs)
        {
            return lhs.Value > rhs;
        }

		public static bool operator >(DateTime? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }
		
		public static bool operator <(Field lhs, DateTime rhs)
        {
            // A field one tick earlier than rhs compares less.
            return lhs.Value < rhs;
        }

        public static bool operator <(DateTime lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, DateTime? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(DateTime? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }
		
		public static bool operator >=(Field lhs, DateTime rhs)
        {
            // >= is true for equal ticks, so a field holding exactly rhs passes both >= and <=.
            return lhs.Value >= rhs;
        }

        public static bool operator >=(DateTime lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, DateTime? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(DateTime? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }
		
		public static bool operator <=(Field lhs, DateTime rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(DateTime lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, DateTime? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(DateTime? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }
		
		/// <summary>
		/// decimal, double and float conversions delegate to ElementValue.
		/// </summary>
		public static implicit operator decimal(Field value)
        {
            return value.Value;
        }

        public static implicit operator decimal?(Field value)
        {
            return value.Value;
        }

        public static implicit operator double(Field value)
        {
            // A double is binary floating point, so a value such as 0.1 is held only
            // approximately.
            return value.Value;
        }

        public static implicit operator double?(Field value)
        {
            return value.Value;
        }

        public static implicit operator float(Field value)
        {
            // float has about seven significant digits, so 16777217 becomes 16777216 as a float.
            return value.Value;
        }

        public static implicit operator float?(Field value)
        {
            return value.Value;
        }

        public static decimal operator +(Field lhs, decimal rhs)
        {
            // decimal sums are exact in base ten: 0.1m + 0.2m gives 0.3m. A decimal overflow
            // throws OverflowException in any context.
            return lhs.Value + rhs;
        }

        public static decimal operator +(decimal lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static decimal? operator +(Field lhs, decimal? rhs)
        {
            return lhs.Value + rhs;
        }

        public static decimal? operator +(decimal? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static double operator +(Field lhs, double rhs)
        {
            // double sums round, so 0.1 + 0.2 gives 0.30000000000000004.
            return lhs.Value + rhs;
        }

        public static double operator +(double lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static double? operator +(Field lhs, double? rhs)
        {
            return lhs.Value + rhs;
        }

        public static double? operator +(double? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static float operator +(Field lhs, float rhs)
        {
            // The float result is rounded to float precision, which is coarser than double.
            return lhs.Value + rhs;
        }

        public static float operator +(float lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static float? operator +(Field lhs, float? rhs)
        {
            return lhs.Value + rhs;
        }

        public static float? operator +(float? lhs, Field rhs)
        {
            return lhs + rhs.Value;
        }

        public static decimal operator -(Field lhs, decimal rhs)
        {
            // decimal subtraction is exact: 1m - 0.9m gives 0.1m.
            return lhs.Value - rhs;
        }

        public static decimal operator -(decimal lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static decimal? operator -(Field lhs, decimal? rhs)
        {
            return lhs.Value - rhs;
        }

        public static decimal? operator -(decimal? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static double operator -(Field lhs, double rhs)
        {
            // double subtraction rounds: 1 - 0.9 gives 0.09999999999999998.
            return lhs.Value - rhs;
        }

        public static double operator -(double lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

		public static double? operator -(Field lhs, double? rhs)
        {
            return lhs.Value - rhs;
        }

        public static double? operator -(double? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static float operator -(Field lhs, float rhs)
        {
            return lhs.Value - rhs;
        }

        public static float operator -(float lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }

        public static float? operator -(Field lhs, float? rhs)
        {
            return lhs.Value - rhs;
        }

        public static float? operator -(float? lhs, Field rhs)
        {
            return lhs - rhs.Value;
        }
		
		public static decimal operator *(Field lhs, decimal rhs)
        {
            // decimal products keep scale, so 1.5m * 2 gives 3.0m.
            return lhs.Value * rhs;
        }

        public static decimal operator *(decimal lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static decimal? operator *(Field lhs, decimal? rhs)
        {
            return lhs.Value * rhs;
        }

        public static decimal? operator *(decimal? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static double operator *(Field lhs, double rhs)
        {
            // A double product can overflow to infinity instead of throwing: 1e308 * 10 gives
            // PositiveInfinity.
            return lhs.Value * rhs;
        }

        public static double operator *(double lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static double? operator *(Field lhs, double? rhs)
        {
            return lhs.Value * rhs;
        }

        public static double? operator *(double? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static float operator *(Field lhs, float rhs)
        {
            return lhs.Value * rhs;
        }

        public static float operator *(float lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        public static float? operator *(Field lhs, float? rhs)
        {
            return lhs.Value * rhs;
        }

        public static float? operator *(float? lhs, Field rhs)
        {
            return lhs * rhs.Value;
        }

        /// <summary>
        /// A decimal zero divisor throws DivideByZeroException. A double or float zero divisor
        /// gives infinity or NaN instead.
        /// </summary>
        public static decimal operator /(Field lhs, decimal rhs)
        {
            return lhs.Value / rhs;
        }

        public static decimal operator /(decimal lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static decimal? operator /(Field lhs, decimal? rhs)
        {
            return lhs.Value / rhs;
        }

        public static decimal? operator /(decimal? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static double operator /(Field lhs, double rhs)
        {
            // For example, 1 / 0.0 gives PositiveInfinity and 0 / 0.0 gives NaN.
            return lhs.Value / rhs;
        }

        public static double operator /(double lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static double? operator /(Field lhs, double? rhs)
        {
            return lhs.Value / rhs;
        }

        public static double? operator /(double? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static float operator /(Field lhs, float rhs)
        {
            return lhs.Value / rhs;
        }

        public static float operator /(float lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }

        public static float? operator /(Field lhs, float? rhs)
        {
            return lhs.Value / rhs;
        }

        public static float? operator /(float? lhs, Field rhs)
        {
            return lhs / rhs.Value;
        }
		
		public static decimal operator %(Field lhs, decimal rhs)
        {
            // decimal remainder: 5.5m % 2 gives 1.5m, and a zero divisor throws
            // DivideByZeroException.
            return lhs.Value % rhs;
        }

        public static decimal operator %(decimal lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static decimal? operator %(Field lhs, decimal? rhs)
        {
            return lhs.Value % rhs;
        }

        public static decimal? operator %(decimal? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        /// <summary>
        /// Floating-point remainder takes the dividend's sign. 5.5 % 2 gives 1.5.
        /// </summary>
        public static double operator %(Field lhs, double rhs)
        {
            return lhs.Value % rhs;
        }

        public static double operator %(double lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static double? operator %(Field lhs, double? rhs)
        {
            return lhs.Value % rhs;
        }

        public static double? operator %(double? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static float operator %(Field lhs, float rhs)
        {
            // A float remainder by zero gives NaN instead of throwing.
            return lhs.Value % rhs;
        }

        public static float operator %(float lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }

        public static float? operator %(Field lhs, float? rhs)
        {
            return lhs.Value % rhs;
        }

        public static float? operator %(float? lhs, Field rhs)
        {
            return lhs % rhs.Value;
        }
		
		public static bool operator >(Field lhs, decimal rhs)
        {
            // The decimal comparison is exact: a field holding 0.3 > 0.29m is true.
            return lhs.Value > rhs;
        }

        public static bool operator >(decimal lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, decimal? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(decimal? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

		public static bool operator >(Field lhs, double rhs)
        {
            // Every double comparison with NaN is false. A NaN on either side makes >, <, >= and
            // <= all return false.
            return lhs.Value > rhs;
        }

        public static bool operator >(double lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, double? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(double? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, float rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(float lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }

        public static bool operator >(Field lhs, float? rhs)
        {
            return lhs.Value > rhs;
        }

        public static bool operator >(float? lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }
		
		public static bool operator <(Field lhs, decimal rhs)
        {
            // A field holding 2.5 < 3m is true.
            return lhs.Value < rhs;
        }

        public static bool operator <(decimal lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, decimal? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(decimal? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, double rhs)
        {
            // -0.0 and 0.0 compare equal, so neither is less than the other.
            return lhs.Value < rhs;
        }

        public static bool operator <(double lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, double? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(double? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

		public static bool operator <(Field lhs, float rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(float lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }

        public static bool operator <(Field lhs, float? rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(float? lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }
		
		public static bool operator >=(Field lhs, decimal rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(decimal lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, decimal? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(decimal? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        /// <summary>
        /// A field holding 1.0 &gt;= 1.0 is true, while NaN &gt;= NaN is false.
        /// </summary>
        public static bool operator >=(Field lhs, double rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(double lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, double? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(double? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

		public static bool operator >=(Field lhs, float rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(float lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }

        public static bool operator >=(Field lhs, float? rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(float? lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }
		
		public static bool operator <=(Field lhs, decimal rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(decimal lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, decimal? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(decimal? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        /// <summary>
        /// &lt;= with NaN on either side is false, just like the other ordering operators.
        /// </summary>
        public static bool operator <=(Field lhs, double rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(double lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, double? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(double? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

		public static bool operator <=(Field lhs, float rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(float lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }

        public static bool operator <=(Field lhs, float? rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(float? lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }
		
		/// <summary>
		/// Converts through ToString, which is Value.ToString(), not through an ElementValue
		/// conversion.
		/// </summary>
		public static implicit operator string(Field value)
        {
            return value.ToString();
        }

        /// <summary>
        /// String concatenation. The field's value takes part in the concatenation as text.
        /// </summary>
        public static string operator +(Field lhs, string rhs)
        {
			// For example, a field whose text is "5" plus "x" gives "5x". This is text joining, so
			// the operand type chosen decides between the numeric 5 + 1 = 6 and the text "5" + "1"
			// = "51".
			return lhs.Value + rhs;
        }

        public static string operator +(string lhs, Field rhs)
        {
			// Operand order is kept: "x" plus a field whose text is "5" gives "x5".
			return lhs + rhs.Value;
        }

		/// <summary>
		/// String comparison uses ElementValue's string comparison operators. C# defines no
		/// ordering operators on string itself.
		/// </summary>
		public static bool operator >(Field lhs, string rhs)
        {
            // How case and culture affect the ordering is decided by ElementValue's string
            // comparison, not here.
            return lhs.Value > rhs;
        }

        public static bool operator >(string lhs, Field rhs)
        {
            return lhs > rhs.Value;
        }
		
		public static bool operator >=(Field lhs, string rhs)
        {
            return lhs.Value >= rhs;
        }

        public static bool operator >=(string lhs, Field rhs)
        {
            return lhs >= rhs.Value;
        }
		
		public static bool operator <(Field lhs, string rhs)
        {
            return lhs.Value < rhs;
        }

        public static bool operator <(string lhs, Field rhs)
        {
            return lhs < rhs.Value;
        }
		
		public static bool operator <=(Field lhs, string rhs)
        {
            return lhs.Value <= rhs;
        }

        public static bool operator <=(string lhs, Field rhs)
        {
            return lhs <= rhs.Value;
        }
		#endregion

		/// <summary>
		/// The text form of a field is the text form of its current value.
		/// </summary>
		public override string ToString()
		{
			// If Value returns a null reference, this throws NullReferenceException. The implicit
			// string conversion above goes through this same path.
			return Value.ToString();
		}
	}
}
