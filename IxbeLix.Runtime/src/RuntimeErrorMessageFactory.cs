/*
 * Builds RuntimeErrorMessage values: each static method pairs one RuntimeErrorCode member with the
 * template stored under the same-spelled key in one of three resource classes, then hands the
 * code, the template and any string arguments to RuntimeErrorMessage.Create. Script-parser
 * templates come from ScriptErrorMessageTemplates, engine execution templates from
 * EngineExceptionTemplates, and host, SDK and state templates from IntegrationExceptionTemplates.
 * The class keeps no state, so its methods can be called in any order, and each call does a fresh
 * ResourceManager lookup under the current UI culture. Every parameter is a string, so callers
 * turn numbers, type names and paths into text before calling.
 */
namespace IxbeLix.Runtime
{
	using System;
	using System.ServiceModel;
	using System.Xml.Serialization;

	using IxbeLix.Runtime.Exceptions;
	using IxbeLix.Repository;

/// <summary>
/// The class declares no fields and its methods read no instance data, so nothing here needs an
/// instance. Adding an error takes three matching pieces: the enum member, a resource entry under
/// the same key, and a method here that joins them.
/// </summary>
internal class RuntimeErrorMessageFactory{
/// <summary>
/// Opens the script-parser group, which runs down to StatmentBodyofFinallyBlockIsInvalid and draws
/// every template from ScriptErrorMessageTemplates. It takes no arguments, so Create gets only the
/// code and the template.
/// </summary>
public static RuntimeErrorMessage AssignmentLeftHandSideIsInvalid()
{
			// ResourceManager.GetString returns null when no entry has this name, so a key that
			// differs from the resource file reaches Create as a null template instead of failing
			// at this line.
			return RuntimeErrorMessage.Create(RuntimeErrorCode.AssignmentLeftHandSideIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("AssignmentLeftHandSideIsInvalid"));
}

/// <summary>
/// Mirrors the left-hand method just above. It uses the same resource class and no arguments, with
/// its own code and key.
/// </summary>
public static RuntimeErrorMessage AssignmentRightHandSideIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.AssignmentRightHandSideIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("AssignmentRightHandSideIsInvalid"));
}

/// <summary>
/// Reports a compilation failure through the code alone. The method adds no detail of its own to
/// the template.
/// </summary>
public static RuntimeErrorMessage ErrorOccurredDuringScriptCompilation()
{
			// The key string is written out literally rather than taken from the enum name, so
			// renaming the enum member does not rename the key.
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorOccurredDuringScriptCompilation, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ErrorOccurredDuringScriptCompilation"));
}

/// <summary>
/// Execution counterpart of the compilation method above. The shape is the same and it takes no
/// arguments.
/// </summary>
public static RuntimeErrorMessage ErrorOccurredDuringScriptExecution()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorOccurredDuringScriptExecution, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ErrorOccurredDuringScriptExecution"));
}

/// <summary>
/// Parameterless script-parser message. The caller has no way to add which argument was at fault.
/// </summary>
public static RuntimeErrorMessage ExpressionArgumentSyntaxIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionArgumentSyntaxIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionArgumentSyntaxIsInvalid"));
}

/// <summary>
/// One of the few script-parser methods with a parameter. arg0 goes to Create unchanged as the only
/// value after the template.
/// </summary>
public static RuntimeErrorMessage ExpressionCannotUseReservedKeywordAsFunctionName(System.String arg0)
{
			// Create receives the value as the trailing argument, after the code and the template,
			// in the same position the engine and integration methods use for their first value.
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotUseReservedKeywordAsFunctionName, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionCannotUseReservedKeywordAsFunctionName"), arg0);
}

/// <summary>
/// Identifier form of the reserved-keyword message above. Its single arg0 is passed straight
/// through in the same way.
/// </summary>
public static RuntimeErrorMessage ExpressionCannotUseReservedKeywordAsIdentifier(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotUseReservedKeywordAsIdentifier, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionCannotUseReservedKeywordAsIdentifier"), arg0);
}

/// <summary>
/// No-argument message, looked up from the script templates like its neighbours.
/// </summary>
public static RuntimeErrorMessage ExpressionComplexSyntaxIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionComplexSyntaxIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionComplexSyntaxIsInvalid"));
}

/// <summary>
/// The code and key both carry the full rule text, so any search for this rule should match the
/// whole identifier.
/// </summary>
public static RuntimeErrorMessage ExpressionConditionalBranchesMustEitherBothReturnAValueOrNot()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionConditionalBranchesMustEitherBothReturnAValueOrNot, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionConditionalBranchesMustEitherBothReturnAValueOrNot"));
}

/// <summary>
/// False-branch member of a pair with ExpressionTrueBranchIsInvalid further down. Each has its own
/// code so callers can tell the branches apart.
/// </summary>
public static RuntimeErrorMessage ExpressionFalseBranchIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionFalseBranchIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionFalseBranchIsInvalid"));
}

/// <summary>
/// Parameterless, with a key that is distinct from ExpressionArgumentSyntaxIsInvalid even though
/// the names overlap.
/// </summary>
public static RuntimeErrorMessage ExpressionFunctionArgumentSyntaxIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionFunctionArgumentSyntaxIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionFunctionArgumentSyntaxIsInvalid"));
}

/// <summary>
/// Body-syntax message for script functions. Nothing beyond the code and template is supplied.
/// </summary>
public static RuntimeErrorMessage ExpressionFunctionBodySyntaxIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionFunctionBodySyntaxIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionFunctionBodySyntaxIsInvalid"));
}

/// <summary>
/// Identifier-syntax message. Compare ExpressionCannotUseReservedKeywordAsIdentifier, which takes
/// the name as arg0; this one takes nothing.
/// </summary>
public static RuntimeErrorMessage ExpressionIdentifierSyntaxIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionIdentifierSyntaxIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionIdentifierSyntaxIsInvalid"));
}

/// <summary>
/// Left-hand expression message, separate from AssignmentLeftHandSideIsInvalid, with its own code.
/// </summary>
public static RuntimeErrorMessage ExpressionLeftHandSideIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionLeftHandSideIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionLeftHandSideIsInvalid"));
}

/// <summary>
/// Operand message with no arguments. The template text alone describes the problem.
/// </summary>
public static RuntimeErrorMessage ExpressionOperandIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionOperandIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionOperandIsInvalid"));
}

/// <summary>
/// Property-name syntax message. It is parameterless and comes from the script templates.
/// </summary>
public static RuntimeErrorMessage ExpressionPropertyNameSyntaxIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionPropertyNameSyntaxIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionPropertyNameSyntaxIsInvalid"));
}

/// <summary>
/// Right-hand partner of ExpressionLeftHandSideIsInvalid.
/// </summary>
public static RuntimeErrorMessage ExpressionRightHandSideIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionRightHandSideIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionRightHandSideIsInvalid"));
}

/// <summary>
/// Index message with no value passed. Compare CollectionMemberIndexIsLessThanOne, which forwards
/// the bad index.
/// </summary>
public static RuntimeErrorMessage ExpressionSpecifiedIndexIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionSpecifiedIndexIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionSpecifiedIndexIsInvalid"));
}

/// <summary>
/// Target-specifier syntax message. It is parameterless, like most of this group.
/// </summary>
public static RuntimeErrorMessage ExpressionTargetSpecifierSyntaxIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionTargetSpecifierSyntaxIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionTargetSpecifierSyntaxIsInvalid"));
}

/// <summary>
/// True-branch half of the pair begun by ExpressionFalseBranchIsInvalid.
/// </summary>
public static RuntimeErrorMessage ExpressionTrueBranchIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionTrueBranchIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ExpressionTrueBranchIsInvalid"));
}

/// <summary>
/// Forwards arg0 as the only value. Its engine twin ErrorTagWithErrorMessage uses a different code
/// and resource class.
/// </summary>
public static RuntimeErrorMessage ParseErrorTagWithErrorMessage(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ParseErrorTagWithErrorMessage, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ParseErrorTagWithErrorMessage"), arg0);
}

/// <summary>
/// The key spells the whole condition out. The resource entry must carry exactly this name,
/// including the capital letters.
/// </summary>
public static RuntimeErrorMessage ParserInputXMLIsNotARecognizableXScriptProgram()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ParserInputXMLIsNotARecognizableXScriptProgram, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ParserInputXMLIsNotARecognizableXScriptProgram"));
}

/// <summary>
/// Forwards one string, arg0, after the template. The caller chooses what text from the parser
/// failure to pass.
/// </summary>
public static RuntimeErrorMessage ScriptParserExceptionPassthru(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ScriptParserExceptionPassthru, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ScriptParserExceptionPassthru"), arg0);
}

/// <summary>
/// Single-argument message. arg0 is whatever text the caller extracted near the failure point.
/// </summary>
public static RuntimeErrorMessage ScriptParserSyntaxErrorFoundNear(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ScriptParserSyntaxErrorFoundNear, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ScriptParserSyntaxErrorFoundNear"), arg0);
}

/// <summary>
/// Runtime twin of ScriptParserExceptionPassthru. It has the same one-string shape and a different
/// code and key.
/// </summary>
public static RuntimeErrorMessage ScriptRuntimeExceptionPassthru(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ScriptRuntimeExceptionPassthru, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("ScriptRuntimeExceptionPassthru"), arg0);
}

/// <summary>
/// Statement-block message. It is parameterless and opens the run of statement-level script errors.
/// </summary>
public static RuntimeErrorMessage StatementBlockSyntaxIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementBlockSyntaxIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementBlockSyntaxIsInvalid"));
}

/// <summary>
/// Catch-block body message. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage StatementBodyOfCatchBlockIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementBodyOfCatchBlockIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementBodyOfCatchBlockIsInvalid"));
}

/// <summary>
/// Do-statement body message. Its condition counterpart is
/// StatementConditionForDoStatementIsInvalid.
/// </summary>
public static RuntimeErrorMessage StatementBodyOfDoStatementIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementBodyOfDoStatementIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementBodyOfDoStatementIsInvalid"));
}

/// <summary>
/// Finally-block rule message. Its key is distinct from StatmentBodyofFinallyBlockIsInvalid at the
/// end of this group.
/// </summary>
public static RuntimeErrorMessage StatementBodyOfFinallyBlockCannotReturnAValue()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementBodyOfFinallyBlockCannotReturnAValue, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementBodyOfFinallyBlockCannotReturnAValue"));
}

/// <summary>
/// The lowercase "is" inside the identifier is part of both the enum member and the key, and the
/// resource must match it exactly.
/// </summary>
public static RuntimeErrorMessage StatementBodyOfForLoopisInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementBodyOfForLoopisInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementBodyOfForLoopisInvalid"));
}

/// <summary>
/// If-statement body message. Its condition partner comes a few methods later.
/// </summary>
public static RuntimeErrorMessage StatementBodyOfIfStatementIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementBodyOfIfStatementIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementBodyOfIfStatementIsInvalid"));
}

/// <summary>
/// Try-statement body message. It is parameterless.
/// </summary>
public static RuntimeErrorMessage StatementBodyOfTryStatementIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementBodyOfTryStatementIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementBodyOfTryStatementIsInvalid"));
}

/// <summary>
/// While-loop body message. Its condition partner is StatementConditionForWhileLoopIsInvalid.
/// </summary>
public static RuntimeErrorMessage StatementBodyOfWhileLoopIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementBodyOfWhileLoopIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementBodyOfWhileLoopIsInvalid"));
}

/// <summary>
/// Switch case-clause message. No clause detail is passed, only the code and the template.
/// </summary>
public static RuntimeErrorMessage StatementCaseClausesForSwitchStatementHaveOneOrMoreSyntaxErrors()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementCaseClausesForSwitchStatementHaveOneOrMoreSyntaxErrors, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementCaseClausesForSwitchStatementHaveOneOrMoreSyntaxErrors"));
}

/// <summary>
/// Condition message for do-statements. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage StatementConditionForDoStatementIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementConditionForDoStatementIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementConditionForDoStatementIsInvalid"));
}

/// <summary>
/// Condition message for if-statements.
/// </summary>
public static RuntimeErrorMessage StatementConditionForIfStatementIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementConditionForIfStatementIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementConditionForIfStatementIsInvalid"));
}

/// <summary>
/// Condition message for while-loops.
/// </summary>
public static RuntimeErrorMessage StatementConditionForWhileLoopIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementConditionForWhileLoopIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementConditionForWhileLoopIsInvalid"));
}

/// <summary>
/// Declaration-syntax message. It is parameterless.
/// </summary>
public static RuntimeErrorMessage StatementDeclarationStatementHasInvalidSyntax()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementDeclarationStatementHasInvalidSyntax, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementDeclarationStatementHasInvalidSyntax"));
}

/// <summary>
/// For-loop preamble message, separate from the for-loop body message above.
/// </summary>
public static RuntimeErrorMessage StatementSyntaxErrorInForLoopPreamble()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementSyntaxErrorInForLoopPreamble, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementSyntaxErrorInForLoopPreamble"));
}

/// <summary>
/// Switch target-expression message. Its code is distinct from the case-clause one.
/// </summary>
public static RuntimeErrorMessage StatementTargetExpressionOfSwitchStatementIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementTargetExpressionOfSwitchStatementIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementTargetExpressionOfSwitchStatementIsInvalid"));
}

/// <summary>
/// Throw-statement syntax message. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage StatementThrowStatementHasInvalidSyntax()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementThrowStatementHasInvalidSyntax, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementThrowStatementHasInvalidSyntax"));
}

/// <summary>
/// Script-parser version of the try-clause rule. The engine group has its own
/// StatementMustDefineACatchBlockOrAFinallyBlockOrBoth with a different code.
/// </summary>
public static RuntimeErrorMessage StatementTryStatementMustContainAtLeastOneCatchClauseOrFinallyClause()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementTryStatementMustContainAtLeastOneCatchClauseOrFinallyClause, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatementTryStatementMustContainAtLeastOneCatchClauseOrFinallyClause"));
}

