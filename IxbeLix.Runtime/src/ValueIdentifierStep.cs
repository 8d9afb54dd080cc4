using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// This is an expression class specifically centered around entity discovery.
	/// Not tested enough for arbitrary expression use.
	/// </summary>
	internal class ValueIdentifierStep : ElementIdentifierStep
	{
		#region Declarations

		private readonly string _name;

		#endregion Declarations

		#region CTOR

		public static ValueIdentifierStep ForValue(string name)
		{
			return new ValueIdentifierStep(name);
		}

		private ValueIdentifierStep(string name)
		{
			_name = name;
		}

		#endregion CTOR

		#region Methods

		/// <summary>
		/// Internal use only. Not for public use.
		/// </summary>
		/// <param name="parent">Internal use only. Not for public use.</param>
		/// <param name="context">Internal use only. Not for public use.</param>
		/// <returns>Internal use only. Not for public use.</returns>
		/// <exception cref="IntegrationExceptionFactory.SDKUnableToResolvePath">Internal use only. Not for public use.</exception>
		public override Element ToElement(Element parent, IElementContext context)
		{
			// Value steps need a parent; an empty name cannot name a child.
			if (parent == null || string.IsNullOrWhiteSpace(_name))
			{
				throw IntegrationExceptionFactory.SDKUnableToResolvePath();
			}

			// check if this is a root entity
			// sometimes first segment stays in while ToRelativeElement method is used so we need to check it here
			var containerInfo = parent.Info as IContainerInfo;
			// A path naming the entity itself as its first segment resolves to that entity instead
			// of a child of the same name.
			if (containerInfo != null && containerInfo.IsAuthoredEntity && _name.Equals(parent.Name, StringComparison.Ordinal))
			{
				return parent;
			}

			var member = parent.GetChildElement(_name);
			if (member == null)
			{
				throw IntegrationExceptionFactory.SDKUnableToResolvePath();
			}

			return member;
		}

		/// <summary>
		/// Internal use only. Not for public use.
		/// </summary>
		/// <returns>Internal use only. Not for public use.</returns>
		public override string ToString()
		{
			// Leading slash lets steps concatenate into a path such as "Order:1/Lines[2]".
			return "/" + _name;
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// Internal use only. Not for public use.
		/// </summary>
		public override bool IsValue
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Internal use only. Not for public use.
		/// </summary>
		public override bool IsEmptyValue
		{
			get
			{
				return string.IsNullOrWhiteSpace(_name);
			}
		}

		/// <summary>
		/// Internal use only. Not for public use.
		/// </summary>
		public override string Name
		{
			get
			{
				return _name;
			}
		}

		#endregion Properties
	}
}
