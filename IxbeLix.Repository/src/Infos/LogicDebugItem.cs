/*
 * A name and value pair rendered as 'name:value' in logic debug output. The constructors turn the
 * value into text: a null single item becomes 'null', and a list becomes its items' debug strings
 * joined by commas in parentheses, with a null or empty list shown as '()'.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	internal class LogicDebugItem
	{
		public string Name;
		public string Value;

		/// <summary>
		/// Simple constructor for Debug Items found via argument retrieval
		/// </summary>
		internal LogicDebugItem(string name, ILogicDebugString value)
		{
			Name = name;
			if (value == null)
			{
				Value = "null";
				return;
			}
			Value = value.LogicDebugString;
		}

		internal LogicDebugItem(string name, string value)
		{
			Name = name;
			Value = value;
		}

		internal LogicDebugItem(string name, bool value)
		{
			Name = name;
			Value = value.ToString();
		}

		/// <summary>
		/// The typed list overloads pass through Cast, which throws ArgumentNullException for a
		/// null list, so only the ILogicDebugString overload accepts null.
		/// </summary>
		internal LogicDebugItem(string name, IEnumerable<LogicInfo> items)
			: this(name, items.Cast<ILogicDebugString>())
		{
		}

		internal LogicDebugItem(string name, IEnumerable<ValueMappingInfo> items)
			: this(name, items.Cast<ILogicDebugString>())
		{
		}

		internal LogicDebugItem(string name, IEnumerable<RuleSetParameterInfo> items)
			: this(name, items.Cast<ILogicDebugString>())
		{
		}

		internal LogicDebugItem(string name, IEnumerable<ILogicDebugString> items)
		{
			Name = name;
			Value = "()";
			if (items != null)
			{
				var newList = items.ToList();
				if (newList.Count > 0)
				{
					// For example, two items whose debug strings are A and B give '(A,B)'.
					var itemsString = "(" + string.Join(",", newList.Select((item) => item.LogicDebugString)) + ")";
					Value = itemsString;
				}
			}
		}

		internal LogicDebugItem(string name, DataInfo dataInfo)
			: this(name, dataInfo.FullName)
		{
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", Name, Value);
		}
	}
}