/// <summary>
/// Last script-template method; the next one switches to EngineExceptionTemplates. The spellings
/// "Statment" and "Bodyof" are shared by the enum member and the key.
/// </summary>
public static RuntimeErrorMessage StatmentBodyofFinallyBlockIsInvalid()
{
			// This line and the ones above read ScriptErrorMessageTemplates. From here down the
			// lookups change class, so moving a method between groups also means moving its
			// resource entry.
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatmentBodyofFinallyBlockIsInvalid, IxbeLix.Runtime.Exceptions.ScriptErrorMessageTemplates.ResourceManager.GetString("StatmentBodyofFinallyBlockIsInvalid"));
}

/// <summary>
/// First engine-group method, whose template comes from EngineExceptionTemplates. It takes no
/// arguments.
/// </summary>
public static RuntimeErrorMessage BoundTypeCannotBeAbstract()
{
			// The resource class changes here, so a key added to the script resources would not be
			// found by this lookup.
			return RuntimeErrorMessage.Create(RuntimeErrorCode.BoundTypeCannotBeAbstract, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("BoundTypeCannotBeAbstract"));
}

/// <summary>
/// Interface variant of the bound-type checks. It is parameterless.
/// </summary>
public static RuntimeErrorMessage BoundTypeCannotBeInterface()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.BoundTypeCannotBeInterface, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("BoundTypeCannotBeInterface"));
}

/// <summary>
/// Object-type variant of the bound-type checks. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage BoundTypeCannotBeObject()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.BoundTypeCannotBeObject, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("BoundTypeCannotBeObject"));
}

/// <summary>
/// Null-value message for binding. The code alone identifies the case.
/// </summary>
public static RuntimeErrorMessage BoundValueCannotBeNull()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.BoundValueCannotBeNull, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("BoundValueCannotBeNull"));
}

/// <summary>
/// Parameterless message for the global prototype assignment rule.
/// </summary>
public static RuntimeErrorMessage CannotAssignGlobalScriptObjectPrototype()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignGlobalScriptObjectPrototype, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotAssignGlobalScriptObjectPrototype"));
}

/// <summary>
/// Parameterless message for the global util instance rule.
/// </summary>
public static RuntimeErrorMessage CannotAssignGlobalUtilInstance()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignGlobalUtilInstance, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotAssignGlobalUtilInstance"));
}

/// <summary>
/// Loader-service configuration message. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage CannotConfigureWorkflowLoaderService()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowLoaderService, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotConfigureWorkflowLoaderService"));
}

/// <summary>
/// Persistence-service configuration message.
/// </summary>
public static RuntimeErrorMessage CannotConfigureWorkflowPersistenceService()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowPersistenceService, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotConfigureWorkflowPersistenceService"));
}

/// <summary>
/// Scheduler-service configuration message.
/// </summary>
public static RuntimeErrorMessage CannotConfigureWorkflowSchedulerService()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowSchedulerService, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotConfigureWorkflowSchedulerService"));
}

/// <summary>
/// Type-provider configuration message. It is the last of the four service-configuration codes.
/// </summary>
public static RuntimeErrorMessage CannotConfigureWorkflowTypeProvider()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowTypeProvider, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotConfigureWorkflowTypeProvider"));
}

/// <summary>
/// Date form of the negative-number conversion message. A DateTime form follows with its own code.
/// </summary>
public static RuntimeErrorMessage CannotConvertNegativeNumberToDate()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConvertNegativeNumberToDate, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotConvertNegativeNumberToDate"));
}

/// <summary>
/// DateTime form. Keeping it separate from the Date code lets callers report which target type
/// failed.
/// </summary>
public static RuntimeErrorMessage CannotConvertNegativeNumberToDateTime()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConvertNegativeNumberToDateTime, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotConvertNegativeNumberToDateTime"));
}

/// <summary>
/// Forwards arg0 as the one value after the template.
/// </summary>
public static RuntimeErrorMessage CannotCreateWorkflowType(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotCreateWorkflowType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotCreateWorkflowType"), arg0);
}

/// <summary>
/// Set-indexer lookup message. Its get-indexer twin is CannotFindGetIndexerForReferencedObject much
/// further down.
/// </summary>
public static RuntimeErrorMessage CannotFindSetIndexerForReferencedObject()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindSetIndexerForReferencedObject, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotFindSetIndexerForReferencedObject"));
}

/// <summary>
/// Two values, passed to Create as arg0 then arg1. Swapping them at a call site swaps where they
/// land in the message.
/// </summary>
public static RuntimeErrorMessage CannotLoadAssemblyReferenceForWorkflow(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadAssemblyReferenceForWorkflow, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotLoadAssemblyReferenceForWorkflow"), arg0, arg1);
}

/// <summary>
/// Two-value message. arg0 and arg1 keep their order into Create.
/// </summary>
public static RuntimeErrorMessage CannotLoadProxyTypeForWebService(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadProxyTypeForWebService, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotLoadProxyTypeForWebService"), arg0, arg1);
}

/// <summary>
/// Single value: arg0 follows the template.
/// </summary>
public static RuntimeErrorMessage CannotLoadWorkflow(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadWorkflow, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotLoadWorkflow"), arg0);
}

/// <summary>
/// Single-value message, distinct from CannotLoadWorkflow by code and key.
/// </summary>
public static RuntimeErrorMessage CannotLoadWorkflowType(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadWorkflowType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotLoadWorkflowType"), arg0);
}

/// <summary>
/// Unlike most neighbours, the parameter has a descriptive name, addlDetail. It is still forwarded
/// as the only value.
/// </summary>
public static RuntimeErrorMessage CannotLoadXomlWorkflow(System.String addlDetail)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadXomlWorkflow, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotLoadXomlWorkflow"), addlDetail);
}

/// <summary>
/// Two values in order arg0, arg1. Their meaning depends on the caller and the template.
/// </summary>
public static RuntimeErrorMessage CannotResolvePropertyForWorkflowType(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotResolvePropertyForWorkflowType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotResolvePropertyForWorkflowType"), arg0, arg1);
}

/// <summary>
/// elementId is forwarded unchanged as the single value.
/// </summary>
public static RuntimeErrorMessage CannotSetValueOfCollection(System.String elementId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotSetValueOfCollection, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotSetValueOfCollection"), elementId);
}

/// <summary>
/// Three values, passed in declaration order arg0, arg1, arg2.
/// </summary>
public static RuntimeErrorMessage CompileErrorsFoundInUdfLibrary(System.String arg0, System.String arg1, System.String arg2)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CompileErrorsFoundInUdfLibrary, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CompileErrorsFoundInUdfLibrary"), arg0, arg1, arg2);
}

/// <summary>
/// Parameterless message whose text comes from the engine templates.
/// </summary>
public static RuntimeErrorMessage ComplexInstancesAreNotSupportedUDFArguments()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ComplexInstancesAreNotSupportedUDFArguments, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ComplexInstancesAreNotSupportedUDFArguments"));
}

/// <summary>
/// One value, arg0, follows the template.
/// </summary>
public static RuntimeErrorMessage ErrorDuringWorkflowExecution(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorDuringWorkflowExecution, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ErrorDuringWorkflowExecution"), arg0);
}

/// <summary>
/// Single-value message. The code is distinct from ErrorDuringWorkflowExecution.
/// </summary>
public static RuntimeErrorMessage ErrorInWorkflowService(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorInWorkflowService, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ErrorInWorkflowService"), arg0);
}

/// <summary>
/// Two values in order arg0, arg1.
/// </summary>
public static RuntimeErrorMessage ErrorWhileCreatingWorkflowType(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorWhileCreatingWorkflowType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ErrorWhileCreatingWorkflowType"), arg0, arg1);
}

/// <summary>
/// Two values in order arg0, arg1, under the workflow-action code.
/// </summary>
public static RuntimeErrorMessage ErrorWhileExecutingWorkflowAction(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorWhileExecutingWorkflowAction, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ErrorWhileExecutingWorkflowAction"), arg0, arg1);
}

/// <summary>
/// The string "ewframe" appears identically in the enum member and the key. Its sibling on the next
/// method spells "Newframe", and each resource entry must follow its own spelling.
/// </summary>
public static RuntimeErrorMessage ExpectingewframeIdOnEngineSessionInstrumentation()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpectingewframeIdOnEngineSessionInstrumentation, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ExpectingewframeIdOnEngineSessionInstrumentation"));
}

/// <summary>
/// Parameterless message. It is the sibling of the method above with a different code and key.
/// </summary>
public static RuntimeErrorMessage ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation"));
}

/// <summary>
/// Assignment-target message with no arguments. FunctionCannotProduceAnAsssignmentTarget below
/// carries a name.
/// </summary>
public static RuntimeErrorMessage ExpressionCannotAssignAValueToThisExpression()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotAssignAValueToThisExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ExpressionCannotAssignAValueToThisExpression"));
}

/// <summary>
/// The triple "s" in the identifier is shared by the enum member and the key. arg0 is the single
/// forwarded value.
/// </summary>
public static RuntimeErrorMessage FunctionCannotProduceAnAsssignmentTarget(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.FunctionCannotProduceAnAsssignmentTarget, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("FunctionCannotProduceAnAsssignmentTarget"), arg0);
}

/// <summary>
/// Parameterless message for inline table queries.
/// </summary>
public static RuntimeErrorMessage InlineTableQueriesOnlySupportInputArgs()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.InlineTableQueriesOnlySupportInputArgs, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("InlineTableQueriesOnlySupportInputArgs"));
}

/// <summary>
/// Format-string message. It takes no arguments, and InvalidDataTypeForFormatFunction is the typed
/// variant.
/// </summary>
public static RuntimeErrorMessage InvalidFormatStringForFormatFunction()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidFormatStringForFormatFunction, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("InvalidFormatStringForFormatFunction"));
}

/// <summary>
/// Two values for the matched-regex case, passed as arg0 then arg1.
/// </summary>
public static RuntimeErrorMessage InvalidNumberOfGroupsSpecifiedInMatchedRegex(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidNumberOfGroupsSpecifiedInMatchedRegex, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("InvalidNumberOfGroupsSpecifiedInMatchedRegex"), arg0, arg1);
}

/// <summary>
/// Same two-value shape as the matched-regex method, with its own code for the specified-regex
/// case.
/// </summary>
public static RuntimeErrorMessage InvalidNumberOfGroupsSpecifiedInSpecifiedRegex(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidNumberOfGroupsSpecifiedInSpecifiedRegex, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("InvalidNumberOfGroupsSpecifiedInSpecifiedRegex"), arg0, arg1);
}

/// <summary>
/// The limit comes first and the observed count second. A caller with a limit of 500 that stopped
/// at 501 passes "500" then "501", already as text.
/// </summary>
public static RuntimeErrorMessage LogicalExecutionCycleCountExceeded(System.String maxCycleCount, System.String cycleCount)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.LogicalExecutionCycleCountExceeded, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("LogicalExecutionCycleCountExceeded"), maxCycleCount, cycleCount);
}

/// <summary>
/// Timeout before elapsed time, both as strings. The caller picks the units and formatting before
/// the call.
/// </summary>
public static RuntimeErrorMessage LogicalExecutionTimeoutExceeded(System.String executionTimeout, System.String elapsedTime)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.LogicalExecutionTimeoutExceeded, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("LogicalExecutionTimeoutExceeded"), executionTimeout, elapsedTime);
}

/// <summary>
/// The identifier starts with "Membe", and the enum member and key must both keep that spelling.
/// arg0 is the single value.
/// </summary>
public static RuntimeErrorMessage MembeIsNotACallablePropertyOnBooleanObjects(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.MembeIsNotACallablePropertyOnBooleanObjects, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("MembeIsNotACallablePropertyOnBooleanObjects"), arg0);
}

/// <summary>
/// Single value: arg0 follows the template.
/// </summary>
public static RuntimeErrorMessage MemberIsNotAcallableMethod(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.MemberIsNotAcallableMethod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("MemberIsNotAcallableMethod"), arg0);
}

/// <summary>
/// Property counterpart of MemberIsNotAcallableMethod above. It differs in capitalization and code.
/// </summary>
public static RuntimeErrorMessage MemberIsNotACallableProperty(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.MemberIsNotACallableProperty, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("MemberIsNotACallableProperty"), arg0);
}

/// <summary>
/// Parameterless message about constructors on bound types.
/// </summary>
public static RuntimeErrorMessage NoDefaultCtorForBoundType()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.NoDefaultCtorForBoundType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("NoDefaultCtorForBoundType"));
}

/// <summary>
/// Instance-method match message. arg0 is forwarded, and a static twin follows two methods later.
/// </summary>
public static RuntimeErrorMessage NoInstanceMethodMatchForConfiguredArgumentTypes(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.NoInstanceMethodMatchForConfiguredArgumentTypes, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("NoInstanceMethodMatchForConfiguredArgumentTypes"), arg0);
}

/// <summary>
/// Parameterless message for collection-member lookup.
/// </summary>
public static RuntimeErrorMessage NoMatchingCollectionMemberFound()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.NoMatchingCollectionMemberFound, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("NoMatchingCollectionMemberFound"));
}

/// <summary>
/// Static twin of NoInstanceMethodMatchForConfiguredArgumentTypes, with the same single-argument
/// shape.
/// </summary>
public static RuntimeErrorMessage NoStaticMethodMatchForConfiguredArgumentTypes(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.NoStaticMethodMatchForConfiguredArgumentTypes, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("NoStaticMethodMatchForConfiguredArgumentTypes"), arg0);
}

/// <summary>
/// Parameter-scope message with arg0 forwarded. It sits in the engine resource class despite the
/// Parser prefix.
/// </summary>
public static RuntimeErrorMessage ParserParameterAlreadyDeclaredInThisScope(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ParserParameterAlreadyDeclaredInThisScope, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ParserParameterAlreadyDeclaredInThisScope"), arg0);
}

