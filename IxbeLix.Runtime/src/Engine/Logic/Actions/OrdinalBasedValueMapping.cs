/*
 * Maps one state container field to an external object's member chosen by position, and supports
 * only the internal-to-external direction. The index is given directly and is zero-based, or it is
 * parsed from a one-based ExternalValueName. The type helpers report the kind of the field's data
 * type. External access takes one of three forms, chosen by the static type of the target
 * expression: object goes through runtime calls to DynamicGetValue and DynamicSetValue,
 * ValueAccessor uses its int indexer, and any other type uses the member that TypeUtils.GetMember
 * returns. The internal side works on the container element at the field's ElementOrdinal.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using FieldInfo = System.Reflection.FieldInfo;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal class OrdinalBasedValueMapping : ValueMapping
    {
		/// <summary>
		/// The index is used as is, so callers pass it zero-based.
		/// </summary>
		public OrdinalBasedValueMapping( int index, IFieldInfo fieldInfo)
		{
            _index = index;
            _fieldInfo = fieldInfo;
		}

		/// <summary>
		/// ExternalValueName "3" gives _index 2. A name that is not a number sets _index to
		/// int.MinValue and leaves _fieldInfo null.
		/// </summary>
		protected OrdinalBasedValueMapping( IValueMappingInfo info )
		{
			MappingInfo = info;

		    int index;
		    if ( int.TryParse( info.ExternalValueName, out index ))
		    {
		        // The cast throws InvalidCastException unless InternalValueEval is an
		        // IValueEvalInfo.
		        _fieldInfo = (( IValueEvalInfo )info.InternalValueEval ).ValueInfo;
                _index = index-1;
		    }
		    else
		    {
                _index = int.MinValue;
		    }
		}

        #region Overrides

		#region Type helpers

		protected override IContainerInfo GetMemberDataType()
		{
			// Both casts throw unless the field's data type is a collection whose member type is a
			// container.
			return ( IContainerInfo )(( ICollectionInfo )_fieldInfo.DataType ).MemberDataType;
		}

		public override bool IsCollection()
		{
			return _fieldInfo.DataType is ICollectionInfo;
		}

		public override bool IsPrimitiveCollection()
		{
            // IsCollection is checked first, so the cast runs only on collection types.
            return IsCollection() && (( ICollectionInfo )_fieldInfo.DataType ).MapsToPrimitiveCollection;
		}

		public override bool IsContainer()
		{
            return _fieldInfo.DataType.IsContainer;
		}

		public override bool IsPrimitive()
		{
            return _fieldInfo.DataType.IsPrimitive;
		}

		public override bool IsNull()
		{
            return _fieldInfo.DataType.ValueClass == ValueClass.Null;
		}

		#endregion

		#region Mapping

		#region External object mapping

		protected override Expression MapToObject( Expression internalSourceExpr, Type externalType, FunctionCompileContext compileContext )
		{
			throw new NotSupportedException(); // Dynamic object mapping only supports outbound (mapping internal values to external object, not the other way round).
		}

		protected override Expression MapFromObject( Expression externalSourceExpr, Expression internalTargetExpr, FunctionCompileContext compileContext )
		{
			throw new NotSupportedException(); // Dynamic object mapping only supports outbound (mapping internal values to external object, not the other way round).
		}

		protected override bool AppendToCollection
			{ get { return false; } }

		protected override string GetExternalValueDescription()
		{
			// The description shows the zero-based index, so ExternalValueName "3" reads as
			// "member 2".
			return ( string.Format("member {0}", _index ));
		}

		protected override Type GetExternalMemberType( Type externalObjectType )
		{
			var member = TypeUtils.GetMember( externalObjectType, _index );

			// Any member that is not a PropertyInfo is cast to FieldInfo, and that cast throws for
			// other member kinds.
			return member is PropertyInfo
				? (( PropertyInfo )member ).PropertyType
				: (( FieldInfo )member ).FieldType;
		}

		protected override Func<Expression, Expression> GetExternalMemberAssignmentFactory( Expression externalObjectExpr )
		{
			// Object-typed targets are written at run time through DynamicSetValue. Other targets
			// assign to the access expression from GetExternalMemberValueExpression, so that
			// expression must be writable.
			return externalObjectExpr.Type == typeof( object )
				? ((valueExpr) => Expressions.SetValue(externalObjectExpr, _index, valueExpr))
                : (( valueExpr )=>Expression.Assign( GetExternalMemberValueExpression( externalObjectExpr ), valueExpr ))
				;
		}

		protected override Expression GetExternalMemberValueExpression( Expression externalObjectExpr )
		{
			Expression accessExpr;
			// The static type of the expression picks the access form, not the runtime type of the
			// object it yields.
			if( externalObjectExpr.Type == typeof( object ))
				accessExpr = Expressions.GetValue( externalObjectExpr, _index );
			else if( typeof( ValueAccessor ).IsAssignableFrom( externalObjectExpr.Type ))
			{
				// This looks up ValueAccessor's indexer that takes an int, and the constant index
				// becomes its argument.
				var pi = typeof( ValueAccessor ).GetProperty( "Item", new [] { typeof( int ) } );
				accessExpr = Expression.MakeIndex( externalObjectExpr, pi, new[] { Expression.Constant( _index ) } );
			}
			else
			{
				var member = TypeUtils.GetMember( externalObjectExpr.Type, _index );
				accessExpr = Expression.MakeMemberAccess( externalObjectExpr, member );
			}

			return ( accessExpr );
		}

		#endregion

		#region Internal object mapping

		protected override string GetInternalValueDescription()
		{
            return _fieldInfo.Name;
		}

		protected override Expression GetInternalValueExpression( FunctionCompileContext compileContext )
		{
            // Reads go through StateElementExpressions.GetValue, while the assignment target below
            // is the element expression itself.
            return (
                StateElementExpressions.GetValue(
                compileContext,
                StateContainer.Expressions.GetElement( compileContext.ContextExpr, _fieldInfo.ElementOrdinal )));
		}

		protected override Expression GetInternalValueAssignmentTargetExpression( FunctionCompileContext compileContext )
		{
            return (
                StateContainer.Expressions.GetElement( compileContext.ContextExpr, _fieldInfo.ElementOrdinal ));
		}

		#endregion

		#endregion

		#endregion

        /// <summary>
        /// Zero-based member position, or int.MinValue when ExternalValueName did not parse.
        /// </summary>
        protected readonly int _index;
        private readonly IValueInfo _fieldInfo;

        #region Helpers

        /// <summary>
        /// The MethodInfo objects are resolved once in the static constructor and reused by every
        /// built call expression.
        /// </summary>
        private static class Expressions
        {
            private static readonly MethodInfo _dynamicSetValueMethodInfo;
            private static readonly MethodInfo _dynamicGetValueMethodInfo;

            static Expressions()
            {
                // Casting the method groups to delegates gets the MethodInfo without looking up
                // methods by name string.
                _dynamicSetValueMethodInfo = (( Action<object,int,object> )DynamicSetValue).Method;
                _dynamicGetValueMethodInfo = (( Func<object,int,object> )DynamicGetValue).Method;
            }

            public static Expression SetValue( Expression obj, int index, Expression value )
            {
                // The index is fixed into the expression as a constant, so each mapping targets
                // one member.
                return ( ExpressionFactory.Call( _dynamicSetValueMethodInfo, obj, Expression.Constant( index ), value ));
            }

            public static Expression GetValue( Expression obj, int index )
            {
                return ( ExpressionFactory.Call( _dynamicGetValueMethodInfo, obj, Expression.Constant( index ) ));
            }
        }

        #endregion

        /// <summary>
        /// Dynamically assigns an ordinal based value to the given object.
        /// </summary>
        /// <param name="obj">The object to which the value is assigned.</param>
        /// <param name="index">The index of the member to which the value is assigned.</param>
        /// <param name="value">The value to assign.</param>
        public static void DynamicSetValue( object obj, int index, object value )
        {
            // Each call creates a new ObjectValueAccessor around obj. The method is public and
            // static so that expression trees can call it.
            new ObjectValueAccessor( obj )[index] = value;
        }
            
        /// <summary>
        /// Dynamically returns the value of an ordinal based member.
        /// </summary>
        /// <param name="obj">The object from which the value is returned.</param>
        /// <param name="index">The index of the member from which the value is returned.</param>
        /// <returns>The dynamically obtained value.</returns>
        public static object DynamicGetValue( object obj, int index )
        {
            return new ObjectValueAccessor(obj)[index];
        }
    }
}
