/*
 * Turns authoring problems found in rule repository definitions into CompileError records, so
 * validation code can report a problem with a single call. Nearly every public method asks
 * AuthoringErrorMessages.Factory for the message of the same name and passes it, with the
 * offending definition, to CreateCompileError. CreateCompileError reads the definition's path
 * through a guarded helper, then copies the guid, element type, error code and rendered text into
 * a new record. Three endpoint-assembly errors build English sentences locally and go through
 * AdhocErrorMessage instead. RFR_GetVersionValidationErrors is the only method with logic of its
 * own: it walks rule versions lazily and yields duplicate-name and invalid-name errors. The class
 * holds no fields, so its methods can be called in any order and from any place.
 */
namespace IxbeLix.Repository
{
	using System;
	using System.Collections.Generic;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.RuleElements;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.SchemaOperations;
	using System.Collections;

	/// <summary>
	/// Builds CompileError records for rule repository definitions. Each factory method follows the
	/// same steps: get a message from AuthoringErrorMessages.Factory, then wrap it through
	/// CreateCompileError. The record takes the definition's guid, element type, path, error code
	/// and message text. Counts and other numbers arrive already formatted as strings.
	/// </summary>
	internal class RepositoryValidationErrors
	{
		/// <summary>
		/// Each factory method follows one rule: the message object decides the error code and
		/// text, and sourceDef decides where the error is reported. Adding an error type means
		/// adding a matching factory message and then one method here in the same shape.
		/// </summary>
		public static CompileError CategoryNameNotFoundInCategoryList(RuleRepositoryDefBase sourceDef, string categoryName)
		{
			// categoryName is the only detail forwarded, and sourceDef is used later only to place
			// the error. The name quoted in the text and the location the error is filed under can
			// therefore belong to different definitions.
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CategoryNameNotFoundInCategoryList(categoryName);
			// CreateCompileError builds a new record on each call, so every call here returns a
			// fresh CompileError and nothing is cached or shared between calls.
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The factory receives no detail here, so only the guid, type and path taken from
		/// sourceDef tell one occurrence of this error from another.
		/// </summary>
		public static CompileError ConstructNotSupportedUnderOptimized(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ConstructNotSupportedUnderOptimized();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The default value that failed to parse is not passed on, so the message cannot quote it.
		/// </summary>
		public static CompileError DefaultValueCouldNotParseToXml(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DefaultValueCouldNotParseToXml();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// contextElementName goes to the factory before entityName, in the same order as this
		/// method's parameters.
		/// </summary>
		public static CompileError DuplicateNameInEntityAndContext(RuleRepositoryDefBase sourceDef, string contextElementName, string entityName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DuplicateNameInEntityAndContext(contextElementName, entityName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// extraDetail is passed through verbatim as the second factory argument. Whatever an empty
		/// string looks like in the final text is decided by the factory.
		/// </summary>
		public static CompileError DuplicateNameInSameContext(RuleRepositoryDefBase sourceDef, string elementName, string extraDetail)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DuplicateNameInSameContext(elementName, extraDetail);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// propertyName names the empty property rather than its value, because a blank value has
		/// nothing to show.
		/// </summary>
		public static CompileError PropertyIsBlank(RuleRepositoryDefBase sourceDef, string propertyName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PropertyIsBlank(propertyName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The count is already text. For example, a function that needs 3 arguments arrives as "3"
		/// and reaches the factory unchanged.
		/// </summary>
		public static CompileError InvalidArgumentCountRequiresMany(RuleRepositoryDefBase sourceDef, string functionName, string expectedArgCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidArgumentCountRequiresMany(functionName, expectedArgCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Only the lower bound is carried. When an upper bound also applies,
		/// InvalidArgumentCountRequiresMinToMax is the matching method.
		/// </summary>
		public static CompileError InvalidArgumentCountRequiresMin(RuleRepositoryDefBase sourceDef, string functionName, string minArgCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidArgumentCountRequiresMin(functionName, minArgCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// For a function that accepts 2 to 4 arguments, the caller passes "2" then "4". The bounds
		/// are forwarded in that order and are neither compared nor reordered here.
		/// </summary>
		public static CompileError InvalidArgumentCountRequiresMinToMax(RuleRepositoryDefBase sourceDef, string functionName, string expectedMinArgCount, string expectedMaxArgCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidArgumentCountRequiresMinToMax(functionName, expectedMinArgCount, expectedMaxArgCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The required count of one is implied by which message is chosen, so only the function
		/// name travels with it.
		/// </summary>
		public static CompileError InvalidArgumentCountRequiresOne(RuleRepositoryDefBase sourceDef, string functionName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidArgumentCountRequiresOne(functionName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// numExpected precedes numInFunction. A query declaring 2 parameters but called with 3
		/// gives "2" then "3".
		/// </summary>
		public static CompileError InvalidNumberOfQueryFunctionParameters(RuleRepositoryDefBase sourceDef, string queryName, string numExpected, string numInFunction)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidNumberOfQueryFunctionParameters(queryName, numExpected, numInFunction);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has the same shape as the query variant above: expected count first, passed count
		/// second, both as strings. udfFunctionname is forwarded under its own spelling.
		/// </summary>
		public static CompileError InvalidNumberOfUdfFunctionArguments(RuleRepositoryDefBase sourceDef, string udfFunctionname, string numExpected, string numPassed)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidNumberOfUdfFunctionArguments(udfFunctionname, numExpected, numPassed);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Only the method name is carried. The candidate overloads and the source types that
		/// failed to match are not part of the record.
		/// </summary>
		public static CompileError MultipleMatchingMethodsFoundWithNoneMatchingSourceTypes(RuleRepositoryDefBase sourceDef, string methodName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.MultipleMatchingMethodsFoundWithNoneMatchingSourceTypes(methodName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// elementName is the rejected name itself. The rule it broke is not passed, so any
		/// explanation comes from the factory message.
		/// </summary>
		public static CompileError NameIsInvalid(RuleRepositoryDefBase sourceDef, string elementName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.NameIsInvalid(elementName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is separate from NameIsReservedWord, so each kind of clash gets its own factory
		/// message.
		/// </summary>
		public static CompileError NameIsReservedFunctionName(RuleRepositoryDefBase sourceDef, string elementName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.NameIsReservedFunctionName(elementName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has the same single-argument shape as NameIsReservedFunctionName; only the factory
		/// message it requests differs.
		/// </summary>
		public static CompileError NameIsReservedWord(RuleRepositoryDefBase sourceDef, string elementName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.NameIsReservedWord(elementName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// queryName identifies the query whose settings are missing, while sourceDef decides where
		/// the error is filed.
		/// </summary>
		public static CompileError QuerySettingsAreNull(RuleRepositoryDefBase sourceDef, string queryName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.QuerySettingsAreNull(queryName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the table counterpart of QuerySettingsAreNull and carries the table name as its
		/// only detail.
		/// </summary>
		public static CompileError TableSettingsAreNull(RuleRepositoryDefBase sourceDef, string tableName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TableSettingsAreNull(tableName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// templateName is the sole detail, because a blank prototype has no text to quote.
		/// </summary>
		public static CompileError TemplateHasBlankExpressionPrototype(RuleRepositoryDefBase sourceDef, string templateName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TemplateHasBlankExpressionPrototype(templateName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The template's name is passed to the factory, not the function name that was rejected.
		/// </summary>
		public static CompileError TemplateHasInvalidFunctionName(RuleRepositoryDefBase sourceDef, string templateName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TemplateHasInvalidFunctionName(templateName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// reason is forwarded after expression, so text from whatever parser rejected the
		/// expression can be embedded in the authoring error.
		/// </summary>
		public static CompileError UnableToParseExpression(RuleRepositoryDefBase sourceDef, string expression, string reason)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToParseExpression(expression, reason);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// No detail is passed. The cascade whose source failed to resolve is identified only by
		/// sourceDef's location.
		/// </summary>
		public static CompileError UnableToResolveCascadeSource(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveCascadeSource();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This matches UnableToResolveCascadeSource for the target side and carries no detail
		/// either.
		/// </summary>
		public static CompileError UnableToResolveCascadeTarget(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveCascadeTarget();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the general form of the UnableToResolveExpressionTo family that follows, for
		/// when no particular kind of element was expected.
		/// </summary>
		public static CompileError UnableToResolveExpression(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpression(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is chosen when the expression should have named an entity; the expression text is
		/// quoted unchanged.
		/// </summary>
		public static CompileError UnableToResolveExpressionToAnEntity(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToAnEntity(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the collection case of the resolve family, with the same single expression
		/// argument.
		/// </summary>
		public static CompileError UnableToResolveExpressionToACollection(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToACollection(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the data element case; only the expression text is forwarded.
		/// </summary>
		public static CompileError UnableToResolveExpressionToADataElement(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToADataElement(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the field case; the expression is passed as written by the author.
		/// </summary>
		public static CompileError UnableToResolveExpressionToAField(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToAField(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the query case; like its siblings, it carries the expression and nothing about
		/// what it resolved to instead.
		/// </summary>
		public static CompileError UnableToResolveExpressionToAQuery(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToAQuery(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the ruleset case. A narrower check for explicit rulesets uses
		/// UnableToResolveExpressionToAnExplicitRuleset further down.
		/// </summary>
		public static CompileError UnableToResolveExpressionToARuleset(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToARuleset(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the value list case. UnableToResolveExpressionToValueListOrFieldWithAValueList
		/// further down accepts either target.
		/// </summary>
		public static CompileError UnableToResolveExpressionToAValueList(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToAValueList(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The source type arrives as a string, so an enum or type value has to be turned into text
		/// by the caller before this call.
		/// </summary>
		public static CompileError UnexpectedDataTableSourcetype(RuleRepositoryDefBase sourceDef, string dataTableSourceType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnexpectedDataTableSourcetype(dataTableSourceType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the SQL query counterpart of the data table check above, with the same single
		/// string argument.
		/// </summary>
		public static CompileError UnexpectedSqlQuerySourcetype(RuleRepositoryDefBase sourceDef, string sqlQuerySourceType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnexpectedSqlQuerySourcetype(sqlQuerySourceType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the XML document counterpart; the unexpected source type is quoted as passed.
		/// </summary>
		public static CompileError UnexpectedXmlDocumentSourcetype(RuleRepositoryDefBase sourceDef, string xmlDocumentSourceType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnexpectedXmlDocumentSourcetype(xmlDocumentSourceType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// collectionName is the assignment target and the only detail carried.
		/// </summary>
		public static CompileError UnsupportedAssignmentOfCollectionFromMethodResult(RuleRepositoryDefBase sourceDef, string collectionName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedAssignmentOfCollectionFromMethodResult(collectionName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// No datatype name is passed, so the message cannot say which datatype failed to resolve.
		/// </summary>
		public static CompileError UnableToResolveDatatype(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveDatatype();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Three details are forwarded in order: element type, element name, then the text that
		/// places it under its parent.
		/// </summary>
		public static CompileError UnexpectedRepositoryElement(RuleRepositoryDefBase sourceDef, string elementType, string elementName, string underParentLocation)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnexpectedRepositoryElement(elementType, elementName,
				underParentLocation);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. The field concerned is identified only through sourceDef's guid
		/// and path.
		/// </summary>
		public static CompileError FieldCalculationNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FieldCalculationNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the default-value counterpart of FieldCalculationNotSupported and also takes no
		/// detail.
		/// </summary>
		public static CompileError FieldDefaultValueNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FieldDefaultValueNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// row1 and row2 are the two rows that share value, passed in that order. A value repeated
		/// on rows 2 and 5 gives "2" and "5"; whether rows count from 0 or 1 is left to the caller.
		/// </summary>
		public static CompileError ValueListItemValueIsNotUnique(RuleRepositoryDefBase sourceDef, string value, string row1, string row2)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ValueListItemValueIsNotUnique(value, row1, row2);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is a separate factory message from CacheDurationIsInvalid further down, although
		/// both take no argument.
		/// </summary>
		public static CompileError InvalidCacheDuration(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidCacheDuration();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// dataType comes before parameterName, matching this method's own parameter order.
		/// </summary>
		public static CompileError QueryParameterDatatypeIsNotSupported(RuleRepositoryDefBase sourceDef, string dataType, string parameterName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.QueryParameterDatatypeIsNotSupported(dataType,
				parameterName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The name is reported exactly as given. No corrected form is offered, unlike the
		/// WithSuggest variants further down.
		/// </summary>
		public static CompileError QueryParameterNameDoesNotStartWithAtSign(RuleRepositoryDefBase sourceDef, string parameterName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.QueryParameterNameDoesNotStartWithAtSign(parameterName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Unlike UnableToParseExpression, there is no reason argument, so only the query text is
		/// quoted.
		/// </summary>
		public static CompileError UnableToParseQuery(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToParseQuery(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the database endpoint case of the resolve family; the expression is its only
		/// detail.
		/// </summary>
		public static CompileError UnableToResolveExpressionToADatabaseEndpoint(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToADatabaseEndpoint(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the table case of the resolve family.
		/// </summary>
		public static CompileError UnableToResolveExpressionToATable(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToATable(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This accepts only an XML document. UnableToResolveExpressionToXmlDocumentOrXmlString
		/// further down also allows an XML string.
		/// </summary>
		public static CompileError UnableToResolveExpressionToXmlDocument(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToXmlDocument(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// valueListSource is the unresolved source text, not the value list's own name.
		/// </summary>
		public static CompileError UnableToResolveValueListSource(RuleRepositoryDefBase sourceDef, string valueListSource)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveValueListSource(valueListSource);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The unmatched parameter name is passed through as the single message argument.
		/// </summary>
		public static CompileError UnmatchedParameterName(RuleRepositoryDefBase sourceDef, string parameterName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnmatchedParameterName(parameterName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetExpression is quoted; the reason it cannot be assigned is not carried.
		/// </summary>
		public static CompileError TargetExpressionDoesNotSupportAssignment(RuleRepositoryDefBase sourceDef, string targetExpression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetExpressionDoesNotSupportAssignment(targetExpression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The factory receives sourceType first and targetType second, which is the reverse of
		/// this method's parameter order. Callers should pass arguments by this method's signature,
		/// not the factory's.
		/// </summary>
		public static CompileError TargetTypeDoesNotSupportAssignmentFromSourceType(RuleRepositoryDefBase sourceDef, string targetType, string sourceType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetTypeDoesNotSupportAssignmentFromSourceType(sourceType, targetType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// ruleName names the rule whose inner content is null; there is nothing else to show.
		/// </summary>
		public static CompileError LanguageRuleInnerContentIsNull(RuleRepositoryDefBase sourceDef, string ruleName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.LanguageRuleInnerContentIsNull(ruleName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the field case of the unsupported-datatype checks; dataType is quoted as given.
		/// </summary>
		public static CompileError UnsupportedFieldDatatype(RuleRepositoryDefBase sourceDef, string dataType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedFieldDatatype(dataType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the variable case, with the same single dataType argument as the field case
		/// above.
		/// </summary>
		public static CompileError UnsupportedVariableDatatype(RuleRepositoryDefBase sourceDef, string dataType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedVariableDatatype(dataType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This works like ValueListItemValueIsNotUnique but compares display names; the two row
		/// labels are forwarded in order after the name.
		/// </summary>
		public static CompileError ValueListItemDisplayNameIsNotUnique(RuleRepositoryDefBase sourceDef, string displayName, string row1, string row2)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ValueListItemDisplayNameIsNotUnique(displayName,
				row1, row2);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetCollection comes before sourceType, so the message names the collection first and
		/// then the member type it refused.
		/// </summary>
		public static CompileError TargetCollectionDoesNotSupportAddingMembersOfSourceType(RuleRepositoryDefBase sourceDef, string targetCollection, string sourceType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetCollectionDoesNotSupportAddingMembersOfSourceType(targetCollection, sourceType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Only the collection is named; the member values that could not be assigned are not
		/// listed.
		/// </summary>
		public static CompileError TargetCollectionDoesNotSupportMemberValueAssignments(RuleRepositoryDefBase sourceDef, string targetCollection)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetCollectionDoesNotSupportMemberValueAssignments(targetCollection);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Three details are forwarded in order: the argument expression, the argument's name and
		/// the parameter type it could not convert to.
		/// </summary>
		public static CompileError ArgumentExpressionDoesNotSupportConversionToParameterType(RuleRepositoryDefBase sourceDef, string expression, string argName, string targetParameterType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ArgumentExpressionDoesNotSupportConversionToParameterType(expression,
				argName, targetParameterType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// argumentName is the name that matched no parameter; the list of valid parameter names is
		/// not passed.
		/// </summary>
		public static CompileError ArgumentNameDoesNotMatchAnyExpectedParameter(RuleRepositoryDefBase sourceDef, string argumentName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ArgumentNameDoesNotMatchAnyExpectedParameter(argumentName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the reverse of ArgumentNameDoesNotMatchAnyExpectedParameter: it names a
		/// parameter that received no argument.
		/// </summary>
		public static CompileError ExpectedParameterWasNotSpecified(RuleRepositoryDefBase sourceDef, string parameterName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ExpectedParameterWasNotSpecified(parameterName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the ruleset is identified only by the location taken from
		/// sourceDef.
		/// </summary>
		public static CompileError ParametersAreNotSupportedOnAutoRulesets(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ParametersAreNotSupportedOnAutoRulesets();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Only the repeated name is passed, not the count or the positions where it occurs.
		/// </summary>
		public static CompileError ParameterNameIsNotUnique(RuleRepositoryDefBase sourceDef, string parameterName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ParameterNameIsNotUnique(parameterName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail, because a blank name has nothing to quote. Compare the SQL and XPath
		/// WithSuggest variants, which carry a suggestion.
		/// </summary>
		public static CompileError QueryParameterNameIsBlank(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.QueryParameterNameIsBlank();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// parameterName is quoted as given; no suggested replacement is produced here.
		/// </summary>
		public static CompileError QueryParameterNameIsInvalid(RuleRepositoryDefBase sourceDef, string parameterName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.QueryParameterNameIsInvalid(parameterName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is a narrower form of UnableToResolveExpressionToARuleset, kept separate so the
		/// message can say that an explicit ruleset was required.
		/// </summary>
		public static CompileError UnableToResolveExpressionToAnExplicitRuleset(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToAnExplicitRuleset(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// dataTypeName is the unsupported type as text; the ruleset parameter it belongs to is not
		/// named.
		/// </summary>
		public static CompileError UnsupportedRulesetParameterDatatype(RuleRepositoryDefBase sourceDef, string dataTypeName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedRulesetParameterDatatype(dataTypeName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// functionName is the name that could not be resolved, passed unchanged.
		/// </summary>
		public static CompileError UnableToResolveFunctionName(RuleRepositoryDefBase sourceDef, string functionName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveFunctionName(functionName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// field is the field's name or path text as the caller supplies it.
		/// </summary>
		public static CompileError FieldDoesNotHaveAssociatedValueList(RuleRepositoryDefBase sourceDef, string field)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FieldDoesNotHaveAssociatedValueList(field);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetCollection is the sole detail and is forwarded unchanged.
		/// </summary>
		public static CompileError CollectionDoesNotSupportRulesetsOnMembers(RuleRepositoryDefBase sourceDef, string targetCollection)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CollectionDoesNotSupportRulesetsOnMembers(targetCollection);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// libraryName comes before sourceMethodName, so the message can name the library and then
		/// the method sought in it.
		/// </summary>
		public static CompileError UnableToResolveExternalMethod(RuleRepositoryDefBase sourceDef, string libraryName,
			string sourceMethodName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExternalMethod(libraryName,
				sourceMethodName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// expression is quoted; it is a more general check than
		/// ExpressionIsNotAValidAssignmentTarget further down, though both take the same argument.
		/// </summary>
		public static CompileError ExpressionCouldNotBeResolvedToAnAssignableElement(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ExpressionCouldNotBeResolvedToAnAssignableElement(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the mail server endpoint case of the resolve family.
		/// </summary>
		public static CompileError UnableToResolveExpressionToAMailserverEndpoint(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToAMailserverEndpoint(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the web service case of the resolve family; compare
		/// UnableToResolveExpressionToRestService further down.
		/// </summary>
		public static CompileError UnableToResolveExpressionToWebService(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToWebService(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Only the rejected target expression is carried.
		/// </summary>
		public static CompileError AssignmentTargetIsNotAValidQueryAssignmentTarget(RuleRepositoryDefBase sourceDef, string targetAssignmentExpression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AssignmentTargetIsNotAValidQueryAssignmentTarget(targetAssignmentExpression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// contextExpr is the context expression text that failed to resolve to a container.
		/// </summary>
		public static CompileError ContextExpressionDoesNotResolveToAValidContainer(RuleRepositoryDefBase sourceDef, string contextExpr)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ContextExpressionDoesNotResolveToAValidContainer(contextExpr);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the mapping at fault is identified only by sourceDef's location.
		/// </summary>
		public static CompileError InvalidWebServiceFieldMapping(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidWebServiceFieldMapping();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetField names the field that had no source column. Its mirror image is
		/// MissingTargetFieldForSourceColumn.
		/// </summary>
		public static CompileError MissingSourceColumnForTargetField(RuleRepositoryDefBase sourceDef, string targetField)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.MissingSourceColumnForTargetField(targetField);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This mirrors MissingSourceColumnForTargetField and carries the orphaned source column.
		/// </summary>
		public static CompileError MissingTargetFieldForSourceColumn(RuleRepositoryDefBase sourceDef, string sourceColumn)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.MissingTargetFieldForSourceColumn(sourceColumn);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; which parameter broke the rule is not reported.
		/// </summary>
		public static CompileError OnlyInputParametersAreSupportedOnExecuteXpathQuery(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.OnlyInputParametersAreSupportedOnExecuteXpathQuery();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the data element concerned is whichever definition sourceDef points
		/// to.
		/// </summary>
		public static CompileError TargetDataElementDoesNotAcceptPassThruParameters(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetDataElementDoesNotAcceptPassThruParameters();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the workflow case of the resolve family.
		/// </summary>
		public static CompileError UnableToResolveExpressionToWorkflow(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToWorkflow(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// expects precedes actual. A list needing 2 pass-through parameters but given 1 receives
		/// "2" then "1".
		/// </summary>
		public static CompileError UnmatchedValueListPassThruParameterCounts(RuleRepositoryDefBase sourceDef, string listName, string expects, string actual)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnmatchedValueListPassThruParameterCounts(listName,
				expects, actual);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments, so the rejected URI is not quoted; compare InvalidUri further
		/// down.
		/// </summary>
		public static CompileError InvalidUriProtocol(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidUriProtocol();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The retry count arrives as a string so the caller can show the rejected value exactly as
		/// it was entered.
		/// </summary>
		public static CompileError UriRetryMustBeGreaterThanOrEqualToZero(RuleRepositoryDefBase sourceDef, string retryCount)
		{
			// The retry count is handed on unchanged as the factory's only argument.
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UriRetryMustBeGreaterThanOrEqualToZero(retryCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The value in retryCount is forwarded as the factory's only argument, in the same way as
		/// the retry variant above.
		/// </summary>
		public static CompileError UriTimeoutMustBeGreaterThanOrEqualToZero(RuleRepositoryDefBase sourceDef, string retryCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UriTimeoutMustBeGreaterThanOrEqualToZero(retryCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the field mapping concerned is located through sourceDef only.
		/// </summary>
		public static CompileError InvalidServiceFieldMappingChildFieldsUnderFieldWithNoChildren(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidServiceFieldMappingChildFieldsUnderFieldWithNoChildren();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// parameterTypeName is quoted; the parameter's own name is not passed.
		/// </summary>
		public static CompileError UdfParameterTypeNotSupported(RuleRepositoryDefBase sourceDef, string parameterTypeName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UdfParameterTypeNotSupported(parameterTypeName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the return-type counterpart of UdfParameterTypeNotSupported.
		/// </summary>
		public static CompileError UdfReturnTypeNotSupported(RuleRepositoryDefBase sourceDef, string returnTypeName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UdfReturnTypeNotSupported(returnTypeName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments, so the failing function is not named.
		/// </summary>
		public static CompileError UnableToResolveValueRefreshFromStaticFunction(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveValueRefreshFromStaticFunction();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// refreshPath is the unresolved path text, passed unchanged.
		/// </summary>
		public static CompileError UnableToResolveValueRefreshPath(RuleRepositoryDefBase sourceDef, string refreshPath)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveValueRefreshPath(refreshPath);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail. It differs from UnableToResolveValueRefreshPath in what failed, not
		/// in what it carries.
		/// </summary>
		public static CompileError UnableToResolveValueRefreshPathToASchemaElement(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveValueRefreshPathToASchemaElement();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The offending refresh path is quoted; the parameter it was taken from is not.
		/// </summary>
		public static CompileError ValueRefreshPathsFromParameterOnlyAllowedOnEntityParameters(RuleRepositoryDefBase sourceDef, string refreshPath)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ValueRefreshPathsFromParameterOnlyAllowedOnEntityParameters(refreshPath);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This carries fullNameOfMethod rather than a path, because a blank path has nothing to
		/// show.
		/// </summary>
		public static CompileError ValueRefreshPathIsBlank(RuleRepositoryDefBase sourceDef, string fullNameOfMethod)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ValueRefreshPathIsBlank(fullNameOfMethod);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The expression is quoted unchanged as the single argument.
		/// </summary>
		public static CompileError ExpressionIsNotAValidAssignmentTarget(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ExpressionIsNotAValidAssignmentTarget(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the workflow concerned is identified by sourceDef alone.
		/// </summary>
		public static CompileError InlineXomlWorkflowsAreNoLongerSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InlineXomlWorkflowsAreNoLongerSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the collection is located only through sourceDef.
		/// </summary>
		public static CompileError CollectionIsNotAComplexOrEntityCollection(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CollectionIsNotAComplexOrEntityCollection();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// endpointPathName is the path text that did not point at an XML document.
		/// </summary>
		public static CompileError EndpointIsNotXmlDocumentPath(RuleRepositoryDefBase sourceDef, string endpointPathName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.EndpointIsNotXmlDocumentPath(endpointPathName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The inner exception arrives as a string, so only its text is kept; no exception object
		/// is stored in the record.
		/// </summary>
		public static CompileError FailedToLoadXsdFromUri(RuleRepositoryDefBase sourceDef, string uriString, string innerException)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FailedToLoadXsdFromUri(uriString, innerException);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This takes the maximum count as text, e.g. "2" for a function allowing at most two
		/// arguments.
		/// </summary>
		public static CompileError FunctionNameExpectsMaximumNumberOfArgs(RuleRepositoryDefBase sourceDef, string funcName, string argCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FunctionNameExpectsMaximumNumberOfArgs(funcName, argCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the minimum counterpart; argCount holds the lower bound as text.
		/// </summary>
		public static CompileError FunctionNameExpectsMinimumNumberOfArgs(RuleRepositoryDefBase sourceDef, string funcName, string argCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FunctionNameExpectsMinimumNumberOfArgs(funcName, argCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the exact-count counterpart; the same argCount string carries the single
		/// required count.
		/// </summary>
		public static CompileError FunctionNameExpectsNumberOfArgs(RuleRepositoryDefBase sourceDef, string funcName, string argCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FunctionNameExpectsNumberOfArgs(funcName, argCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// dataInfoType names the unhandled type as text.
		/// </summary>
		public static CompileError InternalErrorUnhandledDataInfoType(RuleRepositoryDefBase sourceDef, string dataInfoType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InternalErrorUnhandledDataInfoType(dataInfoType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the source that failed the check is not quoted.
		/// </summary>
		public static CompileError NewMemberSourceMustBeComplexOrEntity(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.NewMemberSourceMustBeComplexOrEntity();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail. The variant below also names the context involved.
		/// </summary>
		public static CompileError ParentContextIsNotAccessable(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ParentContextIsNotAccessable();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// context is the text describing where the parent was sought.
		/// </summary>
		public static CompileError ParentContextIsNotAccessableFromContext(RuleRepositoryDefBase sourceDef, string context)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ParentContextIsNotAccessableFromContext(context);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail. Compare UnableToResolveExpressionToACollection, which quotes the
		/// expression.
		/// </summary>
		public static CompileError TargetExpressionDidNotResolveToACollection(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetExpressionDidNotResolveToACollection();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// classification precedes schemaName, so the message can name the missing classification
		/// and the schema it was sought in.
		/// </summary>
		public static CompileError UnableToResolveClassification(RuleRepositoryDefBase sourceDef, string classification, string schemaName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveClassification(classification,
				schemaName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This accepts either target kind; the expression is quoted unchanged.
		/// </summary>
		public static CompileError UnableToResolveExpressionToValueListOrFieldWithAValueList(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToValueListOrFieldWithAValueList(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the element involved is located only through sourceDef.
		/// </summary>
		public static CompileError UnableToResolveSchemaAspectFromNonSchemaElement(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveSchemaAspectFromNonSchemaElement();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The type name is passed as text, like the other Unexpected...Type methods.
		/// </summary>
		public static CompileError UnexpectedDataElementType(RuleRepositoryDefBase sourceDef, string dataElementType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnexpectedDataElementType(dataElementType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// syntax is the unexpected syntax text, forwarded unchanged.
		/// </summary>
		public static CompileError UnexpectedExpressionSyntax(RuleRepositoryDefBase sourceDef, string syntax)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnexpectedExpressionSyntax(syntax);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the logic element counterpart of UnexpectedDataElementType.
		/// </summary>
		public static CompileError UnexpectedLogicElementType(RuleRepositoryDefBase sourceDef, string logicElementType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnexpectedLogicElementType(logicElementType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// providerType is quoted as given.
		/// </summary>
		public static CompileError UnknownDatabaseProviderType(RuleRepositoryDefBase sourceDef, string providerType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnknownDatabaseProviderType(providerType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the context at fault is whichever definition sourceDef
		/// identifies.
		/// </summary>
		public static CompileError UserAttributesAreNotAvailableInThisContext(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UserAttributesAreNotAvailableInThisContext();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail. The ruleset-parameter version further down has the same shape.
		/// </summary>
		public static CompileError VariablesCanOnlyBeAccessedByElementsInTheSameRuleset(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.VariablesCanOnlyBeAccessedByElementsInTheSameRuleset();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// endpointPathName is the path that was not found.
		/// </summary>
		public static CompileError XmlDocumentEndpointPathWasNotFound(RuleRepositoryDefBase sourceDef, string endpointPathName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.XmlDocumentEndpointPathWasNotFound(endpointPathName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The parameter is named errorMessage, so the local variable uses a different name to
		/// avoid clashing with it. The incoming text becomes an argument of the factory message,
		/// not the final message.
		/// </summary>
		public static CompileError DefinitionValidationFailed(RuleRepositoryDefBase sourceDef, string errorMessage)
		{
			BuildErrorMessage finalErrorMessage =
				AuthoringErrorMessages.Factory.DefinitionValidationFailed(errorMessage);
			// The factory-built message, not the incoming string, is handed on; the string only
			// becomes an argument inside it.
			return CreateCompileError(sourceDef, finalErrorMessage);
		}

		/// <summary>
		/// This has no arguments; the expression is not quoted.
		/// </summary>
		public static CompileError UnableToResolveExpressionToElementThatSupportsValidity(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToElementThatSupportsValidity();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// expression is the default value text that did not parse to a literal.
		/// </summary>
		public static CompileError DefaultValueDidNotParseToLiteralExpression(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DefaultValueDidNotParseToLiteralExpression(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the function call is located only through sourceDef.
		/// </summary>
		public static CompileError InvalidStartingContextInChildentityexistsFunction(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidStartingContextInChildentityexistsFunction();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// entityName is the entity at which the recursive use was detected.
		/// </summary>
		public static CompileError RecursiveUseOfChildentityexistsFunctionNotSupported(RuleRepositoryDefBase sourceDef, string entityName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.RecursiveUseOfChildentityexistsFunctionNotSupported(
					entityName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// lhsOperand is forwarded as text to the message for the missing left operand.
		/// </summary>
		public static CompileError OperatorNameExpectsLhsOperand(RuleRepositoryDefBase sourceDef, string lhsOperand)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.OperatorNameExpectsLhsOperand(lhsOperand);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the right-hand counterpart of OperatorNameExpectsLhsOperand.
		/// </summary>
		public static CompileError OperatorNameExpectsRhsOperand(RuleRepositoryDefBase sourceDef, string rhsOperand)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.OperatorNameExpectsRhsOperand(rhsOperand);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the single-operand form of the two methods above.
		/// </summary>
		public static CompileError UnaryOperatorNameExpectsOperand(RuleRepositoryDefBase sourceDef, string operand)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnaryOperatorNameExpectsOperand(operand);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Three details are forwarded in order: the name sought, the context it was sought in, and
		/// free-form additional text.
		/// </summary>
		public static CompileError UnableToResolveNameInContext(RuleRepositoryDefBase sourceDef, string fieldName, string contextName, string additionalData)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveNameInContext(fieldName, contextName,
				additionalData);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// fieldName precedes contextName, the same order as in the read-only counterpart further
		/// down.
		/// </summary>
		public static CompileError AuthorAssignmentOfCalculatedFieldsIsNotSupported(RuleRepositoryDefBase sourceDef, string fieldName, string contextName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAssignmentOfCalculatedFieldsIsNotSupported(
					fieldName, contextName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. The complex-collection variant below is a separate message.
		/// </summary>
		public static CompileError AuthorAssignmentOfCollectionsIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAssignmentOfCollectionsIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; it is kept apart from the plain collection case by its factory
		/// message.
		/// </summary>
		public static CompileError AuthorAssignmentOfComplexCollectionsIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAssignmentOfComplexCollectionsIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the field concerned is located through sourceDef.
		/// </summary>
		public static CompileError AuthorAssignmentOfComplexFieldsIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAssignmentOfComplexFieldsIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// dataTypeName is quoted as given.
		/// </summary>
		public static CompileError AuthorAssignmentOfInternalDatatypeIsNotSupported(RuleRepositoryDefBase sourceDef, string dataTypeName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAssignmentOfInternalDatatypeIsNotSupported(
					dataTypeName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail. The read-access counterpart is
		/// AuthorAccessToSystemFieldIsNotSupported.
		/// </summary>
		public static CompileError AuthorAssignmentOfSystemFieldsIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAssignmentOfSystemFieldsIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has the same shape as VariablesCanOnlyBeAccessedByElementsInTheSameRuleset above,
		/// with its own factory message.
		/// </summary>
		public static CompileError RulesetParametersCanOnlyBeAccessedByElementsInTheSameRuleset(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.RulesetParametersCanOnlyBeAccessedByElementsInTheSameRuleset();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the assignment form; AuthorAccessToLogicElementsIsNotSupported covers reading.
		/// </summary>
		public static CompileError AuthorAssignmentOfLogicElementsIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAssignmentOfLogicElementsIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the read-access counterpart of the assignment message above.
		/// </summary>
		public static CompileError AuthorAccessToLogicElementsIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAccessToLogicElementsIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the system field is not named.
		/// </summary>
		public static CompileError AuthorAccessToSystemFieldIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAccessToSystemFieldIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail, so neither the source type nor the target type appears in the
		/// message.
		/// </summary>
		public static CompileError CascadeSourceAndTargetAreNotCompatable(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CascadeSourceAndTargetAreNotCompatable();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the complex-field case below is a separate message.
		/// </summary>
		public static CompileError CascadingCollectionFieldIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CascadingCollectionFieldIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail and is located through sourceDef only.
		/// </summary>
		public static CompileError CascadingComplexFieldIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CascadingComplexFieldIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// udfName precedes argumentName, so the message names the function and then the argument
		/// at fault.
		/// </summary>
		public static CompileError UdfCannotHaveOutArg(RuleRepositoryDefBase sourceDef, string udfName, string argumentName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UdfCannotHaveOutArg(udfName, argumentName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// circularReferencePath is a single string, so the caller builds the chain of references
		/// as text beforehand.
		/// </summary>
		public static CompileError CircularReferenceInCalculation(RuleRepositoryDefBase sourceDef, string circularReferencePath)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CircularReferenceInCalculation(circularReferencePath);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetRuleSetName names the ruleset that failed the check.
		/// </summary>
		public static CompileError ActivationTargetRulesetMustBeAutoFire(RuleRepositoryDefBase sourceDef, string targetRuleSetName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ActivationTargetRulesetMustBeAutoFire(targetRuleSetName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the definition that failed to load is identified only through
		/// sourceDef.
		/// </summary>
		public static CompileError Error_Loading_Source_Definition(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.Error_Loading_Source_Definition();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the collection is not named.
		/// </summary>
		public static CompileError UnsupportedAssignmentOfPrimitiveCollectionFromSetValue(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedAssignmentOfPrimitiveCollectionFromSetValue();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// collectionActionType is the action as text, quoted unchanged.
		/// </summary>
		public static CompileError UnsupportedCollectionActionOnPrimitiveCollection(RuleRepositoryDefBase sourceDef, string collectionActionType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedCollectionActionOnPrimitiveCollection(
					collectionActionType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. The scalar and equality checks below carry the two types
		/// involved.
		/// </summary>
		public static CompileError UnsupportedCollectionComparisonOperation(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedCollectionComparisonOperation();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// leftType precedes rightType, matching the sides of the comparison.
		/// </summary>
		public static CompileError UnsupportedEqualityComparison(RuleRepositoryDefBase sourceDef, string leftType, string rightType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedEqualityComparison(leftType, rightType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the comparison at fault is located through sourceDef.
		/// </summary>
		public static CompileError UnsupportedEqualityComparisonActionOnPrimitiveCollection(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedEqualityComparisonActionOnPrimitiveCollection();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This takes the same leftType and rightType order as UnsupportedEqualityComparison and
		/// uses its own factory message.
		/// </summary>
		public static CompileError UnsupportedScalerComparison(RuleRepositoryDefBase sourceDef, string leftType, string rightType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedScalerComparison(leftType, rightType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// fireMode is passed before runMode, even though the method name lists run mode first.
		/// </summary>
		public static CompileError UnsupportedRulesetRunModeFireModeCombination(RuleRepositoryDefBase sourceDef, string fireMode, string runMode)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnsupportedRulesetRunModeFireModeCombination(fireMode,
				runMode);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the calculation's owner is identified by sourceDef.
		/// </summary>
		public static CompileError CalculationIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CalculationIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// entName precedes fldAuthoringElPath, so the entity context name comes before the
		/// conflicting field's path.
		/// </summary>
		public static CompileError CascadedEntityContextNameConflictsWithChildFieldname(RuleRepositoryDefBase sourceDef, string entName, string fldAuthoringElPath)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CascadedEntityContextNameConflictsWithChildFieldname(
					entName, fldAuthoringElPath);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// cascChildId is the guid as text; converting it to a string is left to the caller.
		/// </summary>
		public static CompileError CascadeChildGuidNotFound(RuleRepositoryDefBase sourceDef, string cascChildId)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CascadeChildGuidNotFound(cascChildId);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail. CategoryNameNotFoundInCategoryList covers a name that is present but
		/// unknown.
		/// </summary>
		public static CompileError CategoryNameIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CategoryNameIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the definition lacking a condition is located through sourceDef.
		/// </summary>
		public static CompileError ConditionIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ConditionIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// dataType is the rejected type text, forwarded unchanged.
		/// </summary>
		public static CompileError DatatypeIsRequiredAndMayNotBeType(RuleRepositoryDefBase sourceDef, string dataType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DatatypeIsRequiredAndMayNotBeType(dataType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The reason text is passed before the version name, matching the factory's parameter
		/// order.
		/// </summary>
		public static CompileError DetailsInvalidVersionName(RuleRepositoryDefBase sourceDef, string reasonMessage, string versionName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DetailsInvalidVersionName(reasonMessage, versionName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is yielded by the version-name check below once for each repeated name, not once
		/// for each repeated version.
		/// </summary>
		public static CompileError DuplicateVersionNameOn2OrMoreRuleversions(RuleRepositoryDefBase sourceDef, string versionName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DuplicateVersionNameOn2OrMoreRuleversions(versionName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// name is the clashing name shared with the entity.
		/// </summary>
		public static CompileError ElementNameSameAsEntityName(RuleRepositoryDefBase sourceDef, string name)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ElementNameSameAsEntityName(name);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// childFieldCount is already text, e.g. "3" for a field with three child fields.
		/// </summary>
		public static CompileError EntityTypeFieldMayNotHaveChildFields(RuleRepositoryDefBase sourceDef, string fieldName, string childFieldCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.EntityTypeFieldMayNotHaveChildFields(fieldName,
				childFieldCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This wraps inner text from elsewhere inside a factory message, unlike AdhocErrorMessage,
		/// which uses the unclassified code.
		/// </summary>
		public static CompileError LegacyErrorMessage(RuleRepositoryDefBase sourceDef, string innerMessage)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.LegacyErrorMessage(innerMessage);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail, because a missing name has nothing to quote.
		/// </summary>
		public static CompileError NameIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.NameIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// cat is the referenced category name that the master list lacks.
		/// </summary>
		public static CompileError ReferencedCategoryNotInMasterList(RuleRepositoryDefBase sourceDef, string cat)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ReferencedCategoryNotInMasterList(cat);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// authoringElementTypeName precedes contextMessage, and the context text is forwarded
		/// unchanged.
		/// </summary>
		public static CompileError RuleElementIsNotValidIxbeLixSetContext(RuleRepositoryDefBase sourceDef, string authoringElementTypeName, string contextMessage)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.RuleElementIsNotValidIxbeLixSetContext(authoringElementTypeName,
				contextMessage);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the folder counterpart of the context check above and carries only the type
		/// name.
		/// </summary>
		public static CompileError RuleElementIsNotValidIxbeLixSetFolder(RuleRepositoryDefBase sourceDef, string authoringElementTypeName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.RuleElementIsNotValidIxbeLixSetFolder(authoringElementTypeName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. It is one of several IsRequired methods that carry no detail.
		/// </summary>
		public static CompileError TargetCollectionPrototypeIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetCollectionPrototypeIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the definition that lacks a target is identified by sourceDef.
		/// </summary>
		public static CompileError TargetIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError ValueIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ValueIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the unconfigured endpoint is not named.
		/// </summary>
		public static CompileError WorkflowEndpointNameNotConfigured(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.WorkflowEndpointNameNotConfigured();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// classDisplayName is the repeated display name; where it repeats is not passed.
		/// </summary>
		public static CompileError ClassificationDisplayNameIsNotUnique(RuleRepositoryDefBase sourceDef, string classDisplayName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ClassificationDisplayNameIsNotUnique(classDisplayName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// context is caller-supplied text that places the classification lacking a display name.
		/// </summary>
		public static CompileError ClassificationDisplayNameIsRequired(RuleRepositoryDefBase sourceDef, string context)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ClassificationDisplayNameIsRequired(context);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// queryName is the only detail forwarded; the endpoint name that was sought is not passed
		/// separately.
		/// </summary>
		public static CompileError DatabaseEndpointNameNotFound(RuleRepositoryDefBase sourceDef, string queryName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DatabaseEndpointNameNotFound(queryName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// tableName names the table with no connection. The variant below also rules out a
		/// schema-only connection.
		/// </summary>
		public static CompileError DatabaseTableMustHaveADatabaseConnection(RuleRepositoryDefBase sourceDef, string tableName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DatabaseTableMustHaveADatabaseConnection(tableName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This takes the same single tableName argument as the plain connection check, with its
		/// own factory message.
		/// </summary>
		public static CompileError DatabaseTableMustHaveADatabaseConnectionWhichIsNotADatabaseSchema(RuleRepositoryDefBase sourceDef, string tableName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DatabaseTableMustHaveADatabaseConnectionWhichIsNotADatabaseSchema(tableName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. The matching ToCollectionIsRequired appears further down.
		/// </summary>
		public static CompileError FromCollectionIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FromCollectionIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the field-level counterpart of FromCollectionIsRequired.
		/// </summary>
		public static CompileError FromFieldIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FromFieldIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// columnCount is forwarded first and columnName second, in the order of this method's
		/// parameters.
		/// </summary>
		public static CompileError InlineTableColumnNameIsInvalid(RuleRepositoryDefBase sourceDef, string columnCount, string columnName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InlineTableColumnNameIsInvalid(columnCount, columnName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// exMessage is exception text supplied by the caller; no exception object is kept.
		/// </summary>
		public static CompileError InternalErrorValidatingRuleApplication(RuleRepositoryDefBase sourceDef, string exMessage)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InternalErrorValidatingRuleApplication(exMessage);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError MemberIndexIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.MemberIndexIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail, because a missing message has nothing to quote.
		/// </summary>
		public static CompileError MessageIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.MessageIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. MethodNameIsRequired below covers the name.
		/// </summary>
		public static CompileError MethodContextIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.MethodContextIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError MethodNameIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.MethodNameIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the operation's owner is located through sourceDef.
		/// </summary>
		public static CompileError OperationNameIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.OperationNameIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// parmName names the parameter whose expression is missing.
		/// </summary>
		public static CompileError ParameterExpressionIsRequired(RuleRepositoryDefBase sourceDef, string parmName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ParameterExpressionIsRequired(parmName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError QueryTextIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.QueryTextIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// valueListName identifies the value list with no source.
		/// </summary>
		public static CompileError QueryValueListSourceIsRequired(RuleRepositoryDefBase sourceDef, string valueListName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.QueryValueListSourceIsRequired(valueListName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This takes the same valueListName argument as the source check above, with its own
		/// factory message.
		/// </summary>
		public static CompileError QueryValueValueColumnNameIsRequired(RuleRepositoryDefBase sourceDef, string valueListName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.QueryValueValueColumnNameIsRequired(valueListName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. The effective-date counterpart follows.
		/// </summary>
		public static CompileError RuleAppVersionCreatedDateExpressionIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.RuleAppVersionCreatedDateExpressionIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail and is otherwise the same shape as the created-date check.
		/// </summary>
		public static CompileError RuleAppVersionEffectiveDateExpressionIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.RuleAppVersionEffectiveDateExpressionIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments, so the rejected count itself is not quoted.
		/// </summary>
		public static CompileError RunawayCycleCountMustBeGreaterThanZero(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.RunawayCycleCountMustBeGreaterThanZero();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the sort action is located through sourceDef.
		/// </summary>
		public static CompileError SortCollectionActionRequiresOneOrMoreSortFields(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SortCollectionActionRequiresOneOrMoreSortFields();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// commandType is the configured command type as text.
		/// </summary>
		public static CompileError SqlQueryCommandTypeMustBeExecuteWhenUsingOutputParms(RuleRepositoryDefBase sourceDef, string commandType)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryCommandTypeMustBeExecuteWhenUsingOutputParms(
					commandType);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// queryName names the query without a connection.
		/// </summary>
		public static CompileError SqlQueryMustHaveADatabaseConnection(RuleRepositoryDefBase sourceDef, string queryName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryMustHaveADatabaseConnection(queryName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the query counterpart of the table check that rules out a schema-only
		/// connection.
		/// </summary>
		public static CompileError SqlQueryMustHaveADatabaseConnectionWhichIsNotADatabaseSchema(RuleRepositoryDefBase sourceDef, string queryName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryMustHaveADatabaseConnectionWhichIsNotADatabaseSchema(queryName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// suggestedName is offered in place of the blank name.
		/// </summary>
		public static CompileError SqlQueryParameterNameIsBlankWithSuggest(RuleRepositoryDefBase sourceDef, string suggestedName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryParameterNameIsBlankWithSuggest(suggestedName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// name precedes suggest, so the message can show the rejected name and then the proposed
		/// one.
		/// </summary>
		public static CompileError SqlQueryParameterNameIsInvalidWithSuggest(RuleRepositoryDefBase sourceDef, string name, string suggest)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryParameterNameIsInvalidWithSuggest(name,
				suggest);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// parmName names the parameter whose type is invalid; the type itself is not passed.
		/// </summary>
		public static CompileError SqlQueryParameterTypeIsInvalid(RuleRepositoryDefBase sourceDef, string parmName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryParameterTypeIsInvalid(parmName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError TargetCollectionIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetCollectionIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError TargetFieldNameIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetFieldNameIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. TargetQueryNotFound below covers a name that is given but
		/// unknown.
		/// </summary>
		public static CompileError TargetQueryIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetQueryIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetQueryName is the name that was not found.
		/// </summary>
		public static CompileError TargetQueryNotFound(RuleRepositoryDefBase sourceDef, string targetQueryName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetQueryNotFound(targetQueryName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError TargetRulesetIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetRulesetIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetRuleset names the ruleset that failed the check.
		/// </summary>
		public static CompileError TargetRulesetMustHaveFiremodeExplicit(RuleRepositoryDefBase sourceDef, string targetRuleset)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetRulesetMustHaveFiremodeExplicit(targetRuleset);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The expected count precedes the provided count. A ruleset declaring 3 parameters but
		/// given 1 receives "3" then "1".
		/// </summary>
		public static CompileError TargetRulesetParameterCountMismatch(RuleRepositoryDefBase sourceDef, string targetName, string expectedParmCount, string providedParmCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetRulesetParameterCountMismatch(targetName,
				expectedParmCount, providedParmCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// sourceParm names the parameter whose expression is missing.
		/// </summary>
		public static CompileError TargetRulesetParameterExpressionIsRequired(RuleRepositoryDefBase sourceDef, string sourceParm)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetRulesetParameterExpressionIsRequired(sourceParm);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This takes the same sourceParm argument as the method above, for a parameter that was
		/// left out entirely.
		/// </summary>
		public static CompileError TargetRulesetRequiredParameterIsNotSpecified(RuleRepositoryDefBase sourceDef, string sourceParm)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetRulesetRequiredParameterIsNotSpecified(sourceParm);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. Compare UriTimeoutMustBeGreaterThanOrEqualToZero, which quotes
		/// the value and allows zero.
		/// </summary>
		public static CompileError TimeoutMustBeGreaterThanZero(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TimeoutMustBeGreaterThanZero();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail and mirrors FromCollectionIsRequired.
		/// </summary>
		public static CompileError ToCollectionIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ToCollectionIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments and mirrors FromFieldIsRequired.
		/// </summary>
		public static CompileError ToFieldIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ToFieldIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError WebServiceEndpointNameIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.WebServiceEndpointNameIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. XpathQueryNameNotFound below covers an unknown name.
		/// </summary>
		public static CompileError XpathQueryIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.XpathQueryIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// queryName is the name that was not found.
		/// </summary>
		public static CompileError XpathQueryNameNotFound(RuleRepositoryDefBase sourceDef, string queryName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.XpathQueryNameNotFound(queryName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has the same shape as TargetRulesetParameterCountMismatch: target name, then
		/// expected count, then provided count, all as strings.
		/// </summary>
		public static CompileError XpathQueryParameterCountMismatch(RuleRepositoryDefBase sourceDef, string targetName, string expectedParmCount, string providedParmCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.XpathQueryParameterCountMismatch(targetName,
				expectedParmCount, providedParmCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the XPath counterpart of SqlQueryParameterNameIsBlankWithSuggest.
		/// </summary>
		public static CompileError XpathQueryParameterNameIsBlankWithSuggest(RuleRepositoryDefBase sourceDef, string suggestedName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.XpathQueryParameterNameIsBlankWithSuggest(suggestedName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// name precedes suggest, as in the SQL variant.
		/// </summary>
		public static CompileError XpathQueryParameterNameIsInvalidWithSuggest(RuleRepositoryDefBase sourceDef, string name, string suggest)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.XpathQueryParameterNameIsInvalidWithSuggest(name,
				suggest);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetDefName is the name that the classification name must not match.
		/// </summary>
		public static CompileError ClassificationNameMustNotMatchTargetName(RuleRepositoryDefBase sourceDef, string targetDefName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ClassificationNameMustNotMatchTargetName(targetDefName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetDefName precedes classDefName in the forwarded arguments.
		/// </summary>
		public static CompileError ClassificationRuleExpressionIsRequired(RuleRepositoryDefBase sourceDef, string targetDefName, string classDefName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ClassificationRuleExpressionIsRequired(targetDefName,
				classDefName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// name identifies the XML document whose settings are null.
		/// </summary>
		public static CompileError XmlDocumentSettingsAreNull(RuleRepositoryDefBase sourceDef, string name)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.XmlDocumentSettingsAreNull(name);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError SqlQueryMustHaveAtLeastOneSelectField(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryMustHaveAtLeastOneSelectField();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail, so the query text is not quoted.
		/// </summary>
		public static CompileError SqlQueryNotMatchSelectFromPattern(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryNotMatchSelectFromPattern();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Three details are forwarded in order: class, method and parameter count, with the count
		/// as text.
		/// </summary>
		public static CompileError AmbiguousInlineMethodOverload(RuleRepositoryDefBase sourceDef, string className, string methodName, string parmCount)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AmbiguousInlineMethodOverload(className, methodName,
				parmCount);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError XpathQueryAssignmentTargetIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.XpathQueryAssignmentTargetIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail; the parameter is not named.
		/// </summary>
		public static CompileError SqlQueryParameterTypeReturnvalueIsNotSupported(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryParameterTypeReturnvalueIsNotSupported();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the linking action is located through sourceDef.
		/// </summary>
		public static CompileError CannotAssignMemberValuesWhenLinkingExistingEntity(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CannotAssignMemberValuesWhenLinkingExistingEntity();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Only nameLength is forwarded; the name itself is not among the message arguments.
		/// </summary>
		public static CompileError NameIsTooLong(RuleRepositoryDefBase sourceDef, string nameLength)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.NameIsTooLong(nameLength);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail. The entity-name counterpart follows.
		/// </summary>
		public static CompileError UnableToResolveToElementSupportingEntityIdAttribute(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveToElementSupportingEntityIdAttribute();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments and the same shape as the entity-id check above.
		/// </summary>
		public static CompileError UnableToResolveToElementSupportingEntityNameAttribute(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveToElementSupportingEntityNameAttribute();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// Four strings are forwarded in order: datatype, action name, actual datatype and type,
		/// matching the parameter order.
		/// </summary>
		public static CompileError ExecuteWebServiceMappingDatatypeInvalid(RuleRepositoryDefBase sourceDef, string datatype, string actionname, string actualdatatype, string type)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ExecuteWebServiceMappingDatatypeInvalid(datatype,
				actionname, actualdatatype, type);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// operationname, actionname and webservicename are forwarded in that order.
		/// </summary>
		public static CompileError ExecuteWebServiceOperationNameInvalid(RuleRepositoryDefBase sourceDef, string operationname, string actionname, string webservicename)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ExecuteWebServiceOperationNameInvalid(operationname,
				actionname, webservicename);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// lastDateTime arrives as text, so the date format shown is whatever the caller produced.
		/// </summary>
		public static CompileError EndpointNotSynchronizedToSchemaSinceLastImport(RuleRepositoryDefBase sourceDef, string endpointTypeName, string endpointPathName, string lastDateTime)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.EndpointNotSynchronizedToSchemaSinceLastImport(endpointTypeName,
				endpointPathName, lastDateTime);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the wider form of UnableToResolveExpressionToXmlDocument and also allows an XML
		/// string.
		/// </summary>
		public static CompileError UnableToResolveExpressionToXmlDocumentOrXmlString(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToXmlDocumentOrXmlString(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError ConstructNotSupportedAsRootAutoSequentialMember(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ConstructNotSupportedAsRootAutoSequentialMember();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError OuterContextIsNotAvailable(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.OuterContextIsNotAvailable();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetName precedes sourceName. The three methods below use the same order.
		/// </summary>
		public static CompileError WebServiceFieldMappingTargetIsCollection(RuleRepositoryDefBase sourceDef, string targetName, string sourceName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.WebServiceFieldMappingTargetIsCollection(targetName,
				sourceName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the entity case, in the same target-then-source order.
		/// </summary>
		public static CompileError WebServiceFieldMappingTargetIsEntity(RuleRepositoryDefBase sourceDef, string targetName, string sourceName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.WebServiceFieldMappingTargetIsEntity(targetName,
				sourceName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the negative collection case, in the same argument order.
		/// </summary>
		public static CompileError WebServiceFieldMappingTargetNotCollection(RuleRepositoryDefBase sourceDef, string targetName, string sourceName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.WebServiceFieldMappingTargetNotCollection(targetName,
				sourceName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the negative entity case, in the same argument order.
		/// </summary>
		public static CompileError WebServiceFieldMappingTargetNotEntity(RuleRepositoryDefBase sourceDef, string targetName, string sourceName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.WebServiceFieldMappingTargetNotEntity(targetName,
				sourceName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// targetRulesetName names the ruleset at which the circular execution was detected.
		/// </summary>
		public static CompileError CircularEntityExplicitRulesetExecute(RuleRepositoryDefBase sourceDef, string targetRulesetName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CircularEntityExplicitRulesetExecute(targetRulesetName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError InvalidAssemblyboundPrimitiveFieldDefaultValueUsage(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidAssemblyboundPrimitiveFieldDefaultValueUsage();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// methodName, noOfOverloads and signature are forwarded in that order, with the overload
		/// count as text.
		/// </summary>
		public static CompileError MethodOverloadedDatatypesRequired(RuleRepositoryDefBase sourceDef, string methodName, string noOfOverloads, string signature)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.MethodOverloadedDatatypesRequired(methodName, noOfOverloads,
				signature);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// schemaName names the schema that was rejected.
		/// </summary>
		public static CompileError DatasetXsdSchemaNotSupported(RuleRepositoryDefBase sourceDef, string schemaName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DatasetXsdSchemaNotSupported(schemaName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// templateName is the template found to be recursive.
		/// </summary>
		public static CompileError InvalidRecursiveVocabularyExpressionTemplate(RuleRepositoryDefBase sourceDef, string templateName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidRecursiveVocabularyExpressionTemplate(templateName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// memberField names the member field left blank.
		/// </summary>
		public static CompileError BlankMemberFieldAssignment(RuleRepositoryDefBase sourceDef, string memberField)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.BlankMemberFieldAssignment(memberField);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// className names the class carrying both markings.
		/// </summary>
		public static CompileError ClassMayNotBeMarkedAsBothEntityAndFunctionLibrary(RuleRepositoryDefBase sourceDef, string className)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ClassMayNotBeMarkedAsBothEntityAndFunctionLibrary(
					className);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This takes the same memberField argument as BlankMemberFieldAssignment, for a field
		/// assigned more than once.
		/// </summary>
		public static CompileError DuplicateMemberFieldAssignment(RuleRepositoryDefBase sourceDef, string memberField)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DuplicateMemberFieldAssignment(memberField);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the boolean case of the resolve family.
		/// </summary>
		public static CompileError UnableToResolveExpressionToABooleanValue(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToABooleanValue(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError DomainIsRequiredForNtlmOrKerberosAuthentication(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DomainIsRequiredForNtlmOrKerberosAuthentication();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the REST service case of the resolve family.
		/// </summary>
		public static CompileError UnableToResolveExpressionToRestService(RuleRepositoryDefBase sourceDef, string expression)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToRestService(expression);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail, so the rejected retry count is not quoted; compare
		/// UriRetryMustBeGreaterThanOrEqualToZero.
		/// </summary>
		public static CompileError InvalidNumberOfRetriesSpecified(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidNumberOfRetriesSpecified();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments and does not quote the value.
		/// </summary>
		public static CompileError InvalidTimeoutValueSpecified(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidTimeoutValueSpecified();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail, so the malformed text is not quoted.
		/// </summary>
		public static CompileError HttpStatusCodesInvalidFormat(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.HttpStatusCodesInvalidFormat();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; compare InvalidUriProtocol above.
		/// </summary>
		public static CompileError InvalidUri(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.InvalidUri();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// charctersToEnclose is forwarded first, then parameterName and parameterValue, in the
		/// order of this method's parameters.
		/// </summary>
		public static CompileError SqlQueryParameterValueIsInvalid(RuleRepositoryDefBase sourceDef, string charctersToEnclose, string parameterName, string parameterValue)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SqlQueryParameterValueIsInvalid(charctersToEnclose,
				parameterName, parameterValue);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments. The JSON counterpart appears further down.
		/// </summary>
		public static CompileError CannotRenderXmlFromNonEntityContext(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CannotRenderXmlFromNonEntityContext();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError CannotRenderXmlFromNonTempCalculation(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CannotRenderXmlFromNonTempCalculation();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// fieldName names the field that is not an entity.
		/// </summary>
		public static CompileError CannotRenderXmlOfNonEntity(RuleRepositoryDefBase sourceDef, string fieldName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CannotRenderXmlOfNonEntity(fieldName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is a separate message from InvalidCacheDuration above, and it also takes no
		/// argument.
		/// </summary>
		public static CompileError CacheDurationIsInvalid(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CacheDurationIsInvalid();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError SourceExpressionIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SourceExpressionIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// dataTypeName is the type the source had to resolve to.
		/// </summary>
		public static CompileError SourceMustResolveToDataType(RuleRepositoryDefBase sourceDef, string dataTypeName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.SourceMustResolveToDataType(dataTypeName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError TargetExpressionIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.TargetExpressionIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the JSON counterpart of CannotRenderXmlFromNonEntityContext.
		/// </summary>
		public static CompileError CannotRenderJsonFromNonEntityContext(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CannotRenderJsonFromNonEntityContext();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the JSON counterpart of CannotRenderXmlFromNonTempCalculation.
		/// </summary>
		public static CompileError CannotRenderJsonFromNonTempCalculation(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CannotRenderJsonFromNonTempCalculation();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the JSON counterpart of CannotRenderXmlOfNonEntity and carries the field name.
		/// </summary>
		public static CompileError CannotRenderJsonOfNonEntity(RuleRepositoryDefBase sourceDef, string fieldName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CannotRenderJsonOfNonEntity(fieldName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// fieldName precedes contextName, matching the calculated-field variant above.
		/// </summary>
		public static CompileError AuthorAssignmentOfReadOnlyFieldsIsNotSupported(RuleRepositoryDefBase sourceDef, string fieldName, string contextName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.AuthorAssignmentOfReadOnlyFieldsIsNotSupported(
					fieldName, contextName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments, so the expression used is not quoted.
		/// </summary>
		public static CompileError JavaScriptFunctionNameMustBeALiteralString(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.JavaScriptFunctionNameMustBeALiteralString();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// platformName is the only detail; the cascade is located through sourceDef.
		/// </summary>
		public static CompileError PlatformNotSupportedCascade(RuleRepositoryDefBase sourceDef, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedCascade(platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the classification case; only the platform is named.
		/// </summary>
		public static CompileError PlatformNotSupportedClassification(RuleRepositoryDefBase sourceDef, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedClassification(platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the constraint case, with the same single platformName argument.
		/// </summary>
		public static CompileError PlatformNotSupportedConstraint(RuleRepositoryDefBase sourceDef, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedConstraint(platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// ruleSetName precedes platformName, as in the other two-argument PlatformNotSupported
		/// methods.
		/// </summary>
		public static CompileError PlatFormNotSupportedContextRuleSet(RuleRepositoryDefBase sourceDef, string ruleSetName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatFormNotSupportedContextRuleSet(ruleSetName,
				platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// dataElementName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedDataElement(RuleRepositoryDefBase sourceDef, string dataElementName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedDataElement(dataElementName,
				platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// endPointName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedEndPoint(RuleRepositoryDefBase sourceDef, string endPointName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedEndPoint(endPointName, platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// ruleElementName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedRuleElement(RuleRepositoryDefBase sourceDef, string ruleElementName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedRuleElement(ruleElementName,
				platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This takes the same ruleset-then-platform order as the context variant, with its own
		/// factory message.
		/// </summary>
		public static CompileError PlatformNotSupportedRuleSetMode(RuleRepositoryDefBase sourceDef, string ruleSetName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedRuleSetMode(ruleSetName, platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// sqlQueryName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedSqlQuery(RuleRepositoryDefBase sourceDef, string sqlQueryName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedSqlQuery(sqlQueryName, platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// tableName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedTable(RuleRepositoryDefBase sourceDef, string tableName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedTable(tableName, platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// udfLibraryName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedUdf(RuleRepositoryDefBase sourceDef, string udfLibraryName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedUdf(udfLibraryName, platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is a separate message from PlatFormNotSupportedContextRuleSet, although both take a
		/// ruleset name and then a platform.
		/// </summary>
		public static CompileError PlatformNotSupportedRuleSetContext(RuleRepositoryDefBase sourceDef, string ruleSetName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedRuleSetContext(ruleSetName,
				platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// valueListName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedQueryValueList(RuleRepositoryDefBase sourceDef, string valueListName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedQueryValueList(valueListName,
				platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// mapDataName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedMapData(RuleRepositoryDefBase sourceDef, string mapDataName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedMapData(mapDataName, platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// operationName is the REST operation that could not be resolved.
		/// </summary>
		public static CompileError UnableToResolveExpressionToRestOperation(RuleRepositoryDefBase sourceDef, string operationName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnableToResolveExpressionToRestOperation(operationName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// syntaxFunctionName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedSyntaxFunction(RuleRepositoryDefBase sourceDef, string syntaxFunctionName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedSyntaxFunction(syntaxFunctionName,
				platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// rowIndex is text, so whether it counts from 0 or 1 is decided by the caller.
		/// </summary>
		public static CompileError RESTHeaderNameIsRequired(RuleRepositoryDefBase sourceDef, string rowIndex)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.RESTHeaderNameIsRequired(rowIndex);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The row number is a display string, so whether it starts at 0 or 1 is decided by the
		/// caller.
		/// </summary>
		public static CompileError DecisionTableCellNullAllowNullsFalse(RuleRepositoryDefBase sourceDef, string columnName, string rowNumber)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DecisionTableCellNullAllowNullsFalse(columnName,
				rowNumber);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// defName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedDeepCopy(RuleRepositoryDefBase sourceDef, string defName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedDeepCopy(defName, platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// fieldPath precedes message, and the message text is embedded as an argument, not used as
		/// the final text.
		/// </summary>
		public static CompileError FieldConstraintInvalid(RuleRepositoryDefBase sourceDef, string fieldPath, string message)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.FieldConstraintInvalid(fieldPath, message);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// fieldName precedes platformName.
		/// </summary>
		public static CompileError PlatformNotSupportedDefaultValueXml(RuleRepositoryDefBase sourceDef, string fieldName, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedDefaultValueXml(fieldName, platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// entityName is where the circular reference was detected.
		/// </summary>
		public static CompileError DeepCopyCircularReference(RuleRepositoryDefBase sourceDef, string entityName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DeepCopyCircularReference(entityName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments; the repeated schema definitions are not listed.
		/// </summary>
		public static CompileError MoreThanOneSalesforceSchemaDef(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.MoreThanOneSalesforceSchemaDef();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// copyMode is the rejected mode as text.
		/// </summary>
		public static CompileError CopyModeInvalid(RuleRepositoryDefBase sourceDef, string copyMode)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.CopyModeInvalid(copyMode);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError ForEachExistingIteratorVariableIsRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ForEachExistingIteratorVariableIsRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// iteratorVariable names the variable that resolved to a collection.
		/// </summary>
		public static CompileError ForEachIteratorVariableCannotBeACollection(RuleRepositoryDefBase sourceDef, string iteratorVariable)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ForEachIteratorVariableCannotBeACollection(iteratorVariable);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This takes the same iteratorVariable argument as its neighbours, with its own factory
		/// message.
		/// </summary>
		public static CompileError ForEachExistingIteratorVariableMustBeEntityDataType(RuleRepositoryDefBase sourceDef, string iteratorVariable)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ForEachExistingIteratorVariableMustBeEntityDataType(iteratorVariable);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The variable is named, but neither of the two entity types being compared is passed.
		/// </summary>
		public static CompileError ForEachIteratorVariableMustBeSameEntityDataTypeAsCollection(RuleRepositoryDefBase sourceDef, string iteratorVariable)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ForEachIteratorVariableMustBeSameEntityDataTypeAsCollection(iteratorVariable);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// iteratorVariable names the variable the filter referred to.
		/// </summary>
		public static CompileError ForEachIteratorVariableCannotBeReferencedByFilter(RuleRepositoryDefBase sourceDef, string iteratorVariable)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ForEachIteratorVariableCannotBeReferencedByFilter(iteratorVariable);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError ForEachDeclaredVariableNameRequired(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.ForEachDeclaredVariableNameRequired();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// platformName is the only detail.
		/// </summary>
		public static CompileError PlatformNotSupportedExecuteWebServiceAction(RuleRepositoryDefBase sourceDef, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedExecuteWebServiceAction(platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the workflow counterpart of the web service platform check above.
		/// </summary>
		public static CompileError PlatformNotSupportedExecuteWorkflowAction(RuleRepositoryDefBase sourceDef, string platformName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.PlatformNotSupportedExecuteWorkflowAction(platformName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError DecisionsDoNotSupportPrimitiveCollections(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DecisionsDoNotSupportPrimitiveCollections();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// ruleSetName names the ruleset that was not explicit.
		/// </summary>
		public static CompileError DecisionsOnlySupportExplictRulesets(RuleRepositoryDefBase sourceDef, string ruleSetName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DecisionsOnlySupportExplictRulesets(ruleSetName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// decisionFieldName names the field whose type is None.
		/// </summary>
		public static CompileError DecisionFieldTypeNoneIsNotSupported(RuleRepositoryDefBase sourceDef, string decisionFieldName)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DecisionFieldTypeNoneIsNotSupported(decisionFieldName);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no detail.
		/// </summary>
		public static CompileError DecisionsDoNotSupportComplexCollections(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DecisionsDoNotSupportComplexCollections();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This has no arguments.
		/// </summary>
		public static CompileError DecisionsDoNotSupportComplexFields(RuleRepositoryDefBase sourceDef)
		{
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.DecisionsDoNotSupportComplexFields();
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// This is the route for free-form text that has no dedicated factory message. All such
		/// errors carry the unclassified error code, so callers cannot tell them apart by code.
		/// </summary>
		public static CompileError AdhocErrorMessage(RuleRepositoryDefBase sourceDef, string message)
		{
			// The caller's text becomes the argument of UnclassifiedError, so the record takes its
			// code from that factory message.
			BuildErrorMessage errorMessage =
				AuthoringErrorMessages.Factory.UnclassifiedError(message);
			return CreateCompileError(sourceDef, errorMessage);
		}

		/// <summary>
		/// The text is built here rather than taken from the message factory, so it is not
		/// localized and shares the unclassified error code. A null assemblyName is concatenated as
		/// an empty string, which leaves empty quotes in the message.
		/// </summary>
		public static CompileError EndPointAssemblyAccessRestricted(RuleRepositoryDefBase sourceDef, string assemblyName)
		{
			// The sentence is fixed English with the assembly name spliced in; an empty name
			// leaves empty quotes in the text.
			var errorMessage = "Assembly '" + assemblyName + "' is not in the list of assemblies permitted for endpoint use in this environment.";
			// The finished sentence goes through AdhocErrorMessage, where it becomes an argument
			// of UnclassifiedError rather than the message itself.
			return AdhocErrorMessage(sourceDef, errorMessage);
		}

		/// <summary>
		/// This fixed text is sent through the unclassified path for the same reason as the
		/// assembly-restriction error above.
		/// </summary>
		public static CompileError EndPointAssemblyNameRequired(RuleRepositoryDefBase sourceDef)
		{
			// No value is spliced in, so every call produces identical text.
			var errorMessage = "Endpoint assembly name is required when endpoint-assembly access is restricted in this environment.";
			return AdhocErrorMessage(sourceDef, errorMessage);
		}

		/// <summary>
		/// A null className is concatenated as an empty string. The error code is the unclassified
		/// one.
		/// </summary>
		public static CompileError EndPointClassAssemblyNameRequired(RuleRepositoryDefBase sourceDef, string className)
		{
			// The class name is embedded between quotes; an empty string shows as '' in the
			// message.
			var errorMessage = "Assembly name is required for included schema endpoint class '" + className + "' when endpoint-assembly access is restricted in this environment.";
			// Routing through AdhocErrorMessage gives this the same unclassified code as the other
			// two endpoint-assembly errors above.
			return AdhocErrorMessage(sourceDef, errorMessage);
		}

		/// <summary>
		/// Yields at most one duplicate error per version name, however often that name repeats,
		/// and also yields one invalid-name error for every version whose name fails validation,
		/// repeats included. Example: names "A", "A", "A" give one duplicate error, raised on the
		/// second "A". Names "A", "B" give no duplicate error. The method is an iterator, so
		/// nothing is checked until the result is enumerated. Enumerating it again starts over with
		/// an empty dictionary and yields the same errors again.
		/// </summary>
		internal static IEnumerable<CompileError> RFR_GetVersionValidationErrors(RuleRepositoryDefBase defErrorOwner, IEnumerable<RuleVersion> versions)
		{
			// Maps each version name seen so far to "false" until its duplicate has been reported,
			// then to "true". The strings are read back through Convert.ToBoolean, so only values
			// it can parse may be stored here. Keys use the dictionary's default ordinal
			// comparison, so names that differ only in case count as distinct. A null version name
			// throws on the lookup.
			Dictionary<string, string> exists = new Dictionary<string, string>();
			// versions is enumerated only when the result is enumerated. A null versions throws at
			// that point, not when the method is called.
			foreach(RuleVersion ver in versions)
			{
				// Receives the stored "false" or "true" when the name has been seen before;
				// otherwise it is left at its default and not read.
				string exFound;
				// On a name's first sighting, record it as seen but not yet reported. Nothing is
				// yielded for that first occurrence.
				if(!exists.TryGetValue(ver.Name, out exFound))
					exists.Add(ver.Name, "false");
				else if(!Convert.ToBoolean(exFound))
				{
					// Report only the second occurrence. The flag is then set to "true", so a
					// third or later occurrence falls through without another duplicate error.
					yield return DuplicateVersionNameOn2OrMoreRuleversions(defErrorOwner, ver.Name);
					// The indexer overwrites the existing entry; Add would throw here, because the
					// key is already present.
					exists[ver.Name] = "true";
				}

				// This check runs for every version, even ones just flagged as duplicates, so one
				// version can yield both errors. A null result means the name passed; any other
				// value is used as the reason text.
				String failReason = RuleAppValidation.ValidateName(ver.Name, true);
				// The name check runs after the duplicate check. For a repeated name that also
				// fails validation, the duplicate error comes out first.
				if(failReason != null)
					yield return DetailsInvalidVersionName(defErrorOwner, failReason, ver.Name);
			}
		}

		/// <summary>
		/// sourceDef must not be null. If the path getter throws, the fallback reads sourceDef.Name
		/// outside the try block, and the initializer reads Guid and AuthoringElementTypeName. The
		/// error code and the text both come from the same message object, so they always match.
		/// </summary>
		public static CompileError CreateCompileError(RuleRepositoryDefBase sourceDef, BuildErrorMessage errorMessage)
		{
			// The path is read first, through the guarded helper, so a definition whose path
			// cannot be computed still produces an error record instead of throwing while
			// reporting an error.
			string authoringElementPath = GetAuthoringElementPathSafe(sourceDef);
			// The message is stored as rendered text through ToString. The record keeps no link to
			// the BuildErrorMessage object.
			return new CompileError()
			{
				SourceDefGuid = sourceDef.Guid,
				AuthoringElementTypeName = sourceDef.AuthoringElementTypeName,
				AuthoringErrorCode = errorMessage.AuthoringErrorCode,
				Message = errorMessage.ToString(),
				SourceDefPath = authoringElementPath
			};
		}

		/// <summary>
		/// Use this overload when only a guid is available. AuthoringElementTypeName and
		/// SourceDefPath are not set here, so they keep whatever defaults CompileError gives them.
		/// Consumers must therefore cope with a missing path and type.
		/// </summary>
		public static CompileError CreateCompileError(Guid sourceDefGuid, BuildErrorMessage errorMessage)
		{
			// No path lookup happens here, so this overload cannot throw while reading a path.
			// errorMessage must still be non-null, because its code and text are read.
			return new CompileError()
			{
				SourceDefGuid = sourceDefGuid,
				AuthoringErrorCode = errorMessage.AuthoringErrorCode,
				Message = errorMessage.ToString(),
			};
		}

		/// <summary>
		/// Returns the element path, or the definition's Name if reading the path throws any
		/// exception. Callers therefore always get some location label. It may be a bare name
		/// instead of a full path, and no exception reaches the caller.
		/// </summary>
		private static string GetAuthoringElementPathSafe(RuleRepositoryDefBase sourceDef)
		{
			// The try covers only the path read, so a failure there is absorbed, while the later
			// reads in CreateCompileError are not guarded.
			try
			{
				// This property read is the step that may throw. The catch below takes any
				// exception type, whether or not it comes from path computation.
				return sourceDef.AuthoringElementPath;
			}
			catch(Exception)
			{
				// This fallback is outside the try block, so an exception thrown by Name itself
				// still propagates.
				return sourceDef.Name;
			}
		}
	}
}