/// <summary>
/// Variable form of the scope message above. The shape is the same and the code differs.
/// </summary>
public static RuntimeErrorMessage ParserVariableAlreadyDeclaredInThisScope(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ParserVariableAlreadyDeclaredInThisScope, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ParserVariableAlreadyDeclaredInThisScope"), arg0);
}

/// <summary>
/// "FoIxbeLix" is the spelling in both the enum member and the key. The resource entry has to match
/// it letter for letter.
/// </summary>
public static RuntimeErrorMessage PropertySettersAreNotSupportedFoIxbeLixRepository()
{
			// Parameterless, with the template taken from the engine resources like the rest of
			// this group.
			return RuntimeErrorMessage.Create(RuntimeErrorCode.PropertySettersAreNotSupportedFoIxbeLixRepository, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("PropertySettersAreNotSupportedFoIxbeLixRepository"));
}

/// <summary>
/// Two counts, arg0 then arg1, passed as strings in that order.
/// </summary>
public static RuntimeErrorMessage QueryArgumentCountMismatch(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.QueryArgumentCountMismatch, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("QueryArgumentCountMismatch"), arg0, arg1);
}

/// <summary>
/// Session-state message with no arguments.
/// </summary>
public static RuntimeErrorMessage SessionStateAlreadyRunning()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SessionStateAlreadyRunning, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("SessionStateAlreadyRunning"));
}

/// <summary>
/// Call-order message. It takes no arguments; the code alone tells callers which rule was broken.
/// </summary>
public static RuntimeErrorMessage SetConfiguredWorkflowTypePropertyBeforeLoadingInstance()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SetConfiguredWorkflowTypePropertyBeforeLoadingInstance, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("SetConfiguredWorkflowTypePropertyBeforeLoadingInstance"));
}

/// <summary>
/// Repository set-indexer message. It is parameterless and uses the "For" spelling, unlike the
/// property-setter method above.
/// </summary>
public static RuntimeErrorMessage SetIndexersAreNotSupportedForIxbeLixRepository()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SetIndexersAreNotSupportedForIxbeLixRepository, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("SetIndexersAreNotSupportedForIxbeLixRepository"));
}

/// <summary>
/// Parameterless message for incompatible state types in an assignment.
/// </summary>
public static RuntimeErrorMessage StateIncompatibleStateTypesForAssignment()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateIncompatibleStateTypesForAssignment, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("StateIncompatibleStateTypesForAssignment"));
}

/// <summary>
/// Engine-side try-clause message. Its code is distinct from the script-parser version near the end
/// of the first group.
/// </summary>
public static RuntimeErrorMessage StatementMustDefineACatchBlockOrAFinallyBlockOrBoth()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StatementMustDefineACatchBlockOrAFinallyBlockOrBoth, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("StatementMustDefineACatchBlockOrAFinallyBlockOrBoth"));
}

/// <summary>
/// Index-range message with no value passed. The index itself is not reported through this method.
/// </summary>
public static RuntimeErrorMessage StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields"));
}

/// <summary>
/// arg0 is forwarded as the single value.
/// </summary>
public static RuntimeErrorMessage StateUnableToBindToPropertyOrField(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToBindToPropertyOrField, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("StateUnableToBindToPropertyOrField"), arg0);
}

/// <summary>
/// Single value for the XPath node case. The separate XPathQueryException method carries the query
/// text too.
/// </summary>
public static RuntimeErrorMessage StateUnexpectedNodeReturnFromXPathQuery(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnexpectedNodeReturnFromXPathQuery, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("StateUnexpectedNodeReturnFromXPathQuery"), arg0);
}

/// <summary>
/// Three values in order arg0, arg1, arg2.
/// </summary>
public static RuntimeErrorMessage UdfArgCountMismatch(System.String arg0, System.String arg1, System.String arg2)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfArgCountMismatch, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfArgCountMismatch"), arg0, arg1, arg2);
}

/// <summary>
/// Two values, arg0 then arg1.
/// </summary>
public static RuntimeErrorMessage UdfArgNameConflictsWithGlobal(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfArgNameConflictsWithGlobal, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfArgNameConflictsWithGlobal"), arg0, arg1);
}

/// <summary>
/// Two values, arg0 then arg1. The code differs from the global-name conflict above.
/// </summary>
public static RuntimeErrorMessage UdfArgNamesConflictWithKeywords(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfArgNamesConflictWithKeywords, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfArgNamesConflictWithKeywords"), arg0, arg1);
}

/// <summary>
/// One value. This is the opposite case to UdfConfiguredToReturnValueButBodyReturnsNone below.
/// </summary>
public static RuntimeErrorMessage UdfBodyReturnsValueButNotConfigured(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfBodyReturnsValueButNotConfigured, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfBodyReturnsValueButNotConfigured"), arg0);
}

/// <summary>
/// The inner message comes first and the name second. The at-location variant below keeps this
/// order and adds line and column.
/// </summary>
public static RuntimeErrorMessage UdfCompilationError(System.String innerMessage, System.String udfName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfCompilationError, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfCompilationError"), innerMessage, udfName);
}

/// <summary>
/// Order is message, name, line, column. UdfErrorAtLocation below puts line and column before the
/// names, so the two calls must not be written by copying one to the other.
/// </summary>
public static RuntimeErrorMessage UdfCompilationErrorAtLocation(System.String innerMessage, System.String udfName, System.String lineNumber, System.String colNumber)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfCompilationErrorAtLocation, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfCompilationErrorAtLocation"), innerMessage, udfName, lineNumber, colNumber);
}

/// <summary>
/// Single-value partner of UdfBodyReturnsValueButNotConfigured.
/// </summary>
public static RuntimeErrorMessage UdfConfiguredToReturnValueButBodyReturnsNone(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfConfiguredToReturnValueButBodyReturnsNone, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfConfiguredToReturnValueButBodyReturnsNone"), arg0);
}

/// <summary>
/// Order is inner message, name, library name. The at-location form inserts line and column after
/// the message.
/// </summary>
public static RuntimeErrorMessage UdfError(System.String innerMessage, System.String udfName, System.String udfLibName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfError, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfError"), innerMessage, udfName, udfLibName);
}

/// <summary>
/// Line and column come right after the inner message and before both names. This differs from
/// UdfCompilationErrorAtLocation, which puts the name first.
/// </summary>
public static RuntimeErrorMessage UdfErrorAtLocation(System.String innerMessage, System.String lineNumber, System.String colNumber, System.String udfName, System.String udfLibName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfErrorAtLocation, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfErrorAtLocation"), innerMessage, lineNumber, colNumber, udfName, udfLibName);
}

/// <summary>
/// arg0 is forwarded as the single value.
/// </summary>
public static RuntimeErrorMessage UdfHasOutArgsCannotBeCalledFromUdf(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfHasOutArgsCannotBeCalledFromUdf, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfHasOutArgsCannotBeCalledFromUdf"), arg0);
}

/// <summary>
/// Two values in order arg0, arg1. UtilInvalidCastFromXToY later has the same shape with a
/// different code.
/// </summary>
public static RuntimeErrorMessage UnableToCastFromTo(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToCastFromTo, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToCastFromTo"), arg0, arg1);
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage UnableToLoadTargetType(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToLoadTargetType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToLoadTargetType"), arg0);
}

/// <summary>
/// Single value for the ruleset-parameter matching case.
/// </summary>
public static RuntimeErrorMessage UnableToMatchUpRulesetArgumentWithIncomingParameter(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToMatchUpRulesetArgumentWithIncomingParameter, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToMatchUpRulesetArgumentWithIncomingParameter"), arg0);
}

/// <summary>
/// Two values in order arg0, arg1.
/// </summary>
public static RuntimeErrorMessage UnableToResolveFieldOnBoundType(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToResolveFieldOnBoundType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToResolveFieldOnBoundType"), arg0, arg1);
}

/// <summary>
/// Two values in order arg0, arg1, for the web-service operation case.
/// </summary>
public static RuntimeErrorMessage UnableToResolveWebServiceOperation(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToResolveWebServiceOperation, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToResolveWebServiceOperation"), arg0, arg1);
}

/// <summary>
/// Same shape as UnableToCastFromTo but a distinct code and key. Callers choose which one they
/// raise.
/// </summary>
public static RuntimeErrorMessage UtilInvalidCastFromXToY(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilInvalidCastFromXToY, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilInvalidCastFromXToY"), arg0, arg1);
}

/// <summary>
/// Parameterless message about date arguments.
/// </summary>
public static RuntimeErrorMessage UtilsArgumentMustBeADate()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsArgumentMustBeADate, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsArgumentMustBeADate"));
}

/// <summary>
/// Parameterless message for the parameter limit on method-call expressions.
/// </summary>
public static RuntimeErrorMessage UtilsCannotAddMoreParametersToThisMethodCallExpression()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsCannotAddMoreParametersToThisMethodCallExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsCannotAddMoreParametersToThisMethodCallExpression"));
}

/// <summary>
/// Two values, arg0 then arg1.
/// </summary>
public static RuntimeErrorMessage UtilsCannotResolveStaticMethodOnType(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsCannotResolveStaticMethodOnType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsCannotResolveStaticMethodOnType"), arg0, arg1);
}

/// <summary>
/// Parameterless message about casting from object.
/// </summary>
public static RuntimeErrorMessage UtilsCannotValidateCastingFromTypeofObject()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsCannotValidateCastingFromTypeofObject, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsCannotValidateCastingFromTypeofObject"));
}

/// <summary>
/// Date cast message with the value as arg0.
/// </summary>
public static RuntimeErrorMessage UtilsUnableToCastValueToDate(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToDate, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsUnableToCastValueToDate"), arg0);
}

/// <summary>
/// DateTime cast message. It has its own code and key, separate from the Date one.
/// </summary>
public static RuntimeErrorMessage UtilsUnableToCastValueToDateTime(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToDateTime, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsUnableToCastValueToDateTime"), arg0);
}

/// <summary>
/// Number cast message with arg0 forwarded.
/// </summary>
public static RuntimeErrorMessage UtilsUnableToCastValueToNumber(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToNumber, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsUnableToCastValueToNumber"), arg0);
}

/// <summary>
/// arg0 is forwarded as the single value.
/// </summary>
public static RuntimeErrorMessage ValueCannotAddPropertyGetter(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValueCannotAddPropertyGetter, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValueCannotAddPropertyGetter"), arg0);
}

/// <summary>
/// Single value for the date-operation case.
/// </summary>
public static RuntimeErrorMessage ValueDateOperationRequiresADateRightHandSideExpression(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValueDateOperationRequiresADateRightHandSideExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValueDateOperationRequiresADateRightHandSideExpression"), arg0);
}

/// <summary>
/// Single value for the date-object property case.
/// </summary>
public static RuntimeErrorMessage ValueMemberIsNotACallablePropertyOnDateObjects(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValueMemberIsNotACallablePropertyOnDateObjects, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValueMemberIsNotACallablePropertyOnDateObjects"), arg0);
}

/// <summary>
/// Single value. It is the property side of the script-object lookup;
/// ValuesMemberMethodNotFoundOnScriptObject covers methods.
/// </summary>
public static RuntimeErrorMessage ValueMemberNotFoundOnScriptObject(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValueMemberNotFoundOnScriptObject, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValueMemberNotFoundOnScriptObject"), arg0);
}

/// <summary>
/// Single value for the enum-operation type check.
/// </summary>
public static RuntimeErrorMessage ValuesArgumentsForEnumOperationMustBeOfTheSameType(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentsForEnumOperationMustBeOfTheSameType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesArgumentsForEnumOperationMustBeOfTheSameType"), arg0);
}

/// <summary>
/// Parameterless; one of five "MustBeX" messages for collection methods. The X stays as written in
/// both the code and the key.
/// </summary>
public static RuntimeErrorMessage ValuesArgumentToFilterMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToFilterMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesArgumentToFilterMethodMustBeX"));
}

/// <summary>
/// Parameterless "MustBeX" message for ForEach.
/// </summary>
public static RuntimeErrorMessage ValuesArgumentToForEachMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToForEachMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesArgumentToForEachMethodMustBeX"));
}

/// <summary>
/// Parameterless "MustBeX" message for Transform.
/// </summary>
public static RuntimeErrorMessage ValuesArgumentToTransformMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToTransformMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesArgumentToTransformMethodMustBeX"));
}

/// <summary>
/// Parameterless "MustBeX" message for TrueForAll. This key has no "Method" in it, unlike its
/// neighbours.
/// </summary>
public static RuntimeErrorMessage ValuesArgumentToTrueForAllMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToTrueForAllMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesArgumentToTrueForAllMustBeX"));
}

/// <summary>
/// Parameterless "MustBeX" message for TrueForAny.
/// </summary>
public static RuntimeErrorMessage ValuesArgumentToTrueForAnyMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToTrueForAnyMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesArgumentToTrueForAnyMethodMustBeX"));
}

/// <summary>
/// Single value for the boolean right-hand-side case.
/// </summary>
public static RuntimeErrorMessage ValuesBooleanOperationRequiresABooleanRightHandSideExpression(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesBooleanOperationRequiresABooleanRightHandSideExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesBooleanOperationRequiresABooleanRightHandSideExpression"), arg0);
}

/// <summary>
/// Single value for the getter-or-setter case.
/// </summary>
public static RuntimeErrorMessage ValuesCannotAddGetterOrSetter(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotAddGetterOrSetter, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesCannotAddGetterOrSetter"), arg0);
}

/// <summary>
/// arg0 is forwarded as the type text.
/// </summary>
public static RuntimeErrorMessage ValuesCannotLoadType(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotLoadType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesCannotLoadType"), arg0);
}

/// <summary>
/// Parameterless message for the class property case.
/// </summary>
public static RuntimeErrorMessage ValuesCannotSetClassProperty()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotSetClassProperty, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesCannotSetClassProperty"));
}

/// <summary>
/// Parameterless message for the prototype property case.
/// </summary>
public static RuntimeErrorMessage ValuesCannotSetPrototypeProperty()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotSetPrototypeProperty, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesCannotSetPrototypeProperty"));
}

