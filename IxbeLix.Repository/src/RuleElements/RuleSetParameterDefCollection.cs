using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="RuleSetParameterDef"/> definitions, the parameters of a rule set.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleSetParameterDefCollection : RuleRepositoryDefCollection, IEnumerable<RuleSetParameterDef>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleSetParameterDefCollection() { }

		internal RuleSetParameterDefCollection(IParent parent) : base(parent) { }

		public new RuleSetParameterDef this[int index]
		{
			get { return (RuleSetParameterDef)base[index]; }
			set { base[index] = value; }
		}

		public new RuleSetParameterDef this[string name]
		{
			get { return (RuleSetParameterDef)base[name]; }
			set { base[name] = value; }
		}

		public new RuleSetParameterDef this[Guid guid]
		{
			get { return (RuleSetParameterDef)base[guid]; }
			set { base[guid] = value; }
		}

		/// <summary>
		/// Returns a field for each parameter (same name, data type, entity type and collection
		/// setting), parented to the rule set, so the parameters can be used where fields are
		/// expected.
		/// </summary>
		public FieldDefCollection ToFieldDefCollection(RuleSetDef ruleSet)
		{
			FieldDefCollection fields = new FieldDefCollection(ruleSet);
			foreach (RuleSetParameterDef parameter in this)
			{
				FieldDef field = new FieldDef(parameter.Name, parameter.DataType, parameter.DataTypeEntityName);
				field.IsCollection = parameter.IsCollection;
				fields.Add(field);
			}
			return fields;
		}

		public RuleSetParameterDef Add(RuleSetParameterDef value)
		{
			return (RuleSetParameterDef)base.Add(value);
		}

		IEnumerator<RuleSetParameterDef> IEnumerable<RuleSetParameterDef>.GetEnumerator()
		{
			return new GenericEnumerator<RuleSetParameterDef>(this);
		}
	}
}
