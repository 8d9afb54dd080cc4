using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Encapsulates a collection of execute method parameters. Each execute method
	/// parameter is defined by an <see cref="ExecuteMethodActionParamDef"/> instance.
	/// </summary>
	[Serializable]
	[XmlType (Namespace=RuleRepositorySchemaDef.Namespace)]
	public class ExecuteMethodActionParamDefCollection : RuleRepositoryDefCollection, IEnumerable<ExecuteMethodActionParamDef>
	{
		#region Constructors
		/// <summary>
		/// Never assigned, so the public constructor builds a collection with a null parent.
		/// </summary>
		static IParent _nullParent;
		/// <summary>
		/// Creates a new instance of ExecuteMethodActionParamDefCollection.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExecuteMethodActionParamDefCollection(): this(_nullParent) {}

		internal ExecuteMethodActionParamDefCollection(IParent parent) 
			: base(parent) { }

		/// <summary>
		/// Creates a new instance of ExecuteMethodActionParamDefCollection
		/// populated with the given set of initialItems.
		/// </summary>
		/// <param name="initialItems">The initial set of items to populate this collection.</param>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public ExecuteMethodActionParamDefCollection(ExecuteMethodActionParamDef[] initialItems) : base(initialItems) {}

		#endregion Constructors

		#region Public Properties
		/// <summary>
		/// Indexer property for the collection.
		/// </summary>
		public new ExecuteMethodActionParamDef this[int index]
		{
			// Throws an InvalidCastException if the slot holds a different def type.
			get { return (ExecuteMethodActionParamDef) base[index]; }
			set { base[index] = value; }
		}

		/// <summary>
		/// True when any parameter has a non-empty argument name; an empty collection gives false.
		/// </summary>
		internal bool HaveAtLeastOneNamedArg
		{
			get
			{
				foreach(ExecuteMethodActionParamDef item in this)
				{
					if(!string.IsNullOrEmpty(item.ArgName))
						return true;
				}
				return false;
			}
		}
		#endregion Public Properties
		
		#region Public Instance Methods 
		/// <summary>
		/// Adds the supplied ExecuteMethodActionParamDef to the collection.
		/// </summary>
		/// <param name="value">The element to add.</param>
		/// <returns>The newly created element.</returns>
		public ExecuteMethodActionParamDef Add(ExecuteMethodActionParamDef value)
		{
			return (ExecuteMethodActionParamDef) base.Add(value);
		}

		/// <summary>
		/// Attempts to get the <see cref="ExecuteMethodActionParamDef"/> with the specified argument name.
		/// </summary>
		/// <param name="argName">The name of the parameter/argument to retrieve.</param>
		/// <param name="paramDef">If the method succeeds, contains the value passed to the method.</param>
		/// <returns>true indicates that the parameter in question was found</returns>
		public bool TryGetValue(string argName, out ExecuteMethodActionParamDef paramDef)
		{
			foreach (ExecuteMethodActionParamDef ret in this)
			{
				// Checks both names, since Name is set with ArgName but can be changed on its own;
				// the first match wins.
				if (ret.ArgName == argName || ret.Name == argName)
				{
					paramDef = ret;
					return true;
				}
			}

			paramDef = null;
			return false;
		}
		/// <summary>
		/// A string representation of this instance
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			int count = Count;
			// An empty collection gives an empty string with no parentheses.
			if (count > 0)
			{
				ExecuteMethodActionParamDef p = this[0];
				if (p.IsOut) builder.Append("out ");
				builder.Append(p.TypeName);
				builder.Append(" ");
				builder.Append(p.ArgName);
				for (int i = 1; i < count; i++)
				{
					p = this[i];
					builder.Append(", ");
					if (p.IsOut) builder.Append("out ");
					builder.Append(p.TypeName);
					builder.Append(" ");
					builder.Append(p.ArgName);
				}
			}
			return builder.ToString();
		}
		#endregion Public Instance Methods

		#region IEnumerable<ExecuteMethodActionParamDef> Members

		IEnumerator<ExecuteMethodActionParamDef> IEnumerable<ExecuteMethodActionParamDef>.GetEnumerator()
		{
			return new GenericEnumerator<ExecuteMethodActionParamDef>(this);
		}
		#endregion
	}
}