/// <summary>
/// Parameterless message for the empty-collection case.
/// </summary>
public static RuntimeErrorMessage ValuesCollectionIsEmpty()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCollectionIsEmpty, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesCollectionIsEmpty"));
}

/// <summary>
/// Parameterless message for a decimal binary operation. Its integer twin appears further down.
/// </summary>
public static RuntimeErrorMessage ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression"));
}

/// <summary>
/// Single value for the enumerated-type check.
/// </summary>
public static RuntimeErrorMessage ValuesEnumIsNotAnEnumeratedType(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesEnumIsNotAnEnumeratedType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesEnumIsNotAnEnumeratedType"), arg0);
}

/// <summary>
/// Parameterless message for the first OrderBy argument. The second argument has its own method.
/// </summary>
public static RuntimeErrorMessage ValuesFirstArgumentToOrderByMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesFirstArgumentToOrderByMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesFirstArgumentToOrderByMethodMustBeX"));
}

/// <summary>
/// Parameterless message for the first Intersect argument.
/// </summary>
public static RuntimeErrorMessage ValuesFirstArgumentToTheIntersectMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesFirstArgumentToTheIntersectMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesFirstArgumentToTheIntersectMethodMustBeX"));
}

/// <summary>
/// Parameterless message for GetRange argument types. ValuesIncorrectNumberOfArgumentsForGetRange
/// covers the count.
/// </summary>
public static RuntimeErrorMessage ValuesGetRangeMethodTakesTwoIntegerArguments()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesGetRangeMethodTakesTwoIntegerArguments, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesGetRangeMethodTakesTwoIntegerArguments"));
}

/// <summary>
/// Generic argument-count message. arg0 is forwarded, and method-specific variants follow.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArguments(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArguments, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArguments"), arg0);
}

/// <summary>
/// Filter count message with one value. A parameterless "PassedTo" variant for Filter appears later
/// with its own code.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsForFilterMethod(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForFilterMethod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsForFilterMethod"), arg0);
}

/// <summary>
/// ForEach count message with one value.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsForForEachMethod(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForForEachMethod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsForForEachMethod"), arg0);
}

/// <summary>
/// GetRange count message with one value.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsForGetRange(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForGetRange, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsForGetRange"), arg0);
}

/// <summary>
/// The key is spelled "Interset", and the enum member uses the same spelling. arg0 is forwarded.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsForInterset(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForInterset, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsForInterset"), arg0);
}

/// <summary>
/// Reverse count message with one value.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsForReverseMethod(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForReverseMethod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsForReverseMethod"), arg0);
}

/// <summary>
/// Transform count message with one value.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsForTransformMethod(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForTransformMethod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsForTransformMethod"), arg0);
}

/// <summary>
/// TrueForAll count message with one value.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsForTrueForAll(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForTrueForAll, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsForTrueForAll"), arg0);
}

/// <summary>
/// TrueForAny count message with one value.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsForTrueForAny(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForTrueForAny, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsForTrueForAny"), arg0);
}

/// <summary>
/// Union count message with one value.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsForUnionMethod(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForUnionMethod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsForUnionMethod"), arg0);
}

/// <summary>
/// Parameterless Filter count variant. The lowercase "of" in the identifier belongs to both the
/// code and the key.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberofArgumentsPassedToFilterMethod()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberofArgumentsPassedToFilterMethod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberofArgumentsPassedToFilterMethod"));
}

/// <summary>
/// Parameterless ForEach count variant. It is distinct from the single-argument method above.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsPassedToForEachMethod()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassedToForEachMethod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsPassedToForEachMethod"));
}

/// <summary>
/// Parameterless TrueForAll count variant.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsPassedToTrueForAll()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassedToTrueForAll, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsPassedToTrueForAll"));
}

/// <summary>
/// Parameterless TrueForAny count variant.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsPassedToTrueForAny()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassedToTrueForAny, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsPassedToTrueForAny"));
}

/// <summary>
/// Parameterless Transform count variant, with the "PassTo" spelling shared by the code and the
/// key.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsPassToTransform()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassToTransform, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsPassToTransform"));
}

/// <summary>
/// Two values, arg0 then arg1, for script-function calls.
/// </summary>
public static RuntimeErrorMessage ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction"), arg0, arg1);
}

/// <summary>
/// Integer twin of the decimal binary-operation message. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression"));
}

/// <summary>
/// Single value for enum instance methods.
/// </summary>
public static RuntimeErrorMessage ValuesMemberIsNotACallableMethodOnEnumInstances(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotACallableMethodOnEnumInstances, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesMemberIsNotACallableMethodOnEnumInstances"), arg0);
}

/// <summary>
/// Single value for enum getters.
/// </summary>
public static RuntimeErrorMessage ValuesMemberIsNotAGettablePropertyOnEnumInstances(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotAGettablePropertyOnEnumInstances, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesMemberIsNotAGettablePropertyOnEnumInstances"), arg0);
}

/// <summary>
/// Single value for the decimal setter case. The lowercase "on" must match in the code and the key.
/// </summary>
public static RuntimeErrorMessage ValuesMemberIsNotASettablePropertyonDecimalObjects(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyonDecimalObjects, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesMemberIsNotASettablePropertyonDecimalObjects"), arg0);
}

/// <summary>
/// Single value for enum setters.
/// </summary>
public static RuntimeErrorMessage ValuesMemberIsNotASettablePropertyOnEnumInstances(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyOnEnumInstances, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesMemberIsNotASettablePropertyOnEnumInstances"), arg0);
}

/// <summary>
/// Single value for integer setters.
/// </summary>
public static RuntimeErrorMessage ValuesMemberIsNotASettablePropertyOnIntegerObjects(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyOnIntegerObjects, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesMemberIsNotASettablePropertyOnIntegerObjects"), arg0);
}

/// <summary>
/// Single value for text setters.
/// </summary>
public static RuntimeErrorMessage ValuesMemberIsNotASettablePropertyOnTextObjects(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyOnTextObjects, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesMemberIsNotASettablePropertyOnTextObjects"), arg0);
}

/// <summary>
/// Single value for the script-object method case.
/// </summary>
public static RuntimeErrorMessage ValuesMemberMethodNotFoundOnScriptObject(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberMethodNotFoundOnScriptObject, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesMemberMethodNotFoundOnScriptObject"), arg0);
}

/// <summary>
/// Single value for the method lookup case.
/// </summary>
public static RuntimeErrorMessage ValuesMethodNotFound(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMethodNotFound, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesMethodNotFound"), arg0);
}

/// <summary>
/// Single value. Its code is distinct from ValuesOperationNotSupported just below.
/// </summary>
public static RuntimeErrorMessage ValuesOperationIsNotSupportedInThisContext(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesOperationIsNotSupportedInThisContext, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesOperationIsNotSupportedInThisContext"), arg0);
}

/// <summary>
/// Single value for the unsupported-operation case.
/// </summary>
public static RuntimeErrorMessage ValuesOperationNotSupported(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesOperationNotSupported, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesOperationNotSupported"), arg0);
}

/// <summary>
/// Single value. It takes arg0 even though the name ends in "MustBeX".
/// </summary>
public static RuntimeErrorMessage ValuesRightHandSideArgumentForEnumOperationMustBeX(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesRightHandSideArgumentForEnumOperationMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesRightHandSideArgumentForEnumOperationMustBeX"), arg0);
}

/// <summary>
/// Parameterless message for the script-object indexer.
/// </summary>
public static RuntimeErrorMessage ValuesScriptObjectIndexerRequiresASingleStringParameter()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesScriptObjectIndexerRequiresASingleStringParameter, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesScriptObjectIndexerRequiresASingleStringParameter"));
}

/// <summary>
/// Second OrderBy argument message. It is parameterless.
/// </summary>
public static RuntimeErrorMessage ValuesSecondArgumentToOrderByMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesSecondArgumentToOrderByMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesSecondArgumentToOrderByMethodMustBeX"));
}

/// <summary>
/// Second Intersect argument message. It is parameterless.
/// </summary>
public static RuntimeErrorMessage ValuesSecondArgumentToTheIntersectMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesSecondArgumentToTheIntersectMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesSecondArgumentToTheIntersectMethodMustBeX"));
}

/// <summary>
/// Second Union argument message. The first-argument message is
/// VaulesFirstArgumentToTheUnionMethodMustBeX below.
/// </summary>
public static RuntimeErrorMessage ValuesSecondArgumentToTheUnionMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesSecondArgumentToTheUnionMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesSecondArgumentToTheUnionMethodMustBeX"));
}

/// <summary>
/// Parameterless message for text addition.
/// </summary>
public static RuntimeErrorMessage ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression"));
}

/// <summary>
/// Parameterless message for the greater-than text comparison. Three sibling operators follow.
/// </summary>
public static RuntimeErrorMessage ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression"));
}

/// <summary>
/// Parameterless message for the greater-or-equal text comparison.
/// </summary>
public static RuntimeErrorMessage ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression"));
}

/// <summary>
/// Parameterless message for the less-than text comparison.
/// </summary>
public static RuntimeErrorMessage ValuesTextLessThanOperationRequiresATextRightHandSideExpression()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextLessThanOperationRequiresATextRightHandSideExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesTextLessThanOperationRequiresATextRightHandSideExpression"));
}

/// <summary>
/// Parameterless message for the less-or-equal text comparison.
/// </summary>
public static RuntimeErrorMessage ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression"));
}

/// <summary>
/// Two values, arg0 then arg1, for the getter case.
/// </summary>
public static RuntimeErrorMessage ValuesUnableToResolveGetterForMemberOnType(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesUnableToResolveGetterForMemberOnType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesUnableToResolveGetterForMemberOnType"), arg0, arg1);
}

/// <summary>
/// Setter twin of the getter message above, with the same order.
/// </summary>
public static RuntimeErrorMessage ValuesUnableToResolveSetterForMemberOnType(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesUnableToResolveSetterForMemberOnType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesUnableToResolveSetterForMemberOnType"), arg0, arg1);
}

/// <summary>
/// Two values, arg0 then arg1, for the enumerated-type case.
/// </summary>
public static RuntimeErrorMessage ValuesUnableToResolveValueForEnumeratedType(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesUnableToResolveValueForEnumeratedType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ValuesUnableToResolveValueForEnumeratedType"), arg0, arg1);
}

/// <summary>
/// The "Vaules" prefix is the shared spelling of the code and the key. It differs from the "Values"
/// used by the second-argument Union method.
/// </summary>
public static RuntimeErrorMessage VaulesFirstArgumentToTheUnionMethodMustBeX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.VaulesFirstArgumentToTheUnionMethodMustBeX, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("VaulesFirstArgumentToTheUnionMethodMustBeX"));
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage WorkflowAborted(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowAborted, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WorkflowAborted"), arg0);
}

/// <summary>
/// Parameterless message for the reader null case.
/// </summary>
public static RuntimeErrorMessage WorkflowDefinitionReaderIsNull()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowDefinitionReaderIsNull, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WorkflowDefinitionReaderIsNull"));
}

/// <summary>
/// Two values in order arg0, arg1.
/// </summary>
public static RuntimeErrorMessage WorkflowFailedValidation(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowFailedValidation, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WorkflowFailedValidation"), arg0, arg1);
}

/// <summary>
/// Parameterless message for the max execution time value.
/// </summary>
public static RuntimeErrorMessage WorkflowMaxExecutionTimeValueInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowMaxExecutionTimeValueInvalid, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WorkflowMaxExecutionTimeValueInvalid"));
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage WorkflowSuspendNotSupported(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowSuspendNotSupported, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WorkflowSuspendNotSupported"), arg0);
}

/// <summary>
/// Parameterless message requiring an activity type. A root-activity variant follows.
/// </summary>
public static RuntimeErrorMessage WorkflowTypeMustBeActivity()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowTypeMustBeActivity, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WorkflowTypeMustBeActivity"));
}

/// <summary>
/// Parameterless message for the root-activity rule.
/// </summary>
public static RuntimeErrorMessage WorkflowTypeMustBeRootActivity()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowTypeMustBeRootActivity, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WorkflowTypeMustBeRootActivity"));
}

/// <summary>
/// Parameterless message for the XML binding case.
/// </summary>
public static RuntimeErrorMessage XmlBindingToXElementOnly()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.XmlBindingToXElementOnly, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("XmlBindingToXElementOnly"));
}

/// <summary>
/// The identifier uses "Scaler", and the enum member and key match it letter for letter. It takes
/// no arguments.
/// </summary>
public static RuntimeErrorMessage OnlyPrimitiveTypesSupportedForScalerComparisons()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.OnlyPrimitiveTypesSupportedForScalerComparisons, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("OnlyPrimitiveTypesSupportedForScalerComparisons"));
}

/// <summary>
/// Returned count first, field count second. A result with 3 properties against 5 fields is passed
/// as "3", "5".
/// </summary>
public static RuntimeErrorMessage UnableToMapResultsByIndex(System.String returnedPropertyCount, System.String fieldCount)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToMapResultsByIndex, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToMapResultsByIndex"), returnedPropertyCount, fieldCount);
}

/// <summary>
/// lhs then rhs, as text, for the null entity expression case.
/// </summary>
public static RuntimeErrorMessage EntityExpressionIsNull(System.String lhs, System.String rhs)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.EntityExpressionIsNull, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("EntityExpressionIsNull"), lhs, rhs);
}

/// <summary>
/// The value first, then the lower and upper bounds, all as strings. The caller supplies whatever
/// bounds it checked against.
/// </summary>
public static RuntimeErrorMessage UtilsUnableToCastDecimalValueToInteger(System.String decimalValue, System.String minInt, System.String maxInt)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastDecimalValueToInteger, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsUnableToCastDecimalValueToInteger"), decimalValue, minInt, maxInt);
}

/// <summary>
/// Single value: the text that could not be read as a boolean.
/// </summary>
public static RuntimeErrorMessage UtilsUnableToCastStringValueToBoolean(System.String uncastableStringExpression)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastStringValueToBoolean, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsUnableToCastStringValueToBoolean"), uncastableStringExpression);
}

