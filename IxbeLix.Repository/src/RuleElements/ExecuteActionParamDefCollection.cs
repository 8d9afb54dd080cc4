using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="ExecuteActionParamDef"/> values, the arguments of an executed rule set.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteActionParamDefCollection : RuleRepositoryDefCollection, IEnumerable<ExecuteActionParamDef>
	{
		/// <summary>
		/// Parameterless for XmlSerializer; hidden so code passes the owning parent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ExecuteActionParamDefCollection() { }

		internal ExecuteActionParamDefCollection(IParent parent) : base(parent) { }

		public new ExecuteActionParamDef this[int index]
		{
			get { return (ExecuteActionParamDef)base[index]; }
			set { base[index] = value; }
		}

		public new ExecuteActionParamDef this[string name]
		{
			get { return (ExecuteActionParamDef)base[name]; }
			set { base[name] = value; }
		}

		public new ExecuteActionParamDef this[Guid guid]
		{
			get { return (ExecuteActionParamDef)base[guid]; }
			set { base[guid] = value; }
		}

		public ExecuteActionParamDef Add(ExecuteActionParamDef value)
		{
			return (ExecuteActionParamDef)base.Add(value);
		}

		/// <summary>
		/// Gets the value for the parameter with the given name.
		/// </summary>
		public bool TryGetParameter(string name, out ExecuteActionParamDef parameter)
		{
			// Linear scan with ordinal, case-sensitive comparison; with duplicate names only the
			// first is returned, and a null name matches a parameter whose Name is null.
			foreach (ExecuteActionParamDef parameterDef in this)
			{
				if (parameterDef.Name != name) continue;

				parameter = parameterDef;
				return true;
			}

			// The out value must be assigned on every path, so a miss gives null together with
			// false.
			parameter = null;
			return false;
		}

		IEnumerator<ExecuteActionParamDef> IEnumerable<ExecuteActionParamDef>.GetEnumerator()
		{
			return new GenericEnumerator<ExecuteActionParamDef>(this);
		}
	}
}
