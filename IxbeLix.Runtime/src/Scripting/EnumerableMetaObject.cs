/*
 * Gives script code a fixed set of collection methods and a Count property on any IEnumerable
 * value by binding dynamic member access to public static helpers in the same class.
 * BindInvokeMember and BindGetMember switch on the member name, and each Make method checks the
 * argument count and runtime argument types at bind time. The result is either an expression that
 * throws an engine exception, or a call to the static overload that reflection finds from the
 * arguments' limit types. The type restrictions added for those arguments limit reuse of the
 * cached rule to arguments of the same types. Callbacks arrive as .NET delegates or as
 * ScriptFunction objects, and a ScriptFunction's ArgumentCount picks, at call time, between an
 * item-only and an index-and-item call.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Scripting
{
	[System.Reflection.Obfuscation]
	internal class EnumerableMetaObject : InteropMetaObject
	{
		/// <summary>
		/// The restriction is a runtime TypeIs test rather than an exact type test, so one rule
		/// matches any value implementing IEnumerable. The bound calls convert the target to
		/// IEnumerable before passing it to a helper.
		/// </summary>
		public EnumerableMetaObject( Expression expr, System.Collections.IEnumerable value ) 
			: base( expr, BindingRestrictions.GetExpressionRestriction( Expression.TypeIs( expr, typeof( System.Collections.IEnumerable ) ) ), value )
		{
		}

		/// <summary>
		/// Lets a derived binder supply its own restrictions in place of the IEnumerable type test.
		/// </summary>
		protected EnumerableMetaObject( Expression expr, BindingRestrictions restrictions, System.Collections.IEnumerable value ) 
			: base( expr, restrictions, value )
		{
		}

		public override DynamicMetaObject BindInvokeMember( InvokeMemberBinder binder, DynamicMetaObject[] args )
		{
			// The match on the member name is exact and case-sensitive. Each Make method returns
			// either a call rule or a rule whose body throws.
			switch( binder.Name )
			{
				case "ForEach":
					return MakeForEach( args );
				case "Reverse":
					return MakeReverse( args );
				case "Filter":
					return MakeFilter( args );
				case "Transform":
					return MakeTransform( args );
				case "Union":
					return MakeUnion( args );
				case "Intersect":
					return MakeIntersect( args );
				case "GetRange":
					return MakeGetRange( args );
				case "TrueForAll":
					return MakeTrueForAll( args );
				case "TrueForAny":
					return MakeTrueForAny( args );
				case "OrderBy":
					return MakeOrderBy( args );
				default:
					// Names not listed above reach the base binder only when the limit type is an
					// interop type. For other enumerables the script gets a not-callable error.
					if ( TypeHelpers.IsInteropType( LimitType ) )
					{
						return base.BindInvokeMember( binder, args );
					}
					else
					{
						// The exception object is created here, at bind time, and embedded as a
						// constant. Each later call that runs this rule throws that same instance.
						return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.MemberIsNotAcallableMethod( binder.Name ) ) ) ), Restrictions );
					}
			}
		}

		public override DynamicMetaObject BindGetMember( GetMemberBinder binder )
		{
			// Count is the one property handled here, and it is computed rather than stored.
			if ( binder.Name == "Count" )
			{
				// The count comes from LINQ Count over TypeHelpers.ToEngineEnumerable of the
				// value. It is worked out again each time the bound expression runs.
				Func<System.Collections.IEnumerable, int> extractor = ( ienum => TypeHelpers.ToEngineEnumerable( ienum ).Count() );
				// The delegate's Target becomes the call instance when it has one, and null gives
				// a static call, so either shape of delegate can be called. The target is
				// converted to IEnumerable to match the lambda's parameter.
				return new DynamicMetaObject( ExpressionFactory.Call( extractor.Target == null ? null : Expression.Constant( extractor.Target ), extractor.Method, Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) ) ), Restrictions );
			}
			else
			{
				if ( TypeHelpers.IsInteropType( LimitType ) )
				{
					return base.BindGetMember( binder );
				}
				else
				{
					// Same pattern as the method case, but raising the property form of the error.
					return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.MemberIsNotACallableProperty( binder.Name ) ) ) ), Restrictions );
				}
			}
		}

		/// <summary>
		/// Takes a key selector and an optional comparer. Either both are ScriptFunction, or the
		/// key is a Func&lt;object,object&gt; and the comparer a Func&lt;object,object,int&gt;. A
		/// mixed pair, such as a Func key with a ScriptFunction comparer, fails the second-argument
		/// check.
		/// </summary>
		private DynamicMetaObject MakeOrderBy( DynamicMetaObject[] args )
		{

			if ( args.Count() != 1 && args.Count() != 2 )
			{
				// The count reaches the message as text, for example "3" when three arguments were
				// passed.
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArguments( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else if ( args[0].LimitType != typeof( Func<object, object> ) && args[0].LimitType != typeof( ScriptFunction ) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesFirstArgumentToOrderByMethodMustBeX() ) ) ), Restrictions );
			}
			else if ( args.Count() == 2 && args[1].LimitType != ( args[0].LimitType == typeof( ScriptFunction ) ? typeof( ScriptFunction ) : typeof( Func<object, object, int> ) ) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesSecondArgumentToOrderByMethodMustBeX() ) ) ), Restrictions );
			}
			else
			{
				// Converting the target gives the expression the IEnumerable type expected by the
				// first parameter of each helper overload.
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				Expression callExpr = null;
				// Starts from the target's own restriction. Type checks for the callbacks are
				// merged in below.
				BindingRestrictions restrictions = Restrictions;

				if ( args.Count() == 1 )
				{
					// GetMethod matches exact parameter types, so the key selector's LimitType
					// chooses the Func or the ScriptFunction overload. The checks above make sure
					// a matching overload exists.
					callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "OrderBy", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), args[0].LimitType }, null ), expr, BindingUtils.GetLimitExpression( args[0] ) );
				}
				else
				{
					// With two arguments, the pair of limit types chooses one of the
					// three-parameter overloads. Only on this path is there a comparer whose type
					// must be restricted.
					callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "OrderBy", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), args[0].LimitType, args[1].LimitType }, null ), expr, BindingUtils.GetLimitExpression( args[0] ), BindingUtils.GetLimitExpression( args[1] ) );
					restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[1] ) );
				}
				// This ties the rule to the key selector's type. A later call passing the other
				// delegate type then rebinds instead of reaching an overload whose parameter does
				// not fit.
				restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[0] ) );
				return new DynamicMetaObject( callExpr, restrictions );
			}
		}

		/// <summary>
		/// The key callback projects each item and the comparer orders the keys. LINQ OrderBy is
		/// lazy and stable: the callbacks run only once the result is enumerated, and items with
		/// equal keys keep their source order.
		/// </summary>
		public static IEnumerable<object> OrderBy( System.Collections.IEnumerable ienum, Func<object, object> makeKey, Func<object, object, int> comparer )
		{
			return TypeHelpers.ToEngineEnumerable( ienum ).OrderBy( item => makeKey( item ), new _Comparer( comparer ) );
		}

		public static IEnumerable<object> OrderBy( System.Collections.IEnumerable ienum, Func<object, object> makeKey )
		{
			// With no comparer, keys are ordered by the default comparer for object, so the keys
			// must be mutually comparable through IComparable.
			return TypeHelpers.ToEngineEnumerable( ienum ).OrderBy( item => makeKey( item ) );
		}



		public static IEnumerable<object> OrderBy( System.Collections.IEnumerable ienum, ScriptFunction makeKey, ScriptFunction comparer )
		{
			// The key function is invoked with null followed by the item, the same calling form
			// the ScriptFunction callbacks use throughout this class.
			return TypeHelpers.ToEngineEnumerable( ienum ).OrderBy( item => makeKey.Invoke( null, item ), new _Comparer( comparer ) );
		}

		public static IEnumerable<object> OrderBy( System.Collections.IEnumerable ienum, ScriptFunction makeKey )
		{
			return TypeHelpers.ToEngineEnumerable( ienum ).OrderBy( item => makeKey.Invoke( null, item ) );
		}

		/// <summary>
		/// Accepts one predicate: Func&lt;object,bool&gt;, Func&lt;int,object,bool&gt; or
		/// ScriptFunction. A ScriptFunction's arity is not checked here; the helper checks it when
		/// it runs.
		/// </summary>
		private DynamicMetaObject MakeTrueForAny( DynamicMetaObject[] args )
		{

			if ( args.Count() != 1 )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsForTrueForAny( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else if ( args[0].LimitType != typeof( Func<object, bool> ) && args[0].LimitType != typeof( Func<int,object, bool> ) && args[0].LimitType != typeof( ScriptFunction )  )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesArgumentToTrueForAnyMethodMustBeX() ) ) ), Restrictions );
			}
			else
			{
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				// The predicate's LimitType selects one of the three TrueForAny overloads.
				Expression callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "TrueForAny", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), args[0].LimitType }, null ), expr, BindingUtils.GetLimitExpression( args[0] ) );

				BindingRestrictions restrictions = Restrictions;
				restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[0] ) );
				return new DynamicMetaObject( callExpr, restrictions );
			}
		}

		/// <summary>
		/// Walks the sequence by position so the predicate receives the index. It stops at the
		/// first true result. For [4, 7, 9] with "item &gt; 5", it tests indices 0 and 1 and
		/// returns true. An empty sequence gives false.
		/// </summary>
		public static bool TrueForAny( System.Collections.IEnumerable ienum, Func<int, object, bool> func )
		{
			var returnVal = false;
			var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
			for( var i = 0; i < endumerable.Count(); i++ )
			{
				if( func( i, endumerable.ElementAt( i ) ) )
				{
					returnVal = true;
					break;
				}
			}

			return returnVal;
		}
		/// <summary>
		/// Enumerates the IEnumerable directly, without TypeHelpers.ToEngineEnumerable, and returns
		/// on the first true result.
		/// </summary>
		public static bool TrueForAny( System.Collections.IEnumerable ienum, Func<object, bool> func )
		{
			foreach( var item in ienum )
			{
				if( func( item ) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// With ArgumentCount 2, the function is invoked with null and the item. With 3, it is
		/// invoked with null, the index and the item.
		/// </summary>
		public static bool TrueForAny( System.Collections.IEnumerable ienum, ScriptFunction function )
		{
			if( function.ArgumentCount == 2 )
			{
				foreach( var item in ienum )
				{
					// The unboxing cast needs a boxed bool. Any other result, null included,
					// throws here.
					if( (bool)function.Invoke( null, item ) )
					{
						return true;
					}
				}

				return false;
			}
			else if( function.ArgumentCount == 3 )
			{
				var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
				for( var i = 0; i < endumerable.Count(); i++ )
				{
					if( (bool)function.Invoke( null, i, endumerable.ElementAt( i ))  )
					{
						return true;
					}
				}

				return false;
			}
			else
			{
				// This error surfaces at call time because the binder restricts only on the
				// ScriptFunction type, not on its arity.
				throw EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsPassedToTrueForAny();
			}
		}







		/// <summary>
		/// Mirrors MakeTrueForAny with the same three accepted predicate types; only the helper
		/// name and the error messages differ.
		/// </summary>
		private DynamicMetaObject MakeTrueForAll( DynamicMetaObject[] args )
		{

			if ( args.Count() != 1 )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsForTrueForAll( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else if ( args[0].LimitType != typeof( Func<object, bool> ) && args[0].LimitType != typeof( Func<int, object, bool> ) && args[0].LimitType != typeof( ScriptFunction ) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesArgumentToTrueForAllMustBeX() ) ) ), Restrictions );
			}
			else
			{
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				Expression callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "TrueForAll", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), args[0].LimitType }, null ), expr, BindingUtils.GetLimitExpression( args[0] ) );

				BindingRestrictions restrictions = Restrictions;
				restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[0] ) );
				return new DynamicMetaObject( callExpr, restrictions );
			}
		}

		/// <summary>
		/// Stops at the first false result, and an empty sequence gives true. For [2, 4, 5] with
		/// "item is even", indices 0, 1 and 2 are tested, and the result is false at index 2.
		/// </summary>
		public static bool TrueForAll( System.Collections.IEnumerable ienum, Func<int, object, bool> func )
		{
			var returnVal = true;
			var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
			for( var i = 0; i < endumerable.Count(); i++ )
			{
				if( !func( i, endumerable.ElementAt( i ) ) )
				{
					returnVal = false;
					break;
				}
			}

			return returnVal;
		}

		/// <summary>
		/// Enumerates the IEnumerable directly and returns false on the first item the predicate
		/// rejects.
		/// </summary>
		public static bool TrueForAll( System.Collections.IEnumerable ienum, Func<object, bool> func )
		{
			foreach( var item in ienum )
			{
				if( !func( item ) )
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Uses the same arity dispatch as TrueForAny. Each result must unbox to bool, and any
		/// arity other than 2 or 3 throws.
		/// </summary>
		public static bool TrueForAll( System.Collections.IEnumerable ienum, ScriptFunction function )
		{
			if( function.ArgumentCount == 2 )
			{
				foreach( var item in ienum )
				{
					if( !(bool)function.Invoke( null, item ) )
					{
						return false;
					}
				}

				return true;
			}
			else if( function.ArgumentCount == 3 )
			{
				var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
				for( var i = 0; i < endumerable.Count(); i++ )
				{
					if( !(bool)function.Invoke( null, i, endumerable.ElementAt( i ) ) )
					{
						return false;
					}
				}

				return true;
			}
			else
			{
				throw EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsPassedToTrueForAll();
			}
		}

		/// <summary>
		/// Both arguments need integer limit types. EnsureCastToInteger brings them to the long
		/// parameters of the GetRange helper.
		/// </summary>
		private DynamicMetaObject MakeGetRange( DynamicMetaObject [] args )
		{
			if ( args.Count() != 2 )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsForGetRange( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else if ( !TypeHelpers.IsIntegerType( args[0].LimitType ) || !TypeHelpers.IsIntegerType( args[1].LimitType ) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesGetRangeMethodTakesTwoIntegerArguments() ) ) ), Restrictions );
			}
			else
			{
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				Expression callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "GetRange", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ),  typeof( long ), typeof( long ) }, null ), expr, args[0].Expression.EnsureCastToInteger(), args[1].Expression.EnsureCastToInteger() );

				BindingRestrictions restrictions = Restrictions;
				// Both arguments are restricted because either one's integer type could differ on
				// a later call, which would need a different conversion.
				restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[0] ) );
				restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[1] ) );
				return new DynamicMetaObject( callExpr, restrictions );
			}
		}

		public static IEnumerable<object> GetRange( System.Collections.IEnumerable ienum, long index, long count )
		{
			// Skips the first index items, then takes the next count items; TakeWhile's index
			// restarts at zero on the skipped sequence. For index 2 and count 3 over [a, b, c, d,
			// e, f], the result is [c, d, e]. A negative index skips nothing, a count of zero or
			// less gives an empty result, and the range is read lazily.
			return TypeHelpers.ToEngineEnumerable( ienum ).SkipWhile( ( item, itemIndex ) => itemIndex < index ).TakeWhile( ( item, itemIndex ) => itemIndex < count );
		}

		/// <summary>
		/// The first argument must be an engine enumerable by its LimitType. The optional second
		/// argument is a hash generator, either Func&lt;object,int&gt; or ScriptFunction, that
		/// replaces default equality.
		/// </summary>
		private DynamicMetaObject MakeIntersect( DynamicMetaObject[] args )
		{
			if ( args.Count() != 1 && args.Count() != 2 )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsForInterset( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else if( !TypeHelpers.IsEngineEnumerable( args[0].LimitType ) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesFirstArgumentToTheIntersectMethodMustBeX() ) ) ), Restrictions );
			}
			else if( args.Count() == 2 && args[1].LimitType != typeof(Func<object,int>) && args[1].LimitType != typeof(ScriptFunction) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesSecondArgumentToTheIntersectMethodMustBeX() ) ) ), Restrictions );
			}
			else
			{
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				Expression callExpr = null;
				BindingRestrictions restrictions = Restrictions;

				if( args.Count() == 1 )
				{
					// The other collection is converted to IEnumerable to fit the helper's second
					// parameter.
					callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "Intersect", BindingFlags.Static | BindingFlags.Public, null, new Type[] {typeof(System.Collections.IEnumerable),typeof(System.Collections.IEnumerable) }, null ), expr, Expression.Convert( args[0].Expression, typeof( System.Collections.IEnumerable ) ) );
				}
				else
				{
					callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "Intersect", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), typeof( System.Collections.IEnumerable ), args[1].LimitType }, null ), expr, Expression.Convert( args[0].Expression, typeof( System.Collections.IEnumerable ) ), BindingUtils.GetLimitExpression( args[1] ) );
					restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[1] ) );
				}
				// The other collection is restricted by a TypeIs test rather than an exact type,
				// so this rule serves any IEnumerable passed in that position.
				restrictions = restrictions.Merge( BindingRestrictions.GetExpressionRestriction( Expression.TypeIs( args[0].Expression, typeof( System.Collections.IEnumerable ) ) ) );
				return new DynamicMetaObject( callExpr, restrictions );

			}
		}

		public static IEnumerable<object> Intersect( System.Collections.IEnumerable lhs, System.Collections.IEnumerable rhs )
		{
			// LINQ Intersect yields the distinct items of lhs that also occur in rhs, in lhs
			// order, using default object equality. For [1, 2, 2, 3] and [2, 3, 4], the result is
			// [2, 3].
			return TypeHelpers.ToEngineEnumerable(lhs).Intersect( TypeHelpers.ToEngineEnumerable(rhs) );
		}

		public static IEnumerable<object> Intersect( System.Collections.IEnumerable lhs, System.Collections.IEnumerable rhs, ScriptFunction comparer )
		{
			// For example, with a generator that returns an item's length, lhs ["ab", "xyz"] and
			// rhs ["cd"] give ["ab"].
			return TypeHelpers.ToEngineEnumerable( lhs ).Intersect( TypeHelpers.ToEngineEnumerable( rhs ), new _EqualityComparer( comparer ) );
		}

		public static IEnumerable<object> Intersect( System.Collections.IEnumerable lhs, System.Collections.IEnumerable rhs, Func<object, int> comparer )
		{
			// The int hash generator is wrapped the same way, so both overloads share
			// _EqualityComparer.
			return TypeHelpers.ToEngineEnumerable( lhs ).Intersect( TypeHelpers.ToEngineEnumerable( rhs ), new _EqualityComparer( comparer ) );
		}

		/// <summary>
		/// Validates and binds exactly as MakeIntersect does, calling the Union helpers instead.
		/// </summary>
		private DynamicMetaObject MakeUnion( DynamicMetaObject[] args )
		{
			if ( args.Count() != 1 && args.Count() != 2 )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsForUnionMethod( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else if ( !TypeHelpers.IsEngineEnumerable( args[0].LimitType ) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.VaulesFirstArgumentToTheUnionMethodMustBeX() ) ) ), Restrictions );
			}
			else if ( args.Count() == 2 && args[1].LimitType != typeof( Func<object, int> ) && args[1].LimitType != typeof( ScriptFunction ) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesSecondArgumentToTheUnionMethodMustBeX() ) ) ), Restrictions );
			}
			else
			{
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				Expression callExpr = null;
				BindingRestrictions restrictions = Restrictions;

				if ( args.Count() == 1 )
				{
					callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "Union", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), typeof( System.Collections.IEnumerable ) }, null ), expr, Expression.Convert( args[0].Expression, typeof( System.Collections.IEnumerable ) ) );
				}
				else
				{
					callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "Union", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), typeof( System.Collections.IEnumerable ), args[1].LimitType }, null ), expr, Expression.Convert( args[0].Expression, typeof( System.Collections.IEnumerable ) ), BindingUtils.GetLimitExpression( args[1] ) );
					restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[1] ) );
				}
				restrictions = restrictions.Merge( BindingRestrictions.GetExpressionRestriction( Expression.TypeIs( args[0].Expression, typeof( System.Collections.IEnumerable ) ) ) );
				return new DynamicMetaObject( callExpr, restrictions );

			}
		}

		public static IEnumerable<object> Union( System.Collections.IEnumerable lhs, System.Collections.IEnumerable rhs )
		{
			// LINQ Union yields the distinct items of lhs followed by items of rhs not seen yet.
			// For [1, 2, 2] and [2, 3], the result is [1, 2, 3].
			return TypeHelpers.ToEngineEnumerable( lhs ).Union( TypeHelpers.ToEngineEnumerable( rhs ) );
		}

		public static IEnumerable<object> Union( System.Collections.IEnumerable lhs, System.Collections.IEnumerable rhs, ScriptFunction comparer )
		{
			// With a hash generator, the first item seen for each generated value is kept and
			// later items with the same value are dropped.
			return TypeHelpers.ToEngineEnumerable( lhs ).Union( TypeHelpers.ToEngineEnumerable( rhs ), new _EqualityComparer( comparer ) );
		}

		public static IEnumerable<object> Union( System.Collections.IEnumerable lhs, System.Collections.IEnumerable rhs, Func<object, int> comparer )
		{
			return TypeHelpers.ToEngineEnumerable( lhs ).Union( TypeHelpers.ToEngineEnumerable( rhs ), new _EqualityComparer( comparer ) );
		}

		/// <summary>
		/// Accepts Func&lt;object,object&gt;, Func&lt;int,object,object&gt; or ScriptFunction, and
		/// binds the matching Transform overload.
		/// </summary>
		private DynamicMetaObject MakeTransform( DynamicMetaObject [] args )
		{
			if ( args.Count() != 1 )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsForTransformMethod( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else if ( args[0].LimitType != typeof( Func<object, object> ) && args[0].LimitType != typeof( Func<int, object, object> ) && args[0].LimitType != typeof( ScriptFunction )  )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesArgumentToTransformMethodMustBeX() ) ) ), Restrictions );
			}
			else
			{
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				Expression callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "Transform", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), args[0].LimitType }, null ), expr, BindingUtils.GetLimitExpression( args[0] ) );

				BindingRestrictions restrictions = Restrictions;
				restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[0] ) );
				return new DynamicMetaObject( callExpr, restrictions );
			}
		}

		/// <summary>
		/// Builds the result eagerly into a List, so the function runs once per item during this
		/// call. It receives the zero-based position and then the item.
		/// </summary>
		public static IEnumerable<object> Transform( System.Collections.IEnumerable ienum, Func<int,object, object> func )
		{
			var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
			var returnVal = new List<object>();
			for( var i = 0; i < endumerable.Count(); i++ )
			{
				returnVal.Add( func( i, endumerable.ElementAt( i ) ) );
			}

			return returnVal;
		}
		/// <summary>
		/// Enumerates the IEnumerable directly, and null results are kept as list entries.
		/// </summary>
		public static IEnumerable<object> Transform( System.Collections.IEnumerable ienum, Func<object, object> func )
		{
			var returnVal = new List<object>();
			foreach( var item in ienum )
			{
				returnVal.Add( func( item ) );
			}

			return returnVal;
		}

		/// <summary>
		/// Uses the same arity dispatch as the predicate helpers. The function's results are stored
		/// uncast, so any value is accepted.
		/// </summary>
		public static IEnumerable<object> Transform( System.Collections.IEnumerable ienum, ScriptFunction func )
		{
			var returnVal = new List<object>();
			if( func.ArgumentCount == 2 )
			{

				foreach( var item in ienum )
				{
					returnVal.Add( func.Invoke( null, item ) );
				}

				return returnVal;
			}
			else if( func.ArgumentCount == 3 )
			{
				var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
				for( var i = 0; i < endumerable.Count(); i++ )
				{
					returnVal.Add( func.Invoke( null, i, endumerable.ElementAt( i ) ) );
				}

				return returnVal;
			}
			else
			{
				throw EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsPassToTransform();
			}

		}

		/// <summary>
		/// Accepts the same three predicate shapes as TrueForAny and TrueForAll.
		/// </summary>
		private DynamicMetaObject MakeFilter( DynamicMetaObject[] args )
		{
			if ( args.Count() != 1 )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsForFilterMethod( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else if ( args[0].LimitType != typeof( Func<object, bool> ) && args[0].LimitType != typeof( Func<int, object, bool> ) && args[0].LimitType != typeof( ScriptFunction ) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesArgumentToFilterMethodMustBeX() ) ) ), Restrictions );
			}
			else
			{
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				Expression callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "Filter", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), args[0].LimitType }, null ), expr, BindingUtils.GetLimitExpression( args[0] ) );

				BindingRestrictions restrictions = Restrictions;
				restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[0] ) );
				return new DynamicMetaObject( callExpr, restrictions );
			}
		}

		/// <summary>
		/// Keeps, in source order, the items for which the predicate holds. For [5, 8, 1] with
		/// "index &gt; 0", the result is [8, 1].
		/// </summary>
		public static IEnumerable<object> Filter( System.Collections.IEnumerable ienum, Func<int,object, bool> func )
		{
			var returnVal = new List<object>();
			var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
			for( var i =0 ; i < endumerable.Count(); i++  )
			{
				var item = endumerable.ElementAt(i);
				if( func( i, item ) )
				{
					returnVal.Add( item );
				}
			}

			return returnVal;
		}

		/// <summary>
		/// Enumerates the IEnumerable directly and collects matching items into a new list.
		/// </summary>
		public static IEnumerable<object> Filter( System.Collections.IEnumerable ienum, Func<object, bool> func )
		{
			var returnVal = new List<object>();
			foreach( var item in ienum )
			{
				if( func( item ) )
				{
					returnVal.Add( item );
				}
			}

			return returnVal;
		}

		/// <summary>
		/// The list is filled in whichever arity branch runs and returned after both. The else
		/// branch throws before anything is returned.
		/// </summary>
		public static IEnumerable<object> Filter( System.Collections.IEnumerable ienum, ScriptFunction func )
		{
			var returnVal = new List<object>();
			if( func.ArgumentCount == 2 )
			{

				foreach( var item in ienum )
				{
					if( (bool)func.Invoke( null, item ) )
					{
						returnVal.Add( item );
					}
				}
			}
			else if( func.ArgumentCount == 3 )
			{
				var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
				for( var i = 0; i < endumerable.Count(); i++ )
				{
					var item = endumerable.ElementAt( i );
					// The result must unbox to bool, as in the other ScriptFunction predicates.
					if( (bool)func.Invoke( null, i, item ) )
					{
						returnVal.Add( item );
					}
				}
			}
			else
			{
				throw EngineExceptionFactory.ValuesIncorrectNumberofArgumentsPassedToFilterMethod();
			}

			return returnVal;
		}

		/// <summary>
		/// Reverse takes no arguments, so only the target's own restrictions apply. The result is
		/// LINQ Reverse over the engine view, read when the result is enumerated.
		/// </summary>
		private DynamicMetaObject MakeReverse( DynamicMetaObject[] args )
		{
			if ( args.Count() != 0 )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsForReverseMethod( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else
			{
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				Func<System.Collections.IEnumerable, IEnumerable<object>> extractor = ( ienum => TypeHelpers.ToEngineEnumerable( ienum ).Reverse() );
				// Uses the same delegate-target pattern as the Count getter.
				return new DynamicMetaObject( ExpressionFactory.Call( extractor.Target == null ? null : Expression.Constant( extractor.Target ), extractor.Method, expr ), Restrictions );
			}
		}

		/// <summary>
		/// Accepts Action&lt;object&gt;, Action&lt;int,object&gt; or ScriptFunction. The selected
		/// helper returns nothing to the script.
		/// </summary>
		private DynamicMetaObject MakeForEach( DynamicMetaObject [] args )
		{
			if ( args.Count() != 1 )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsForForEachMethod( args.Count().ToString() ) ) ) ), Restrictions );
			}
			else if( args[0].LimitType != typeof( Action<object> ) && args[0].LimitType != typeof(Action<int,object>) && args[0].LimitType != typeof(ScriptFunction) )
			{
				return new DynamicMetaObject( BindingUtils.EnsureObjectResult( Expression.Throw( Expression.Constant( EngineExceptionFactory.ValuesArgumentToForEachMethodMustBeX() ) ) ), Restrictions );
			}
			else
			{
				Expression expr = Expression.Convert( Expression, typeof( System.Collections.IEnumerable ) );
				Expression callExpr = ExpressionFactory.Call( typeof( EnumerableMetaObject ).GetMethod( "ForEach", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof( System.Collections.IEnumerable ), args[0].LimitType },null  ), expr, BindingUtils.GetLimitExpression( args[0] ) );

				BindingRestrictions restrictions = Restrictions;
				restrictions = restrictions.Merge( BindingUtils.GetTypeRestriction( args[0] ) );
				return new DynamicMetaObject( callExpr, restrictions );
			}
		}

		/// <summary>
		/// Passes the zero-based position and then the item to the action.
		/// </summary>
		public static void ForEach( System.Collections.IEnumerable ienum, Action<int, object> action )
		{
			var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
			for( var i = 0; i < endumerable.Count();i++ )
			{
				action( i, endumerable.ElementAt( i ) );
			}
		}
		/// <summary>
		/// Enumerates the IEnumerable directly, like the other item-only forms.
		/// </summary>
		public static void ForEach( System.Collections.IEnumerable ienum, Action<object> action )
		{
			foreach( var item in ienum )
				action( item );
		}

		/// <summary>
		/// Uses the same arity dispatch as the other helpers, and the function's results are
		/// discarded.
		/// </summary>
		public static void ForEach( System.Collections.IEnumerable ienum, ScriptFunction function )
		{
			if( function.ArgumentCount == 2 )
			{
				foreach( var item in ienum )
					function.Invoke( null, item );
			}
			else if( function.ArgumentCount == 3 )
			{
				var endumerable = TypeHelpers.ToEngineEnumerable( ienum );
				for( var i = 0; i < endumerable.Count(); i++ )
				{
					function.Invoke( null, i, endumerable.ElementAt( i ) );
				}
			}
			else
			{
				throw EngineExceptionFactory.ValuesIncorrectNumberOfArgumentsPassedToForEachMethod();
			}
		}

		/// <summary>
		/// Equality here is decided only by the generated hash: two items are equal when their hash
		/// values match. The ScriptFunction form reads each result (a script integer is a long) as
		/// a decimal, so a hash of any number is kept whole.
		/// </summary>
		private class _EqualityComparer : IEqualityComparer<object>
		{
			/// <summary>
			/// Both constructors set this generator, so GetHashCode and Equals go through one
			/// decimal-valued function.
			/// </summary>
			private Func<object, decimal> _generator;

			public _EqualityComparer( ScriptFunction hashGenerator )
			{
				// Convert.ToDecimal turns a null result into 0, so an item whose function returns
				// null hashes the same as one returning 0.
				_generator = ( obj => Convert.ToDecimal( hashGenerator.Invoke( null, obj ) ) );
			}

			public _EqualityComparer( Func<object, int> hashGenerator )
			{
				// The int result widens to decimal without loss.
				_generator = ( obj => hashGenerator( obj ) );
			}

			public int GetHashCode( object obj )
			{
				// Equal generated decimals give equal hash codes, which keeps GetHashCode
				// consistent with Equals.
				return _generator( obj ).GetHashCode();
			}

			public bool Equals( object x, object y )
			{
				// Runs the generator once for each of the two items on every comparison.
				return _generator( x ) == _generator( y );
			}
		}

		/// <summary>
		/// This adapts a two-argument compare function to IComparer. The ScriptFunction result is
		/// read by its sign as less than, equal to or greater than zero.
		/// </summary>
		private class _Comparer : IComparer<object>
		{
			private Func<object, object, int> _comparer;

			public _Comparer( ScriptFunction comparer )
			{
				// Math.Sign reduces any numeric result to -1, 0 or 1, so a script result of -7.5
				// is reported as -1. A null result converts to 0 and counts as equal.
				_comparer = ( ( lhs, rhs ) => Math.Sign( Convert.ToDecimal( comparer.Invoke( null, lhs, rhs ) ) ) );
			}

			public _Comparer( Func<object, object, int> comparer )
			{
				// The delegate's result is used as it is returned, with no sign reduction.
				_comparer = comparer;
			}

			public int Compare( object x, object y )
			{
				// Each comparison made by the sort goes through the stored delegate.
				return _comparer( x, y );
			}
		}
	}
}