/// <summary>
/// Single value: the string that failed integer conversion.
/// </summary>
public static RuntimeErrorMessage UtilsUnableToCastStringValueToInteger(System.String stringValue)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastStringValueToInteger, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsUnableToCastStringValueToInteger"), stringValue);
}

/// <summary>
/// attributeName is forwarded as the single value.
/// </summary>
public static RuntimeErrorMessage UtilsLookupFailedWithNoDefaultValue(System.String attributeName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsLookupFailedWithNoDefaultValue, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsLookupFailedWithNoDefaultValue"), attributeName);
}

/// <summary>
/// Message first, then the exception type name. Reversing them at a call site reverses them in the
/// output.
/// </summary>
public static RuntimeErrorMessage UnexpectedExecutionException(System.String innerErrorMessage, System.String exceptionType)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnexpectedExecutionException, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnexpectedExecutionException"), innerErrorMessage, exceptionType);
}

/// <summary>
/// Single value: the integration error text. IntegrationExceptionWrapper later has the same shape
/// under a different code and resource class.
/// </summary>
public static RuntimeErrorMessage IntegrationExceptionOccured(System.String integrationErrorMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.IntegrationExceptionOccured, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("IntegrationExceptionOccured"), integrationErrorMessage);
}

/// <summary>
/// Parameterless message for the NaN float case.
/// </summary>
public static RuntimeErrorMessage UtilsUnableToCastNANFloatToNumber()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastNANFloatToNumber, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsUnableToCastNANFloatToNumber"));
}

/// <summary>
/// Number counterpart of the integer string-cast message above.
/// </summary>
public static RuntimeErrorMessage UtilsUnableToCastStringValueToNumber(System.String stringValue)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastStringValueToNumber, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsUnableToCastStringValueToNumber"), stringValue);
}

/// <summary>
/// Single value for the integer cast case. The string-specific variant is separate.
/// </summary>
public static RuntimeErrorMessage UtilsUnableToCastValueToInteger(System.String value)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToInteger, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilsUnableToCastValueToInteger"), value);
}

/// <summary>
/// Single value: the service name.
/// </summary>
public static RuntimeErrorMessage WebServiceCommunicationException(System.String webServiceName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WebServiceCommunicationException, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WebServiceCommunicationException"), webServiceName);
}

/// <summary>
/// Service name first, inner message second.
/// </summary>
public static RuntimeErrorMessage WebServiceException(System.String webServiceName, System.String innerErrorMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WebServiceException, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WebServiceException"), webServiceName, innerErrorMessage);
}

/// <summary>
/// Name, timeout, then retry count. A call that gave up after 3 retries at 30 seconds passes the
/// name, "30" and "3" in that order.
/// </summary>
public static RuntimeErrorMessage WebServiceTimeoutException(System.String webServiceName, System.String timeout, System.String retryCount)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.WebServiceTimeoutException, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("WebServiceTimeoutException"), webServiceName, timeout, retryCount);
}

/// <summary>
/// Single value: compiler message text.
/// </summary>
public static RuntimeErrorMessage CompilerExceptionOccured(System.String compilerErrorMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CompilerExceptionOccured, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CompilerExceptionOccured"), compilerErrorMessage);
}

/// <summary>
/// "Durring" is the shared spelling of the code and the key. innerErrorMessage is the single value.
/// </summary>
public static RuntimeErrorMessage ErrorDurringDataOperation(System.String innerErrorMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorDurringDataOperation, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ErrorDurringDataOperation"), innerErrorMessage);
}

/// <summary>
/// Single value: the element name.
/// </summary>
public static RuntimeErrorMessage DataElementCouldNotBeResolved(System.String dataElementName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.DataElementCouldNotBeResolved, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("DataElementCouldNotBeResolved"), dataElementName);
}

/// <summary>
/// The rejected index is forwarded as text, so a caller that received 0 passes "0".
/// </summary>
public static RuntimeErrorMessage CollectionMemberIndexIsLessThanOne(System.String invalidIndex)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CollectionMemberIndexIsLessThanOne, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CollectionMemberIndexIsLessThanOne"), invalidIndex);
}

/// <summary>
/// Single value: the XML parser's message.
/// </summary>
public static RuntimeErrorMessage XmlParseException(System.String xmlParseExceptionMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.XmlParseException, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("XmlParseException"), xmlParseExceptionMessage);
}

/// <summary>
/// Query text first, then the exception message.
/// </summary>
public static RuntimeErrorMessage XPathQueryException(System.String xPathQueryText, System.String xPathQueryExecptionMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.XPathQueryException, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("XPathQueryException"), xPathQueryText, xPathQueryExecptionMessage);
}

/// <summary>
/// Single value: the value-list name.
/// </summary>
public static RuntimeErrorMessage IncorrectNumberOfValueListPassThruArguments(System.String valueListName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectNumberOfValueListPassThruArguments, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("IncorrectNumberOfValueListPassThruArguments"), valueListName);
}

/// <summary>
/// Parameterless message; one of four input checks for the rate function.
/// </summary>
public static RuntimeErrorMessage RateFunctionFutureValueCannotBeZero()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionFutureValueCannotBeZero, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("RateFunctionFutureValueCannotBeZero"));
}

/// <summary>
/// Parameterless message for the period-count check.
/// </summary>
public static RuntimeErrorMessage RateFunctionNumberOfPeriodsMustBeGreaterThanZero()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionNumberOfPeriodsMustBeGreaterThanZero, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("RateFunctionNumberOfPeriodsMustBeGreaterThanZero"));
}

/// <summary>
/// Parameterless message for the sign check.
/// </summary>
public static RuntimeErrorMessage RateFunctionPresentValueAndFutureValueMustBeSameSign()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionPresentValueAndFutureValueMustBeSameSign, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("RateFunctionPresentValueAndFutureValueMustBeSameSign"));
}

/// <summary>
/// Parameterless message for the present-value zero check. The future-value check is its partner.
/// </summary>
public static RuntimeErrorMessage RateFunctionPresentValueCannotBeZero()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionPresentValueCannotBeZero, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("RateFunctionPresentValueCannotBeZero"));
}

/// <summary>
/// Single value: the element name involved in the cycle.
/// </summary>
public static RuntimeErrorMessage CircularExecutionError(System.String elementName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CircularExecutionError, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CircularExecutionError"), elementName);
}

/// <summary>
/// Three values: type name, item name, container name.
/// </summary>
public static RuntimeErrorMessage IncorrectElementAccessOnContainer(System.String infoTypeName, System.String infoName, System.String containerName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectElementAccessOnContainer, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("IncorrectElementAccessOnContainer"), infoTypeName, infoName, containerName);
}

/// <summary>
/// Same first three values as the method above, plus the correct container name in fourth place.
/// </summary>
public static RuntimeErrorMessage IncorrectElementAccessOnContainerShowCorrectContainer(System.String infoTypeName, System.String infoName, System.String containerName, System.String correctContainerName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectElementAccessOnContainerShowCorrectContainer, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("IncorrectElementAccessOnContainerShowCorrectContainer"), infoTypeName, infoName, containerName, correctContainerName);
}

/// <summary>
/// Single value: infoId.
/// </summary>
public static RuntimeErrorMessage IncorrectElementAccessOnContainerWrongRuleApplication(System.String infoId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectElementAccessOnContainerWrongRuleApplication, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("IncorrectElementAccessOnContainerWrongRuleApplication"), infoId);
}

/// <summary>
/// The field name comes first, then the index as text. The parameter name says the index is
/// one-based, so callers pass 1 for the first position.
/// </summary>
public static RuntimeErrorMessage OrdinalBasedMappingNotSupported(System.String fieldName, System.String oneBasedIndex)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.OrdinalBasedMappingNotSupported, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("OrdinalBasedMappingNotSupported"), fieldName, oneBasedIndex);
}

/// <summary>
/// Type name first, collection name second.
/// </summary>
public static RuntimeErrorMessage CannotAssignValueToCollection(System.String typeName, System.String collectionName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignValueToCollection, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotAssignValueToCollection"), typeName, collectionName);
}

/// <summary>
/// rowCount is forwarded as text. For a query that returned 2 rows the caller passes "2".
/// </summary>
public static RuntimeErrorMessage SqlExecuteScalarExpectedZeroOrOneRow(System.String rowCount)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SqlExecuteScalarExpectedZeroOrOneRow, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("SqlExecuteScalarExpectedZeroOrOneRow"), rowCount);
}

/// <summary>
/// Column name first, then query name.
/// </summary>
public static RuntimeErrorMessage SqlQueryCannotFindColumn(System.String columnName, System.String queryName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SqlQueryCannotFindColumn, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("SqlQueryCannotFindColumn"), columnName, queryName);
}

/// <summary>
/// Single value: infoName.
/// </summary>
public static RuntimeErrorMessage CannotFindExecutableFunctionForInfo(System.String infoName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindExecutableFunctionForInfo, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotFindExecutableFunctionForInfo"), infoName);
}

/// <summary>
/// Get-indexer twin of CannotFindSetIndexerForReferencedObject. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage CannotFindGetIndexerForReferencedObject()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindGetIndexerForReferencedObject, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotFindGetIndexerForReferencedObject"));
}

/// <summary>
/// Engine twin of ParseErrorTagWithErrorMessage. It has the same single arg0 and a different code
/// and resource class.
/// </summary>
public static RuntimeErrorMessage ErrorTagWithErrorMessage(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorTagWithErrorMessage, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ErrorTagWithErrorMessage"), arg0);
}

/// <summary>
/// Parameterless message for the boolean node case. Date and decimal variants follow.
/// </summary>
public static RuntimeErrorMessage ExpressionCannotParseValueForBooleanNode()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotParseValueForBooleanNode, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ExpressionCannotParseValueForBooleanNode"));
}

/// <summary>
/// Parameterless message for the date node case.
/// </summary>
public static RuntimeErrorMessage ExpressionCannotParseValueForDateNode()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotParseValueForDateNode, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ExpressionCannotParseValueForDateNode"));
}

/// <summary>
/// Parameterless message for the decimal node case.
/// </summary>
public static RuntimeErrorMessage ExpressionCannotParseValueForDecimalNode()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotParseValueForDecimalNode, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ExpressionCannotParseValueForDecimalNode"));
}

/// <summary>
/// Single value. It complements the parameterless InvalidFormatStringForFormatFunction.
/// </summary>
public static RuntimeErrorMessage InvalidDataTypeForFormatFunction(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidDataTypeForFormatFunction, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("InvalidDataTypeForFormatFunction"), arg0);
}

/// <summary>
/// Parameterless message for break and continue usage.
/// </summary>
public static RuntimeErrorMessage InvalidUseOfBreakContinueStatement()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidUseOfBreakContinueStatement, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("InvalidUseOfBreakContinueStatement"));
}

/// <summary>
/// Parameterless message for division by zero in the math base.
/// </summary>
public static RuntimeErrorMessage MathFunctionBaseDivideByZero()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.MathFunctionBaseDivideByZero, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("MathFunctionBaseDivideByZero"));
}

/// <summary>
/// Parameterless message for numeric overflow in the math base.
/// </summary>
public static RuntimeErrorMessage MathFunctionBaseNumericOverflow()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.MathFunctionBaseNumericOverflow, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("MathFunctionBaseNumericOverflow"));
}

/// <summary>
/// Parameterless message. No depth value is passed.
/// </summary>
public static RuntimeErrorMessage MaxScriptFunctionRecursionExceeded()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.MaxScriptFunctionRecursionExceeded, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("MaxScriptFunctionRecursionExceeded"));
}

/// <summary>
/// Single value: arg0, as text.
/// </summary>
public static RuntimeErrorMessage OtherErrorsTotal(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.OtherErrorsTotal, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("OtherErrorsTotal"), arg0);
}

/// <summary>
/// Parameterless location-pair message. The ordering check follows.
/// </summary>
public static RuntimeErrorMessage ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid"));
}

/// <summary>
/// Parameterless message for start-before-end ordering.
/// </summary>
public static RuntimeErrorMessage ParserStartLocationMustComeBeforeEndLocation()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ParserStartLocationMustComeBeforeEndLocation, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ParserStartLocationMustComeBeforeEndLocation"));
}

/// <summary>
/// Parameterless message for the reserved prototype name. UtilVariableNameReserved is the util
/// counterpart.
/// </summary>
public static RuntimeErrorMessage RootPrototypeVariableNameReserved()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.RootPrototypeVariableNameReserved, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("RootPrototypeVariableNameReserved"));
}

/// <summary>
/// "Enginer" is the shared spelling of the code and the key. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage RuleEnginerUnexpectedException()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.RuleEnginerUnexpectedException, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("RuleEnginerUnexpectedException"));
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage UdfCannotResolveName(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UdfCannotResolveName, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UdfCannotResolveName"), arg0);
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage UnableToExecuteOperation(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToExecuteOperation, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToExecuteOperation"), arg0);
}

/// <summary>
/// Single value. Property getter and setter variants follow with their own codes.
/// </summary>
public static RuntimeErrorMessage UnableToInvokeMethod(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokeMethod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToInvokeMethod"), arg0);
}

/// <summary>
/// Getter counterpart of UnableToInvokeMethod.
/// </summary>
public static RuntimeErrorMessage UnableToInvokePropertyGetter(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokePropertyGetter, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToInvokePropertyGetter"), arg0);
}

/// <summary>
/// Setter counterpart of UnableToInvokeMethod.
/// </summary>
public static RuntimeErrorMessage UnableToInvokePropertySetter(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokePropertySetter, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToInvokePropertySetter"), arg0);
}

/// <summary>
/// Parameterless message for invoking the set indexer.
/// </summary>
public static RuntimeErrorMessage UnableToInvokeSetIndexer()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokeSetIndexer, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToInvokeSetIndexer"));
}

/// <summary>
/// Parameterless message for resolving the get indexer.
/// </summary>
public static RuntimeErrorMessage UnableToResolveGetIndexer()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToResolveGetIndexer, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToResolveGetIndexer"));
}

