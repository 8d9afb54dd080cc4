/*
 * Captures the list and decimal separators of a given culture, with a space appended to the list
 * separator. It also records whether the thread's current culture uses the same string for both
 * separators.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using IxbeLix.Common.Utilities;
using System.Globalization;

namespace IxbeLix.Repository.Expressions
{
	[Serializable, Obfuscation, EditorBrowsable(EditorBrowsableState.Never)]
	public struct SeparatorState
	{
		[Obfuscation]
		public readonly string ListSeparator;
		[Obfuscation]
		public readonly string NumberDecimalSeparator;
		[Obfuscation]
		public readonly bool CurrentCultureSeparatorsAreTheSame;

		public SeparatorState(CultureInfo cultureInfo)
		{
			ListSeparator = CultureUtility.GetListSeparator(cultureInfo) + " ";
			NumberDecimalSeparator = CultureUtility.GetDecimalSeparator(cultureInfo);
			var currentCultureInfo = CultureInfo.CurrentCulture;

			// This is checked against CultureInfo.CurrentCulture, not the culture passed in, so
			// the result depends on the thread's culture at construction time.
			CurrentCultureSeparatorsAreTheSame = CultureUtility.GetListSeparator(currentCultureInfo) ==
													CultureUtility.GetDecimalSeparator(currentCultureInfo);
		}

		public override string ToString()
		{
			return "ListSeparator = " + ListSeparator + ", DecimalSeparator = " + NumberDecimalSeparator;
		}
	}
}
