/*
 * Builds the error messages reported while authoring and building rule definitions. Each static
 * method on the nested Factory pairs an AuthoringErrorCode member with a message template fetched
 * by key from the AuthoringErrorMessageTemplates resource manager. It then passes the code, the
 * template and the caller's string arguments to BuildErrorMessage.Create. Two paths differ from
 * that pattern. The unclassified path passes the caller's own text where a template would go, and
 * the decision-table cell path builds a DecisionTableBuildErrorMessage that also carries the
 * cell's row and column. The definition-based UnexpectedRepositoryElement works out three names
 * from a definition and then delegates to its string overload. Factory holds no fields and no
 * state, so its methods can be called in any order and from any caller.
 */
using System;
using System.Text;
using System.IO;
using IxbeLix.Repository.Infos.Errors;


namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Holds the authoring error message factory; the outer class has no members of its own and
	/// only groups the nested Factory.
	/// </summary>
	internal sealed class AuthoringErrorMessages
	{

	  #region Factory Class

		/// <summary>
		/// Static factory for authoring and build error messages. Almost every method pairs one
		/// AuthoringErrorCode with the resource template whose key is the same identifier as the
		/// code. Arguments are passed in the order the template expects to receive them.
		/// </summary>
		internal sealed class Factory {

			#region Adhoc Methods

			/// <summary>
			/// Kept as a separate entry point for free-text messages. It produces exactly the same
			/// message as UnclassifiedError, so both names stay interchangeable.
			/// </summary>
			public static BuildErrorMessage AdhocErrorMessage(string message) {
				// Because this method delegates, any later change to UnclassifiedError, such as a
				// different code, also applies to this entry point. There is nothing to keep in
				// step by hand.
				return Factory.UnclassifiedError(message);
			}

			/// <summary>
			/// The caller's text is passed as the message itself, not as an argument to a resource
			/// template. No localization or substitution is applied, so the text must already be
			/// ready to show to the author.
			/// </summary>
			public static BuildErrorMessage UnclassifiedError(string message) {
				// No resource key is looked up on this path. The result therefore does not depend
				// on the current UI culture, and an empty message string reaches Create as it is.
				return BuildErrorMessage.Create(
						AuthoringErrorCode.UnclassifiedError,
						message);
			}

			#endregion Adhoc Methods

			/// <summary>
			/// Builds the UnexpectedRepositoryElement message straight from a definition. A missing
			/// name or parent still yields a readable message rather than a failure. The def
			/// argument itself must not be null, because its type and Name are read
			/// unconditionally.
			/// </summary>
			public static BuildErrorMessage UnexpectedRepositoryElement( RuleRepositoryDefBase def) {
				
				// The runtime type name is used, not the declared type, so subclasses report their
				// own concrete type.
				string defTypeName = def.GetType().Name;
				// Name is read before any fallback is tried. A definition named "Rate" keeps
				// "Rate" as the second argument, and GetFullName is never called for it.
				string defFullName = def.Name;
				// Falls back to the full name only when the short name is null or empty. A
				// non-empty short name is always preferred, even if a full name would be more
				// specific.
				if (string.IsNullOrEmpty(defFullName)) {
					// GetFullName may throw while the definition tree is incomplete, for example
					// on an element that is not yet attached. The error message must still be
					// produced in that case.
					try {
						// This runs only for a null or empty Name. Whatever GetFullName returns,
						// even an empty string, becomes the name argument without a further check.
						defFullName = def.GetFullName();
					}
					catch (Exception) {
						// Every exception is swallowed at this point, so a failure while naming
						// the element can never replace the error being reported.
						defFullName = "Unknown";
					}
				}
				// A definition with no parent reports the same placeholder text, "Unknown", that
				// is used for an unresolved name.
				string defParentName = "Unknown";
				// For a definition whose parent is named "Loans", the third argument becomes
				// "Loans". For a root definition it stays "Unknown".
				if (def.Parent != null) {
					// Only a null parent is handled here. A parent whose own Name is null or empty
					// passes that value through unchanged.
					defParentName = def.Parent.Name;
				}
				
				// Delegates to the string overload so that both paths share one template and one
				// argument order: type, name, parent.
				return Factory.UnexpectedRepositoryElement(defTypeName, defFullName, defParentName);
			}

			/// <summary>
			/// Produces a decision-table-specific message that also carries the cell's row and
			/// column coordinates, so the cell can be located. The row number is passed twice: once
			/// as a coordinate and once as text for the template. For example, row 3, column 2 and
			/// column "Age" pass 3, 2, "Age", "3". The resource key is the same as the one
			/// DecisionTableCellNullAllowNullsFalse uses.
			/// </summary>
			public static DecisionTableBuildErrorMessage	DecisionTableCellError(string columnName, int rowNumber, int columNumber) {
				// Create receives two ints before the two strings. Swapping rowNumber and
				// columNumber would compile without complaint, because both are int, but the
				// message would point at the wrong cell.
				return DecisionTableBuildErrorMessage.Create(
						AuthoringErrorCode.DecisionTableCellNullAllowNullsFalse,
						Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DecisionTableCellNullAllowNullsFalse"),
						rowNumber,
						columNumber,
						columnName,
						rowNumber.ToString());
			}

			/// <summary>
			/// Templates keyed by the method name are looked up in the current UI culture of
			/// ResourceManager. A key with no entry makes GetString return null, which then becomes
			/// the template passed to Create.
			/// </summary>
			public static BuildErrorMessage	CategoryNameNotFoundInCategoryList(string categoryName) {
				// The code and the key string name the same identifier, but the literal is not
				// derived from the enum. Renaming one without the other leaves the code and the
				// text out of step, and a misspelled key yields no template.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CategoryNameNotFoundInCategoryList,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CategoryNameNotFoundInCategoryList"),
					categoryName);
			}

			/// <summary>
			/// This message takes no arguments, so all of its text comes from the template and it
			/// names no element. The caller's context is the only record of where the problem
			/// arose.
			/// </summary>
			public static BuildErrorMessage			ConstructNotSupportedUnderOptimized() {
				// The template is fetched on each call, not cached in this class, so a change of
				// UI culture between calls changes the language of later messages.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ConstructNotSupportedUnderOptimized,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ConstructNotSupportedUnderOptimized"));
			}

			/// <summary>
			/// The failing default value is not passed, so the template text alone must describe
			/// the problem. DefaultValueDidNotParseToLiteralExpression is the variant that carries
			/// the expression.
			/// </summary>
			public static BuildErrorMessage			DefaultValueCouldNotParseToXml() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DefaultValueCouldNotParseToXml,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DefaultValueCouldNotParseToXml"));
			}

			/// <summary>
			/// Argument order is context element name first, then entity name. The template's
			/// placeholders depend on this order.
			/// </summary>
			public static BuildErrorMessage			DuplicateNameInEntityAndContext(string contextElementName, string entityName) {
				// For example, a context element "Total" that clashes with entity "Invoice" passes
				// "Total", "Invoice". Reversing them would name the entity as the element.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DuplicateNameInEntityAndContext,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DuplicateNameInEntityAndContext"),
					contextElementName, entityName);
			}

			/// <summary>
			/// extraDetail is free text inserted after the element name. Callers may pass an empty
			/// string when there is nothing to add.
			/// </summary>
			public static BuildErrorMessage			DuplicateNameInSameContext(string elementName, string extraDetail) {
				// For example, element "Amount" with detail "(also a variable)" passes both
				// strings in that order. The detail is not checked, trimmed or joined here.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DuplicateNameInSameContext,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DuplicateNameInSameContext"),
					elementName, extraDetail);
			}

			/// <summary>
			/// Only the property name reaches the template. The element that owns the property is
			/// not part of this message.
			/// </summary>
			public static BuildErrorMessage			PropertyIsBlank(string propertyName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PropertyIsBlank,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PropertyIsBlank"),
					propertyName);
			}

			/// <summary>
			/// Counts in these argument-count messages arrive as strings, so callers format the
			/// number themselves. This keeps the template free of number-format rules.
			/// </summary>
			public static BuildErrorMessage			InvalidArgumentCountRequiresMany(string functionName, string expectedArgCount) {
				// For example, a function needing exactly 3 arguments passes its name and "3".
				// Because the parameter is a string, passing an int would not compile.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidArgumentCountRequiresMany,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidArgumentCountRequiresMany"),
					functionName, expectedArgCount);
			}

			/// <summary>
			/// This variant reports only a lower bound. A function needing at least 2 arguments
			/// passes its name and "2".
			/// </summary>
			public static BuildErrorMessage			InvalidArgumentCountRequiresMin(string functionName, string minArgCount) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidArgumentCountRequiresMin,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidArgumentCountRequiresMin"),
					functionName, minArgCount);
			}

			/// <summary>
			/// The minimum comes before the maximum. A function taking 2 to 4 arguments passes "2",
			/// "4".
			/// </summary>
			public static BuildErrorMessage			InvalidArgumentCountRequiresMinToMax(string functionName, string expectedMinArgCount, string expectedMaxArgCount) {
				// The three arguments go to Create in the order name, minimum, maximum. The
				// template's second and third slots are therefore the bounds.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidArgumentCountRequiresMinToMax,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidArgumentCountRequiresMinToMax"),
					functionName, expectedMinArgCount,
					expectedMaxArgCount);
			}

			/// <summary>
			/// The required count of one is part of the template wording, so only the function name
			/// is passed.
			/// </summary>
			public static BuildErrorMessage			InvalidArgumentCountRequiresOne(string functionName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidArgumentCountRequiresOne,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidArgumentCountRequiresOne"),
					functionName);
			}

			/// <summary>
			/// The expected count comes before the count actually used in the function. The same
			/// expected-then-actual order applies to the UDF, value-list pass-through and
			/// ruleset/XPath parameter count messages.
			/// </summary>
			public static BuildErrorMessage			InvalidNumberOfQueryFunctionParameters(string queryName, string numExpected, string numInFunction) {
				// For example, query "GetRates", declared with 2 parameters but called with 3,
				// passes "GetRates", "2", "3".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidNumberOfQueryFunctionParameters,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidNumberOfQueryFunctionParameters"),
					queryName, numExpected, numInFunction);
			}

			/// <summary>
			/// This follows the query-parameter layout of name, expected, passed. A UDF expecting 1
			/// argument but given 0 passes its name, "1", "0".
			/// </summary>
			public static BuildErrorMessage			InvalidNumberOfUdfFunctionArguments(string udfFunctionname, string numExpected, string numPassed) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidNumberOfUdfFunctionArguments,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidNumberOfUdfFunctionArguments"),
					udfFunctionname, numExpected, numPassed);
			}

			/// <summary>
			/// Only the method name is passed. The candidate overloads and the source types that
			/// failed to match are not listed in this message.
			/// </summary>
			public static BuildErrorMessage			MultipleMatchingMethodsFoundWithNoneMatchingSourceTypes(string methodName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.MultipleMatchingMethodsFoundWithNoneMatchingSourceTypes,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("MultipleMatchingMethodsFoundWithNoneMatchingSourceTypes"),
					methodName);
			}

			/// <summary>
			/// NameIsInvalid, NameIsReservedFunctionName and NameIsReservedWord each take one
			/// element name and differ only in code and key. The caller picks the method that
			/// matches the rule the name broke.
			/// </summary>
			public static BuildErrorMessage			NameIsInvalid(string elementName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.NameIsInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("NameIsInvalid"),
					elementName);
			}

			/// <summary>
			/// Its code differs from NameIsReservedWord's, so a clash with a function name can be
			/// told apart from a clash with a keyword by the code alone.
			/// </summary>
			public static BuildErrorMessage			NameIsReservedFunctionName(string elementName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.NameIsReservedFunctionName,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("NameIsReservedFunctionName"),
					elementName);
			}

			/// <summary>
			/// The element name is passed unchanged. For an element named after a reserved word,
			/// that word is the sole argument.
			/// </summary>
			public static BuildErrorMessage			NameIsReservedWord(string elementName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.NameIsReservedWord,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("NameIsReservedWord"),
					elementName);
			}

			/// <summary>
			/// The owning query's name is passed because the missing settings object has no name of
			/// its own to report.
			/// </summary>
			public static BuildErrorMessage			QuerySettingsAreNull(string queryName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.QuerySettingsAreNull,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("QuerySettingsAreNull"),
					queryName);
			}

			/// <summary>
			/// This has the same one-argument shape as QuerySettingsAreNull, with its own code and
			/// key for tables.
			/// </summary>
			public static BuildErrorMessage			TableSettingsAreNull(string tableName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TableSettingsAreNull,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TableSettingsAreNull"),
					tableName);
			}

			/// <summary>
			/// Only the template's name is passed. The prototype is blank, so there is no
			/// expression text to include.
			/// </summary>
			public static BuildErrorMessage			TemplateHasBlankExpressionPrototype(string templateName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TemplateHasBlankExpressionPrototype,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TemplateHasBlankExpressionPrototype"),
					templateName);
			}

			/// <summary>
			/// The template is identified by name only, and the offending function name is not an
			/// argument.
			/// </summary>
			public static BuildErrorMessage			TemplateHasInvalidFunctionName(string templateName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TemplateHasInvalidFunctionName,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TemplateHasInvalidFunctionName"),
					templateName);
			}

			/// <summary>
			/// reason is inserted after the expression text. It usually carries the parser's own
			/// explanation.
			/// </summary>
			public static BuildErrorMessage			UnableToParseExpression(string expression, string reason) {
				// For example, expression "a +" with parser reason "unexpected end" passes both
				// strings, the expression first.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToParseExpression,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToParseExpression"),
					expression, reason);
			}

			/// <summary>
			/// The cascade source and target messages take no arguments, so their text does not
			/// name the cascade involved.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveCascadeSource() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveCascadeSource,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveCascadeSource"));
			}

			/// <summary>
			/// This is the target counterpart of UnableToResolveCascadeSource, with its own code
			/// and key.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveCascadeTarget() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveCascadeTarget,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveCascadeTarget"));
			}

			/// <summary>
			/// This is the generic resolution failure. The UnableToResolveExpressionTo... methods
			/// below each carry a more specific code that names the kind of element expected.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpression(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpression,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpression"),
					expression);
			}

			/// <summary>
			/// Use this when the expression had to name an entity. For example, "Customer.Addresss"
			/// is passed exactly as written.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToAnEntity(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToAnEntity,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToAnEntity"),
					expression);
			}

			/// <summary>
			/// This is the collection variant. Its distinct code lets the expected kind of target
			/// be read from the code without parsing the message text.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToACollection(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToACollection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToACollection"),
					expression);
			}

			/// <summary>
			/// This is the data element variant: the same single expression argument under a
			/// different code and key.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToADataElement(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToADataElement,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToADataElement"),
					expression);
			}

			/// <summary>
			/// This is the field variant. The expression is passed verbatim, so the casing and
			/// spacing the author typed appear in the message.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToAField(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToAField,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToAField"),
					expression);
			}

			/// <summary>
			/// This is the query variant and takes one argument, the expression text.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToAQuery(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToAQuery,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToAQuery"),
					expression);
			}

			/// <summary>
			/// This is the general ruleset variant. UnableToResolveExpressionToAnExplicitRuleset
			/// covers the narrower case where only an explicit ruleset is accepted.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToARuleset(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToARuleset,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToARuleset"),
					expression);
			}

			/// <summary>
			/// This is the value list variant.
			/// UnableToResolveExpressionToValueListOrFieldWithAValueList covers the case where a
			/// field carrying a value list would also have been accepted.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToAValueList(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToAValueList,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToAValueList"),
					expression);
			}

			/// <summary>
			/// The source type arrives as text, so any enum value must be turned into a string by
			/// the caller before this call.
			/// </summary>
			public static BuildErrorMessage			UnexpectedDataTableSourcetype(string dataTableSourceType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnexpectedDataTableSourcetype,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnexpectedDataTableSourcetype"),
					dataTableSourceType);
			}

			/// <summary>
			/// This is the SQL query counterpart of the data table source type message: one string,
			/// under its own code.
			/// </summary>
			public static BuildErrorMessage			UnexpectedSqlQuerySourcetype(string sqlQuerySourceType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnexpectedSqlQuerySourcetype,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnexpectedSqlQuerySourcetype"),
					sqlQuerySourceType);
			}

			/// <summary>
			/// This is the XML document counterpart of the two source type messages above, and it
			/// takes the same single string.
			/// </summary>
			public static BuildErrorMessage			UnexpectedXmlDocumentSourcetype(string xmlDocumentSourceType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnexpectedXmlDocumentSourcetype,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnexpectedXmlDocumentSourcetype"),
					xmlDocumentSourceType);
			}

			/// <summary>
			/// This names the collection whose assignment from a method result was rejected. The
			/// method itself is not reported.
			/// </summary>
			public static BuildErrorMessage			UnsupportedAssignmentOfCollectionFromMethodResult(string collectionName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedAssignmentOfCollectionFromMethodResult,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedAssignmentOfCollectionFromMethodResult"),
					collectionName);
			}

			/// <summary>
			/// This takes no arguments. The expression whose datatype could not be resolved is not
			/// part of the text.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveDatatype() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveDatatype,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveDatatype"));
			}

			/// <summary>
			/// The string overload used by the definition-based factory above. Callers that already
			/// hold the names can use it directly.
			/// </summary>
			public static BuildErrorMessage			UnexpectedRepositoryElement(string elementType, string elementName, string underParentLocation) {
				// The order is type, element name, parent location, and the definition overload
				// shares it. For example, "FieldDef", "Rate", "Loans".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnexpectedRepositoryElement,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnexpectedRepositoryElement"),
					elementType, elementName, underParentLocation);
			}

			/// <summary>
			/// The calculation and default value messages for fields are both parameterless, so
			/// neither names the field concerned.
			/// </summary>
			public static BuildErrorMessage			FieldCalculationNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FieldCalculationNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FieldCalculationNotSupported"));
			}

			/// <summary>
			/// This has a separate code from FieldCalculationNotSupported, so the two rejected
			/// features can be distinguished by code.
			/// </summary>
			public static BuildErrorMessage			FieldDefaultValueNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FieldDefaultValueNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FieldDefaultValueNotSupported"));
			}

			/// <summary>
			/// row1 and row2 name the two rows that hold the same value. They are passed as text,
			/// so the caller decides whether rows are numbered from 0 or from 1.
			/// </summary>
			public static BuildErrorMessage			ValueListItemValueIsNotUnique(string value, string row1, string row2) {
				// For example, value "A" found in rows "2" and "5" passes "A", "2", "5".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ValueListItemValueIsNotUnique,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ValueListItemValueIsNotUnique"),
					value, row1, row2);
			}

			/// <summary>
			/// InvalidCacheDuration and CacheDurationIsInvalid are separate codes with separate
			/// keys. They are not aliases, so switching from one to the other changes the reported
			/// code.
			/// </summary>
			public static BuildErrorMessage			InvalidCacheDuration() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidCacheDuration,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidCacheDuration"));
			}

			/// <summary>
			/// The datatype comes before the parameter name, the reverse of the methods here that
			/// start with a name.
			/// </summary>
			public static BuildErrorMessage			QueryParameterDatatypeIsNotSupported(string dataType, string parameterName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.QueryParameterDatatypeIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("QueryParameterDatatypeIsNotSupported"),
					dataType, parameterName);
			}

			/// <summary>
			/// The rejected name is passed as given, so the message shows the text that lacks the
			/// leading at sign.
			/// </summary>
			public static BuildErrorMessage			QueryParameterNameDoesNotStartWithAtSign(string parameterName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.QueryParameterNameDoesNotStartWithAtSign,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("QueryParameterNameDoesNotStartWithAtSign"),
					parameterName);
			}

			/// <summary>
			/// The whole query text is the only argument. Unlike UnableToParseExpression, no reason
			/// string is taken.
			/// </summary>
			public static BuildErrorMessage			UnableToParseQuery(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToParseQuery,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToParseQuery"),
					expression);
			}

			/// <summary>
			/// This is the database endpoint variant of the expression resolution messages, with
			/// one expression argument.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToADatabaseEndpoint(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToADatabaseEndpoint,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToADatabaseEndpoint"),
					expression);
			}

			/// <summary>
			/// This is the table variant. The expression is passed as written.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToATable(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToATable,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToATable"),
					expression);
			}

			/// <summary>
			/// This covers an XML document only. UnableToResolveExpressionToXmlDocumentOrXmlString
			/// covers the case where an XML string would also be accepted.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToXmlDocument(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToXmlDocument,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToXmlDocument"),
					expression);
			}

			/// <summary>
			/// The argument is the source text of the value list that failed to resolve.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveValueListSource(string valueListSource) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveValueListSource,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveValueListSource"),
					valueListSource);
			}

			/// <summary>
			/// Compare ArgumentNameDoesNotMatchAnyExpectedParameter. Both take one name, but each
			/// reports under its own code.
			/// </summary>
			public static BuildErrorMessage			UnmatchedParameterName(string parameterName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnmatchedParameterName,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnmatchedParameterName"),
					parameterName);
			}

			/// <summary>
			/// Only the target expression text is passed. The source side of the assignment is not
			/// reported.
			/// </summary>
			public static BuildErrorMessage			TargetExpressionDoesNotSupportAssignment(string targetExpression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetExpressionDoesNotSupportAssignment,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetExpressionDoesNotSupportAssignment"),
					targetExpression);
			}

			/// <summary>
			/// The source type comes before the target type, which is the reverse of the method
			/// name's word order.
			/// </summary>
			public static BuildErrorMessage			TargetTypeDoesNotSupportAssignmentFromSourceType(string sourceType, string targetType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetTypeDoesNotSupportAssignmentFromSourceType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetTypeDoesNotSupportAssignmentFromSourceType"),
					sourceType, targetType);
			}

			/// <summary>
			/// The rule is identified by name, because its null inner content has nothing to show.
			/// </summary>
			public static BuildErrorMessage			LanguageRuleInnerContentIsNull(string ruleName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.LanguageRuleInnerContentIsNull,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("LanguageRuleInnerContentIsNull"),
					ruleName);
			}

			/// <summary>
			/// For example, a field declared with datatype "Decimal128" passes that text.
			/// UnsupportedVariableDatatype has the same shape but its own code.
			/// </summary>
			public static BuildErrorMessage			UnsupportedFieldDatatype(string dataType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedFieldDatatype,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedFieldDatatype"),
					dataType);
			}

			/// <summary>
			/// This is the variable counterpart of UnsupportedFieldDatatype, with one datatype
			/// string.
			/// </summary>
			public static BuildErrorMessage			UnsupportedVariableDatatype(string dataType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedVariableDatatype,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedVariableDatatype"),
					dataType);
			}

			/// <summary>
			/// Same shape as the value uniqueness message. The display name comes first, then the
			/// two rows that clash.
			/// </summary>
			public static BuildErrorMessage			ValueListItemDisplayNameIsNotUnique(string displayName, string row1, string row2) {
				// For example, display name "Gold" appearing in rows "1" and "4" passes "Gold",
				// "1", "4".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ValueListItemDisplayNameIsNotUnique,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ValueListItemDisplayNameIsNotUnique"),
					displayName, row1, row2);
			}

			/// <summary>
			/// The target collection comes first, then the source type. For example, "Orders",
			/// "Invoice".
			/// </summary>
			public static BuildErrorMessage			TargetCollectionDoesNotSupportAddingMembersOfSourceType(string targetCollection, string sourceType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetCollectionDoesNotSupportAddingMembersOfSourceType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetCollectionDoesNotSupportAddingMembersOfSourceType"),
					targetCollection, sourceType);
			}

			/// <summary>
			/// Only the collection name is passed. No member or value is named.
			/// </summary>
			public static BuildErrorMessage			TargetCollectionDoesNotSupportMemberValueAssignments(string targetCollection) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetCollectionDoesNotSupportMemberValueAssignments,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetCollectionDoesNotSupportMemberValueAssignments"),
					targetCollection);
			}

			/// <summary>
			/// The argument expression comes first, then the parameter name, then the target type
			/// the expression could not convert to.
			/// </summary>
			public static BuildErrorMessage			ArgumentExpressionDoesNotSupportConversionToParameterType(string expression, string argName, string targetParameterType) {
				// For example, expression "abc", parameter "count" and type "Integer" are passed
				// in that order.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ArgumentExpressionDoesNotSupportConversionToParameterType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ArgumentExpressionDoesNotSupportConversionToParameterType"),
					expression, argName, targetParameterType);
			}

			/// <summary>
			/// The unmatched argument name is passed as the author wrote it.
			/// </summary>
			public static BuildErrorMessage			ArgumentNameDoesNotMatchAnyExpectedParameter(string argumentName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ArgumentNameDoesNotMatchAnyExpectedParameter,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ArgumentNameDoesNotMatchAnyExpectedParameter"),
					argumentName);
			}

			/// <summary>
			/// This names the parameter the call left out. The method or ruleset being called is
			/// not an argument.
			/// </summary>
			public static BuildErrorMessage			ExpectedParameterWasNotSpecified(string parameterName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ExpectedParameterWasNotSpecified,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ExpectedParameterWasNotSpecified"),
					parameterName);
			}

			/// <summary>
			/// This takes no arguments, so the auto ruleset concerned is not named in the text.
			/// </summary>
			public static BuildErrorMessage			ParametersAreNotSupportedOnAutoRulesets() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ParametersAreNotSupportedOnAutoRulesets,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ParametersAreNotSupportedOnAutoRulesets"));
			}

			/// <summary>
			/// This builds one message per call. The method does not count or collect repeated
			/// names.
			/// </summary>
			public static BuildErrorMessage			ParameterNameIsNotUnique(string parameterName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ParameterNameIsNotUnique,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ParameterNameIsNotUnique"),
					parameterName);
			}

			/// <summary>
			/// There is no name to show, so no arguments are passed. QueryParameterNameIsInvalid
			/// covers a name that is present but bad.
			/// </summary>
			public static BuildErrorMessage			QueryParameterNameIsBlank() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.QueryParameterNameIsBlank,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("QueryParameterNameIsBlank"));
			}

			/// <summary>
			/// The invalid name is passed unchanged as the only argument.
			/// </summary>
			public static BuildErrorMessage			QueryParameterNameIsInvalid(string parameterName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.QueryParameterNameIsInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("QueryParameterNameIsInvalid"),
					parameterName);
			}

			/// <summary>
			/// This is the explicit-ruleset variant, which is narrower than
			/// UnableToResolveExpressionToARuleset.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToAnExplicitRuleset(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToAnExplicitRuleset,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToAnExplicitRuleset"),
					expression);
			}

			/// <summary>
			/// The datatype name arrives as text, already formatted by the caller.
			/// </summary>
			public static BuildErrorMessage			UnsupportedRulesetParameterDatatype(string dataTypeName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedRulesetParameterDatatype,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedRulesetParameterDatatype"),
					dataTypeName);
			}

			/// <summary>
			/// The unresolved function name is passed as written.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveFunctionName(string functionName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveFunctionName,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveFunctionName"),
					functionName);
			}

			/// <summary>
			/// The argument is the name or path of the field that lacks a value list, as supplied
			/// by the caller.
			/// </summary>
			public static BuildErrorMessage			FieldDoesNotHaveAssociatedValueList(string field) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FieldDoesNotHaveAssociatedValueList,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FieldDoesNotHaveAssociatedValueList"),
					field);
			}

			/// <summary>
			/// Only the target collection is named.
			/// </summary>
			public static BuildErrorMessage			CollectionDoesNotSupportRulesetsOnMembers(string targetCollection) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CollectionDoesNotSupportRulesetsOnMembers,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CollectionDoesNotSupportRulesetsOnMembers"),
					targetCollection);
			}

			/// <summary>
			/// The library name comes before the method name within that library.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExternalMethod(string libraryName, string sourceMethodName) {
				// For example, library "MathLib" and method "Round2" pass "MathLib", "Round2".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExternalMethod,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExternalMethod"),
					libraryName, sourceMethodName);
			}

			/// <summary>
			/// The expression is the only argument. Compare ExpressionIsNotAValidAssignmentTarget,
			/// which reports under a different code.
			/// </summary>
			public static BuildErrorMessage			ExpressionCouldNotBeResolvedToAnAssignableElement(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ExpressionCouldNotBeResolvedToAnAssignableElement,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ExpressionCouldNotBeResolvedToAnAssignableElement"),
					expression);
			}

			/// <summary>
			/// This is the mail server endpoint variant, with one expression argument.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToAMailserverEndpoint(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToAMailserverEndpoint,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToAMailserverEndpoint"),
					expression);
			}

			/// <summary>
			/// This is the web service variant. UnableToResolveExpressionToRestService is the REST
			/// counterpart.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToWebService(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToWebService,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToWebService"),
					expression);
			}

			/// <summary>
			/// The assignment target expression is passed as written.
			/// </summary>
			public static BuildErrorMessage			AssignmentTargetIsNotAValidQueryAssignmentTarget(string targetAssignmentExpression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AssignmentTargetIsNotAValidQueryAssignmentTarget,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AssignmentTargetIsNotAValidQueryAssignmentTarget"),
					targetAssignmentExpression);
			}

			/// <summary>
			/// The context expression text is the only argument.
			/// </summary>
			public static BuildErrorMessage			ContextExpressionDoesNotResolveToAValidContainer(string contextExpr) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ContextExpressionDoesNotResolveToAValidContainer,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ContextExpressionDoesNotResolveToAValidContainer"),
					contextExpr);
			}

			/// <summary>
			/// This takes no arguments, so the mapping at fault is not named.
			/// </summary>
			public static BuildErrorMessage			InvalidWebServiceFieldMapping() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidWebServiceFieldMapping,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidWebServiceFieldMapping"));
			}

			/// <summary>
			/// This and the next message form a pair for one-sided mappings. This one names a
			/// target field that has no source column.
			/// </summary>
			public static BuildErrorMessage			MissingSourceColumnForTargetField(string targetField) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.MissingSourceColumnForTargetField,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("MissingSourceColumnForTargetField"),
					targetField);
			}

			/// <summary>
			/// This names a source column that has no target field. It is the mirror of
			/// MissingSourceColumnForTargetField.
			/// </summary>
			public static BuildErrorMessage			MissingTargetFieldForSourceColumn(string sourceColumn) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.MissingTargetFieldForSourceColumn,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("MissingTargetFieldForSourceColumn"),
					sourceColumn);
			}

			/// <summary>
			/// This takes no arguments. The rule it reports, input parameters only, is fixed in the
			/// template.
			/// </summary>
			public static BuildErrorMessage			OnlyInputParametersAreSupportedOnExecuteXpathQuery() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.OnlyInputParametersAreSupportedOnExecuteXpathQuery,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("OnlyInputParametersAreSupportedOnExecuteXpathQuery"));
			}

			/// <summary>
			/// This is parameterless, so the target data element is not named.
			/// </summary>
			public static BuildErrorMessage			TargetDataElementDoesNotAcceptPassThruParameters() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetDataElementDoesNotAcceptPassThruParameters,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetDataElementDoesNotAcceptPassThruParameters"));
			}

			/// <summary>
			/// This is the workflow variant, with one expression argument.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToWorkflow(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToWorkflow,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToWorkflow"),
					expression);
			}

			/// <summary>
			/// The list name comes first, then the expected count, then the actual count.
			/// </summary>
			public static BuildErrorMessage			UnmatchedValueListPassThruParameterCounts(string listName, string expects, string actual) {
				// For example, list "States" expecting "1" parameter but given "2" passes
				// "States", "1", "2".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnmatchedValueListPassThruParameterCounts,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnmatchedValueListPassThruParameterCounts"),
					listName, expects, actual);
			}

			/// <summary>
			/// This is parameterless and distinct from InvalidUri, which has its own code and key.
			/// </summary>
			public static BuildErrorMessage			InvalidUriProtocol() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidUriProtocol,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidUriProtocol"));
			}

			/// <summary>
			/// The retry count is passed as text of the rejected value. The rule in the message is
			/// that the value must be zero or greater.
			/// </summary>
			public static BuildErrorMessage			UriRetryMustBeGreaterThanOrEqualToZero(string retryCount) {
				// For example, a retry setting of -1 passes "-1".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UriRetryMustBeGreaterThanOrEqualToZero,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UriRetryMustBeGreaterThanOrEqualToZero"),
					retryCount);
			}

			/// <summary>
			/// This is the timeout counterpart of the retry message, with its own code and key. The
			/// single argument is the rejected value as text.
			/// </summary>
			public static BuildErrorMessage			UriTimeoutMustBeGreaterThanOrEqualToZero(string retryCount) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UriTimeoutMustBeGreaterThanOrEqualToZero,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UriTimeoutMustBeGreaterThanOrEqualToZero"),
					retryCount);
			}

			/// <summary>
			/// This takes no arguments, so the parent field with no children is not named.
			/// </summary>
			public static BuildErrorMessage			InvalidServiceFieldMappingChildFieldsUnderFieldWithNoChildren() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidServiceFieldMappingChildFieldsUnderFieldWithNoChildren,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidServiceFieldMappingChildFieldsUnderFieldWithNoChildren"));
			}

			/// <summary>
			/// The UDF parameter type name is the only argument. UdfReturnTypeNotSupported covers
			/// the return type.
			/// </summary>
			public static BuildErrorMessage			UdfParameterTypeNotSupported(string parameterTypeName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UdfParameterTypeNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UdfParameterTypeNotSupported"),
					parameterTypeName);
			}

			/// <summary>
			/// This is the return type counterpart of UdfParameterTypeNotSupported, with one type
			/// name.
			/// </summary>
			public static BuildErrorMessage			UdfReturnTypeNotSupported(string returnTypeName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UdfReturnTypeNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UdfReturnTypeNotSupported"),
					returnTypeName);
			}

			/// <summary>
			/// This is parameterless, so the static function concerned is not identified.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveValueRefreshFromStaticFunction() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveValueRefreshFromStaticFunction,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveValueRefreshFromStaticFunction"));
			}

			/// <summary>
			/// The refresh path text that failed to resolve is passed unchanged.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveValueRefreshPath(string refreshPath) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveValueRefreshPath,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveValueRefreshPath"),
					refreshPath);
			}

			/// <summary>
			/// This takes no arguments. Compare UnableToResolveValueRefreshPath, which includes the
			/// path.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveValueRefreshPathToASchemaElement() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveValueRefreshPathToASchemaElement,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveValueRefreshPathToASchemaElement"));
			}

			/// <summary>
			/// The refresh path is the only argument.
			/// </summary>
			public static BuildErrorMessage			ValueRefreshPathsFromParameterOnlyAllowedOnEntityParameters(string refreshPath) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ValueRefreshPathsFromParameterOnlyAllowedOnEntityParameters,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ValueRefreshPathsFromParameterOnlyAllowedOnEntityParameters"),
					refreshPath);
			}

			/// <summary>
			/// The path is blank, so the full name of the method is passed instead, to locate where
			/// the path is missing.
			/// </summary>
			public static BuildErrorMessage			ValueRefreshPathIsBlank(string fullNameOfMethod) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ValueRefreshPathIsBlank,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ValueRefreshPathIsBlank"),
					fullNameOfMethod);
			}

			/// <summary>
			/// The expression is passed as written. Its code differs from
			/// ExpressionCouldNotBeResolvedToAnAssignableElement's.
			/// </summary>
			public static BuildErrorMessage			ExpressionIsNotAValidAssignmentTarget(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ExpressionIsNotAValidAssignmentTarget,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ExpressionIsNotAValidAssignmentTarget"),
					expression);
			}

			/// <summary>
			/// This takes no arguments. The template states the withdrawn support on its own.
			/// </summary>
			public static BuildErrorMessage			InlineXomlWorkflowsAreNoLongerSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InlineXomlWorkflowsAreNoLongerSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InlineXomlWorkflowsAreNoLongerSupported"));
			}

			/// <summary>
			/// This is parameterless, so the collection concerned is not named.
			/// </summary>
			public static BuildErrorMessage			CollectionIsNotAComplexOrEntityCollection() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CollectionIsNotAComplexOrEntityCollection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CollectionIsNotAComplexOrEntityCollection"));
			}

			/// <summary>
			/// The endpoint path name is passed unchanged.
			/// </summary>
			public static BuildErrorMessage			EndpointIsNotXmlDocumentPath(string endpointPathName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.EndpointIsNotXmlDocumentPath,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("EndpointIsNotXmlDocumentPath"),
					endpointPathName);
			}

			/// <summary>
			/// innerException is the text of the load failure, placed after the URI, so the author
			/// sees both where the load was attempted and why it failed.
			/// </summary>
			public static BuildErrorMessage			FailedToLoadXsdFromUri(string uriString, string innerException) {
				// The URI string and the text of the load failure are passed in that order. Only
				// strings reach Create, so the exception object is not kept.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FailedToLoadXsdFromUri,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FailedToLoadXsdFromUri"),
					uriString, innerException);
			}

			/// <summary>
			/// The maximum, minimum and exact-count variants share the name-then-count order. A
			/// function taking at most 2 arguments passes its name and "2".
			/// </summary>
			public static BuildErrorMessage			FunctionNameExpectsMaximumNumberOfArgs(string funcName, string argCount) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FunctionNameExpectsMaximumNumberOfArgs,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FunctionNameExpectsMaximumNumberOfArgs"),
					funcName, argCount);
			}

			/// <summary>
			/// This is the minimum-count variant. A function needing at least 1 argument passes its
			/// name and "1".
			/// </summary>
			public static BuildErrorMessage			FunctionNameExpectsMinimumNumberOfArgs(string funcName, string argCount) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FunctionNameExpectsMinimumNumberOfArgs,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FunctionNameExpectsMinimumNumberOfArgs"),
					funcName, argCount);
			}

			/// <summary>
			/// This is the exact-count variant, with the same two-string layout as the maximum and
			/// minimum forms.
			/// </summary>
			public static BuildErrorMessage			FunctionNameExpectsNumberOfArgs(string funcName, string argCount) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FunctionNameExpectsNumberOfArgs,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FunctionNameExpectsNumberOfArgs"),
					funcName, argCount);
			}

			/// <summary>
			/// The unhandled data info type arrives as a type name string.
			/// </summary>
			public static BuildErrorMessage			InternalErrorUnhandledDataInfoType(string dataInfoType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InternalErrorUnhandledDataInfoType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InternalErrorUnhandledDataInfoType"),
					dataInfoType);
			}

			/// <summary>
			/// This takes no arguments. The required kinds of source are stated by the template
			/// alone.
			/// </summary>
			public static BuildErrorMessage			NewMemberSourceMustBeComplexOrEntity() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.NewMemberSourceMustBeComplexOrEntity,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("NewMemberSourceMustBeComplexOrEntity"));
			}

			/// <summary>
			/// This is the context-free form. ParentContextIsNotAccessableFromContext adds the
			/// context name.
			/// </summary>
			public static BuildErrorMessage			ParentContextIsNotAccessable() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ParentContextIsNotAccessable,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ParentContextIsNotAccessable"));
			}

			/// <summary>
			/// This is the same rule as ParentContextIsNotAccessable, with the context passed as
			/// the only argument.
			/// </summary>
			public static BuildErrorMessage			ParentContextIsNotAccessableFromContext(string context) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ParentContextIsNotAccessableFromContext,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ParentContextIsNotAccessableFromContext"),
					context);
			}

			/// <summary>
			/// This is parameterless, so the target expression is not shown.
			/// </summary>
			public static BuildErrorMessage			TargetExpressionDidNotResolveToACollection() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetExpressionDidNotResolveToACollection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetExpressionDidNotResolveToACollection"));
			}

			/// <summary>
			/// The classification comes first, then the schema name it was looked up in.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveClassification(string classification, string schemaName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveClassification,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveClassification"),
					classification, schemaName);
			}

			/// <summary>
			/// The expression is passed as written. This message accepts either a value list or a
			/// field carrying one.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToValueListOrFieldWithAValueList(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToValueListOrFieldWithAValueList,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToValueListOrFieldWithAValueList"),
					expression);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveSchemaAspectFromNonSchemaElement() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveSchemaAspectFromNonSchemaElement,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveSchemaAspectFromNonSchemaElement"));
			}

			/// <summary>
			/// The unexpected data element type arrives as text.
			/// </summary>
			public static BuildErrorMessage			UnexpectedDataElementType(string dataElementType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnexpectedDataElementType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnexpectedDataElementType"),
					dataElementType);
			}

			/// <summary>
			/// The syntax text is passed unchanged.
			/// </summary>
			public static BuildErrorMessage			UnexpectedExpressionSyntax(string syntax) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnexpectedExpressionSyntax,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnexpectedExpressionSyntax"),
					syntax);
			}

			/// <summary>
			/// The unexpected logic element type arrives as text.
			/// </summary>
			public static BuildErrorMessage			UnexpectedLogicElementType(string logicElementType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnexpectedLogicElementType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnexpectedLogicElementType"),
					logicElementType);
			}

			/// <summary>
			/// The provider type string is passed unchanged, so an unrecognized value shows exactly
			/// as configured.
			/// </summary>
			public static BuildErrorMessage			UnknownDatabaseProviderType(string providerType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnknownDatabaseProviderType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnknownDatabaseProviderType"),
					providerType);
			}

			/// <summary>
			/// This is parameterless, so the context where user attributes were requested is not
			/// named.
			/// </summary>
			public static BuildErrorMessage			UserAttributesAreNotAvailableInThisContext() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UserAttributesAreNotAvailableInThisContext,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UserAttributesAreNotAvailableInThisContext"));
			}

			/// <summary>
			/// This takes no arguments.
			/// RulesetParametersCanOnlyBeAccessedByElementsInTheSameRuleset is the matching rule
			/// for ruleset parameters.
			/// </summary>
			public static BuildErrorMessage			VariablesCanOnlyBeAccessedByElementsInTheSameRuleset() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.VariablesCanOnlyBeAccessedByElementsInTheSameRuleset,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("VariablesCanOnlyBeAccessedByElementsInTheSameRuleset"));
			}

			/// <summary>
			/// The endpoint path name that was not found is the only argument.
			/// </summary>
			public static BuildErrorMessage			XmlDocumentEndpointPathWasNotFound(string endpointPathName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.XmlDocumentEndpointPathWasNotFound,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("XmlDocumentEndpointPathWasNotFound"),
					endpointPathName);
			}

			/// <summary>
			/// The text of a validation failure is wrapped as the single argument, under its own
			/// code.
			/// </summary>
			public static BuildErrorMessage			DefinitionValidationFailed(string errorMessage) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DefinitionValidationFailed,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DefinitionValidationFailed"),
					errorMessage);
			}

			/// <summary>
			/// This is parameterless, so the expression that failed is not included.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToElementThatSupportsValidity() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToElementThatSupportsValidity,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToElementThatSupportsValidity"));
			}

			/// <summary>
			/// The default value expression is passed as written.
			/// </summary>
			public static BuildErrorMessage			DefaultValueDidNotParseToLiteralExpression(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DefaultValueDidNotParseToLiteralExpression,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DefaultValueDidNotParseToLiteralExpression"),
					expression);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			InvalidStartingContextInChildentityexistsFunction() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidStartingContextInChildentityexistsFunction,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidStartingContextInChildentityexistsFunction"));
			}

			/// <summary>
			/// The entity name is the only argument.
			/// </summary>
			public static BuildErrorMessage			RecursiveUseOfChildentityexistsFunctionNotSupported(string entityName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.RecursiveUseOfChildentityexistsFunctionNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("RecursiveUseOfChildentityexistsFunctionNotSupported"),
					entityName);
			}

			/// <summary>
			/// The left-hand, right-hand and unary operand messages each take one string and differ
			/// only in code and key.
			/// </summary>
			public static BuildErrorMessage			OperatorNameExpectsLhsOperand(string lhsOperand) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.OperatorNameExpectsLhsOperand,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("OperatorNameExpectsLhsOperand"),
					lhsOperand);
			}

			/// <summary>
			/// This is the right-hand counterpart of OperatorNameExpectsLhsOperand.
			/// </summary>
			public static BuildErrorMessage			OperatorNameExpectsRhsOperand(string rhsOperand) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.OperatorNameExpectsRhsOperand,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("OperatorNameExpectsRhsOperand"),
					rhsOperand);
			}

			/// <summary>
			/// This is the unary form, with one operand string.
			/// </summary>
			public static BuildErrorMessage			UnaryOperatorNameExpectsOperand(string operand) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnaryOperatorNameExpectsOperand,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnaryOperatorNameExpectsOperand"),
					operand);
			}

			/// <summary>
			/// additionalData is appended after the name and the context. Callers pass an empty
			/// string when there is nothing more to say.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveNameInContext(string fieldName, string contextName, string additionalData) {
				// For example, field "Rate" not found in context "Loan" with no extra detail
				// passes "Rate", "Loan", "".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveNameInContext,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveNameInContext"),
					fieldName, contextName, additionalData);
			}

			/// <summary>
			/// The field name comes first, then the context name.
			/// </summary>
			public static BuildErrorMessage			AuthorAssignmentOfCalculatedFieldsIsNotSupported(string fieldName, string contextName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAssignmentOfCalculatedFieldsIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAssignmentOfCalculatedFieldsIsNotSupported"),
					fieldName, contextName);
			}

			/// <summary>
			/// The collection assignment messages take no arguments and differ only in code and
			/// key.
			/// </summary>
			public static BuildErrorMessage			AuthorAssignmentOfCollectionsIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAssignmentOfCollectionsIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAssignmentOfCollectionsIsNotSupported"));
			}

			/// <summary>
			/// This is the complex-collection counterpart of
			/// AuthorAssignmentOfCollectionsIsNotSupported.
			/// </summary>
			public static BuildErrorMessage			AuthorAssignmentOfComplexCollectionsIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAssignmentOfComplexCollectionsIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAssignmentOfComplexCollectionsIsNotSupported"));
			}

			/// <summary>
			/// This is parameterless, so the complex field is not named.
			/// </summary>
			public static BuildErrorMessage			AuthorAssignmentOfComplexFieldsIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAssignmentOfComplexFieldsIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAssignmentOfComplexFieldsIsNotSupported"));
			}

			/// <summary>
			/// The internal datatype name is the only argument.
			/// </summary>
			public static BuildErrorMessage			AuthorAssignmentOfInternalDatatypeIsNotSupported(string dataTypeName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAssignmentOfInternalDatatypeIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAssignmentOfInternalDatatypeIsNotSupported"),
					dataTypeName);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			AuthorAssignmentOfSystemFieldsIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAssignmentOfSystemFieldsIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAssignmentOfSystemFieldsIsNotSupported"));
			}

			/// <summary>
			/// This is parameterless and is the ruleset-parameter counterpart of the variable
			/// access rule.
			/// </summary>
			public static BuildErrorMessage			RulesetParametersCanOnlyBeAccessedByElementsInTheSameRuleset() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.RulesetParametersCanOnlyBeAccessedByElementsInTheSameRuleset,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("RulesetParametersCanOnlyBeAccessedByElementsInTheSameRuleset"));
			}

			/// <summary>
			/// This takes no arguments. Compare AuthorAccessToLogicElementsIsNotSupported for
			/// access rather than assignment.
			/// </summary>
			public static BuildErrorMessage			AuthorAssignmentOfLogicElementsIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAssignmentOfLogicElementsIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAssignmentOfLogicElementsIsNotSupported"));
			}

			/// <summary>
			/// This is the access counterpart of the logic element assignment message.
			/// </summary>
			public static BuildErrorMessage			AuthorAccessToLogicElementsIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAccessToLogicElementsIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAccessToLogicElementsIsNotSupported"));
			}

			/// <summary>
			/// This is parameterless, so the system field is not named.
			/// </summary>
			public static BuildErrorMessage			AuthorAccessToSystemFieldIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAccessToSystemFieldIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAccessToSystemFieldIsNotSupported"));
			}

			/// <summary>
			/// This takes no arguments, so neither side of the cascade is named.
			/// </summary>
			public static BuildErrorMessage			CascadeSourceAndTargetAreNotCompatable() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CascadeSourceAndTargetAreNotCompatable,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CascadeSourceAndTargetAreNotCompatable"));
			}

			/// <summary>
			/// The collection field and complex field cascade messages are both parameterless.
			/// </summary>
			public static BuildErrorMessage			CascadingCollectionFieldIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CascadingCollectionFieldIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CascadingCollectionFieldIsNotSupported"));
			}

			/// <summary>
			/// This is the complex field counterpart of CascadingCollectionFieldIsNotSupported.
			/// </summary>
			public static BuildErrorMessage			CascadingComplexFieldIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CascadingComplexFieldIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CascadingComplexFieldIsNotSupported"));
			}

			/// <summary>
			/// The UDF name comes first, then the name of the out argument.
			/// </summary>
			public static BuildErrorMessage			UdfCannotHaveOutArg(string udfName, string argumentName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UdfCannotHaveOutArg,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UdfCannotHaveOutArg"),
					udfName, argumentName);
			}

			/// <summary>
			/// The circular path is one preformatted string. No path segments are joined here.
			/// </summary>
			public static BuildErrorMessage			CircularReferenceInCalculation(string circularReferencePath) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CircularReferenceInCalculation,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CircularReferenceInCalculation"),
					circularReferencePath);
			}

			/// <summary>
			/// The target ruleset name is the only argument.
			/// </summary>
			public static BuildErrorMessage			ActivationTargetRulesetMustBeAutoFire(string targetRuleSetName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ActivationTargetRulesetMustBeAutoFire,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ActivationTargetRulesetMustBeAutoFire"),
					targetRuleSetName);
			}

			/// <summary>
			/// This takes no arguments. The key keeps the same underscored spelling as the method
			/// and code.
			/// </summary>
			public static BuildErrorMessage			Error_Loading_Source_Definition() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.Error_Loading_Source_Definition,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("Error_Loading_Source_Definition"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			UnsupportedAssignmentOfPrimitiveCollectionFromSetValue() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedAssignmentOfPrimitiveCollectionFromSetValue,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedAssignmentOfPrimitiveCollectionFromSetValue"));
			}

			/// <summary>
			/// The collection action type arrives as text.
			/// </summary>
			public static BuildErrorMessage			UnsupportedCollectionActionOnPrimitiveCollection(string collectionActionType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedCollectionActionOnPrimitiveCollection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedCollectionActionOnPrimitiveCollection"),
					collectionActionType);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			UnsupportedCollectionComparisonOperation() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedCollectionComparisonOperation,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedCollectionComparisonOperation"));
			}

			/// <summary>
			/// The left type comes first, then the right type. Comparing a Date with a Text passes
			/// "Date", "Text".
			/// </summary>
			public static BuildErrorMessage			UnsupportedEqualityComparison(string leftType, string rightType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedEqualityComparison,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedEqualityComparison"),
					leftType, rightType);
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			UnsupportedEqualityComparisonActionOnPrimitiveCollection() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedEqualityComparisonActionOnPrimitiveCollection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedEqualityComparisonActionOnPrimitiveCollection"));
			}

			/// <summary>
			/// This uses the same left-then-right order as UnsupportedEqualityComparison, under its
			/// own code and key.
			/// </summary>
			public static BuildErrorMessage			UnsupportedScalerComparison(string leftType, string rightType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedScalerComparison,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedScalerComparison"),
					leftType, rightType);
			}

			/// <summary>
			/// The fire mode comes before the run mode, the reverse of the method name's word
			/// order.
			/// </summary>
			public static BuildErrorMessage			UnsupportedRulesetRunModeFireModeCombination(string fireMode, string runMode) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnsupportedRulesetRunModeFireModeCombination,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnsupportedRulesetRunModeFireModeCombination"),
					fireMode, runMode);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			CalculationIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CalculationIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CalculationIsRequired"));
			}

			/// <summary>
			/// The entity name comes first, then the authoring element path of the conflicting
			/// field.
			/// </summary>
			public static BuildErrorMessage			CascadedEntityContextNameConflictsWithChildFieldname(string entName, string fldAuthoringElPath) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CascadedEntityContextNameConflictsWithChildFieldname,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CascadedEntityContextNameConflictsWithChildFieldname"),
					entName, fldAuthoringElPath);
			}

			/// <summary>
			/// The id is passed as text, so a Guid must be converted to a string by the caller.
			/// </summary>
			public static BuildErrorMessage			CascadeChildGuidNotFound(string cascChildId) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CascadeChildGuidNotFound,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CascadeChildGuidNotFound"),
					cascChildId);
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			CategoryNameIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CategoryNameIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CategoryNameIsRequired"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			ConditionIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ConditionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ConditionIsRequired"));
			}

			/// <summary>
			/// The offending datatype is passed as text.
			/// </summary>
			public static BuildErrorMessage			DatatypeIsRequiredAndMayNotBeType(string dataType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DatatypeIsRequiredAndMayNotBeType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DatatypeIsRequiredAndMayNotBeType"),
					dataType);
			}

			/// <summary>
			/// The reason message comes before the version name.
			/// </summary>
			public static BuildErrorMessage			DetailsInvalidVersionName(string reasonMessage, string versionName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DetailsInvalidVersionName,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DetailsInvalidVersionName"),
					reasonMessage, versionName);
			}

			/// <summary>
			/// The duplicated version name is the only argument.
			/// </summary>
			public static BuildErrorMessage			DuplicateVersionNameOn2OrMoreRuleversions(string versionName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DuplicateVersionNameOn2OrMoreRuleversions,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DuplicateVersionNameOn2OrMoreRuleversions"),
					versionName);
			}

			/// <summary>
			/// The name shared with the entity is passed unchanged.
			/// </summary>
			public static BuildErrorMessage			ElementNameSameAsEntityName(string name) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ElementNameSameAsEntityName,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ElementNameSameAsEntityName"),
					name);
			}

			/// <summary>
			/// childFieldCount is the number of child fields found, as text, on a field whose
			/// entity type forbids any.
			/// </summary>
			public static BuildErrorMessage			EntityTypeFieldMayNotHaveChildFields(string fieldName, string childFieldCount) {
				// For example, field "Owner" with 3 child fields passes "Owner", "3".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.EntityTypeFieldMayNotHaveChildFields,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("EntityTypeFieldMayNotHaveChildFields"),
					fieldName, childFieldCount);
			}

			/// <summary>
			/// Wraps a message produced elsewhere inside the LegacyErrorMessage template, so it
			/// carries its own code while keeping the original wording.
			/// </summary>
			public static BuildErrorMessage			LegacyErrorMessage(string innerMessage) {
				// Here the inner text is a template argument, not the template. In
				// UnclassifiedError the caller's text is the whole message.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.LegacyErrorMessage,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("LegacyErrorMessage"),
					innerMessage);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			NameIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.NameIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("NameIsRequired"));
			}

			/// <summary>
			/// The category missing from the master list is passed as given.
			/// </summary>
			public static BuildErrorMessage			ReferencedCategoryNotInMasterList(string cat) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ReferencedCategoryNotInMasterList,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ReferencedCategoryNotInMasterList"),
					cat);
			}

			/// <summary>
			/// The context message is free text, shown after the element type name.
			/// </summary>
			public static BuildErrorMessage			RuleElementIsNotValidIxbeLixSetContext(string authoringElementTypeName, string contextMessage) {
				// For example, type name "Field" with context text "under a folder" passes both
				// strings in that order.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.RuleElementIsNotValidIxbeLixSetContext,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("RuleElementIsNotValidIxbeLixSetContext"),
					authoringElementTypeName, contextMessage);
			}

			/// <summary>
			/// Only the authoring element type name is passed. The folder variant takes no context
			/// text.
			/// </summary>
			public static BuildErrorMessage			RuleElementIsNotValidIxbeLixSetFolder(string authoringElementTypeName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.RuleElementIsNotValidIxbeLixSetFolder,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("RuleElementIsNotValidIxbeLixSetFolder"),
					authoringElementTypeName);
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			TargetCollectionPrototypeIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetCollectionPrototypeIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetCollectionPrototypeIsRequired"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			TargetIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetIsRequired"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			ValueIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ValueIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ValueIsRequired"));
			}

			/// <summary>
			/// This takes no arguments, so the workflow endpoint is not named.
			/// </summary>
			public static BuildErrorMessage			WorkflowEndpointNameNotConfigured() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.WorkflowEndpointNameNotConfigured,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("WorkflowEndpointNameNotConfigured"));
			}

			/// <summary>
			/// The duplicated display name is the only argument.
			/// </summary>
			public static BuildErrorMessage			ClassificationDisplayNameIsNotUnique(string classDisplayName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ClassificationDisplayNameIsNotUnique,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ClassificationDisplayNameIsNotUnique"),
					classDisplayName);
			}

			/// <summary>
			/// The context text is passed unchanged.
			/// </summary>
			public static BuildErrorMessage			ClassificationDisplayNameIsRequired(string context) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ClassificationDisplayNameIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ClassificationDisplayNameIsRequired"),
					context);
			}

			/// <summary>
			/// A single string is passed through unchanged.
			/// </summary>
			public static BuildErrorMessage			DatabaseEndpointNameNotFound(string queryName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DatabaseEndpointNameNotFound,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DatabaseEndpointNameNotFound"),
					queryName);
			}

			/// <summary>
			/// The table name is the only argument. The next message adds the rule against a
			/// schema-only connection.
			/// </summary>
			public static BuildErrorMessage			DatabaseTableMustHaveADatabaseConnection(string tableName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DatabaseTableMustHaveADatabaseConnection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DatabaseTableMustHaveADatabaseConnection"),
					tableName);
			}

			/// <summary>
			/// This is the same one-argument shape as DatabaseTableMustHaveADatabaseConnection,
			/// under its own code.
			/// </summary>
			public static BuildErrorMessage			DatabaseTableMustHaveADatabaseConnectionWhichIsNotADatabaseSchema(string tableName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DatabaseTableMustHaveADatabaseConnectionWhichIsNotADatabaseSchema,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DatabaseTableMustHaveADatabaseConnectionWhichIsNotADatabaseSchema"),
					tableName);
			}

			/// <summary>
			/// The from-collection and from-field messages are both parameterless.
			/// </summary>
			public static BuildErrorMessage			FromCollectionIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FromCollectionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FromCollectionIsRequired"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			FromFieldIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FromFieldIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FromFieldIsRequired"));
			}

			/// <summary>
			/// The first argument is the column position as text, not a total count, despite its
			/// name. It comes before the column name.
			/// </summary>
			public static BuildErrorMessage			InlineTableColumnNameIsInvalid(string columnCount, string columnName) {
				// The two strings are passed in the order received. Nothing here parses the first
				// argument.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InlineTableColumnNameIsInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InlineTableColumnNameIsInvalid"),
					columnCount, columnName);
			}

			/// <summary>
			/// Carries the message text of an exception raised during validation. Only the text is
			/// kept, not the exception object.
			/// </summary>
			public static BuildErrorMessage			InternalErrorValidatingRuleApplication(string exMessage) {
				// For example, an exception whose Message is "Object reference not set" passes
				// only that text.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InternalErrorValidatingRuleApplication,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InternalErrorValidatingRuleApplication"),
					exMessage);
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			MemberIndexIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.MemberIndexIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("MemberIndexIsRequired"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			MessageIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.MessageIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("MessageIsRequired"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			MethodContextIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.MethodContextIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("MethodContextIsRequired"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			MethodNameIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.MethodNameIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("MethodNameIsRequired"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			OperationNameIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.OperationNameIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("OperationNameIsRequired"));
			}

			/// <summary>
			/// The parameter name is the only argument.
			/// </summary>
			public static BuildErrorMessage			ParameterExpressionIsRequired(string parmName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ParameterExpressionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ParameterExpressionIsRequired"),
					parmName);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			QueryTextIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.QueryTextIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("QueryTextIsRequired"));
			}

			/// <summary>
			/// The value list name is passed so the author can find the list that lacks a source.
			/// </summary>
			public static BuildErrorMessage			QueryValueListSourceIsRequired(string valueListName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.QueryValueListSourceIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("QueryValueListSourceIsRequired"),
					valueListName);
			}

			/// <summary>
			/// This uses the same value-list-name argument as QueryValueListSourceIsRequired, under
			/// a different code.
			/// </summary>
			public static BuildErrorMessage			QueryValueValueColumnNameIsRequired(string valueListName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.QueryValueValueColumnNameIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("QueryValueValueColumnNameIsRequired"),
					valueListName);
			}

			/// <summary>
			/// The created-date and effective-date messages are both parameterless.
			/// </summary>
			public static BuildErrorMessage			RuleAppVersionCreatedDateExpressionIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.RuleAppVersionCreatedDateExpressionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("RuleAppVersionCreatedDateExpressionIsRequired"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			RuleAppVersionEffectiveDateExpressionIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.RuleAppVersionEffectiveDateExpressionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("RuleAppVersionEffectiveDateExpressionIsRequired"));
			}

			/// <summary>
			/// No value is passed. The template states the rule that the count must be greater than
			/// zero.
			/// </summary>
			public static BuildErrorMessage			RunawayCycleCountMustBeGreaterThanZero() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.RunawayCycleCountMustBeGreaterThanZero,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("RunawayCycleCountMustBeGreaterThanZero"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			SortCollectionActionRequiresOneOrMoreSortFields() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SortCollectionActionRequiresOneOrMoreSortFields,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SortCollectionActionRequiresOneOrMoreSortFields"));
			}

			/// <summary>
			/// The command type arrives as text.
			/// </summary>
			public static BuildErrorMessage			SqlQueryCommandTypeMustBeExecuteWhenUsingOutputParms(string commandType) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryCommandTypeMustBeExecuteWhenUsingOutputParms,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryCommandTypeMustBeExecuteWhenUsingOutputParms"),
					commandType);
			}

			/// <summary>
			/// The query name is the only argument. The next message adds the rule against a
			/// schema-only connection.
			/// </summary>
			public static BuildErrorMessage			SqlQueryMustHaveADatabaseConnection(string queryName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryMustHaveADatabaseConnection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryMustHaveADatabaseConnection"),
					queryName);
			}

			/// <summary>
			/// This is the SQL query counterpart of the database table schema-connection message.
			/// </summary>
			public static BuildErrorMessage			SqlQueryMustHaveADatabaseConnectionWhichIsNotADatabaseSchema(string queryName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryMustHaveADatabaseConnectionWhichIsNotADatabaseSchema,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryMustHaveADatabaseConnectionWhichIsNotADatabaseSchema"),
					queryName);
			}

			/// <summary>
			/// suggestedName is a replacement name offered to the author alongside the error.
			/// </summary>
			public static BuildErrorMessage			SqlQueryParameterNameIsBlankWithSuggest(string suggestedName) {
				// Only the suggestion is passed, because a blank name has nothing of its own to
				// show.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryParameterNameIsBlankWithSuggest,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryParameterNameIsBlankWithSuggest"),
					suggestedName);
			}

			/// <summary>
			/// The invalid name comes first, then the suggested replacement. The XPath variant uses
			/// the same order.
			/// </summary>
			public static BuildErrorMessage			SqlQueryParameterNameIsInvalidWithSuggest(string name, string suggest) {
				// For example, name "order id" with suggestion "orderid" passes the two strings in
				// that order.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryParameterNameIsInvalidWithSuggest,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryParameterNameIsInvalidWithSuggest"),
					name, suggest);
			}

			/// <summary>
			/// The parameter name is passed. The invalid type itself is not.
			/// </summary>
			public static BuildErrorMessage			SqlQueryParameterTypeIsInvalid(string parmName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryParameterTypeIsInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryParameterTypeIsInvalid"),
					parmName);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			TargetCollectionIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetCollectionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetCollectionIsRequired"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			TargetFieldNameIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetFieldNameIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetFieldNameIsRequired"));
			}

			/// <summary>
			/// This takes no arguments. TargetQueryNotFound is the form that carries a name.
			/// </summary>
			public static BuildErrorMessage			TargetQueryIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetQueryIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetQueryIsRequired"));
			}

			/// <summary>
			/// The target query name that was not found is the only argument.
			/// </summary>
			public static BuildErrorMessage			TargetQueryNotFound(string targetQueryName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetQueryNotFound,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetQueryNotFound"),
					targetQueryName);
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			TargetRulesetIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetRulesetIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetRulesetIsRequired"));
			}

			/// <summary>
			/// The target ruleset name is passed unchanged.
			/// </summary>
			public static BuildErrorMessage			TargetRulesetMustHaveFiremodeExplicit(string targetRuleset) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetRulesetMustHaveFiremodeExplicit,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetRulesetMustHaveFiremodeExplicit"),
					targetRuleset);
			}

			/// <summary>
			/// The order is target name, expected count, provided count. The XPath query variant
			/// follows the same layout.
			/// </summary>
			public static BuildErrorMessage			TargetRulesetParameterCountMismatch(string targetName, string expectedParmCount, string providedParmCount) {
				// For example, ruleset "Pricing" expecting "2" parameters but given "1" passes
				// "Pricing", "2", "1".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetRulesetParameterCountMismatch,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetRulesetParameterCountMismatch"),
					targetName, expectedParmCount, providedParmCount);
			}

			/// <summary>
			/// The source parameter name is the only argument.
			/// </summary>
			public static BuildErrorMessage			TargetRulesetParameterExpressionIsRequired(string sourceParm) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetRulesetParameterExpressionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetRulesetParameterExpressionIsRequired"),
					sourceParm);
			}

			/// <summary>
			/// This has the same one-argument shape as the expression-required message, under its
			/// own code.
			/// </summary>
			public static BuildErrorMessage			TargetRulesetRequiredParameterIsNotSpecified(string sourceParm) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetRulesetRequiredParameterIsNotSpecified,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetRulesetRequiredParameterIsNotSpecified"),
					sourceParm);
			}

			/// <summary>
			/// No value is passed. The name states that the timeout must be greater than zero,
			/// whereas the URI timeout message allows zero.
			/// </summary>
			public static BuildErrorMessage			TimeoutMustBeGreaterThanZero() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TimeoutMustBeGreaterThanZero,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TimeoutMustBeGreaterThanZero"));
			}

			/// <summary>
			/// The to-collection and to-field messages are both parameterless.
			/// </summary>
			public static BuildErrorMessage			ToCollectionIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ToCollectionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ToCollectionIsRequired"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			ToFieldIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ToFieldIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ToFieldIsRequired"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			WebServiceEndpointNameIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.WebServiceEndpointNameIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("WebServiceEndpointNameIsRequired"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			XpathQueryIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.XpathQueryIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("XpathQueryIsRequired"));
			}

			/// <summary>
			/// The query name is the only argument.
			/// </summary>
			public static BuildErrorMessage			XpathQueryNameNotFound(string queryName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.XpathQueryNameNotFound,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("XpathQueryNameNotFound"),
					queryName);
			}

			/// <summary>
			/// This keeps the ruleset count-mismatch layout: target name, expected count, provided
			/// count.
			/// </summary>
			public static BuildErrorMessage			XpathQueryParameterCountMismatch(string targetName, string expectedParmCount, string providedParmCount) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.XpathQueryParameterCountMismatch,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("XpathQueryParameterCountMismatch"),
					targetName, expectedParmCount, providedParmCount);
			}

			/// <summary>
			/// This is the XPath counterpart of SqlQueryParameterNameIsBlankWithSuggest, passing
			/// only the suggestion.
			/// </summary>
			public static BuildErrorMessage			XpathQueryParameterNameIsBlankWithSuggest(string suggestedName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.XpathQueryParameterNameIsBlankWithSuggest,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("XpathQueryParameterNameIsBlankWithSuggest"),
					suggestedName);
			}

			/// <summary>
			/// This is the XPath counterpart of the SQL invalid-name message, passing the name,
			/// then the suggestion.
			/// </summary>
			public static BuildErrorMessage			XpathQueryParameterNameIsInvalidWithSuggest(string name, string suggest) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.XpathQueryParameterNameIsInvalidWithSuggest,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("XpathQueryParameterNameIsInvalidWithSuggest"),
					name, suggest);
			}

			/// <summary>
			/// The target definition name is the only argument.
			/// </summary>
			public static BuildErrorMessage			ClassificationNameMustNotMatchTargetName(string targetDefName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ClassificationNameMustNotMatchTargetName,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ClassificationNameMustNotMatchTargetName"),
					targetDefName);
			}

			/// <summary>
			/// The target definition name comes first, then the classification name.
			/// </summary>
			public static BuildErrorMessage			ClassificationRuleExpressionIsRequired(string targetDefName, string classDefName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ClassificationRuleExpressionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ClassificationRuleExpressionIsRequired"),
					targetDefName, classDefName);
			}

			/// <summary>
			/// The name of the element whose settings are null is passed.
			/// </summary>
			public static BuildErrorMessage			XmlDocumentSettingsAreNull(string name) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.XmlDocumentSettingsAreNull,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("XmlDocumentSettingsAreNull"),
					name);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			SqlQueryMustHaveAtLeastOneSelectField() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryMustHaveAtLeastOneSelectField,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryMustHaveAtLeastOneSelectField"));
			}

			/// <summary>
			/// This is parameterless, so the query text is not shown.
			/// </summary>
			public static BuildErrorMessage			SqlQueryNotMatchSelectFromPattern() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryNotMatchSelectFromPattern,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryNotMatchSelectFromPattern"));
			}

			/// <summary>
			/// parmCount is the number of parameters shared by the overloads that could not be told
			/// apart.
			/// </summary>
			public static BuildErrorMessage			AmbiguousInlineMethodOverload(string className, string methodName, string parmCount) {
				// For example, class "Calc", method "Max" and count "2" pass those three strings
				// in that order.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AmbiguousInlineMethodOverload,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AmbiguousInlineMethodOverload"),
					className, methodName, parmCount);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			XpathQueryAssignmentTargetIsRequired() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.XpathQueryAssignmentTargetIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("XpathQueryAssignmentTargetIsRequired"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			SqlQueryParameterTypeReturnvalueIsNotSupported() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryParameterTypeReturnvalueIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryParameterTypeReturnvalueIsNotSupported"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			CannotAssignMemberValuesWhenLinkingExistingEntity() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CannotAssignMemberValuesWhenLinkingExistingEntity,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CannotAssignMemberValuesWhenLinkingExistingEntity"));
			}

			/// <summary>
			/// The argument is the length limit or the measured length, as text. It is passed
			/// through unchanged.
			/// </summary>
			public static BuildErrorMessage			NameIsTooLong(string nameLength) {
				// The single string is passed unchanged, without any length check here.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.NameIsTooLong,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("NameIsTooLong"),
					nameLength);
			}

			/// <summary>
			/// The entity-id and entity-name attribute messages are both parameterless.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveToElementSupportingEntityIdAttribute() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveToElementSupportingEntityIdAttribute,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveToElementSupportingEntityIdAttribute"));
			}

			/// <summary>
			/// This is the name attribute counterpart of the entity id message.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveToElementSupportingEntityNameAttribute() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveToElementSupportingEntityNameAttribute,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveToElementSupportingEntityNameAttribute"));
			}

			/// <summary>
			/// Four values are filled in order: datatype, action name, actual datatype, then type.
			/// Reordering them would misplace words in the template.
			/// </summary>
			public static BuildErrorMessage			ExecuteWebServiceMappingDatatypeInvalid(string datatype, string actionname, string actualdatatype, string type) {
				// The four strings go to Create unchanged and in the same order as the parameters.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ExecuteWebServiceMappingDatatypeInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ExecuteWebServiceMappingDatatypeInvalid"),
					datatype, actionname, actualdatatype, type);
			}

			/// <summary>
			/// The order is operation name, action name, then web service name.
			/// </summary>
			public static BuildErrorMessage			ExecuteWebServiceOperationNameInvalid(string operationname, string actionname, string webservicename) {
				// For example, operation "GetQuote", action "Lookup" and service "Rates" pass
				// those strings in that order.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ExecuteWebServiceOperationNameInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ExecuteWebServiceOperationNameInvalid"),
					operationname, actionname, webservicename);
			}

			/// <summary>
			/// lastDateTime is already formatted by the caller. No culture formatting is applied
			/// here.
			/// </summary>
			public static BuildErrorMessage			EndpointNotSynchronizedToSchemaSinceLastImport(string endpointTypeName, string endpointPathName, string lastDateTime) {
				// The endpoint type name, then the path, then the time text are passed unchanged.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.EndpointNotSynchronizedToSchemaSinceLastImport,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("EndpointNotSynchronizedToSchemaSinceLastImport"),
					endpointTypeName, endpointPathName, lastDateTime);
			}

			/// <summary>
			/// This accepts either an XML document or an XML string, and takes one expression
			/// argument.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToXmlDocumentOrXmlString(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToXmlDocumentOrXmlString,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToXmlDocumentOrXmlString"),
					expression);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			ConstructNotSupportedAsRootAutoSequentialMember() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ConstructNotSupportedAsRootAutoSequentialMember,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ConstructNotSupportedAsRootAutoSequentialMember"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage			OuterContextIsNotAvailable() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.OuterContextIsNotAvailable,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("OuterContextIsNotAvailable"));
			}

			/// <summary>
			/// All four field mapping target messages pass the target name first, then the source
			/// name. They differ in whether the target was or was not expected to be a collection
			/// or an entity.
			/// </summary>
			public static BuildErrorMessage			WebServiceFieldMappingTargetIsCollection(string targetName, string sourceName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.WebServiceFieldMappingTargetIsCollection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("WebServiceFieldMappingTargetIsCollection"),
					targetName, sourceName);
			}

			/// <summary>
			/// The target turned out to be an entity. The argument order is target, then source.
			/// </summary>
			public static BuildErrorMessage			WebServiceFieldMappingTargetIsEntity(string targetName, string sourceName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.WebServiceFieldMappingTargetIsEntity,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("WebServiceFieldMappingTargetIsEntity"),
					targetName, sourceName);
			}

			/// <summary>
			/// The target was expected to be a collection but was not. The order is target, then
			/// source.
			/// </summary>
			public static BuildErrorMessage			WebServiceFieldMappingTargetNotCollection(string targetName, string sourceName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.WebServiceFieldMappingTargetNotCollection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("WebServiceFieldMappingTargetNotCollection"),
					targetName, sourceName);
			}

			/// <summary>
			/// The target was expected to be an entity but was not. The layout matches the other
			/// three.
			/// </summary>
			public static BuildErrorMessage			WebServiceFieldMappingTargetNotEntity(string targetName, string sourceName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.WebServiceFieldMappingTargetNotEntity,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("WebServiceFieldMappingTargetNotEntity"),
					targetName, sourceName);
			}

			/// <summary>
			/// The target ruleset name is the only argument.
			/// </summary>
			public static BuildErrorMessage			CircularEntityExplicitRulesetExecute(string targetRulesetName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CircularEntityExplicitRulesetExecute,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CircularEntityExplicitRulesetExecute"),
					targetRulesetName);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			InvalidAssemblyboundPrimitiveFieldDefaultValueUsage() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidAssemblyboundPrimitiveFieldDefaultValueUsage,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidAssemblyboundPrimitiveFieldDefaultValueUsage"));
			}

			/// <summary>
			/// noOfOverloads and signature are caller-formatted text. The signature shows the
			/// overload that needs explicit datatypes.
			/// </summary>
			public static BuildErrorMessage			MethodOverloadedDatatypesRequired(string methodName, string noOfOverloads, string signature) {
				// The method name, then the overload count text, then the signature are passed in
				// that order.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.MethodOverloadedDatatypesRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("MethodOverloadedDatatypesRequired"),
					methodName, noOfOverloads, signature);
			}

			/// <summary>
			/// The schema name is passed unchanged.
			/// </summary>
			public static BuildErrorMessage			DatasetXsdSchemaNotSupported(string schemaName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DatasetXsdSchemaNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DatasetXsdSchemaNotSupported"),
					schemaName);
			}

			/// <summary>
			/// The template name is the only argument.
			/// </summary>
			public static BuildErrorMessage			InvalidRecursiveVocabularyExpressionTemplate(string templateName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidRecursiveVocabularyExpressionTemplate,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidRecursiveVocabularyExpressionTemplate"),
					templateName);
			}

			/// <summary>
			/// The blank and duplicate member field messages each take the member field name, under
			/// different codes.
			/// </summary>
			public static BuildErrorMessage			BlankMemberFieldAssignment(string memberField) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.BlankMemberFieldAssignment,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("BlankMemberFieldAssignment"),
					memberField);
			}

			/// <summary>
			/// The class name is passed unchanged.
			/// </summary>
			public static BuildErrorMessage			ClassMayNotBeMarkedAsBothEntityAndFunctionLibrary(string className) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ClassMayNotBeMarkedAsBothEntityAndFunctionLibrary,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ClassMayNotBeMarkedAsBothEntityAndFunctionLibrary"),
					className);
			}

			/// <summary>
			/// This is the duplicate counterpart of BlankMemberFieldAssignment.
			/// </summary>
			public static BuildErrorMessage			DuplicateMemberFieldAssignment(string memberField) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DuplicateMemberFieldAssignment,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DuplicateMemberFieldAssignment"),
					memberField);
			}

			/// <summary>
			/// The expression is passed as written.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToABooleanValue(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToABooleanValue,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToABooleanValue"),
					expression);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage			DomainIsRequiredForNtlmOrKerberosAuthentication() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DomainIsRequiredForNtlmOrKerberosAuthentication,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DomainIsRequiredForNtlmOrKerberosAuthentication"));
			}

			/// <summary>
			/// This is the REST service variant. The web service variant reports under a different
			/// code.
			/// </summary>
			public static BuildErrorMessage			UnableToResolveExpressionToRestService(string expression) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToRestService,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToRestService"),
					expression);
			}

			/// <summary>
			/// This is parameterless. The URI retry message carries the rejected value instead.
			/// </summary>
			public static BuildErrorMessage			InvalidNumberOfRetriesSpecified() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidNumberOfRetriesSpecified,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidNumberOfRetriesSpecified"));
			}

			/// <summary>
			/// This takes no arguments. Compare the URI timeout message, which passes the value.
			/// </summary>
			public static BuildErrorMessage			InvalidTimeoutValueSpecified() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.InvalidTimeoutValueSpecified,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidTimeoutValueSpecified"));
			}
 
			
			/// <summary>
			/// This is parameterless, so the malformed status code text is not shown.
			/// </summary>
			public static BuildErrorMessage HttpStatusCodesInvalidFormat() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.HttpStatusCodesInvalidFormat,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("HttpStatusCodesInvalidFormat"));
			}

		    /// <summary>
		    /// This takes no arguments and has a code separate from InvalidUriProtocol's.
		    /// </summary>
		    public static BuildErrorMessage InvalidUri()
		    {
		        // Only the code and the template reach Create.
		        return BuildErrorMessage.Create(
		            AuthoringErrorCode.InvalidUri,
		            Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("InvalidUri"));
		    }

			/// <summary>
			/// The enclosing characters come first, then the parameter name, then the rejected
			/// value. The value is shown to the author exactly as given.
			/// </summary>
			public static BuildErrorMessage			SqlQueryParameterValueIsInvalid(string charctersToEnclose, string parameterName, string parameterValue) {
				// For example, enclosing characters "''", parameter "@name" and value "O'Brien"
				// pass those strings in that order.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SqlQueryParameterValueIsInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SqlQueryParameterValueIsInvalid"),
					charctersToEnclose, parameterName, parameterValue);
			}

			/// <summary>
			/// The XML render messages mirror the JSON ones further down, each under its own code.
			/// </summary>
			public static BuildErrorMessage CannotRenderXmlFromNonEntityContext() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CannotRenderXmlFromNonEntityContext,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CannotRenderXmlFromNonEntityContext"));
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage CannotRenderXmlFromNonTempCalculation() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CannotRenderXmlFromNonTempCalculation,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CannotRenderXmlFromNonTempCalculation"));
			}

			/// <summary>
			/// The field name is the only argument.
			/// </summary>
			public static BuildErrorMessage CannotRenderXmlOfNonEntity(string fieldName) {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CannotRenderXmlOfNonEntity,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CannotRenderXmlOfNonEntity"),
					fieldName);
			}

			/// <summary>
			/// This has a separate code from InvalidCacheDuration, even though the names read
			/// alike.
			/// </summary>
			public static BuildErrorMessage CacheDurationIsInvalid() {
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CacheDurationIsInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CacheDurationIsInvalid"));
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage SourceExpressionIsRequired()
			{
				// Only the code and the template are passed.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SourceExpressionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SourceExpressionIsRequired")
					);
			}


			/// <summary>
			/// The required datatype name is passed as text.
			/// </summary>
			public static BuildErrorMessage SourceMustResolveToDataType(string dataTypeName)
			{
				// The single datatype string follows the template.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.SourceMustResolveToDataType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("SourceMustResolveToDataType"),
					dataTypeName
					);
			}


			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage TargetExpressionIsRequired()
			{
				// Only the code and the template reach Create.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.TargetExpressionIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("TargetExpressionIsRequired")
					);
			}


			/// <summary>
			/// This is the JSON counterpart of CannotRenderXmlFromNonEntityContext.
			/// </summary>
			public static BuildErrorMessage CannotRenderJsonFromNonEntityContext()
			{
				// This takes no arguments.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CannotRenderJsonFromNonEntityContext,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CannotRenderJsonFromNonEntityContext")
					);
			}


			/// <summary>
			/// This is the JSON counterpart of the XML temporary-calculation message.
			/// </summary>
			public static BuildErrorMessage CannotRenderJsonFromNonTempCalculation()
			{
				// This is parameterless.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CannotRenderJsonFromNonTempCalculation,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CannotRenderJsonFromNonTempCalculation")
					);
			}


			/// <summary>
			/// This is the JSON counterpart of CannotRenderXmlOfNonEntity, with the field name as
			/// the only argument.
			/// </summary>
			public static BuildErrorMessage CannotRenderJsonOfNonEntity(string fieldName)
			{
				// The field name follows the template.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CannotRenderJsonOfNonEntity,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CannotRenderJsonOfNonEntity"),
					fieldName
					);
			}


			/// <summary>
			/// The field name comes before the context name, matching the calculated-field
			/// assignment message.
			/// </summary>
			public static BuildErrorMessage AuthorAssignmentOfReadOnlyFieldsIsNotSupported(string fieldName, string contextName)
			{
				// For example, read-only field "Id" in context "Order" passes "Id", "Order".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.AuthorAssignmentOfReadOnlyFieldsIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("AuthorAssignmentOfReadOnlyFieldsIsNotSupported"),
					fieldName,
					contextName
					);
			}

			
			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage JavaScriptFunctionNameMustBeALiteralString()	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.JavaScriptFunctionNameMustBeALiteralString,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("JavaScriptFunctionNameMustBeALiteralString")
					);
			}

			/// <summary>
			/// The cascade, classification and constraint platform messages take only the platform
			/// name.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedCascade(string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedCascade,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedCascade"),
					platformName
					);
			}

			/// <summary>
			/// The platform name is the only argument.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedClassification(string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedClassification,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedClassification"),
					platformName
					);
			}

			/// <summary>
			/// The platform name is passed alone, like the cascade and classification variants.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedConstraint(string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedConstraint,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedConstraint"),
					platformName
					);
			}

			/// <summary>
			/// In the PlatformNotSupported messages that take two arguments, the element name comes
			/// first and the platform name last.
			/// </summary>
			public static BuildErrorMessage PlatFormNotSupportedContextRuleSet(string ruleSetName, string platformName)	{
				// For example, ruleset "Pricing" on a platform named "Web" passes "Pricing",
				// "Web".
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatFormNotSupportedContextRuleSet,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatFormNotSupportedContextRuleSet"),
					ruleSetName,
					platformName
					);
			}

			/// <summary>
			/// The data element name comes first, then the platform name.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedDataElement(string dataElementName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedDataElement,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedDataElement"),
					dataElementName,
					platformName
					);
			}

			/// <summary>
			/// The endpoint name comes first, then the platform.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedEndPoint(string endPointName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedEndPoint,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedEndPoint"),
					endPointName,
					platformName
					);
			}

			/// <summary>
			/// The rule element name, then the platform.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedRuleElement(string ruleElementName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedRuleElement,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedRuleElement"),
					ruleElementName,
					platformName
					);
			}

			/// <summary>
			/// The ruleset name, then the platform, under the ruleset-mode code.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedRuleSetMode(string ruleSetName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedRuleSetMode,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedRuleSetMode"),
					ruleSetName,
					platformName
					);
			}

			/// <summary>
			/// The SQL query name, then the platform.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedSqlQuery(string sqlQueryName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedSqlQuery,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedSqlQuery"),
					sqlQueryName,
					platformName
					);
			}

			/// <summary>
			/// The table name, then the platform.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedTable(string tableName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedTable,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedTable"),
					tableName,
					platformName
					);
			}

			/// <summary>
			/// The UDF library name, then the platform.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedUdf(string udfLibraryName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedUdf,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedUdf"),
					udfLibraryName,
					platformName
					);
			}

            /// <summary>
            /// The ruleset name, then the platform. This code is separate from
            /// PlatFormNotSupportedContextRuleSet.
            /// </summary>
            public static BuildErrorMessage PlatformNotSupportedRuleSetContext(string ruleSetName, string platformName)
            {
                // Two strings follow the template in element-then-platform order.
                return BuildErrorMessage.Create(
                    AuthoringErrorCode.PlatformNotSupportedRuleSetContext,
                    Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedRuleSetContext"),
                    ruleSetName,
                    platformName
                    );
            }

			/// <summary>
			/// The value list name, then the platform.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedQueryValueList(string valueListName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedQueryValueList,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedQueryValueList"),
					valueListName,
					platformName
					);
			}

			/// <summary>
			/// The map data name, then the platform.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedMapData(string mapDataName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedMapData,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedMapData"),
					mapDataName,
					platformName
					);
			}

			/// <summary>
			/// The operation name is the only argument.
			/// </summary>
			public static BuildErrorMessage UnableToResolveExpressionToRestOperation(string operationName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.UnableToResolveExpressionToRestOperation,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("UnableToResolveExpressionToRestOperation"),
					operationName
					);
			}

		    /// <summary>
		    /// The syntax function name, then the platform.
		    /// </summary>
		    public static BuildErrorMessage PlatformNotSupportedSyntaxFunction(string syntaxFunctionName, string platformName)
		    {
		        // The two strings keep the element-then-platform order of the other platform
		        // messages.
		        return BuildErrorMessage.Create(
		            AuthoringErrorCode.PlatformNotSupportedSyntaxFunction,
		            Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedSyntaxFunction"),
		            syntaxFunctionName,
		            platformName
		            );
		    }


			/// <summary>
			/// The row index arrives as text, so the caller decides whether rows count from 0 or 1.
			/// </summary>
			public static BuildErrorMessage RESTHeaderNameIsRequired(string rowIndex)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.RESTHeaderNameIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("RESTHeaderNameIsRequired"),
					rowIndex
					);
			}

			/// <summary>
			/// String-only counterpart of DecisionTableCellError. It uses the same code and
			/// resource key but carries no cell coordinates, and it returns a plain
			/// BuildErrorMessage.
			/// </summary>
			public static BuildErrorMessage DecisionTableCellNullAllowNullsFalse(string columnName, string rowNumber)	{
				// Its two strings match the two that DecisionTableCellError passes after the
				// coordinates, so both share the template's column-then-row order.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DecisionTableCellNullAllowNullsFalse,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DecisionTableCellNullAllowNullsFalse"),
					columnName,
					rowNumber
					);
			}

			/// <summary>
			/// The definition name, then the platform.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedDeepCopy(string defName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedDeepCopy,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedDeepCopy"),
					defName,
					platformName
					);
			}

			/// <summary>
			/// The message is free text describing why the constraint on the field at fieldPath is
			/// invalid.
			/// </summary>
			public static BuildErrorMessage FieldConstraintInvalid(string fieldPath, string message)	{
				// For example, path "Loan.Rate" with text "minimum exceeds maximum" passes both
				// strings in that order.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.FieldConstraintInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("FieldConstraintInvalid"),
					fieldPath,
					message
					);
			}

			/// <summary>
			/// The field name, then the platform.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedDefaultValueXml(string fieldName, string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedDefaultValueXml,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedDefaultValueXml"),
					fieldName,
					platformName
					);
			}
			
			/// <summary>
			/// The entity name is the only argument.
			/// </summary>
			public static BuildErrorMessage DeepCopyCircularReference(string entityName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DeepCopyCircularReference,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DeepCopyCircularReference"),
					entityName
					);
			}

			/// <summary>
			/// Takes no arguments, because the template names no element. The rule it reports is
			/// that at most one Salesforce schema definition may exist.
			/// </summary>
			public static BuildErrorMessage MoreThanOneSalesforceSchemaDef()	{
				// Only the code and the template reach Create.
				return BuildErrorMessage.Create(
					AuthoringErrorCode.MoreThanOneSalesforceSchemaDef,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("MoreThanOneSalesforceSchemaDef")
					);
			}

			/// <summary>
			/// The rejected copy mode arrives as text.
			/// </summary>
			public static BuildErrorMessage CopyModeInvalid(string copyMode)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.CopyModeInvalid,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("CopyModeInvalid"),
					copyMode
					);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage ForEachExistingIteratorVariableIsRequired()	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ForEachExistingIteratorVariableIsRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ForEachExistingIteratorVariableIsRequired")
					);
			}

			/// <summary>
			/// The iterator variable name is passed unchanged. The other iterator variable messages
			/// below take the same single argument.
			/// </summary>
			public static BuildErrorMessage ForEachIteratorVariableCannotBeACollection(string iteratorVariable)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ForEachIteratorVariableCannotBeACollection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ForEachIteratorVariableCannotBeACollection"),
					iteratorVariable
					);
			}

			/// <summary>
			/// This has the same iterator-variable argument as above, under the entity-datatype
			/// code.
			/// </summary>
			public static BuildErrorMessage ForEachExistingIteratorVariableMustBeEntityDataType(string iteratorVariable)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ForEachExistingIteratorVariableMustBeEntityDataType,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ForEachExistingIteratorVariableMustBeEntityDataType"),
					iteratorVariable
					);
			}

			/// <summary>
			/// The iterator variable is passed alone. The collection it should match is not named.
			/// </summary>
			public static BuildErrorMessage ForEachIteratorVariableMustBeSameEntityDataTypeAsCollection(string iteratorVariable)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ForEachIteratorVariableMustBeSameEntityDataTypeAsCollection,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ForEachIteratorVariableMustBeSameEntityDataTypeAsCollection"),
					iteratorVariable
					);
			}

			/// <summary>
			/// The iterator variable name is the only argument.
			/// </summary>
			public static BuildErrorMessage ForEachIteratorVariableCannotBeReferencedByFilter(string iteratorVariable)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ForEachIteratorVariableCannotBeReferencedByFilter,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ForEachIteratorVariableCannotBeReferencedByFilter"),
					iteratorVariable
					);
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage ForEachDeclaredVariableNameRequired()	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.ForEachDeclaredVariableNameRequired,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("ForEachDeclaredVariableNameRequired")
					);
			}


			/// <summary>
			/// The web service and workflow action platform messages take only the platform name.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedExecuteWebServiceAction(string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedExecuteWebServiceAction,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedExecuteWebServiceAction"),
					platformName
					);
			}

			/// <summary>
			/// The platform name is the only argument.
			/// </summary>
			public static BuildErrorMessage PlatformNotSupportedExecuteWorkflowAction(string platformName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.PlatformNotSupportedExecuteWorkflowAction,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("PlatformNotSupportedExecuteWorkflowAction"),
					platformName
					);
			}
			
			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage DecisionsDoNotSupportPrimitiveCollections()	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DecisionsDoNotSupportPrimitiveCollections,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DecisionsDoNotSupportPrimitiveCollections")
					);
			}

			/// <summary>
			/// The ruleset name is passed unchanged.
			/// </summary>
			public static BuildErrorMessage DecisionsOnlySupportExplictRulesets(string ruleSetName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DecisionsOnlySupportExplictRulesets,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DecisionsOnlySupportExplictRulesets"),
					ruleSetName
					);
			}

			/// <summary>
			/// The decision field name is the only argument.
			/// </summary>
			public static BuildErrorMessage DecisionFieldTypeNoneIsNotSupported(string decisionFieldName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DecisionFieldTypeNoneIsNotSupported,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DecisionFieldTypeNoneIsNotSupported"),
					decisionFieldName
					);
			}

			/// <summary>
			/// This is parameterless.
			/// </summary>
			public static BuildErrorMessage DecisionsDoNotSupportComplexCollections()	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DecisionsDoNotSupportComplexCollections,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DecisionsDoNotSupportComplexCollections")
					);
			}

			/// <summary>
			/// This takes no arguments.
			/// </summary>
			public static BuildErrorMessage DecisionsDoNotSupportComplexFields()	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DecisionsDoNotSupportComplexFields,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DecisionsDoNotSupportComplexFields")
					);
			}
			/// <summary>
			/// The decision name that was not found is passed unchanged.
			/// </summary>
			public static BuildErrorMessage DecisionNotFound(string decisionName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DecisionNotFound,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DecisionNotFound"),
					decisionName
					);
			}
			/// <summary>
			/// The decision field name is the only argument. DecisionNotFound covers a missing
			/// decision.
			/// </summary>
			public static BuildErrorMessage DecisionFieldNotFound(string decisionFieldName)	{
				return BuildErrorMessage.Create(
					AuthoringErrorCode.DecisionFieldNotFound,
					Errors.AuthoringErrorMessageTemplates.ResourceManager.GetString("DecisionFieldNotFound"),
					decisionFieldName
					);
			}
		}
	  #endregion Factory Class
	}
}