/// <summary>
/// Parameterless message for the reserved util name.
/// </summary>
public static RuntimeErrorMessage UtilVariableNameReserved()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UtilVariableNameReserved, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UtilVariableNameReserved"));
}

/// <summary>
/// Single value: the type name.
/// </summary>
public static RuntimeErrorMessage UnableToCompareValue(System.String typeName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToCompareValue, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToCompareValue"), typeName);
}

/// <summary>
/// Query text then exception message, the same order as XPathQueryException.
/// </summary>
public static RuntimeErrorMessage JsonPathQueryException(System.String jsonPathQueryText, System.String jsonQueryExceptionMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.JsonPathQueryException, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("JsonPathQueryException"), jsonPathQueryText, jsonQueryExceptionMessage);
}

/// <summary>
/// Element name first, type name second.
/// </summary>
public static RuntimeErrorMessage ElementMustBeOfType(System.String elementName, System.String typeName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ElementMustBeOfType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ElementMustBeOfType"), elementName, typeName);
}

/// <summary>
/// Single value: the field path.
/// </summary>
public static RuntimeErrorMessage CannotAssignArrayToAField(System.String pathToField)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignArrayToAField, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotAssignArrayToAField"), pathToField);
}

/// <summary>
/// Single value: the collection path. It is the reverse case of the method above.
/// </summary>
public static RuntimeErrorMessage CannotAssignObjectToACollection(System.String pathToCollection)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignObjectToACollection, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotAssignObjectToACollection"), pathToCollection);
}

/// <summary>
/// Parameterless message for return values on non-primitives.
/// </summary>
public static RuntimeErrorMessage CannotAssignReturnValueToNonPrimitive()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignReturnValueToNonPrimitive, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotAssignReturnValueToNonPrimitive"));
}

/// <summary>
/// Single value: the parser's exception text.
/// </summary>
public static RuntimeErrorMessage InvalidJson(System.String exceptionMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidJson, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("InvalidJson"), exceptionMessage);
}

/// <summary>
/// Parameterless generic string check. JSON and XML variants follow with their own codes.
/// </summary>
public static RuntimeErrorMessage StringCannotBeNullOrEmpty()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StringCannotBeNullOrEmpty, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("StringCannotBeNullOrEmpty"));
}

/// <summary>
/// JSON variant of the empty-string message.
/// </summary>
public static RuntimeErrorMessage JsonStringCannotBeNullOrEmpty()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.JsonStringCannotBeNullOrEmpty, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("JsonStringCannotBeNullOrEmpty"));
}

/// <summary>
/// XML variant of the empty-string message.
/// </summary>
public static RuntimeErrorMessage XmlStringCannotBeNullOrEmpty()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.XmlStringCannotBeNullOrEmpty, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("XmlStringCannotBeNullOrEmpty"));
}

/// <summary>
/// Single value: the field name.
/// </summary>
public static RuntimeErrorMessage CannotMapDataToPrimitiveField(System.String fieldName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotMapDataToPrimitiveField, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotMapDataToPrimitiveField"), fieldName);
}

/// <summary>
/// Single value: the data type name.
/// </summary>
public static RuntimeErrorMessage UnknownDataType(System.String dataTypeName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnknownDataType, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnknownDataType"), dataTypeName);
}

/// <summary>
/// Parameterless message for serializing null.
/// </summary>
public static RuntimeErrorMessage UnableToSerializeNullValue()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToSerializeNullValue, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("UnableToSerializeNullValue"));
}

/// <summary>
/// Type full name first, collection name second.
/// </summary>
public static RuntimeErrorMessage BoundArrayCreatedWithZeroLengthNotSupported(System.String typeFullName, System.String collectionName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.BoundArrayCreatedWithZeroLengthNotSupported, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("BoundArrayCreatedWithZeroLengthNotSupported"), typeFullName, collectionName);
}

/// <summary>
/// Single value: the rule set element id.
/// </summary>
public static RuntimeErrorMessage ActiveRuleSetContainerOrphaned(System.String ruleSetElementId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ActiveRuleSetContainerOrphaned, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ActiveRuleSetContainerOrphaned"), ruleSetElementId);
}

/// <summary>
/// Single value: the XML text itself. Whatever the caller passes goes into the message unchanged.
/// </summary>
public static RuntimeErrorMessage InvalidXml(System.String xml)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidXml, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("InvalidXml"), xml);
}

/// <summary>
/// Single value: the field name.
/// </summary>
public static RuntimeErrorMessage CannotAccessParentContext(System.String fieldName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAccessParentContext, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CannotAccessParentContext"), fieldName);
}

/// <summary>
/// Order is period, function name, total periods. The name sits between the two numbers, so period
/// 13 of 12 in a function passes "13", the name, then "12".
/// </summary>
public static RuntimeErrorMessage PMTFunctionInvalidPeriodNumber(System.String period, System.String functionName, System.String totalPeriods)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.PMTFunctionInvalidPeriodNumber, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("PMTFunctionInvalidPeriodNumber"), period, functionName, totalPeriods);
}

/// <summary>
/// Single value: the function name.
/// </summary>
public static RuntimeErrorMessage PMTFunctionInvalidTotalPeriod(System.String functionName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.PMTFunctionInvalidTotalPeriod, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("PMTFunctionInvalidTotalPeriod"), functionName);
}

/// <summary>
/// Four values: method type, class name, method name, match count. A call matching 2 overloads
/// passes "2" last.
/// </summary>
public static RuntimeErrorMessage ExecuteMethodAmbiguousMethodMatch(System.String methodType, System.String className, System.String methodName, System.String matchCount)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExecuteMethodAmbiguousMethodMatch, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ExecuteMethodAmbiguousMethodMatch"), methodType, className, methodName, matchCount);
}

/// <summary>
/// The first three values of the ambiguous-match method, without the count.
/// </summary>
public static RuntimeErrorMessage ExecuteMethodNoMatchFound(System.String methodType, System.String className, System.String methodName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExecuteMethodNoMatchFound, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("ExecuteMethodNoMatchFound"), methodType, className, methodName);
}

/// <summary>
/// Single value: the collection type name.
/// </summary>
public static RuntimeErrorMessage CollectionModifiedWhileIterating(System.String typeName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CollectionModifiedWhileIterating, IxbeLix.Runtime.Exceptions.EngineExceptionTemplates.ResourceManager.GetString("CollectionModifiedWhileIterating"), typeName);
}

/// <summary>
/// Opens the integration group; this template and all below come from
/// IntegrationExceptionTemplates. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage AppSettingsSectionMissingOrMalformed()
{
			// The third resource class starts here, so keys for these codes must live in the
			// integration resources, not the engine ones.
			return RuntimeErrorMessage.Create(RuntimeErrorCode.AppSettingsSectionMissingOrMalformed, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("AppSettingsSectionMissingOrMalformed"));
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage CannotFindExternalAssemblyEndpoint(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindExternalAssemblyEndpoint, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("CannotFindExternalAssemblyEndpoint"), arg0);
}

/// <summary>
/// Parameterless message for in-memory traces. The export-package variant follows.
/// </summary>
public static RuntimeErrorMessage CannotGenerateManifestForInMemoryTrace()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotGenerateManifestForInMemoryTrace, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("CannotGenerateManifestForInMemoryTrace"));
}

/// <summary>
/// Parameterless message, a sibling of the manifest message above.
/// </summary>
public static RuntimeErrorMessage CannotWriteExportPackageForInMemoryTrace()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotWriteExportPackageForInMemoryTrace, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("CannotWriteExportPackageForInMemoryTrace"));
}

/// <summary>
/// Four values, arg0 through arg3, in declaration order. This is the widest argument list in the
/// integration group apart from the two four-value SDK and external-member methods.
/// </summary>
public static RuntimeErrorMessage ConfigurationReadingError(System.String arg0, System.String arg1, System.String arg2, System.String arg3)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ConfigurationReadingError, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("ConfigurationReadingError"), arg0, arg1, arg2, arg3);
}

/// <summary>
/// Two values, arg0 then arg1.
/// </summary>
public static RuntimeErrorMessage ConfigurationSectionMalformed(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ConfigurationSectionMalformed, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("ConfigurationSectionMalformed"), arg0, arg1);
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage ConfigurationSectionMissing(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ConfigurationSectionMissing, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("ConfigurationSectionMissing"), arg0);
}

/// <summary>
/// Single value: the entity name.
/// </summary>
public static RuntimeErrorMessage EntityNameNotFound(System.String entityName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.EntityNameNotFound, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("EntityNameNotFound"), entityName);
}

/// <summary>
/// Parameterless message for the rooted-identifier case.
/// </summary>
public static RuntimeErrorMessage ExpectingRelativeElementIdentifierButGotRooted()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExpectingRelativeElementIdentifierButGotRooted, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("ExpectingRelativeElementIdentifierButGotRooted"));
}

/// <summary>
/// Parameterless message. It passes no name, unlike SDKUnableToResolveIndependentRuleSet.
/// </summary>
public static RuntimeErrorMessage IndependentRuleSetNameNotFound()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.IndependentRuleSetNameNotFound, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("IndependentRuleSetNameNotFound"));
}

/// <summary>
/// Parameterless message for the element-identifier index.
/// </summary>
public static RuntimeErrorMessage InvalidIndexInElementIdentifier()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidIndexInElementIdentifier, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("InvalidIndexInElementIdentifier"));
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage NotACallableEndpointMethod(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.NotACallableEndpointMethod, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("NotACallableEndpointMethod"), arg0);
}

/// <summary>
/// Parameterless message for the IList requirement.
/// </summary>
public static RuntimeErrorMessage ObjectCollectionMustImplementIList()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ObjectCollectionMustImplementIList, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("ObjectCollectionMustImplementIList"));
}

/// <summary>
/// Parameterless message for out arguments.
/// </summary>
public static RuntimeErrorMessage OutArgsNotSupportedForCLRMethodsInUdfs()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.OutArgsNotSupportedForCLRMethodsInUdfs, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("OutArgsNotSupportedForCLRMethodsInUdfs"));
}

/// <summary>
/// Parameterless "X" message. The letter stays as part of the shared code and key.
/// </summary>
public static RuntimeErrorMessage SDKAcceptableTypesToPassForTheValueArgumentAreX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKAcceptableTypesToPassForTheValueArgumentAreX, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKAcceptableTypesToPassForTheValueArgumentAreX"));
}

/// <summary>
/// Parameterless message for the non-entity assignment.
/// </summary>
public static RuntimeErrorMessage SDKAssignedValueIsNotAnEntity()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKAssignedValueIsNotAnEntity, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKAssignedValueIsNotAnEntity"));
}

/// <summary>
/// Parameterless message for asynchronous refresh.
/// </summary>
public static RuntimeErrorMessage SDKAsynchronousRefreshNotYetImplemented()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKAsynchronousRefreshNotYetImplemented, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKAsynchronousRefreshNotYetImplemented"));
}

/// <summary>
/// Parameterless message about engine state during execution.
/// </summary>
public static RuntimeErrorMessage SDKCannotAccessEngineStateDuringRuleExecution()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotAccessEngineStateDuringRuleExecution, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotAccessEngineStateDuringRuleExecution"));
}

/// <summary>
/// Parameterless message. Its code is distinct from the engine-state one above.
/// </summary>
public static RuntimeErrorMessage SDKCannotAccessRuleSessionWhileEngineIsExecuting()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotAccessRuleSessionWhileEngineIsExecuting, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotAccessRuleSessionWhileEngineIsExecuting"));
}

/// <summary>
/// Parameterless message for complex collections.
/// </summary>
public static RuntimeErrorMessage SDKCannotAddEntityInstanceToComplexCollection()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotAddEntityInstanceToComplexCollection, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotAddEntityInstanceToComplexCollection"));
}

/// <summary>
/// Parameterless message for collection member mapping.
/// </summary>
public static RuntimeErrorMessage SDKCannotConfigureMemberNameMappingForACollectionMember()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotConfigureMemberNameMappingForACollectionMember, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotConfigureMemberNameMappingForACollectionMember"));
}

/// <summary>
/// Parameterless message for empty XML during catalog deserialization.
/// </summary>
public static RuntimeErrorMessage SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML"));
}

/// <summary>
/// Parameterless message for removing entities while rules apply.
/// </summary>
public static RuntimeErrorMessage SDKCannotRemoveEntityFromSessionWhenApplyingRules()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotRemoveEntityFromSessionWhenApplyingRules, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotRemoveEntityFromSessionWhenApplyingRules"));
}

/// <summary>
/// Parameterless message for resetting working memory.
/// </summary>
public static RuntimeErrorMessage SDKCannotResetWorkingMemoryWhileRulesAreExecuting()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotResetWorkingMemoryWhileRulesAreExecuting, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotResetWorkingMemoryWhileRulesAreExecuting"));
}

/// <summary>
/// Parameterless message for rule elements.
/// </summary>
public static RuntimeErrorMessage SDKCannotSetTheValueOfARuleElement()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotSetTheValueOfARuleElement, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotSetTheValueOfARuleElement"));
}

/// <summary>
/// Parameterless message for complex fields.
/// </summary>
public static RuntimeErrorMessage SDKCannotSetValueOfComplexField()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotSetValueOfComplexField, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotSetValueOfComplexField"));
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage SDKCatalogRefreshFailureHasExceededTimeLimit(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogRefreshFailureHasExceededTimeLimit, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogRefreshFailureHasExceededTimeLimit"), arg0);
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage SDKCatalogUnableToAcquireExclusiveLock(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogUnableToAcquireExclusiveLock, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogUnableToAcquireExclusiveLock"), arg0);
}

/// <summary>
/// Parameterless message for the lock file.
/// </summary>
public static RuntimeErrorMessage SDKCatalogUnableToReadLockFile()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogUnableToReadLockFile, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogUnableToReadLockFile"));
}

