/*
 * Models one regression-test assertion: an assertion type, a target element path, an expected
 * value with its data type, and notes. The path and expected value are stored as strings, and
 * every read or write passes them through the repository's invariant-syntax conversion. Before
 * that conversion a String value is wrapped in double quotes and a Date or DateTime value in '#';
 * the marks are stripped again afterwards. Display text and expression conversion are handled by
 * the AssertionTypeInfo that matches the current AssertionType. The target element is resolved
 * through the containing TestDef and TestSuiteDef, and FormatValue turns a stored expected value
 * into text formatted for the current culture.
 */
using System;
using System.Reflection;
using IxbeLix.Repository;
using IxbeLix.Repository.Regression;
using System.Xml.Serialization;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.RuleElements;
using System.Collections.Generic;
using IxbeLix.Repository.Regression.Utility;

namespace IxbeLix.Repository.Regression
{
	[Serializable()]
	[XmlTypeAttribute(Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public sealed class AssertionDef
	: IdentifiedDefBase
	{
		/// <summary>
		/// Kept in a plain field rather than through GetValue/SetValue. The ExpectedValue getter
		/// and setter read it to choose their delimiters, so it has to be set before ExpectedValue
		/// is assigned.
		/// </summary>
		private ExpectedValueDataType _expectedValueType;

		[Obfuscation]
		internal static string FormatValue(string value, AssertionDef assertion)
		{
			if (value == null)
				return string.Empty;

			if (assertion == null)
				return value;

			string result;
			try
			{
				switch (assertion.ExpectedValueType)
				{
					case (ExpectedValueDataType.Boolean):
						// Empty text counts as false, so an unset Boolean is shown as "False".
						if (value == "") value = "False";
						result = Convert.ToBoolean(value).ToString();
						break;
					case (ExpectedValueDataType.Date):
						// An empty Date becomes DateTime.MinValue and is printed with the short
						// date pattern below. A parsed value that has a time of day keeps it in
						// the output; a value at midnight, or one TryParse rejects, is printed as
						// a short date. A rejected value usually makes Convert throw, and the
						// catch then returns the raw text.
						if (value == "")
							value = DateTime.MinValue.ToString();
						else
						{
							DateTime temp;
							if (DateTime.TryParse(value, out temp))
								if (temp.TimeOfDay != TimeSpan.Zero)
									result = Convert.ToDateTime(value).ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);
								else
									result = Convert.ToDateTime(value).ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
							else
								result = Convert.ToDateTime(value).ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
							// Leaves the switch so that the short-date line below runs only for
							// the empty-value case.
							break;
						}
						result = Convert.ToDateTime(value).ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
						break;
					case (ExpectedValueDataType.DateTime):
						if (value == "") value = DateTime.MinValue.ToString();
						// DateTime values are always printed in the culture's general format, with
						// the time included, even at midnight.
						result = Convert.ToDateTime(value).ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);
						break;
					case (ExpectedValueDataType.Decimal):
						if (value == "") value = "0";
						result = Convert.ToDecimal(value).ToString();
						break;
					case (ExpectedValueDataType.Integer):
						if (value == "") value = "0";
						result = Convert.ToInt32(value).ToString();
						break;
					default:
						result = value;
						break;
				}
			}

			catch { result = value; }
			return result;
		}

		public AssertionDef()
		{

		}

		public AssertionDef(AssertionType type, string targetElementPath, string expectedValue, ExpectedValueDataType expectedValueDataType)
		{
			this.AssertionType = type;
			this.TargetElementPath = targetElementPath;
			// Sets the data type before the expected value, because the ExpectedValue setter uses
			// it to pick delimiters.
			this.ExpectedValueType = expectedValueDataType;
			this.ExpectedValue = expectedValue;
		}

		/// <summary>
		/// An assertion has nothing to prepare before its suite is saved.
		/// </summary>
		internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
		{
		}

		/// <summary>
		/// Copies the path, type, expected value type, expected value and notes; the Guid is not
		/// copied.
		/// </summary>
		internal AssertionDef Clone()
		{
			return new AssertionDef
			{
				TargetElementPath = TargetElementPath,
				AssertionType = AssertionType,
				ExpectedValueType = ExpectedValueType,
				ExpectedValue = ExpectedValue,
				Notes = Notes
			};
		}

		/// <summary>
		/// Compares path, type, expected value and notes. ExpectedValueType and Guid are not
		/// compared. def must be non-null.
		/// </summary>
		internal bool IsEquivalentTo(AssertionDef def)
		{
			return TargetElementPath == def.TargetElementPath
				&& AssertionType == def.AssertionType
				&& ExpectedValue == def.ExpectedValue
				&& Notes == def.Notes;
		}

		/// <summary>
		/// Converts the assertion to the expression syntax
		/// </summary>
		public FunctionNode ToExpression
		{
			// Conversion is delegated to the type info for the current AssertionType.
			get { return AssertionInfo.ToExpression(this); }
		}

		/// <summary>
		/// Assigns the assertion based on the expression syntax
		/// </summary>
		public void FromExpression(FunctionNode functionNode)
		{
			AssertionInfo.FromExpression(functionNode, this);
		}

		public RuleRepositoryDefBase GetTargetElementDef()
		{
			// Returns null unless the assertion sits inside both a TestDef and a TestSuiteDef, the
			// test has a root context and the suite has an active rule application. Only then is
			// the path resolved, relative to the root context name.
			TestDef testDef = this.GetContainingTestDef();
			if (testDef == null)
				return null;

			TestSuiteDef suiteDef = this.GetContainingTestSuiteDef();
			if (suiteDef == null)
				return null;

			TestContextDef rootContext = testDef.RootContext;
			if (rootContext != null && suiteDef.ActiveRuleApplicationDef != null)
				return suiteDef.ResolveElementPathToDef(rootContext.RootContextName, this.TargetElementPath);

			return null;
		}

		public TestDef GetContainingTestDef()
		{
			return this.GetAncestor<TestDef>();
		}

		public TestSuiteDef GetContainingTestSuiteDef()
		{
			return this.GetAncestor<TestSuiteDef>();
		}

		/// <summary>
		/// Gets a display name for the assertion
		/// </summary>
		public string DisplayName
		{
			// An assertion with no type (None) has no type info and is named by its target path;
			// other types use text from their type info.
			get { return this.AssertionType == AssertionType.None ? this.TargetElementPath : AssertionInfo.GetDisplayText(this); }
		}

		/// <summary>
		/// Returns a list of the information about the available assertion types
		/// </summary>
		public static List<AssertionTypeInfo> AvailableAssertionTypes
		{
			get
			{
				var result = new List<AssertionTypeInfo>();
				// Builds a new list on each call, so callers can change it without altering
				// AssertionTypeInfo.All.
				foreach (var item in AssertionTypeInfo.All.Values)
					result.Add(item);
				return result;
			}
		}
		/// <summary>
		/// Gets information about the active assertion type
		/// </summary>
		public AssertionTypeInfo AssertionInfo
		{
			// Looked up again on every access, so changing AssertionType changes the info, the
			// display text and the ExpectedValue behaviour at once.
			get { return AssertionTypeInfo.GetAssertionTypeInfo(this.AssertionType); }
		}

		public string TargetElementPath
		{
			// The None data type adds no delimiters, so the path goes through syntax conversion as
			// bare text.
			get { return this.GetSyntaxProperty("TargetElementPath", ExpectedValueDataType.None); }
			set { this.SetSyntaxProperty("TargetElementPath", value, ExpectedValueDataType.None); }
		}

		/// <summary>
		/// Gets the friendly display name of the target element of this assertion
		/// </summary>
		public string TargetElementDisplayName
		{
			get
			{
				// Falls back to the raw path when the target cannot be resolved, when it has no
				// DisplayName value, or when reading that property throws.
				var elementPathTarget = this.GetTargetElementDef();
				if (elementPathTarget == null)
					return this.TargetElementPath;

				try
				{
					return elementPathTarget.GetPropertyByName<string>("DisplayName") ?? this.TargetElementPath;
				}
				catch
				{
					return this.TargetElementPath;
				}
			}
		}


		public AssertionType AssertionType
		{
			get { return this.GetValue<AssertionType>("AssertionType"); }
			set { this.SetValue<AssertionType>("AssertionType", value); }
		}

		public string ExpectedValue
		{
			// For types whose info derives from AssertionInfoWithNoExpectedValueBase, the getter
			// always returns "True" whatever is stored. The setter still stores the assigned
			// value.
			get { return this.AssertionInfo is AssertionInfoWithNoExpectedValueBase ? true.ToString() : this.GetSyntaxProperty("ExpectedValue", this.ExpectedValueType); }
			set { this.SetSyntaxProperty("ExpectedValue", value, ExpectedValueType); }
		}

		public ExpectedValueDataType ExpectedValueType
		{
			get { return _expectedValueType; }
			set { _expectedValueType = value; }
		}

		public string Notes
		{
			get { return this.GetValue<string>("Notes"); }
			set { this.SetValue<string>("Notes", value); }
		}

		/// <summary>
		/// Excluded from XML because it is derived from ExpectedValue each time it is read.
		/// </summary>
		[XmlIgnore]
		public string FormattedExpectedValue
		{
			get { return FormatValue(this.ExpectedValue, this); }
		}

		/// <summary>
		/// Wraps the stored text in delimiters and converts it. GetSyntaxInvariant may rewrite the
		/// input through its ref parameter; when it does, the rewritten text is stored back without
		/// delimiters. The converted result is returned, also without delimiters. For example,
		/// stored String text abc is parsed as "abc" (quoted) and returned as abc.
		/// </summary>
		private string GetSyntaxProperty(string propName, ExpectedValueDataType dataType)
		{
			var valueBackup = AddDataTypeDelimitersBeforeParsing(this.GetValue<string>(propName), dataType);
			var value = valueBackup;
			var modifiedText = false;
			var result = RuleRepositoryDefBase.GetSyntaxInvariant(ref value, ref modifiedText, FormulaParseFormat.Formula);
			if (valueBackup != value) this.SetValue<string>(propName, RemoveDataTypeDelimetersAfterParsing(value, dataType));
			return RemoveDataTypeDelimetersAfterParsing(result, dataType);
		}

		/// <summary>
		/// valueOut starts as null and receives the stored form from SetSyntaxInvariant for the
		/// delimited input. That form is then saved without its delimiters.
		/// </summary>
		private void SetSyntaxProperty(string propName, string value, ExpectedValueDataType dataType)
		{
			var modified = false;
			value = AddDataTypeDelimitersBeforeParsing(value, dataType);
			string valueOut = null;
			RuleRepositoryDefBase.SetSyntaxInvariant(ref valueOut, ref modified, FormulaParseFormat.Formula, value);
			this.SetValue<string>(propName, RemoveDataTypeDelimetersAfterParsing(valueOut, dataType));
		}

		/// <summary>
		/// String values get double quotes and Date or DateTime values get '#' on both sides, so x
		/// becomes #x#. A null value is concatenated as empty, so it yields just the two marks.
		/// Other types pass through unchanged.
		/// </summary>
		private static string AddDataTypeDelimitersBeforeParsing(string value, ExpectedValueDataType dataType)
		{
			switch (dataType)
			{
				case (ExpectedValueDataType.String):
					value = "\"" + value + "\"";
					break;

				case (ExpectedValueDataType.DateTime):
				case (ExpectedValueDataType.Date):
					value = "#" + value + "#";
					break;
			}
			return value;
		}

		private static string RemoveDataTypeDelimetersAfterParsing(string result, ExpectedValueDataType dataType)
		{
			// Drops the first and last character of any non-empty String, Date or DateTime value,
			// without checking what those characters are. It relies on the marks added by
			// AddDataTypeDelimitersBeforeParsing still being in place.
			if (!string.IsNullOrEmpty(result) && (dataType == ExpectedValueDataType.DateTime || dataType == ExpectedValueDataType.Date || dataType == ExpectedValueDataType.String))
				result = result.Substring(1, result.Length - 2);
			return result;
		}
	}
}
