/*
 * Defines the abstract base for regression-test assertion kinds and a registry that holds one
 * shared instance per AssertionType value. The All getter builds the registry lazily, and the
 * static constructor calls it so the dictionary exists before any lookup; GetAssertionTypeInfo
 * then indexes into it. Each subclass supplies a function name and argument names. From these,
 * CreateBaseTemplate builds an expression template whose prototype is a call with $-wrapped
 * placeholders, and ToExpression and FromExpression convert between an AssertionDef and a
 * FunctionNode. Protected predicates let subclasses sort repository definitions by kind and by
 * field data type, and a second abstract base fixes HasExpectedValue to false for assertions that
 * compare against nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Xml.Serialization;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Common.Exceptions;
using System.ComponentModel;

namespace IxbeLix.Repository.Regression
{
	#region AssertionTypeInfo

	// Base of every assertion kind. The XmlInclude list lets XmlSerializer write and read each
	// concrete subclass wherever this base type is declared, so a new subclass left off the list
	// cannot be serialized through the base.
	[XmlInclude(typeof(AssertionInfoWithNoExpectedValueBase))]
	[XmlInclude(typeof(CollectionCountIsXAssertionInfo))]
	[XmlInclude(typeof(FieldIsAfterXAssertionInfo))]
	[XmlInclude(typeof(FieldIsBeforeXAssertionInfo))]
	[XmlInclude(typeof(FieldIsEqualToXAssertionInfo))]
	[XmlInclude(typeof(FieldIsGreaterThanOrEqualToXAssertionInfo))]
	[XmlInclude(typeof(FieldIsGreaterThanXAssertionInfo))]
	[XmlInclude(typeof(FieldIsLessThanOrEqualToXAssertionInfo))]
	[XmlInclude(typeof(FieldIsLessThanXAssertionInfo))]
	[XmlInclude(typeof(FieldIsNotEqualToXAssertionInfo))]
	[XmlInclude(typeof(FieldOnOrAfterXAssertionInfo))]
	[XmlInclude(typeof(FieldOnOrBeforeXAssertionInfo))]
	[XmlInclude(typeof(NotificationFiredXTimesAssertionInfo))]
	[XmlInclude(typeof(FieldIsNotNullAssertionInfo))]
	[XmlInclude(typeof(FieldIsNotValidAssertionInfo))]
	[XmlInclude(typeof(FieldIsNullAssertionInfo))]
	[XmlInclude(typeof(FieldIsNullOrEmptyAssertionInfo))]
	[XmlInclude(typeof(FieldIsValidAssertionInfo))]
	[XmlInclude(typeof(FieldIsZeroOrEmptyAssertionInfo))]
	[XmlInclude(typeof(NotificationFiredAssertionInfo))]
	[XmlInclude(typeof(NotificationIsActiveAssertionInfo))]
	[XmlInclude(typeof(NotificationIsNotActiveAssertionInfo))]
	[XmlInclude(typeof(RuleExecutionHaltedAssertionInfo))]
	[XmlInclude(typeof(RuleFiredAssertionInfo))]
	[XmlInclude(typeof(RuleSetHaltedAssertionInfo))]
	[XmlInclude(typeof(RuleSetIsActiveAssertionInfo))]
	[XmlInclude(typeof(RuleSetIsNotActiveAssertionInfo))]
	[XmlInclude(typeof(FieldIsTrueAssertionInfo))]
	[XmlInclude(typeof(FieldIsFalseAssertionInfo))]
	[XmlInclude(typeof(Regression.Assertions.NotificationContainsXAssertionInfo))]
	[XmlInclude(typeof(FieldContainsXAssertionInfo))]
	[XmlInclude(typeof(FieldIsEqualToCurrentDateAssertionInfo))]
	[XmlInclude(typeof(RuleNotFiredAssertionInfo))]
	[XmlInclude(typeof(Regression.Assertions.AnyNotificationContainsXAssertionInfo))]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public abstract class AssertionTypeInfo
	{
		#region Abstract Members
		/// <summary>
		/// Template describing how the assertion appears in expressions; CreateBaseTemplate
		/// supplies the parts common to all assertions and ValidateTemplate checks the result.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract ExpressionTemplateDef ExpressionTemplate { get; }
		/// <summary>
		/// Builds the function-call node for an assertion definition; FromExpression goes the other
		/// way, taking a function node and a target definition to fill.
		/// </summary>
		[Obfuscation]
		internal abstract FunctionNode ToExpression(AssertionDef sourceDef);
		[Obfuscation]
		internal abstract void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef);

		/// <summary>
		/// For UI purposes, gets a text block indicating the meaning
		/// of the particular assertion.
		/// </summary>
		public abstract string GetDisplayText(AssertionDef assertionDef);

		/// <summary>
		/// HasExpectedValue tells whether the assertion compares against an expected value; the
		/// no-expected-value base below fixes it to false.
		/// </summary>
		public abstract string DisplayName { get; }
		public abstract bool HasExpectedValue { get; }
		/// <summary>
		/// CustomFunctionName serves as both the template name and the callee in the prototype;
		/// Args gives the placeholder names in call order, as GetExpressionPrototype writes them.
		/// </summary>
		internal abstract string CustomFunctionName { get; }
		internal abstract string[] Args { get; }
		#endregion

		#region Constructors/Statics
		/// <summary>
		/// Fills the registry when the type is first used, so _cachedInfos is non-null from then on
		/// and the null branch in All is taken only during this call.
		/// </summary>
		static AssertionTypeInfo()
		{
			_cachedInfos = All;
		}

        /// <summary>
        /// True only for a FieldDef flagged as a collection; any other def, including null, gives
        /// false.
        /// </summary>
        protected static bool IsCollectionFieldDef(RuleRepositoryDefBase def)
        {
            return def is FieldDef && ((FieldDef)def).IsCollection;
        }
        protected static bool IsFieldDef(RuleRepositoryDefBase def)
        {
            return def is FieldDef;
        }
        /// <summary>
        /// True for a field that is not a collection; null and non-field defs give false.
        /// </summary>
        protected static bool IsNonCollectionFieldDef(RuleRepositoryDefBase def)
        {
            return IsFieldDef(def) && !IsCollectionFieldDef(def);
        }
        /// <summary>
        /// True for a field of one of six scalar data types (Boolean, Date, DateTime, Integer,
        /// Number, String); any other data type, a non-field def or null gives false.
        /// </summary>
        protected static bool IsPrimitiveFieldDef(RuleRepositoryDefBase def)
        {
            FieldDef fieldDef = def as FieldDef;
            if (fieldDef != null)
            {
                switch (fieldDef.DataType)
                {
                    case DataType.Boolean:
                    case DataType.Date:
                    case DataType.DateTime:
                    case DataType.Integer:
                    case DataType.Number:
                    case DataType.String:
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only Date and DateTime fields match.
        /// </summary>
        protected static bool IsDateField(RuleRepositoryDefBase def)
        {
            FieldDef fieldDef = def as FieldDef;
            if (fieldDef != null)
            {
                switch (fieldDef.DataType)
                {
                    case DataType.Date:
                    case DataType.DateTime:
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only Integer and Number fields match; a String field gives false whatever it holds.
        /// </summary>
        protected static bool IsNumericField(RuleRepositoryDefBase def)
        {
            FieldDef fieldDef = def as FieldDef;
            if (fieldDef != null)
            {
                switch (fieldDef.DataType)
                {
                    case DataType.Integer:
                    case DataType.Number:
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// These kind checks test the runtime type, so subclasses of the named type also match, and
        /// null never does.
        /// </summary>
        protected static bool IsNotificationAction(RuleRepositoryDefBase def)
        {
            return def is FireNotificationActionDef;
        }
        protected static bool IsRule(RuleRepositoryDefBase def)
        {
            return def is SimpleRuleDef;
        }
        protected static bool IsRuleSet(RuleRepositoryDefBase def)
        {
            return def is RuleSetDef;
        }
        protected AssertionTypeInfo(AssertionType comparisonType)
		{
			_assertionType = comparisonType;
		}
		#endregion

		#region Statics
        /// <summary>
        /// Registry of one shared instance per AssertionType, filled on the first read of All.
        /// </summary>
        private static Dictionary<AssertionType, AssertionTypeInfo> _cachedInfos;
        private readonly AssertionType _assertionType;
        /// <summary>
        /// Holds the result of the most recent GetExpectedValueType call; the recursion for unary
        /// operators returns its answer through this field.
        /// </summary>
        private static ExpectedValueDataType _expectedValueDataType;
		/// <summary>
		/// Builds the registry lazily. Dictionary.Add throws on a repeated key, so each
		/// AssertionType can be registered only once, and an AssertionType with no entry here makes
		/// GetAssertionTypeInfo throw KeyNotFoundException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public static Dictionary<AssertionType, AssertionTypeInfo> All
		{
			get
			{
                if (_cachedInfos == null)
                {
                    _cachedInfos = new Dictionary<AssertionType, AssertionTypeInfo>();
                    _cachedInfos.Add(AssertionType.NotificationFired, new NotificationFiredAssertionInfo());
                    _cachedInfos.Add(AssertionType.NotificationFiredXTimes, new NotificationFiredXTimesAssertionInfo());
                    _cachedInfos.Add(AssertionType.NotificationIsActive, new NotificationIsActiveAssertionInfo());
                    _cachedInfos.Add(AssertionType.NotificationIsNotActive, new NotificationIsNotActiveAssertionInfo());
                    _cachedInfos.Add(AssertionType.RuleSetIsActive, new RuleSetIsActiveAssertionInfo());
                    _cachedInfos.Add(AssertionType.RuleSetIsNotActive, new RuleSetIsNotActiveAssertionInfo());
                    _cachedInfos.Add(AssertionType.RuleFired, new RuleFiredAssertionInfo());
                    _cachedInfos.Add(AssertionType.CollectionCountIsX, new CollectionCountIsXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsValid, new FieldIsValidAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsNotValid, new FieldIsNotValidAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsEqualToX, new FieldIsEqualToXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsNotEqualToX, new FieldIsNotEqualToXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsGreaterThanX, new FieldIsGreaterThanXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsGreaterThanOrEqualToX, new FieldIsGreaterThanOrEqualToXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsLessThanX, new FieldIsLessThanXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsLessThanOrEqualToX, new FieldIsLessThanOrEqualToXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsAfterX, new FieldIsAfterXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldOnOrAfterX, new FieldOnOrAfterXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsBeforeX, new FieldIsBeforeXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldOnOrBeforeX, new FieldOnOrBeforeXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsNull, new FieldIsNullAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsNullOrEmpty, new FieldIsNullOrEmptyAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsZeroOrEmpty, new FieldIsZeroOrEmptyAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsNotNull, new FieldIsNotNullAssertionInfo());
                    _cachedInfos.Add(AssertionType.RuleExecutionHalted, new RuleExecutionHaltedAssertionInfo());
                    _cachedInfos.Add(AssertionType.RuleSetHalted, new RuleSetHaltedAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsTrue, new FieldIsTrueAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsFalse, new FieldIsFalseAssertionInfo());
                    _cachedInfos.Add(AssertionType.NotificationContainsX, new Regression.Assertions.NotificationContainsXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldContainsX, new FieldContainsXAssertionInfo());
                    _cachedInfos.Add(AssertionType.FieldIsEqualToCurrentDate, new FieldIsEqualToCurrentDateAssertionInfo());
                    _cachedInfos.Add(AssertionType.AnyNotificationContainsX, new Regression.Assertions.AnyNotificationContainsXAssertionInfo());
                    _cachedInfos.Add(AssertionType.RuleNotFired, new RuleNotFiredAssertionInfo());
                }

                return _cachedInfos;
			}
		}

        /// <summary>
        /// Returns the shared registered instance rather than a new one.
        /// </summary>
        internal static AssertionTypeInfo GetAssertionTypeInfo(AssertionType assertionType)
        {
            return All[assertionType];
        }
        #endregion

        #region Virtual Properties
        public AssertionType AssertionType
        {
            get { return _assertionType; }
        }
        /// <summary>
        /// Defaults to true; subclasses can override it for assertions without a target value.
        /// </summary>
        public virtual bool HasTargetValue
        {
            get { return true; }
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Maps a literal node to its expected-value type; for example, a LiteralInteger node gives
        /// Integer. For a UnaryOperatorNode wrapping a LiteralDecimal, the recursive call stores
        /// Decimal into the shared field, and this call then returns that field.
        /// </summary>
        internal static ExpectedValueDataType GetExpectedValueType(ExpressionNode node)
        {
            switch (node.NodeType)
            {
                case ExpressionNodeType.LiteralBoolean:
                    _expectedValueDataType = ExpectedValueDataType.Boolean;
                    break;
                case ExpressionNodeType.LiteralDate:
                    _expectedValueDataType = ExpectedValueDataType.Date;
                    break;
                case ExpressionNodeType.LiteralDateTime:
                    _expectedValueDataType = ExpectedValueDataType.DateTime;
                    break;
                case ExpressionNodeType.LiteralDecimal:
                    _expectedValueDataType = ExpectedValueDataType.Decimal;
                    break;
                case ExpressionNodeType.LiteralInteger:
                    _expectedValueDataType = ExpectedValueDataType.Integer;
                    break;
                case ExpressionNodeType.LiteralString:
                    _expectedValueDataType = ExpectedValueDataType.String;
                    break;
                case ExpressionNodeType.UnaryOperator:
                    GetExpectedValueType(((UnaryOperatorNode)node).Node);
                    break;
            }
            return _expectedValueDataType;
        }

        /// <summary>
        /// Builds the parts of the template common to all assertions: its name and function name
        /// both equal CustomFunctionName, it sits in the assertions menu group, it impersonates the
        /// Assertion category, and it is selected as a template.
        /// </summary>
        internal IxbeLix.Repository.Vocabulary.ExpressionTemplateDef CreateBaseTemplate()
        {
            IxbeLix.Repository.Vocabulary.ExpressionTemplateDef template = new ExpressionTemplateDef();
            template.Name = this.CustomFunctionName;
            template.MenuGroup = Templates.TemplateLiterals.MenuGroupNames.Assertions;
            template.FunctionName = this.CustomFunctionName;
            // The loop below indexes Placeholders by each arg name, the same names this prototype
            // wraps in $ markers.
            template.ExpressionPrototype = GetExpressionPrototype();
            template.Impersonates.Add(new Repository.Vocabulary.CategoryImpersonationDef("Assertion"));
            template.SelectionMode = TemplateSelectionMode.Template;
            foreach (string arg in this.Args)
            {
                // An arg named Field is shown to the user as [Field].
                template.Placeholders[arg].DisplayText = "[" + arg + "]";
            }
            return template;
        }

        /// <summary>
        /// Throws a RuleException naming the function when the template reports errors; the error
        /// messages are joined with no separator between them.
        /// </summary>
        internal void ValidateTemplate(ExpressionTemplateDef template)
        {
            string[] errors;
            if (!template.Validate(out errors))
            {
                throw new RuleException("Error constructing '" + this.CustomFunctionName + "' template. Encountered: '" + string.Join(string.Empty, errors) + "'");
            }
        }

        /// <summary>
        /// Produces the call text. For example, function F with args a and b and a delimiter of ','
        /// gives F($a$,$b$); with no args it gives F().
        /// </summary>
        private string GetExpressionPrototype()
        {
            string delimiter = ExpressionParser.GetFunctionDelimiter();
            string[] args = this.Args;
            StringBuilder sb = new StringBuilder();
            sb.Append(this.CustomFunctionName);
            sb.Append("(");
            if (args.Length > 0)
            {
                sb.Append('$');
                sb.Append(args[0]);
                sb.Append('$');
                for (int i = 1; i < args.Length; i++)
                {
                    sb.Append(delimiter);
                    sb.Append('$');
                    sb.Append(args[i]);
                    sb.Append('$');
                }
            }
            sb.Append(")");
            return sb.ToString();
        }
        
        #endregion
    }

	#endregion AssertionTypeInfo

	#region AssertionInfoWithNoExpectedValueBase

	/// <summary>
	/// Base for assertions that check only their target, such as whether a rule fired.
	/// HasExpectedValue is sealed to false so subclasses cannot turn it back on, and the XmlInclude
	/// list covers the subclasses serialized through this type.
	/// </summary>
	[XmlInclude(typeof(NotificationFiredAssertionInfo))]
	[XmlInclude(typeof(RuleExecutionHaltedAssertionInfo))]
	[XmlInclude(typeof(RuleFiredAssertionInfo))]
	[XmlInclude(typeof(RuleSetHaltedAssertionInfo))]
	[XmlInclude(typeof(RuleSetIsActiveAssertionInfo))]
	[XmlInclude(typeof(RuleSetIsNotActiveAssertionInfo))]
	[XmlInclude(typeof(FieldIsFalseAssertionInfo))]
	[XmlInclude(typeof(FieldIsNotNullAssertionInfo))]
	[XmlInclude(typeof(FieldIsNotValidAssertionInfo))]
	[XmlInclude(typeof(FieldIsNullAssertionInfo))]
	[XmlInclude(typeof(FieldIsNullOrEmptyAssertionInfo))]
	[XmlInclude(typeof(FieldIsTrueAssertionInfo))]
	[XmlInclude(typeof(FieldIsValidAssertionInfo))]
	[XmlInclude(typeof(FieldIsZeroOrEmptyAssertionInfo))]
	[XmlInclude(typeof(NotificationIsActiveAssertionInfo))]
	[XmlInclude(typeof(NotificationIsNotActiveAssertionInfo))]
	[XmlInclude(typeof(RuleNotFiredAssertionInfo))]

	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public abstract class AssertionInfoWithNoExpectedValueBase : AssertionTypeInfo
	{
		protected AssertionInfoWithNoExpectedValueBase(AssertionType type)
			: base(type)
		{

		}

		#region Overrides
		public sealed override bool HasExpectedValue
		{
			get { return false; }
		}
		#endregion
	}

	#endregion AssertionInfoWithNoExpectedValueBase
}