/// <summary>
/// Parameterless message for the empty element name.
/// </summary>
public static RuntimeErrorMessage SDKElementNameArgumentCannotBeEmpty()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKElementNameArgumentCannotBeEmpty, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKElementNameArgumentCannotBeEmpty"));
}

/// <summary>
/// Two values, arg0 then arg1.
/// </summary>
public static RuntimeErrorMessage SDKElementNoLongerValidInSession(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKElementNoLongerValidInSession, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKElementNoLongerValidInSession"), arg0, arg1);
}

/// <summary>
/// Parameterless "X" message for element paths.
/// </summary>
public static RuntimeErrorMessage SDKElementPathMustBeginWithX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKElementPathMustBeginWithX, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKElementPathMustBeginWithX"));
}

/// <summary>
/// Single value: the path, forwarded as given.
/// </summary>
public static RuntimeErrorMessage SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath(System.String path)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath"), path);
}

/// <summary>
/// Parameterless message for the zero lower bound. The rank check later has its own code.
/// </summary>
public static RuntimeErrorMessage SDKIndexMustBeGreaterThanOrEqualToZero()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKIndexMustBeGreaterThanOrEqualToZero, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKIndexMustBeGreaterThanOrEqualToZero"));
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage SDKInvalidStepInElementPath(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKInvalidStepInElementPath, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKInvalidStepInElementPath"), arg0);
}

/// <summary>
/// Parameterless message for pending log results.
/// </summary>
public static RuntimeErrorMessage SDKLogResultsAreStillPending()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKLogResultsAreStillPending, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKLogResultsAreStillPending"));
}

/// <summary>
/// Parameterless message for the refresh-period relation.
/// </summary>
public static RuntimeErrorMessage SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval"));
}

/// <summary>
/// Parameterless credential message. The broader credentials check follows.
/// </summary>
public static RuntimeErrorMessage SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO"));
}

/// <summary>
/// Parameterless message requiring credentials.
/// </summary>
public static RuntimeErrorMessage SDKMustSpecifyCredentialsToConnectToTheCatalog()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyCredentialsToConnectToTheCatalog, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyCredentialsToConnectToTheCatalog"));
}

/// <summary>
/// Parameterless message requiring refresh settings.
/// </summary>
public static RuntimeErrorMessage SDKMustSpecifyRefreshSettingsToConnectToTheCatalog()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyRefreshSettingsToConnectToTheCatalog, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyRefreshSettingsToConnectToTheCatalog"));
}

/// <summary>
/// Parameterless message for descriptor selection.
/// </summary>
public static RuntimeErrorMessage SDKMustSpecifyRuleApplicationDescriptorByNameOrID()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyRuleApplicationDescriptorByNameOrID, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyRuleApplicationDescriptorByNameOrID"));
}

/// <summary>
/// Parameterless "X" message for version selection.
/// </summary>
public static RuntimeErrorMessage SDKMustSpecifyRuleApplicationVersionByX()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyRuleApplicationVersionByX, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyRuleApplicationVersionByX"));
}

/// <summary>
/// Parameterless message for the catalog URI. No URI is passed.
/// </summary>
public static RuntimeErrorMessage SDKMustSpecifyValidCatalogURIToConnectToTheCatalog()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyValidCatalogURIToConnectToTheCatalog, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyValidCatalogURIToConnectToTheCatalog"));
}

/// <summary>
/// Parameterless message for inline initialization during execution.
/// </summary>
public static RuntimeErrorMessage SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution"));
}

/// <summary>
/// Parameterless message. No execution ID value is passed.
/// </summary>
public static RuntimeErrorMessage SDKNoExecutionResultExistsForExecutionID()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKNoExecutionResultExistsForExecutionID, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKNoExecutionResultExistsForExecutionID"));
}

/// <summary>
/// Parameterless; the first of four primitive-field messages that differ only in what child is
/// asked for.
/// </summary>
public static RuntimeErrorMessage SDKPrimitiveFieldsHaveNoChildCollections()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoChildCollections, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoChildCollections"));
}

/// <summary>
/// Child-elements variant of the primitive-field message.
/// </summary>
public static RuntimeErrorMessage SDKPrimitiveFieldsHaveNoChildElements()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoChildElements, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoChildElements"));
}

/// <summary>
/// Child-fields variant of the primitive-field message.
/// </summary>
public static RuntimeErrorMessage SDKPrimitiveFieldsHaveNoChildFields()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoChildFields, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoChildFields"));
}

/// <summary>
/// Rule-sets variant of the primitive-field message.
/// </summary>
public static RuntimeErrorMessage SDKPrimitiveFieldsHaveNoRuleSets()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoRuleSets, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoRuleSets"));
}

/// <summary>
/// The lowercase "equal" is shared by the code and the key. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage SDKRankMustBeGreaterOrequalToZero()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRankMustBeGreaterOrequalToZero, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRankMustBeGreaterOrequalToZero"));
}

/// <summary>
/// Parameterless message for the refresh failure limit.
/// </summary>
public static RuntimeErrorMessage SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval"));
}

/// <summary>
/// Parameterless message for the validity check.
/// </summary>
public static RuntimeErrorMessage SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid"));
}

/// <summary>
/// Single value: arg0. The name check below takes none.
/// </summary>
public static RuntimeErrorMessage SDKRuleApplicationIDIsInvalid(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleApplicationIDIsInvalid, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleApplicationIDIsInvalid"), arg0);
}

/// <summary>
/// Parameterless name check, unlike the single-value ID check above.
/// </summary>
public static RuntimeErrorMessage SDKRuleApplicationNameIsInvalid()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleApplicationNameIsInvalid, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleApplicationNameIsInvalid"));
}

/// <summary>
/// Parameterless message for bound caching modes.
/// </summary>
public static RuntimeErrorMessage SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue"));
}

/// <summary>
/// Single value: the element id.
/// </summary>
public static RuntimeErrorMessage SDKRuleSessionElementHasNoValue(System.String elementId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionElementHasNoValue, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionElementHasNoValue"), elementId);
}

/// <summary>
/// Single value: the element id, for the setter side.
/// </summary>
public static RuntimeErrorMessage SDKRuleSessionElementValueCannotBeSet(System.String elementId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionElementValueCannotBeSet, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionElementValueCannotBeSet"), elementId);
}

/// <summary>
/// Two counts, arg0 then arg1.
/// </summary>
public static RuntimeErrorMessage SDKRuleSessionRulesetParameterCountMismatch(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionRulesetParameterCountMismatch, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionRulesetParameterCountMismatch"), arg0, arg1);
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage SDKRuleSessionRuleSetXArgumentsNotSupported(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionRuleSetXArgumentsNotSupported, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionRuleSetXArgumentsNotSupported"), arg0);
}

/// <summary>
/// Parameterless message for state settings.
/// </summary>
public static RuntimeErrorMessage SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication"));
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage SDKRuleSetNotFound(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSetNotFound, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSetNotFound"), arg0);
}

/// <summary>
/// Parameterless copy-direction message for the state scraper. The extraction direction follows.
/// </summary>
public static RuntimeErrorMessage SDKStateScraperValuesAlreadyCopiedToContainer()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKStateScraperValuesAlreadyCopiedToContainer, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKStateScraperValuesAlreadyCopiedToContainer"));
}

/// <summary>
/// Extraction-direction partner of the method above.
/// </summary>
public static RuntimeErrorMessage SDKStateScraperValuesAlreadyExtractedFromContainer()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKStateScraperValuesAlreadyExtractedFromContainer, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKStateScraperValuesAlreadyExtractedFromContainer"));
}

/// <summary>
/// Parameterless message for string indexers.
/// </summary>
public static RuntimeErrorMessage SDKStringIndexerNotSupportedForThisCollection()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKStringIndexerNotSupportedForThisCollection, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKStringIndexerNotSupportedForThisCollection"));
}

/// <summary>
/// Parameterless; the first of three cast messages that differ only in target.
/// </summary>
public static RuntimeErrorMessage SDKUnableToCastToBoundValue()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCastToBoundValue, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCastToBoundValue"));
}

/// <summary>
/// Discrete-value cast variant.
/// </summary>
public static RuntimeErrorMessage SDKUnableToCastToDiscreteValue()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCastToDiscreteValue, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCastToDiscreteValue"));
}

/// <summary>
/// Entity cast variant.
/// </summary>
public static RuntimeErrorMessage SDKUnableToCastToEntity()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCastToEntity, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCastToEntity"));
}

/// <summary>
/// Single value; the first of six "UnableToFind" lookups, each with its own code and one forwarded
/// string.
/// </summary>
public static RuntimeErrorMessage SDKUnableToFindComplexCollection(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindComplexCollection, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindComplexCollection"), arg0);
}

/// <summary>
/// Complex field lookup variant.
/// </summary>
public static RuntimeErrorMessage SDKUnableToFindComplexField(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindComplexField, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindComplexField"), arg0);
}

/// <summary>
/// Single value for the index lookup.
/// </summary>
public static RuntimeErrorMessage SDKUnableToFindElementAtIndexInCollection(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindElementAtIndexInCollection, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindElementAtIndexInCollection"), arg0);
}

/// <summary>
/// Entity collection lookup variant.
/// </summary>
public static RuntimeErrorMessage SDKUnableToFindEntityCollection(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindEntityCollection, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindEntityCollection"), arg0);
}

/// <summary>
/// Entity field lookup variant.
/// </summary>
public static RuntimeErrorMessage SDKUnableToFindEntityField(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindEntityField, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindEntityField"), arg0);
}

/// <summary>
/// Primitive field lookup variant.
/// </summary>
public static RuntimeErrorMessage SDKUnableToFindPrimitiveField(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindPrimitiveField, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindPrimitiveField"), arg0);
}

/// <summary>
/// Single value: the entity id.
/// </summary>
public static RuntimeErrorMessage SDKUnableToResolveEntity(System.String entityId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToResolveEntity, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToResolveEntity"), entityId);
}

/// <summary>
/// Parameterless message. No path is passed.
/// </summary>
public static RuntimeErrorMessage SDKUnableToResolvePath()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToResolvePath, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToResolvePath"));
}

/// <summary>
/// Two values, arg0 then arg1.
/// </summary>
public static RuntimeErrorMessage SDKUnexpectedCharacter(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnexpectedCharacter, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnexpectedCharacter"), arg0, arg1);
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage SDKUnexpectedPrimitiveDataType(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnexpectedPrimitiveDataType, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnexpectedPrimitiveDataType"), arg0);
}

/// <summary>
/// "IsNoA" is the shared spelling of the code and the key. It takes no arguments.
/// </summary>
public static RuntimeErrorMessage SDKValueIsNoACacheRetentionObject()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKValueIsNoACacheRetentionObject, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKValueIsNoACacheRetentionObject"));
}

/// <summary>
/// Single value for the read side of the serializer check.
/// </summary>
public static RuntimeErrorMessage StateCannotReadXMLWithUnhandledSerializer(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateCannotReadXMLWithUnhandledSerializer, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateCannotReadXMLWithUnhandledSerializer"), arg0);
}

/// <summary>
/// Write-side partner of the method above.
/// </summary>
public static RuntimeErrorMessage StateCannotWriteXMLWithUnhandledSerializer(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateCannotWriteXMLWithUnhandledSerializer, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateCannotWriteXMLWithUnhandledSerializer"), arg0);
}

/// <summary>
/// Single value: the connection type text.
/// </summary>
public static RuntimeErrorMessage StateDatabaseUnableToInstantiateCustomADONETConnectionOfType(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateDatabaseUnableToInstantiateCustomADONETConnectionOfType, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateDatabaseUnableToInstantiateCustomADONETConnectionOfType"), arg0);
}

/// <summary>
/// Single value: the address text as the caller has it.
/// </summary>
public static RuntimeErrorMessage StateMailServerAddressHasOneOrMoreCommas(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateMailServerAddressHasOneOrMoreCommas, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateMailServerAddressHasOneOrMoreCommas"), arg0);
}

/// <summary>
/// Single value: the function name.
/// </summary>
public static RuntimeErrorMessage StateNoDelegateMapping(System.String functionName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateNoDelegateMapping, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateNoDelegateMapping"), functionName);
}

/// <summary>
/// Parameterless message for the binding restriction.
/// </summary>
public static RuntimeErrorMessage StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices"));
}

/// <summary>
/// Single value: the binding type name.
/// </summary>
public static RuntimeErrorMessage StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509"), arg0);
}

/// <summary>
/// Single value: arg0.
/// </summary>
public static RuntimeErrorMessage StateUnableToBindToMember(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToBindToMember, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToBindToMember"), arg0);
}

/// <summary>
/// Three values, arg0 through arg2. The assembly variant further down names its parameters.
/// </summary>
public static RuntimeErrorMessage StateUnableToLoadBoundTypeSpecifiedForEntity(System.String arg0, System.String arg1, System.String arg2)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadBoundTypeSpecifiedForEntity, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadBoundTypeSpecifiedForEntity"), arg0, arg1, arg2);
}

/// <summary>
/// Single value for the bound-object case.
/// </summary>
public static RuntimeErrorMessage StateUnableToResolveValueOnBoundObject(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToResolveValueOnBoundObject, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToResolveValueOnBoundObject"), arg0);
}

/// <summary>
/// Single value for the container case.
/// </summary>
public static RuntimeErrorMessage StateUnableToResolveValueOnContainer(System.String arg0)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToResolveValueOnContainer, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToResolveValueOnContainer"), arg0);
}

/// <summary>
/// Two values for the deserialize side.
/// </summary>
public static RuntimeErrorMessage StateUnableToXMLDeserializeUnhandledFieldOfType(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToXMLDeserializeUnhandledFieldOfType, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToXMLDeserializeUnhandledFieldOfType"), arg0, arg1);
}

/// <summary>
/// Two values for the serialize side, in the same order as the deserialize method.
/// </summary>
public static RuntimeErrorMessage StateUnableToXMLSerializeUnhandledFieldOfType(System.String arg0, System.String arg1)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToXMLSerializeUnhandledFieldOfType, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToXMLSerializeUnhandledFieldOfType"), arg0, arg1);
}

