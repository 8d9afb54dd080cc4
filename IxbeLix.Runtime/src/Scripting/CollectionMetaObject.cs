using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;

using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Scripting
{
	#region class CollectionMetaObject
	/// <summary>
	/// Encapsulates an in-script collection derived from MetaObjectBase.
	/// This class is used to add support for scriptable List interface methods within a validation function
	/// or rule expression.
	/// </summary>
	[Obfuscation]
	internal class CollectionMetaObject : EnumerableMetaObject
	{

		#region ctor
		/// <summary>
		/// Creates an instance of the <see cref="CollectionMetaObject"/> class.
		/// </summary>
		public CollectionMetaObject(Expression expr, IList value)
			: base(expr, BindingRestrictions.GetExpressionRestriction(Expression.TypeIs(expr, typeof(IList))), value)
		{
		}
		#endregion

		#region BindInvokeMember
		/// <summary>
		/// Only the member names listed below are handled here. Any other name falls through to the
		/// enumerable binding.
		/// </summary>
		public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
		{
			// Calls go to the engine collection built from the script value, not to the raw
			// expression.
			Expression list = MetaHelpers.ToEngineCollection(Expression);
			Expression bodyExpression;
			switch (binder.Name)
			{
				case "Add":
				case "RemoveAt":
				case "Clear":
					// These three map directly onto IList. Each script argument is cast to the
					// type of the matching IList parameter.
					MethodInfo method = typeof(IList).GetMethod(binder.Name);
					bodyExpression = ExpressionFactory.Call(
						list,
						method,
						args.Select((arg, i) => arg.Expression.EnsureCastTo(method.GetParameters()[i].ParameterType)).ToArray());
					break;
				case "Pop":
				case "AddRange":
				case "Insert":
				case "InsertRange":
				case "RemoveRange":
				case "Push":
				case "Enqueue":
				case "Dequeue":
					// These bind to the public static helpers below. Each helper takes the list as
					// its first parameter, so script argument i is cast to helper parameter i + 1; a
					// params object[] parameter (AddRange, InsertRange) takes the remaining arguments.
					MethodInfo methodInfo = typeof(CollectionMetaObject).GetMethod(binder.Name, BindingFlags.Public | BindingFlags.Static);
					bool isParams = methodInfo.GetParameters().Last().IsDefined(typeof(ParamArrayAttribute), false);
					int fixedCount = isParams ? methodInfo.GetParameters().Length - 2 : args.Length;
					bodyExpression = ExpressionFactory.Call(
						methodInfo,
						new[] { list}.Concat(args.Take(fixedCount).Select((arg, i) => arg.Expression.EnsureCastTo(methodInfo.GetParameters()[i + 1].ParameterType)))
							.Concat(isParams ? new Expression[] { Expression.NewArrayInit(typeof(object), args.Skip(fixedCount).Select(arg => arg.Expression.EnsureCastTo(typeof(object)))) } : new Expression[0]));
					break;
				default:
					return base.BindInvokeMember(binder, args);
			}
			// Only this object's restrictions apply, which is the IList type test set in the
			// constructor.
			return new DynamicMetaObject(bodyExpression, this.Restrictions);
		}
		#endregion

		#region BindGetMember
		public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
		{
			//LimitType will be List<object> for an empty array value
			if ((binder.Name == "Class") && LimitType == typeof(List<object>))
			{
				return new DynamicMetaObject(Expression.Constant("ScriptCollection"), this.Restrictions);
			}
			return base.BindGetMember(binder);
		}
		#endregion

		#region operations
		public static void AddRange(IList list, params object[] items)
		{
			foreach (var item in items)
			{
				list.Add(item);
			}
		}

		public static void Insert(IList list, int index, object item)
		{
			InsertRange(list, index, item);
		}

		public static void InsertRange(IList list, int index, params object[] items)
		{
			// Padding value is null, except for generic lists of a value type, where it is zero
			// converted to the element type.
			object emptyValue = null;
			//Pre-compute the empty value if it is a value type
			bool addEmptyValues = list.GetType().GetInterfaces().Any(itf => itf.Name.Contains("IList") && itf.IsGenericType);
			if (addEmptyValues)
			{
				Type elementType = list.GetType().GetMethod("Add").GetParameters().First().ParameterType;
				if (elementType.IsValueType)
				{
					emptyValue = Convert.ChangeType(0, elementType);
				}
			}
			// An index past the end pads the list first. With Count 2 and index 5, three padding
			// values are added, then the items go in at 5.
			while (index > list.Count)
			{
				list.Add(emptyValue);
			}
			// Items are inserted in reverse at one index so that they end up in the given order.
			// Inserting [a, b] at 1 leaves a at 1 and b at 2.
			foreach (var item in items.Reverse())
			{
				list.Insert(index, item);
			}
		}

		public static void RemoveRange(IList list, int index, int count)
		{
			// The same index is removed count times because each removal shifts the later items
			// down.
			for (int i = 0; i < count; i++) {	
			list.RemoveAt(index);
			}
		}

		public static void Push(IList list, object item)
		{
			// Push and Enqueue both add at the front. Pop takes from the front, giving
			// last-in-first-out. Dequeue takes from the end, giving first-in-first-out.
			list.Insert(0, item);
		}

		public static object Pop(IList list)
		{
			// An empty list raises the engine's empty-collection error instead of an index
			// exception.
			if (list.Count == 0)
			{
				throw EngineExceptionFactory.ValuesCollectionIsEmpty();
			}
			var last = list[0];
			list.RemoveAt(0);
			return last;
		}

		public static void Enqueue(IList list, object item)
		{
			list.Insert(0, item);
		}

		public static object Dequeue(IList list)
		{
			if (list.Count == 0)
			{
				throw EngineExceptionFactory.ValuesCollectionIsEmpty();
			}
			// The end of the list holds the oldest enqueued item.
			int index = list.Count - 1;
			var last = list[index];
			list.RemoveAt(index);
			return last;
		}
		#endregion
	}
	#endregion
}
