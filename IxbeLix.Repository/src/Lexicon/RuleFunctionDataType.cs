using System;

namespace IxbeLix.Repository.Lexicon
{
	/// <summary>
	/// Each RuleFunction has a datatype that is used to describe the node (e.g. branch or leaf) in the expression tree.
	/// <para>Text between [] square brackets represents other text in a rule expression.</para>
	/// <para>Text between {} curly brackets represents other text in a rule expression that is an optional, non-required parameter.</para>
	/// <para>All other text represents something you'd type verbatim.</para>
	/// <para>All RuleFunctions have the ability to return a value, even if most don't.</para>
	/// </summary>
	[Serializable()]
	public enum RuleFunctionDataType
	{
		/// <summary>
		/// A void rule function does not produce a value directly, but may have a side effect or raise an exception.
		/// <para>Two examples are Goto and Throw.</para>
		/// </summary>
		Void,
		/// <summary>
		/// A boolean rule function produces either a true or false result.
		/// <para>Note that the type of  [Expression] can be anything capable of resulting in a boolean result such as [Any] 
		/// or [Numeric].</para>
		/// </summary>
		Boolean,
		/// <summary>
		/// A collection rule function produces a [collectionName].
		/// </summary>
		Collection,
		/// <summary>
		/// A dataelement rule function produces a [dataElementName] or an integer.
		/// <para>Note that these are functions that are used to set fields on a datatype, possibly referred to as a field.</para>
		/// </summary>
		DataElement,
		/// <summary>
		/// A date rule function produces a date literal or  [Date]
		/// </summary>
		Date,
		/// <summary>
		/// A datetime rule function produces a datetime literal or  [DateTime]
		/// </summary>
		DateTime,
		/// <summary>
		/// An element rule function produces an [elementName] which are separated by dots.
		/// </summary>
		Element,
		/// <summary>
		/// An expression rule function produces an [Expression] These are parameters that are used used to tell the function
		///	what values or sources to act upon.
		/// </summary>
		Expression,
		/// <summary>
		/// A field rule function produces either a field or [Collection]
		/// </summary>
		Field,
		/// <summary>
		/// An integer rule function produces literal numbers without a decimal point.
		/// <para>Example: 1000</para>
		/// </summary>
		Integer,
		/// <summary>
		/// A numeric rule function produces either an integer or a decimal with a decimal point.
		/// <para>Example: 1000</para>
		/// </summary>
		Numeric,
		/// <summary>
		/// A string rule function produces literal strings enclosed in double quotes or  [String]
		/// </summary>
		String,
		/// <summary>
		/// A rule rule function produces the [RuleName]
		/// </summary>
		Rule,
		/// <summary>
		/// A set rule function produces [Expression],
		/// </summary>
		Set,
		/// <summary>
		/// Internal functions are for display and evaluation only. They shouldn't be compiled.
		/// </summary>
		Internal,
		/// <summary>
		/// For all situations in which an expression can evaluate to a value of any datatype: literal, built-in, simple, derived, enum, complex, and collection.
		/// </summary>
		Any
	}
}