/// <summary>
/// Single value: the element id.
/// </summary>
public static RuntimeErrorMessage SDKUnableToParseElementIdentifier(System.String elementId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToParseElementIdentifier, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToParseElementIdentifier"), elementId);
}

/// <summary>
/// Policy first, then error text.
/// </summary>
public static RuntimeErrorMessage UnhandledRuleApplicationCachePolicyError(System.String policy, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnhandledRuleApplicationCachePolicyError, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnhandledRuleApplicationCachePolicyError"), policy, error);
}

/// <summary>
/// Order is assembly name, endpoint path, entity name, with the entity last unlike its type-loading
/// sibling.
/// </summary>
public static RuntimeErrorMessage StateUnableToLoadBoundAssemblySpecifiedForEntity(System.String assemblyName, System.String endpointPath, System.String entityName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadBoundAssemblySpecifiedForEntity, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadBoundAssemblySpecifiedForEntity"), assemblyName, endpointPath, entityName);
}

/// <summary>
/// Four values: member, class full name, exception type full name, external message.
/// </summary>
public static RuntimeErrorMessage ExternalMemberThrewException(System.String memberName, System.String classFullName, System.String exceptionTypeFullName, System.String externalErrorMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.ExternalMemberThrewException, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("ExternalMemberThrewException"), memberName, classFullName, exceptionTypeFullName, externalErrorMessage);
}

/// <summary>
/// Single value: the inner error text.
/// </summary>
public static RuntimeErrorMessage SDKErrorCreatingElementValue(System.String innerErrorMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKErrorCreatingElementValue, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKErrorCreatingElementValue"), innerErrorMessage);
}

/// <summary>
/// Single value: the type name of the value source.
/// </summary>
public static RuntimeErrorMessage SDKInvalidElementValueSourceType(System.String unsupportedElementValueTypeName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKInvalidElementValueSourceType, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKInvalidElementValueSourceType"), unsupportedElementValueTypeName);
}

/// <summary>
/// Same shape as IntegrationExceptionOccured, but with this code and the integration resource
/// class.
/// </summary>
public static RuntimeErrorMessage IntegrationExceptionWrapper(System.String integrationErrorMessage)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.IntegrationExceptionWrapper, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("IntegrationExceptionWrapper"), integrationErrorMessage);
}

/// <summary>
/// Parameterless message for null refresh settings.
/// </summary>
public static RuntimeErrorMessage CatalogRefreshSettingsMayNotBeNull()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CatalogRefreshSettingsMayNotBeNull, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("CatalogRefreshSettingsMayNotBeNull"));
}

/// <summary>
/// Order is URI, timeout, elapsed, error. A 30-second limit hit at 31 seconds passes the URI, "30",
/// "31", then the error text.
/// </summary>
public static RuntimeErrorMessage SDKCatalogConnectionFailure(System.String catalogUri, System.String timeoutSeconds, System.String elapsedSeconds, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogConnectionFailure, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogConnectionFailure"), catalogUri, timeoutSeconds, elapsedSeconds, error);
}

/// <summary>
/// Parameterless message for the cached app.
/// </summary>
public static RuntimeErrorMessage SDKCatalogUnableToReadCachedRuleApp()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogUnableToReadCachedRuleApp, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogUnableToReadCachedRuleApp"));
}

/// <summary>
/// Parameterless message for assigned entities.
/// </summary>
public static RuntimeErrorMessage SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection"));
}

/// <summary>
/// Single value: the object type name.
/// </summary>
public static RuntimeErrorMessage SDKCannotCreateEngineObjectOnThreadExecutingRules(System.String objectTypeName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotCreateEngineObjectOnThreadExecutingRules, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotCreateEngineObjectOnThreadExecutingRules"), objectTypeName);
}

/// <summary>
/// Single value: error text. Read and write variants for XML follow.
/// </summary>
public static RuntimeErrorMessage StateUnableToReadXml(System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToReadXml, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToReadXml"), error);
}

/// <summary>
/// Write counterpart of StateUnableToReadXml.
/// </summary>
public static RuntimeErrorMessage StateUnableToWriteXml(System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToWriteXml, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToWriteXml"), error);
}

/// <summary>
/// Temporary-file variant of the XML write message.
/// </summary>
public static RuntimeErrorMessage StateUnableToWriteTempXml(System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToWriteTempXml, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToWriteTempXml"), error);
}

/// <summary>
/// Single value: the error text.
/// </summary>
public static RuntimeErrorMessage StateUnableToLoadBoundObject(System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadBoundObject, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadBoundObject"), error);
}

/// <summary>
/// Load side of the session-state pair.
/// </summary>
public static RuntimeErrorMessage StateUnableToLoadSessionState(System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadSessionState, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadSessionState"), error);
}

/// <summary>
/// Save side of the session-state pair.
/// </summary>
public static RuntimeErrorMessage StateUnableToSaveSessionState(System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToSaveSessionState, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToSaveSessionState"), error);
}

/// <summary>
/// Name first, error second. "Sdk" is in mixed case here and the key must match.
/// </summary>
public static RuntimeErrorMessage SdkUnableToCreateEntity(System.String entityName, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SdkUnableToCreateEntity, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SdkUnableToCreateEntity"), entityName, error);
}

/// <summary>
/// Rule set name first, error second.
/// </summary>
public static RuntimeErrorMessage SDKUnableToCreateIndependentRuleSet(System.String ruleSetName, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCreateIndependentRuleSet, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCreateIndependentRuleSet"), ruleSetName, error);
}

/// <summary>
/// Element id first, error second.
/// </summary>
public static RuntimeErrorMessage SDKUnableToFindElement(System.String elementId, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindElement, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindElement"), elementId, error);
}

/// <summary>
/// Element id then error, for the getter.
/// </summary>
public static RuntimeErrorMessage SDKUnableToGetValue(System.String elementId, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToGetValue, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToGetValue"), elementId, error);
}

/// <summary>
/// Entity id then error.
/// </summary>
public static RuntimeErrorMessage SDKUnableToRemoveEntity(System.String entityId, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToRemoveEntity, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToRemoveEntity"), entityId, error);
}

/// <summary>
/// Element id then error, for the setter. It mirrors SDKUnableToGetValue.
/// </summary>
public static RuntimeErrorMessage SDKUnableToSetValue(System.String elementId, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToSetValue, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToSetValue"), elementId, error);
}

/// <summary>
/// Parameterless message for cross-session values.
/// </summary>
public static RuntimeErrorMessage StateCannotConsumeValueFromAnotherSession()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateCannotConsumeValueFromAnotherSession, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateCannotConsumeValueFromAnotherSession"));
}

/// <summary>
/// Single value: the rule set id.
/// </summary>
public static RuntimeErrorMessage SDKUnableToResolveIndependentRuleSet(System.String ruleSetId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToResolveIndependentRuleSet, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToResolveIndependentRuleSet"), ruleSetId);
}

/// <summary>
/// Rule set id first, error second.
/// </summary>
public static RuntimeErrorMessage SDKUnableToRemoveIndependentRuleSet(System.String ruleSetId, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToRemoveIndependentRuleSet, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToRemoveIndependentRuleSet"), ruleSetId, error);
}

/// <summary>
/// Assembly name first, type name second.
/// </summary>
public static RuntimeErrorMessage CannotFindExternalAssemblyForType(System.String assemblyName, System.String typeName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindExternalAssemblyForType, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("CannotFindExternalAssemblyForType"), assemblyName, typeName);
}

/// <summary>
/// Order is instance id, new entity id, existing entity id. Swapping the last two at a call site
/// swaps which entity the message names as existing.
/// </summary>
public static RuntimeErrorMessage StateUnableToAssignDuplicateInstanceId(System.String instanceId, System.String newEntityId, System.String existingEntityId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToAssignDuplicateInstanceId, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToAssignDuplicateInstanceId"), instanceId, newEntityId, existingEntityId);
}

/// <summary>
/// Parameterless message about storing rule values. Its rule-values sibling follows.
/// </summary>
public static RuntimeErrorMessage SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues"));
}

/// <summary>
/// Sibling of the execution-count message above.
/// </summary>
public static RuntimeErrorMessage SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues"));
}

/// <summary>
/// Connection type name first, assembly name second.
/// </summary>
public static RuntimeErrorMessage UnableToLoadDatabaseDriver(System.String connectionTypeName, System.String assemblyName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToLoadDatabaseDriver, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnableToLoadDatabaseDriver"), connectionTypeName, assemblyName);
}

/// <summary>
/// Single value: the resource identifier.
/// </summary>
public static RuntimeErrorMessage CannotFindDynamicMethodAssemblyKeyPair(System.String resourceIdentifier)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindDynamicMethodAssemblyKeyPair, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("CannotFindDynamicMethodAssemblyKeyPair"), resourceIdentifier);
}

/// <summary>
/// Single value: the assembly name.
/// </summary>
public static RuntimeErrorMessage UnableToEnumerateAssemblyTypes(System.String assemblyName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToEnumerateAssemblyTypes, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnableToEnumerateAssemblyTypes"), assemblyName);
}

/// <summary>
/// Single value: the qualified type name.
/// </summary>
public static RuntimeErrorMessage UnableToLoadTypeFromAssembly(System.String fqTypeName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToLoadTypeFromAssembly, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnableToLoadTypeFromAssembly"), fqTypeName);
}

/// <summary>
/// Query name first, error second.
/// </summary>
public static RuntimeErrorMessage DatabaseQueryError(System.String queryName, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.DatabaseQueryError, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("DatabaseQueryError"), queryName, error);
}

/// <summary>
/// Parameterless message for trace files.
/// </summary>
public static RuntimeErrorMessage UnableToOpenInvalidRuleTraceFile()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToOpenInvalidRuleTraceFile, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnableToOpenInvalidRuleTraceFile"));
}

/// <summary>
/// Single value: the category name.
/// </summary>
public static RuntimeErrorMessage SDKUnableToFindCategory(System.String categoryName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindCategory, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindCategory"), categoryName);
}

/// <summary>
/// JSON read counterpart of StateUnableToReadXml.
/// </summary>
public static RuntimeErrorMessage StateUnableToReadJson(System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToReadJson, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToReadJson"), error);
}

/// <summary>
/// JSON write counterpart of StateUnableToWriteXml.
/// </summary>
public static RuntimeErrorMessage StateUnableToWriteJson(System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToWriteJson, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToWriteJson"), error);
}

/// <summary>
/// Single value: the entity id.
/// </summary>
public static RuntimeErrorMessage StateContainerDisconnectedFromSession(System.String entityId)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.StateContainerDisconnectedFromSession, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("StateContainerDisconnectedFromSession"), entityId);
}

/// <summary>
/// Parameterless message for the locale case.
/// </summary>
public static RuntimeErrorMessage LocaleEnUsPosixIsNotSupportedNetCore()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.LocaleEnUsPosixIsNotSupportedNetCore, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("LocaleEnUsPosixIsNotSupportedNetCore"));
}

/// <summary>
/// Parameterless; the first of five bound-collection operation messages, each with its own code.
/// </summary>
public static RuntimeErrorMessage UnsupportedBoundCollectionAddMember()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionAddMember, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionAddMember"));
}

/// <summary>
/// Remove-by-index variant. The duplicate-members case has a separate code below.
/// </summary>
public static RuntimeErrorMessage UnsupportedBoundCollectionRemoveByIndex()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionRemoveByIndex, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionRemoveByIndex"));
}

/// <summary>
/// Set-member variant.
/// </summary>
public static RuntimeErrorMessage UnsupportedBoundCollectionSetMember()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionSetMember, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionSetMember"));
}

/// <summary>
/// Sort variant.
/// </summary>
public static RuntimeErrorMessage UnsupportedBoundCollectionSort()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionSort, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionSort"));
}

/// <summary>
/// Clear variant.
/// </summary>
public static RuntimeErrorMessage UnsupportedBoundCollectionClear()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionClear, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionClear"));
}

/// <summary>
/// Duplicate-members case of remove-by-index. It is kept apart from the plain variant.
/// </summary>
public static RuntimeErrorMessage UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers"));
}

/// <summary>
/// Parameterless message for the add result.
/// </summary>
public static RuntimeErrorMessage BoundCollectionDidNotAddItem()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.BoundCollectionDidNotAddItem, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("BoundCollectionDidNotAddItem"));
}

/// <summary>
/// Parameterless message for circular references.
/// </summary>
public static RuntimeErrorMessage CannotSerializeHierarchicalJsonWithCircularReference()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotSerializeHierarchicalJsonWithCircularReference, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("CannotSerializeHierarchicalJsonWithCircularReference"));
}

/// <summary>
/// Parameterless message for async calls.
/// </summary>
public static RuntimeErrorMessage CannotCallAsyncMethodsFromAUDF()
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.CannotCallAsyncMethodsFromAUDF, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("CannotCallAsyncMethodsFromAUDF"));
}

/// <summary>
/// Decision name first, error second, matching SdkUnableToCreateEntity.
/// </summary>
public static RuntimeErrorMessage SdkUnableToCreateDecision(System.String decisionName, System.String error)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SdkUnableToCreateDecision, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SdkUnableToCreateDecision"), decisionName, error);
}

/// <summary>
/// Single value: the decision name.
/// </summary>
public static RuntimeErrorMessage DecisionNameNotFound(System.String decisionName)
{
			return RuntimeErrorMessage.Create(RuntimeErrorCode.DecisionNameNotFound, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("DecisionNameNotFound"), decisionName);
}

/// <summary>
/// Last factory method. It is parameterless and reads the integration resources.
/// </summary>
public static RuntimeErrorMessage SDKUnableToApplyOverrides()
{
			// The final lookup follows the same rule as all above: the literal key must exist in
			// IntegrationExceptionTemplates, or GetString yields null.
			return RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToApplyOverrides, IxbeLix.Runtime.Exceptions.IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToApplyOverrides"));
}

}

}
