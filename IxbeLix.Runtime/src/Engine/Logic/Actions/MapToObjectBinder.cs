/*
 * Builds a dynamic binding rule that copies each non-system field of a state container onto a
 * target object by position. The first argument carries the state container, and the remaining
 * arguments build the compile context. Each enabled field gets an OrdinalBasedValueMapping with a
 * running index, and the outbound expressions are joined into one block. The rule is restricted to
 * containers with the same info id, because the field list is fixed into the expression.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal class MapToObjectBinder : DynamicMetaObjectBinder
	{
		public override Type ReturnType
			{ get { return ( typeof( void )); }}

		public override DynamicMetaObject Bind( DynamicMetaObject target, DynamicMetaObject[] args )
		{
			var deferred = BindingUtils.DeferIfNecessary( Defer, target, args );
			if( deferred != null ) return ( deferred );

			var targetObject = target;
			var invokedObject = args[0];
			var compileContext = DynamicCompileContext.MakeCompileContext(
				args.Skip( 1 )
					.ToArray()
				);

			var stateContainer = ( StateContainer )invokedObject.Value;

			var fieldExprs = new List<Expression>();
			var enabledFields = stateContainer.ContainerInfo.Fields.Where( ( f ) => !f.IsSystemField );
			// The index counts only enabled fields, so system fields take no ordinal: with fields
			// [system, A, B], A maps to member 0 and B to member 1.
			var index = 0;
			foreach( var field in enabledFields )
			{
				var mapping = new OrdinalBasedValueMapping( index++, field );
				fieldExprs.Add( mapping.MapOutbound( BindingUtils.GetLimitExpression( targetObject ), compileContext ));
			}

			// Expression.Block throws on an empty list, so a container without enabled fields
			// yields Expression.Empty instead.
			var mappingExpression = fieldExprs.Count > 0
				? ( Expression )Expression.Block( fieldExprs )
				: Expression.Empty()
				;

			var restrictions = BindingUtils.GetTypeRestriction( invokedObject );

			// The field list was read from this container's info, so the rule may be reused only
			// where the info id matches.
			restrictions = restrictions.Merge(
				BindingRestrictions.GetExpressionRestriction(
					new EqualToExpression(
						StateContainer.Expressions.ContainerInfoInfoId(
							StateContainer.Expressions.ContainerInfo(
								BindingUtils.GetLimitExpression( invokedObject ))),
						Expression.Constant(stateContainer.ContainerInfo.InfoId ) )));

			return ( new DynamicMetaObject( mappingExpression, restrictions ));
		}
	}
}
