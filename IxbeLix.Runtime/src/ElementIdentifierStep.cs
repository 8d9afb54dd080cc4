/*
 * Base for one step of an element path: each subclass resolves itself against the previous step's
 * element and reports its kind through flags, which default to false, and Index, which defaults to
 * -1.
 */
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Base class and constructors
	/// </summary>
	internal abstract class ElementIdentifierStep
	{
		public abstract Element ToElement(Element parent, IElementContext context);
		public abstract string Name { get; }

		public virtual bool IsRoot
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsCollectionMember
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsValue
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsEmptyValue
		{
			get
			{
				return false;
			}
		}

		public virtual int Index
		{
			get
			{
				return -1;
			}
		}
	}
}
