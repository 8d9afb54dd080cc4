using System.Reflection;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Lexicon;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Helpers for <see cref="DataType"/>.
	/// </summary>
	public static class DataTypeExtensions
	{
		/// <summary>
		/// Tells whether the data type holds a simple value (text, number, date or truth value).
		/// </summary>
		public static bool IsPrimitive(this DataType dataType)
		{
			switch (dataType)
			{
				case DataType.String:
				case DataType.Integer:
				case DataType.Date:
				case DataType.DateTime:
				case DataType.Number:
				case DataType.Boolean:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns the name the data type is shown with: the display name of its
		/// <see cref="EnumListDisplayItemAttribute"/> when it has one, else the member name.
		/// </summary>
		public static string GetDisplayText(this DataType dataType)
		{
			string memberName = dataType.ToString();
			FieldInfo field = typeof(DataType).GetField(memberName);
			if (field != null)
			{
				EnumListDisplayItemAttribute attribute = field.GetCustomAttribute<EnumListDisplayItemAttribute>(false);
				if (attribute != null && attribute.DisplayName != null)
					return attribute.DisplayName;
			}
			return memberName;
		}

		/// <summary>
		/// Returns the kind of function argument or result a value of the data type is.
		/// </summary>
		public static RuleFunctionDataType GetRuleFunctionDataType(this DataType dataType)
		{
			switch (dataType)
			{
				case DataType.String:
					return RuleFunctionDataType.String;
				case DataType.Integer:
					return RuleFunctionDataType.Integer;
				case DataType.Date:
					return RuleFunctionDataType.Date;
				case DataType.DateTime:
					return RuleFunctionDataType.DateTime;
				case DataType.Number:
					return RuleFunctionDataType.Numeric;
				case DataType.Boolean:
					return RuleFunctionDataType.Boolean;
				case DataType.Entity:
				case DataType.EntityReference:
				case DataType.Complex:
					return RuleFunctionDataType.Field;
				case DataType.table:
				case DataType.List:
				case DataType.collection:
					return RuleFunctionDataType.Collection;
				case DataType.sqlQuery:
				case DataType.xmlDocument:
				case DataType.valueList:
					return RuleFunctionDataType.DataElement;
				case DataType.None:
					return RuleFunctionDataType.Void;
				default:
					return RuleFunctionDataType.Any;
			}
		}
	}
}
