using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Base of every element of the runtime object model. An element is a light wrapper: it holds
	/// the id of its state container, its info and the context it was handed out in, and reads
	/// everything else from session state on each call.
	/// </summary>
	public abstract class Element : IDynamicMetaObjectProvider
	{
		/// <summary>
		/// Not readonly: a collection member that gets a new value is re-pointed to the new
		/// container.
		/// </summary>
		internal Guid _containerId;

		internal Element(Guid containerId, IInfo valueInfo, IElementContext context)
		{
			_containerId = containerId;
			Info = valueInfo;
			Context = context;
		}

		internal Guid ContainerId => _containerId;

		internal IInfo Info { get; }

		internal IElementContext Context { get; }

		/// <summary>
		/// The state element behind this element, looked up in the session on each call; the
		/// container's own info gives its root element.
		/// </summary>
		internal IStateElement StateElement => Context.SessionState.GetContainer(_containerId).GetElementByIInfo(Info);

		/// <summary>
		/// False once the element's container has left the session.
		/// </summary>
		public bool IsConnectedToSession => Context.SessionState.IsContainerAttachedToSession(_containerId);

		internal bool IsIdle => Context.SessionState.IsIdle;

		internal bool IsFromSDK => Context.FromSDK;

		/// <summary>
		/// The session that handed out this element; null for elements made by the engine itself.
		/// </summary>
		public RuleSession RuleSession => (Context as SDKElementContext)?.RuleSession;

		/// <summary>
		/// Timings are recorded only for SDK calls made while the session is idle and summary
		/// statistics are on.
		/// </summary>
		internal bool IncludeSummaryStats => IsFromSDK && IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats();

		public abstract string Name { get; }

		internal abstract Guid DefGuid { get; }

		internal abstract string ContextPropertiesKey { get; }

		internal abstract Element GetChildElement(string name);

		/// <summary>
		/// Gets the fully-qualified Element ID path for this instance.
		/// </summary>
		public virtual string ElementId => StateElement.GetElementId();

		/// <summary>
		/// The element that owns this element's state container.
		/// </summary>
		public virtual Element Parent => StateElement.Container.GetRootElement().ToSdkElement(Context);

		/// <summary>
		/// Dynamic member handling for derived elements; the base knows no members, so the binder's
		/// own fallback applies.
		/// </summary>
		internal virtual bool TryGetMember(GetMemberBinder binder, out object result)
		{
			result = null;
			return false;
		}

		internal virtual bool TrySetMember(SetMemberBinder binder, object value)
		{
			return false;
		}

		internal virtual bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
		{
			result = null;
			return false;
		}

		/// <summary>
		/// Wraps the state elements of the given infos; the name indexer matches the info name
		/// ignoring case.
		/// </summary>
		internal Collection<T> GetElements<T>(IEnumerable<IValueInfo> infos, Func<IValueInfo, IStateElement> getElement)
			where T : Element
		{
			return GetElements<IValueInfo, T>(infos, (info, name) => info.Name.Equals(name, StringComparison.OrdinalIgnoreCase), getElement);
		}

		/// <summary>
		/// Elements are made on each enumeration. The name indexer returns the element of the first
		/// info that matchesName accepts for the name as given, or null.
		/// </summary>
		internal Collection<T> GetElements<TInfo, T>(IEnumerable<TInfo> infos, Func<TInfo, string, bool> matchesName, Func<TInfo, IStateElement> getElement)
			where T : Element
		{
			return new Collection<T>(
				infos.Select(info => (T)getElement(info).ToSdkElement(Context)),
				name =>
				{
					var info = infos.FirstOrDefault(i => matchesName(i, name));
					return info == null ? null : (T)getElement(info).ToSdkElement(Context);
				});
		}

		DynamicMetaObject IDynamicMetaObjectProvider.GetMetaObject(Expression parameter)
		{
			return new ElementMetaObject(parameter, this);
		}

		/// <summary>
		/// Routes dynamic get, set and invoke to the element's Try methods, falling back to the
		/// binder when they return false.
		/// </summary>
		private sealed class ElementMetaObject : DynamicMetaObject
		{
			private static readonly MethodInfo TryGetMemberMethod = GetTryMethod(nameof(Element.TryGetMember));
			private static readonly MethodInfo TrySetMemberMethod = GetTryMethod(nameof(Element.TrySetMember));
			private static readonly MethodInfo TryInvokeMemberMethod = GetTryMethod(nameof(Element.TryInvokeMember));

			public ElementMetaObject(Expression expression, Element element)
				: base(expression, BindingRestrictions.Empty, element)
			{
			}

			private static MethodInfo GetTryMethod(string name)
			{
				return typeof(Element).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
			}

			private Expression Self => Expression.Convert(Expression, typeof(Element));

			private BindingRestrictions Restrictions => BindingRestrictions.GetTypeRestriction(Expression, LimitType);

			public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
			{
				var result = Expression.Parameter(typeof(object), "result");
				var fallback = binder.FallbackGetMember(this);
				var call = Expression.Call(Self, TryGetMemberMethod, Expression.Constant(binder), result);
				return new DynamicMetaObject(
					Expression.Block(new[] { result }, Expression.Condition(call, result, Expression.Convert(fallback.Expression, typeof(object)))),
					Restrictions.Merge(fallback.Restrictions));
			}

			public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
			{
				var fallback = binder.FallbackSetMember(this, value);
				var valueExpr = Expression.Convert(value.Expression, typeof(object));
				var call = Expression.Call(Self, TrySetMemberMethod, Expression.Constant(binder), valueExpr);
				return new DynamicMetaObject(
					Expression.Condition(call, valueExpr, Expression.Convert(fallback.Expression, typeof(object))),
					Restrictions.Merge(fallback.Restrictions));
			}

			public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
			{
				var result = Expression.Parameter(typeof(object), "result");
				var fallback = binder.FallbackInvokeMember(this, args);
				var argsExpr = Expression.NewArrayInit(typeof(object), args.Select(a => Expression.Convert(a.Expression, typeof(object))));
				var call = Expression.Call(Self, TryInvokeMemberMethod, Expression.Constant(binder), argsExpr, result);
				return new DynamicMetaObject(
					Expression.Block(new[] { result }, Expression.Condition(call, result, Expression.Convert(fallback.Expression, typeof(object)))),
					Restrictions.Merge(fallback.Restrictions));
			}
		}
	}
}
