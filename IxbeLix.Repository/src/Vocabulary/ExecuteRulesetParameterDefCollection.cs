/*
 * Typed collection of ruleset-call parameters that casts items from the base collection and offers
 * lookups by field name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Vocabulary
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteRulesetParameterDefCollection : RuleRepositoryDefCollection, IEnumerable<ExecuteRulesetParameterDef>
	{
		public ExecuteRulesetParameterDefCollection()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ExecuteRulesetParameterDefCollection(IParent parent)
            : base(parent)
		{
		}

		/// <summary>
		/// Creates the parameter, appends it through the base Add and returns it so the caller can
		/// keep editing it.
		/// </summary>
		public ExecuteRulesetParameterDef Add(string fieldName, string fieldValuePrototype)
		{
			var d = new ExecuteRulesetParameterDef(fieldName, fieldValuePrototype);
			Add(d);
			return d;
		}

		public new ExecuteRulesetParameterDef this[int index]
		{
			get { return (ExecuteRulesetParameterDef) base[index]; }
			set { base[index] = value; }
		}

		#region Implementation of IEnumerable<ExecuteRulesetParameterDef>

		IEnumerator<ExecuteRulesetParameterDef> IEnumerable<ExecuteRulesetParameterDef>.GetEnumerator()
		{
			return new GenericEnumerator<ExecuteRulesetParameterDef>(this);
		}

		#endregion
		/// <summary>
		/// Linear scan that returns the first entry whose FieldName equals fieldName under ordinal,
		/// case-sensitive comparison. Later duplicates are never returned, and when nothing
		/// matches, parameter is null.
		/// </summary>
		public bool TryGetParameter(string fieldName, out ExecuteRulesetParameterDef parameter)
		{
			foreach (ExecuteRulesetParameterDef parameterDef in this)
			{
				if (parameterDef.FieldName != fieldName) continue;

				parameter = parameterDef;
				return true;
			}

			parameter = null;
			return false;
		}

        /// <summary>
        /// Same scan as TryGetParameter, but without returning the entry. A null fieldName matches
        /// an entry whose FieldName is null.
        /// </summary>
        public bool ContainsFieldName(string fieldName)
        {
            foreach (var parameterDef in this)
            {
                if (parameterDef.FieldName == fieldName)
                    return true;
            }
            return false;
        }
    }
}
