/*
 * Reflection helpers that read a public property by name from any object. The three versions
 * differ only when the property does not exist: one throws, one returns a default and one reports
 * false. GetDefDescription uses the last one to build a short tag from an IDef's type name,
 * DisplayName and Guid.
 */
using System;
using System.Reflection;
using System.Text;

namespace IxbeLix.Repository.Regression.Utility
{
	internal static class DefExtentions
	{
		#region extension methods for object

		public static T GetPropertyByName<T>(this object obj, string propName)
		{
			PropertyInfo propInfo = obj.GetType().GetProperty(propName);
			if (propInfo == null)
			{
				throw new Exception(string.Format("Property {0} was not found", propName));
			}

			// The cast throws InvalidCastException if the property holds a value of another type.
			return (T)propInfo.GetValue(obj, null);
		}

		public static T GetPropertyByName<T>(this object obj, string propName, T defaultValue)
		{
			PropertyInfo propInfo = obj.GetType().GetProperty(propName);
			if (propInfo == null)
			{
				return defaultValue;
			}

			return (T)propInfo.GetValue(obj, null);
		}

		public static bool TryGetPropertyByName<T>(this object obj, string propName, out T value)
		{
			PropertyInfo propInfo = obj.GetType().GetProperty(propName);
			if (propInfo == null)
			{
				value = default(T);
				return false;
			}

			value = (T)propInfo.GetValue(obj, null);
			return true;
		}
		#endregion

		#region extension methods for IDef

		public static string GetDefDescription(this IDef obj)
		{
			string typeName = obj.GetType().Name;
			string displayName;
			Guid guid;
			var displayStr = new StringBuilder();
			displayStr.AppendFormat("<{0}", obj.GetType().Name);

			// A def whose DisplayName is "Rate" gives <TypeName "Rate" Guid="..."/>, and each part
			// is left out when its property is missing.
			if (TryGetPropertyByName(obj, "DisplayName", out displayName))
			{
				displayStr.AppendFormat(" \"{0}\"", displayName);
			}

			if (TryGetPropertyByName(obj, "Guid", out guid))
			{
				displayStr.AppendFormat(" Guid=\"{0}\"", guid);
			}

			displayStr.AppendFormat("/>");

			return displayStr.ToString();
		}
        #endregion
	}
}
