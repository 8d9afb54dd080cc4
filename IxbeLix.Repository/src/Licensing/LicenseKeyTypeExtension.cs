using System;
using System.ComponentModel;

namespace IxbeLix.Repository.Licensing
{
	public static class LicenseKeyTypeExtension
	{
		/// <summary>
		/// Gets the description of the LicenseKeyType as defined in the LicenseKeyType.
		/// </summary>
		/// <param name="product">The product.</param>
		/// <returns>A string representation of the LicenseKeyType</returns>
		public static string GetDescription(this LicenseKeyType product)
		{

			var name = Enum.GetName(typeof(LicenseKeyType), product);
			// Uses only the first Description attribute; without one the enum member name is
			// returned.
			var nameAttributes = typeof(LicenseKeyType).GetField(name).GetCustomAttributes(typeof(DescriptionAttribute),false);
			if (nameAttributes.Length == 0)
			{
				return name;
			}
			return ((DescriptionAttribute)nameAttributes[0]).Description;
		}
	}
}
