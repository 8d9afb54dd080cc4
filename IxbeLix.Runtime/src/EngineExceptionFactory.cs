/*
 * Builds the runtime's EngineException objects from one place. Each factory method pairs the
 * RuntimeErrorCode member and the EngineExceptionTemplates entry that share its name, passes any
 * string details to RuntimeErrorMessage.Create, and wraps the resulting message in a new
 * EngineException. Errors come as overload pairs, one without and one with an inner exception, so
 * a caller that catches a lower-level failure can keep it attached. The methods only build and
 * return the exception, and throwing it is left to the caller. The file also holds a parser that
 * turns a stored code name back into RuntimeErrorCode, a helper that picks between two
 * numeric-cast errors by checking for NaN, and a nested Expressions class that exposes two
 * factories as LINQ expression nodes for generated code.
 */
using System;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Exceptions;
using LinqExpression = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// All members are static, so the class is never instantiated in practice and works as a
	/// catalogue of factories. Its internal declaration keeps the public methods out of reach of
	/// code that cannot see internal types. Each method returns a fresh exception rather than a
	/// shared instance, so callers may throw or decorate the result without affecting other call
	/// sites.
	/// </summary>
	internal class EngineExceptionFactory
	{
		/// <summary>
		/// Takes no detail arguments, so Create sees only the code and the template. Nothing passed
		/// here identifies which type was involved, and a caller that knows the type has to report
		/// it another way.
		/// </summary>
		public static EngineException BoundTypeCannotBeAbstract()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundTypeCannotBeAbstract, EngineExceptionTemplates.BoundTypeCannotBeAbstract));
		}

		/// <summary>
		/// Use this overload from a catch block: the caught exception goes to the EngineException
		/// constructor next to the message, so the root cause is not discarded when the failure is
		/// translated into an engine error.
		/// </summary>
		public static EngineException BoundTypeCannotBeAbstract(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundTypeCannotBeAbstract, EngineExceptionTemplates.BoundTypeCannotBeAbstract), innerException);
		}

		/// <summary>
		/// Parameterless like its abstract-type sibling above. Only the code tells a reader of logs
		/// which of the bound-type checks failed, so keep the code distinct from the other
		/// BoundType codes.
		/// </summary>
		public static EngineException BoundTypeCannotBeInterface()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundTypeCannotBeInterface, EngineExceptionTemplates.BoundTypeCannotBeInterface));
		}

		/// <summary>
		/// Same code and template as the overload above, plus the caught exception, which gives
		/// whoever handles the error access to the underlying failure.
		/// </summary>
		public static EngineException BoundTypeCannotBeInterface(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundTypeCannotBeInterface, EngineExceptionTemplates.BoundTypeCannotBeInterface), innerException);
		}

		/// <summary>
		/// The method, the RuntimeErrorCode member and the template entry share one name, as
		/// everywhere in this class. Keeping all three in step lets a code seen in a log lead
		/// straight back to the factory that produced it.
		/// </summary>
		public static EngineException BoundTypeCannotBeObject()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundTypeCannotBeObject, EngineExceptionTemplates.BoundTypeCannotBeObject));
		}

		/// <summary>
		/// The inner-exception variant. Passing null here builds the same message as the
		/// parameterless overload and hands null on as the inner exception.
		/// </summary>
		public static EngineException BoundTypeCannotBeObject(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundTypeCannotBeObject, EngineExceptionTemplates.BoundTypeCannotBeObject), innerException);
		}

		/// <summary>
		/// No argument carries the name of the null member or value, so the message text comes
		/// entirely from the template selected by the code.
		/// </summary>
		public static EngineException BoundValueCannotBeNull()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundValueCannotBeNull, EngineExceptionTemplates.BoundValueCannotBeNull));
		}

		/// <summary>
		/// Pairs the null-value code with a caught exception, for call sites that detect the null
		/// only after something else has already thrown.
		/// </summary>
		public static EngineException BoundValueCannotBeNull(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundValueCannotBeNull, EngineExceptionTemplates.BoundValueCannotBeNull), innerException);
		}

		/// <summary>
		/// No values reach Create, so the message for this code is fixed text. Callers cannot say
		/// which object was being assigned.
		/// </summary>
		public static EngineException CannotAssignGlobalScriptObjectPrototype()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignGlobalScriptObjectPrototype, EngineExceptionTemplates.CannotAssignGlobalScriptObjectPrototype));
		}

		/// <summary>
		/// Keeps the caught exception attached to the fixed prototype-assignment message, so the
		/// original stack is still available to whoever handles the result.
		/// </summary>
		public static EngineException CannotAssignGlobalScriptObjectPrototype(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignGlobalScriptObjectPrototype, EngineExceptionTemplates.CannotAssignGlobalScriptObjectPrototype), innerException);
		}

		/// <summary>
		/// A separate code from the prototype case above, so handlers can tell the two
		/// global-assignment failures apart by RuntimeErrorCode alone.
		/// </summary>
		public static EngineException CannotAssignGlobalUtilInstance()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignGlobalUtilInstance, EngineExceptionTemplates.CannotAssignGlobalUtilInstance));
		}

		/// <summary>
		/// Inner-exception form of the util-instance error. It carries the same code, so handlers
		/// that switch on the code treat both overloads alike.
		/// </summary>
		public static EngineException CannotAssignGlobalUtilInstance(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignGlobalUtilInstance, EngineExceptionTemplates.CannotAssignGlobalUtilInstance), innerException);
		}

		/// <summary>
		/// First of four parameterless CannotConfigure factories. Each uses its own code, so the
		/// message names which service failed to configure without any argument from the caller.
		/// </summary>
		public static EngineException CannotConfigureWorkflowLoaderService()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowLoaderService, EngineExceptionTemplates.CannotConfigureWorkflowLoaderService));
		}

		/// <summary>
		/// Attach the exception raised while configuring the loader service here. The configuration
		/// failure then reports both the engine code and the underlying cause.
		/// </summary>
		public static EngineException CannotConfigureWorkflowLoaderService(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowLoaderService, EngineExceptionTemplates.CannotConfigureWorkflowLoaderService), innerException);
		}

		/// <summary>
		/// Persistence-service counterpart of the loader factory. It also takes no detail strings,
		/// so the code alone distinguishes it.
		/// </summary>
		public static EngineException CannotConfigureWorkflowPersistenceService()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowPersistenceService, EngineExceptionTemplates.CannotConfigureWorkflowPersistenceService));
		}

		/// <summary>
		/// Wraps a caught persistence-configuration failure. The inner exception is the only place
		/// where the details of that failure survive.
		/// </summary>
		public static EngineException CannotConfigureWorkflowPersistenceService(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowPersistenceService, EngineExceptionTemplates.CannotConfigureWorkflowPersistenceService), innerException);
		}

		/// <summary>
		/// Scheduler-service member of the CannotConfigure group. It builds a fixed message from
		/// code and template.
		/// </summary>
		public static EngineException CannotConfigureWorkflowSchedulerService()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowSchedulerService, EngineExceptionTemplates.CannotConfigureWorkflowSchedulerService));
		}

		/// <summary>
		/// Scheduler variant carrying the caught exception, for use inside the catch that guards
		/// the scheduler setup.
		/// </summary>
		public static EngineException CannotConfigureWorkflowSchedulerService(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowSchedulerService, EngineExceptionTemplates.CannotConfigureWorkflowSchedulerService), innerException);
		}

		/// <summary>
		/// Type-provider member of the CannotConfigure group. It has no arguments, so nothing about
		/// which provider was involved enters the message.
		/// </summary>
		public static EngineException CannotConfigureWorkflowTypeProvider()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowTypeProvider, EngineExceptionTemplates.CannotConfigureWorkflowTypeProvider));
		}

		/// <summary>
		/// Type-provider variant with an inner exception, keeping the provider's own error beside
		/// the engine code.
		/// </summary>
		public static EngineException CannotConfigureWorkflowTypeProvider(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConfigureWorkflowTypeProvider, EngineExceptionTemplates.CannotConfigureWorkflowTypeProvider), innerException);
		}

		/// <summary>
		/// The negative number itself is not an argument, so the offending value never reaches the
		/// message. Log it or wrap an exception that mentions it if the value matters.
		/// </summary>
		public static EngineException CannotConvertNegativeNumberToDate()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConvertNegativeNumberToDate, EngineExceptionTemplates.CannotConvertNegativeNumberToDate));
		}

		/// <summary>
		/// Lets a conversion routine that caught an error while building a date report it under the
		/// negative-number code without losing that error.
		/// </summary>
		public static EngineException CannotConvertNegativeNumberToDate(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConvertNegativeNumberToDate, EngineExceptionTemplates.CannotConvertNegativeNumberToDate), innerException);
		}

		/// <summary>
		/// Has a code separate from the Date variant above. The caller must pick the factory that
		/// matches the target kind, because the code is what tells the two failures apart.
		/// </summary>
		public static EngineException CannotConvertNegativeNumberToDateTime()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConvertNegativeNumberToDateTime, EngineExceptionTemplates.CannotConvertNegativeNumberToDateTime));
		}

		/// <summary>
		/// DateTime counterpart that also keeps a caught exception, mirroring the Date pair above
		/// it.
		/// </summary>
		public static EngineException CannotConvertNegativeNumberToDateTime(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotConvertNegativeNumberToDateTime, EngineExceptionTemplates.CannotConvertNegativeNumberToDateTime), innerException);
		}

		/// <summary>
		/// arg0 is the only value forwarded to Create. Any non-string detail such as a Type must be
		/// turned into text by the caller first, for example with its FullName.
		/// </summary>
		public static EngineException CannotCreateWorkflowType(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotCreateWorkflowType, EngineExceptionTemplates.CannotCreateWorkflowType, arg0));
		}

		/// <summary>
		/// Same single detail string as above, plus the exception raised while the type was being
		/// created, so both the engine message and the root failure are kept.
		/// </summary>
		public static EngineException CannotCreateWorkflowType(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotCreateWorkflowType, EngineExceptionTemplates.CannotCreateWorkflowType, arg0), innerException);
		}

		/// <summary>
		/// Parameterless, so the message cannot name the referenced object whose set indexer was
		/// missing. Only the code identifies the failure.
		/// </summary>
		public static EngineException CannotFindSetIndexerForReferencedObject()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindSetIndexerForReferencedObject, EngineExceptionTemplates.CannotFindSetIndexerForReferencedObject));
		}

		/// <summary>
		/// Adds an inner exception to the set-indexer error. Useful when the indexer lookup itself
		/// threw rather than returning nothing.
		/// </summary>
		public static EngineException CannotFindSetIndexerForReferencedObject(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindSetIndexerForReferencedObject, EngineExceptionTemplates.CannotFindSetIndexerForReferencedObject), innerException);
		}

		/// <summary>
		/// Two values reach Create in the order arg0 then arg1. The parameter names give no hint
		/// which is which, so check the template text before adding a call site, because swapping
		/// them silently produces a misleading message.
		/// </summary>
		public static EngineException CannotLoadAssemblyReferenceForWorkflow(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadAssemblyReferenceForWorkflow, EngineExceptionTemplates.CannotLoadAssemblyReferenceForWorkflow, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form. The two strings keep the same positions as in the overload above,
		/// and the load failure is attached as the cause.
		/// </summary>
		public static EngineException CannotLoadAssemblyReferenceForWorkflow(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadAssemblyReferenceForWorkflow, EngineExceptionTemplates.CannotLoadAssemblyReferenceForWorkflow, arg0, arg1), innerException);
		}

		/// <summary>
		/// Again two anonymous strings in a fixed order. Keep call sites consistent with each
		/// other, since Create receives arg0 first and arg1 second with no naming to catch a swap.
		/// </summary>
		public static EngineException CannotLoadProxyTypeForWebService(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadProxyTypeForWebService, EngineExceptionTemplates.CannotLoadProxyTypeForWebService, arg0, arg1));
		}

		/// <summary>
		/// Carries the exception thrown while loading the proxy type, for example from reflection,
		/// in addition to the two detail strings.
		/// </summary>
		public static EngineException CannotLoadProxyTypeForWebService(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadProxyTypeForWebService, EngineExceptionTemplates.CannotLoadProxyTypeForWebService, arg0, arg1), innerException);
		}

		/// <summary>
		/// A single detail string. Non-text values must be converted by the caller, because only
		/// strings are accepted here.
		/// </summary>
		public static EngineException CannotLoadWorkflow(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadWorkflow, EngineExceptionTemplates.CannotLoadWorkflow, arg0));
		}

		/// <summary>
		/// Use inside the catch that surrounds workflow loading, so the underlying load error
		/// becomes the inner exception of the engine error.
		/// </summary>
		public static EngineException CannotLoadWorkflow(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadWorkflow, EngineExceptionTemplates.CannotLoadWorkflow, arg0), innerException);
		}

		/// <summary>
		/// The one string goes to Create after the code and template. A null reference compiles
		/// here, and what Create makes of it is decided in Create.
		/// </summary>
		public static EngineException CannotLoadWorkflowType(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadWorkflowType, EngineExceptionTemplates.CannotLoadWorkflowType, arg0));
		}

		/// <summary>
		/// Type-loading variant with the caught exception attached. Its code differs from
		/// CannotLoadWorkflow, so handlers can separate the two.
		/// </summary>
		public static EngineException CannotLoadWorkflowType(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadWorkflowType, EngineExceptionTemplates.CannotLoadWorkflowType, arg0), innerException);
		}

		/// <summary>
		/// addlDetail is the only caller-supplied text. Put whatever extra description the call
		/// site has into this one string, since the method offers no other slot.
		/// </summary>
		public static EngineException CannotLoadXomlWorkflow(string addlDetail)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadXomlWorkflow, EngineExceptionTemplates.CannotLoadXomlWorkflow, addlDetail));
		}

		/// <summary>
		/// Keeps a parser or loader exception as the inner exception while addlDetail goes into the
		/// message.
		/// </summary>
		public static EngineException CannotLoadXomlWorkflow(string addlDetail, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotLoadXomlWorkflow, EngineExceptionTemplates.CannotLoadXomlWorkflow, addlDetail), innerException);
		}

		/// <summary>
		/// The two strings reach Create in the order arg0 then arg1. Keep every call site passing
		/// them the same way so messages stay comparable across the engine.
		/// </summary>
		public static EngineException CannotResolvePropertyForWorkflowType(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotResolvePropertyForWorkflowType, EngineExceptionTemplates.CannotResolvePropertyForWorkflowType, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception variant of the property-resolution error, with the same two-string
		/// layout as above.
		/// </summary>
		public static EngineException CannotResolvePropertyForWorkflowType(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotResolvePropertyForWorkflowType, EngineExceptionTemplates.CannotResolvePropertyForWorkflowType, arg0, arg1), innerException);
		}

		/// <summary>
		/// elementId is forwarded as given. An identifier held in a non-string form must be turned
		/// into text before the call.
		/// </summary>
		public static EngineException CannotSetValueOfCollection(string elementId)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotSetValueOfCollection, EngineExceptionTemplates.CannotSetValueOfCollection, elementId));
		}

		/// <summary>
		/// Adds the caught exception to the collection-set error, so the reason the assignment
		/// failed stays reachable next to the elementId in the message.
		/// </summary>
		public static EngineException CannotSetValueOfCollection(string elementId, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotSetValueOfCollection, EngineExceptionTemplates.CannotSetValueOfCollection, elementId), innerException);
		}

		/// <summary>
		/// Three anonymous strings go to Create in order arg0, arg1, arg2. With no descriptive
		/// names, the template is the only guide to which value belongs in which position.
		/// </summary>
		public static EngineException CompileErrorsFoundInUdfLibrary(string arg0, string arg1, string arg2)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CompileErrorsFoundInUdfLibrary, EngineExceptionTemplates.CompileErrorsFoundInUdfLibrary, arg0, arg1, arg2));
		}

		/// <summary>
		/// Four-argument form: the same three strings in the same order, with the compiler's
		/// exception last.
		/// </summary>
		public static EngineException CompileErrorsFoundInUdfLibrary(string arg0, string arg1, string arg2, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CompileErrorsFoundInUdfLibrary, EngineExceptionTemplates.CompileErrorsFoundInUdfLibrary, arg0, arg1, arg2), innerException);
		}

		/// <summary>
		/// Takes no arguments, so the message cannot say which argument or which complex type was
		/// rejected.
		/// </summary>
		public static EngineException ComplexInstancesAreNotSupportedUDFArguments()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ComplexInstancesAreNotSupportedUDFArguments, EngineExceptionTemplates.ComplexInstancesAreNotSupportedUDFArguments));
		}

		/// <summary>
		/// Complex-argument error with the caught exception attached as the cause.
		/// </summary>
		public static EngineException ComplexInstancesAreNotSupportedUDFArguments(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ComplexInstancesAreNotSupportedUDFArguments, EngineExceptionTemplates.ComplexInstancesAreNotSupportedUDFArguments), innerException);
		}

		/// <summary>
		/// One detail string. Callers that start from a caught exception usually have richer data
		/// for the second overload.
		/// </summary>
		public static EngineException ErrorDuringWorkflowExecution(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorDuringWorkflowExecution, EngineExceptionTemplates.ErrorDuringWorkflowExecution, arg0));
		}

		/// <summary>
		/// Preferred inside execution catch blocks: the exception that interrupted the workflow
		/// becomes the inner exception instead of being reduced to text in arg0.
		/// </summary>
		public static EngineException ErrorDuringWorkflowExecution(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorDuringWorkflowExecution, EngineExceptionTemplates.ErrorDuringWorkflowExecution, arg0), innerException);
		}

		/// <summary>
		/// A single service-related detail string is forwarded. Format any counts or identifiers as
		/// text before calling.
		/// </summary>
		public static EngineException ErrorInWorkflowService(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorInWorkflowService, EngineExceptionTemplates.ErrorInWorkflowService, arg0));
		}

		/// <summary>
		/// Wraps the service's own exception under the ErrorInWorkflowService code.
		/// </summary>
		public static EngineException ErrorInWorkflowService(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorInWorkflowService, EngineExceptionTemplates.ErrorInWorkflowService, arg0), innerException);
		}

		/// <summary>
		/// Two strings in the order arg0, arg1. The code is distinct from CannotCreateWorkflowType
		/// above, which takes only one string.
		/// </summary>
		public static EngineException ErrorWhileCreatingWorkflowType(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorWhileCreatingWorkflowType, EngineExceptionTemplates.ErrorWhileCreatingWorkflowType, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the two-string creation error. Keep the argument order identical
		/// to the overload above.
		/// </summary>
		public static EngineException ErrorWhileCreatingWorkflowType(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorWhileCreatingWorkflowType, EngineExceptionTemplates.ErrorWhileCreatingWorkflowType, arg0, arg1), innerException);
		}

		/// <summary>
		/// Two strings, arg0 then arg1. Both reach the message only if the template is written to
		/// use two values.
		/// </summary>
		public static EngineException ErrorWhileExecutingWorkflowAction(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorWhileExecutingWorkflowAction, EngineExceptionTemplates.ErrorWhileExecutingWorkflowAction, arg0, arg1));
		}

		/// <summary>
		/// Attaches the exception raised by the failing action, so the action's own stack is not
		/// lost when it is reported through the engine.
		/// </summary>
		public static EngineException ErrorWhileExecutingWorkflowAction(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorWhileExecutingWorkflowAction, EngineExceptionTemplates.ErrorWhileExecutingWorkflowAction, arg0, arg1), innerException);
		}

		/// <summary>
		/// Parameterless instrumentation error with a fixed message. Use the name exactly as
		/// spelled, since the method, code and template names must all match.
		/// </summary>
		public static EngineException ExpectingewframeIdOnEngineSessionInstrumentation()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpectingewframeIdOnEngineSessionInstrumentation, EngineExceptionTemplates.ExpectingewframeIdOnEngineSessionInstrumentation));
		}

		/// <summary>
		/// Same code with an inner exception, for use where the instrumentation check runs inside a
		/// guarded block.
		/// </summary>
		public static EngineException ExpectingewframeIdOnEngineSessionInstrumentation(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpectingewframeIdOnEngineSessionInstrumentation, EngineExceptionTemplates.ExpectingewframeIdOnEngineSessionInstrumentation), innerException);
		}

		/// <summary>
		/// Another parameterless instrumentation error, kept under its own code so the two
		/// instrumentation checks can be told apart in logs.
		/// </summary>
		public static EngineException ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation, EngineExceptionTemplates.ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation));
		}

		/// <summary>
		/// Inner-exception form of the aggregate-argument instrumentation error.
		/// </summary>
		public static EngineException ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation, EngineExceptionTemplates.ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation), innerException);
		}

		/// <summary>
		/// Takes no argument describing the expression, so the message cannot show which target was
		/// rejected.
		/// </summary>
		public static EngineException ExpressionCannotAssignAValueToThisExpression()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotAssignAValueToThisExpression, EngineExceptionTemplates.ExpressionCannotAssignAValueToThisExpression));
		}

		/// <summary>
		/// Assignment-target error with a caught exception attached as its cause.
		/// </summary>
		public static EngineException ExpressionCannotAssignAValueToThisExpression(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotAssignAValueToThisExpression, EngineExceptionTemplates.ExpressionCannotAssignAValueToThisExpression), innerException);
		}

		/// <summary>
		/// arg0 is the one string passed to Create. Keep the name spelled exactly as declared when
		/// calling, since the code and template use the same spelling.
		/// </summary>
		public static EngineException FunctionCannotProduceAnAsssignmentTarget(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.FunctionCannotProduceAnAsssignmentTarget, EngineExceptionTemplates.FunctionCannotProduceAnAsssignmentTarget, arg0));
		}

		/// <summary>
		/// Inner-exception variant with the same single string.
		/// </summary>
		public static EngineException FunctionCannotProduceAnAsssignmentTarget(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.FunctionCannotProduceAnAsssignmentTarget, EngineExceptionTemplates.FunctionCannotProduceAnAsssignmentTarget, arg0), innerException);
		}

		/// <summary>
		/// Fixed-text error with no arguments. Only the code separates it from the other query
		/// errors.
		/// </summary>
		public static EngineException InlineTableQueriesOnlySupportInputArgs()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InlineTableQueriesOnlySupportInputArgs, EngineExceptionTemplates.InlineTableQueriesOnlySupportInputArgs));
		}

		/// <summary>
		/// Keeps an exception caught while processing the inline query attached to the fixed
		/// message.
		/// </summary>
		public static EngineException InlineTableQueriesOnlySupportInputArgs(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InlineTableQueriesOnlySupportInputArgs, EngineExceptionTemplates.InlineTableQueriesOnlySupportInputArgs), innerException);
		}

		/// <summary>
		/// No argument carries the bad format string, so the message cannot echo it. Wrap the
		/// formatting exception with the overload below if that text is needed.
		/// </summary>
		public static EngineException InvalidFormatStringForFormatFunction()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidFormatStringForFormatFunction, EngineExceptionTemplates.InvalidFormatStringForFormatFunction));
		}

		/// <summary>
		/// Useful when a formatting call such as string.Format throws a FormatException: passing it
		/// here keeps that exception as the cause.
		/// </summary>
		public static EngineException InvalidFormatStringForFormatFunction(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidFormatStringForFormatFunction, EngineExceptionTemplates.InvalidFormatStringForFormatFunction), innerException);
		}

		/// <summary>
		/// Two strings in the order arg0, arg1. Group counts must be converted to text first, for
		/// example 2 as "2".
		/// </summary>
		public static EngineException InvalidNumberOfGroupsSpecifiedInMatchedRegex(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidNumberOfGroupsSpecifiedInMatchedRegex, EngineExceptionTemplates.InvalidNumberOfGroupsSpecifiedInMatchedRegex, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the matched-regex error, with the same two-string order.
		/// </summary>
		public static EngineException InvalidNumberOfGroupsSpecifiedInMatchedRegex(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidNumberOfGroupsSpecifiedInMatchedRegex, EngineExceptionTemplates.InvalidNumberOfGroupsSpecifiedInMatchedRegex, arg0, arg1), innerException);
		}

		/// <summary>
		/// A separate code from the matched-regex error above, with the same two-string shape. Pick
		/// the one that matches which regex the check was run against.
		/// </summary>
		public static EngineException InvalidNumberOfGroupsSpecifiedInSpecifiedRegex(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidNumberOfGroupsSpecifiedInSpecifiedRegex, EngineExceptionTemplates.InvalidNumberOfGroupsSpecifiedInSpecifiedRegex, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the specified-regex error.
		/// </summary>
		public static EngineException InvalidNumberOfGroupsSpecifiedInSpecifiedRegex(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidNumberOfGroupsSpecifiedInSpecifiedRegex, EngineExceptionTemplates.InvalidNumberOfGroupsSpecifiedInSpecifiedRegex, arg0, arg1), innerException);
		}

		/// <summary>
		/// The order is maximum first, then the observed count. A limit of 500 reached at 501 is
		/// passed as ("500", "501"). Both are strings, so the caller formats the numbers and
		/// chooses their culture.
		/// </summary>
		public static EngineException LogicalExecutionCycleCountExceeded(string maxCycleCount, string cycleCount)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.LogicalExecutionCycleCountExceeded, EngineExceptionTemplates.LogicalExecutionCycleCountExceeded, maxCycleCount, cycleCount));
		}

		/// <summary>
		/// Same order, maxCycleCount before cycleCount, with the exception that stopped execution
		/// attached.
		/// </summary>
		public static EngineException LogicalExecutionCycleCountExceeded(string maxCycleCount, string cycleCount, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.LogicalExecutionCycleCountExceeded, EngineExceptionTemplates.LogicalExecutionCycleCountExceeded, maxCycleCount, cycleCount), innerException);
		}

		/// <summary>
		/// The configured timeout comes before the elapsed time. Both are pre-formatted strings, so
		/// a value such as a TimeSpan is rendered by the caller, and its format decides how it
		/// appears in the message.
		/// </summary>
		public static EngineException LogicalExecutionTimeoutExceeded(string executionTimeout, string elapsedTime)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.LogicalExecutionTimeoutExceeded, EngineExceptionTemplates.LogicalExecutionTimeoutExceeded, executionTimeout, elapsedTime));
		}

		/// <summary>
		/// Timeout error with an inner exception. Keep the configured-then-elapsed order used by
		/// the overload above.
		/// </summary>
		public static EngineException LogicalExecutionTimeoutExceeded(string executionTimeout, string elapsedTime, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.LogicalExecutionTimeoutExceeded, EngineExceptionTemplates.LogicalExecutionTimeoutExceeded, executionTimeout, elapsedTime), innerException);
		}

		/// <summary>
		/// arg0 is forwarded as given. Keep the method name exactly as spelled, because the code
		/// and template entries use the same spelling.
		/// </summary>
		public static EngineException MembeIsNotACallablePropertyOnBooleanObjects(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MembeIsNotACallablePropertyOnBooleanObjects, EngineExceptionTemplates.MembeIsNotACallablePropertyOnBooleanObjects, arg0));
		}

		/// <summary>
		/// Inner-exception form of the Boolean-member error.
		/// </summary>
		public static EngineException MembeIsNotACallablePropertyOnBooleanObjects(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MembeIsNotACallablePropertyOnBooleanObjects, EngineExceptionTemplates.MembeIsNotACallablePropertyOnBooleanObjects, arg0), innerException);
		}

		/// <summary>
		/// One member-name string. A null or unreadable name is not checked here and goes to Create
		/// unchanged.
		/// </summary>
		public static EngineException MemberIsNotAcallableMethod(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MemberIsNotAcallableMethod, EngineExceptionTemplates.MemberIsNotAcallableMethod, arg0));
		}

		/// <summary>
		/// Attaches the exception raised while trying to call the member.
		/// </summary>
		public static EngineException MemberIsNotAcallableMethod(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MemberIsNotAcallableMethod, EngineExceptionTemplates.MemberIsNotAcallableMethod, arg0), innerException);
		}

		/// <summary>
		/// The property counterpart of MemberIsNotAcallableMethod above. It has its own code, so
		/// the two cases stay separable.
		/// </summary>
		public static EngineException MemberIsNotACallableProperty(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MemberIsNotACallableProperty, EngineExceptionTemplates.MemberIsNotACallableProperty, arg0));
		}

		/// <summary>
		/// Inner-exception form of the property-call error.
		/// </summary>
		public static EngineException MemberIsNotACallableProperty(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MemberIsNotACallableProperty, EngineExceptionTemplates.MemberIsNotACallableProperty, arg0), innerException);
		}

		/// <summary>
		/// Parameterless, so the message does not name the bound type that lacks a default
		/// constructor.
		/// </summary>
		public static EngineException NoDefaultCtorForBoundType()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.NoDefaultCtorForBoundType, EngineExceptionTemplates.NoDefaultCtorForBoundType));
		}

		/// <summary>
		/// Useful around reflection-based construction: the exception thrown by the constructor
		/// lookup becomes the cause.
		/// </summary>
		public static EngineException NoDefaultCtorForBoundType(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.NoDefaultCtorForBoundType, EngineExceptionTemplates.NoDefaultCtorForBoundType), innerException);
		}

		/// <summary>
		/// arg0 is the single detail string. Any list of argument types has to be joined into one
		/// string by the caller.
		/// </summary>
		public static EngineException NoInstanceMethodMatchForConfiguredArgumentTypes(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.NoInstanceMethodMatchForConfiguredArgumentTypes, EngineExceptionTemplates.NoInstanceMethodMatchForConfiguredArgumentTypes, arg0));
		}

		/// <summary>
		/// Instance-method match error with the caught exception attached.
		/// </summary>
		public static EngineException NoInstanceMethodMatchForConfiguredArgumentTypes(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.NoInstanceMethodMatchForConfiguredArgumentTypes, EngineExceptionTemplates.NoInstanceMethodMatchForConfiguredArgumentTypes, arg0), innerException);
		}

		/// <summary>
		/// Fixed text with no arguments, so nothing about the collection or the key appears in the
		/// message.
		/// </summary>
		public static EngineException NoMatchingCollectionMemberFound()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.NoMatchingCollectionMemberFound, EngineExceptionTemplates.NoMatchingCollectionMemberFound));
		}

		/// <summary>
		/// Inner-exception form of the collection-member error.
		/// </summary>
		public static EngineException NoMatchingCollectionMemberFound(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.NoMatchingCollectionMemberFound, EngineExceptionTemplates.NoMatchingCollectionMemberFound), innerException);
		}

		/// <summary>
		/// The static counterpart of NoInstanceMethodMatchForConfiguredArgumentTypes, with the same
		/// single string. Its code tells handlers which lookup failed.
		/// </summary>
		public static EngineException NoStaticMethodMatchForConfiguredArgumentTypes(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.NoStaticMethodMatchForConfiguredArgumentTypes, EngineExceptionTemplates.NoStaticMethodMatchForConfiguredArgumentTypes, arg0));
		}

		/// <summary>
		/// Static-method match error with the caught exception attached.
		/// </summary>
		public static EngineException NoStaticMethodMatchForConfiguredArgumentTypes(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.NoStaticMethodMatchForConfiguredArgumentTypes, EngineExceptionTemplates.NoStaticMethodMatchForConfiguredArgumentTypes, arg0), innerException);
		}

		/// <summary>
		/// The duplicate parameter name is passed as arg0. A separate code from the variable case
		/// below lets handlers tell the two scope clashes apart.
		/// </summary>
		public static EngineException ParserParameterAlreadyDeclaredInThisScope(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ParserParameterAlreadyDeclaredInThisScope, EngineExceptionTemplates.ParserParameterAlreadyDeclaredInThisScope, arg0));
		}

		/// <summary>
		/// Inner-exception form of the duplicate-parameter error.
		/// </summary>
		public static EngineException ParserParameterAlreadyDeclaredInThisScope(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ParserParameterAlreadyDeclaredInThisScope, EngineExceptionTemplates.ParserParameterAlreadyDeclaredInThisScope, arg0), innerException);
		}

		/// <summary>
		/// arg0 carries the duplicated variable name. The shape is the same as the parameter
		/// factory above, with a different code.
		/// </summary>
		public static EngineException ParserVariableAlreadyDeclaredInThisScope(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ParserVariableAlreadyDeclaredInThisScope, EngineExceptionTemplates.ParserVariableAlreadyDeclaredInThisScope, arg0));
		}

		/// <summary>
		/// Inner-exception form of the duplicate-variable error.
		/// </summary>
		public static EngineException ParserVariableAlreadyDeclaredInThisScope(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ParserVariableAlreadyDeclaredInThisScope, EngineExceptionTemplates.ParserVariableAlreadyDeclaredInThisScope, arg0), innerException);
		}

		/// <summary>
		/// Parameterless. Keep the exact spelling, because the code and template entries match it.
		/// </summary>
		public static EngineException PropertySettersAreNotSupportedFoIxbeLixRepository()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.PropertySettersAreNotSupportedFoIxbeLixRepository, EngineExceptionTemplates.PropertySettersAreNotSupportedFoIxbeLixRepository));
		}

		/// <summary>
		/// Inner-exception form of the repository-setter error.
		/// </summary>
		public static EngineException PropertySettersAreNotSupportedFoIxbeLixRepository(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.PropertySettersAreNotSupportedFoIxbeLixRepository, EngineExceptionTemplates.PropertySettersAreNotSupportedFoIxbeLixRepository), innerException);
		}

		/// <summary>
		/// Two counts as strings, arg0 then arg1. For a query declared with 2 arguments and called
		/// with 3, the caller formats both numbers and must keep the same order at every call site.
		/// </summary>
		public static EngineException QueryArgumentCountMismatch(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.QueryArgumentCountMismatch, EngineExceptionTemplates.QueryArgumentCountMismatch, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form with the same two-string order.
		/// </summary>
		public static EngineException QueryArgumentCountMismatch(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.QueryArgumentCountMismatch, EngineExceptionTemplates.QueryArgumentCountMismatch, arg0, arg1), innerException);
		}

		/// <summary>
		/// Fixed-text error with no arguments. It does not say which session is involved.
		/// </summary>
		public static EngineException SessionStateAlreadyRunning()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SessionStateAlreadyRunning, EngineExceptionTemplates.SessionStateAlreadyRunning));
		}

		/// <summary>
		/// Inner-exception form of the already-running error.
		/// </summary>
		public static EngineException SessionStateAlreadyRunning(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SessionStateAlreadyRunning, EngineExceptionTemplates.SessionStateAlreadyRunning), innerException);
		}

		/// <summary>
		/// Parameterless error whose name states an ordering rule. The message itself carries no
		/// detail about which instance was being loaded.
		/// </summary>
		public static EngineException SetConfiguredWorkflowTypePropertyBeforeLoadingInstance()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SetConfiguredWorkflowTypePropertyBeforeLoadingInstance, EngineExceptionTemplates.SetConfiguredWorkflowTypePropertyBeforeLoadingInstance));
		}

		/// <summary>
		/// Inner-exception form of the ordering error.
		/// </summary>
		public static EngineException SetConfiguredWorkflowTypePropertyBeforeLoadingInstance(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SetConfiguredWorkflowTypePropertyBeforeLoadingInstance, EngineExceptionTemplates.SetConfiguredWorkflowTypePropertyBeforeLoadingInstance), innerException);
		}

		/// <summary>
		/// Fixed-text counterpart of the repository-setter error, kept under its own code for
		/// indexers.
		/// </summary>
		public static EngineException SetIndexersAreNotSupportedForIxbeLixRepository()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SetIndexersAreNotSupportedForIxbeLixRepository, EngineExceptionTemplates.SetIndexersAreNotSupportedForIxbeLixRepository));
		}

		/// <summary>
		/// Inner-exception form of the repository-indexer error.
		/// </summary>
		public static EngineException SetIndexersAreNotSupportedForIxbeLixRepository(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SetIndexersAreNotSupportedForIxbeLixRepository, EngineExceptionTemplates.SetIndexersAreNotSupportedForIxbeLixRepository), innerException);
		}

		/// <summary>
		/// No arguments, so neither of the two incompatible types is named in the message.
		/// </summary>
		public static EngineException StateIncompatibleStateTypesForAssignment()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateIncompatibleStateTypesForAssignment, EngineExceptionTemplates.StateIncompatibleStateTypesForAssignment));
		}

		/// <summary>
		/// Wrap a caught cast or assignment exception here so the concrete types involved stay
		/// visible through the inner exception.
		/// </summary>
		public static EngineException StateIncompatibleStateTypesForAssignment(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateIncompatibleStateTypesForAssignment, EngineExceptionTemplates.StateIncompatibleStateTypesForAssignment), innerException);
		}

		/// <summary>
		/// Parameterless parser error with a fixed message.
		/// </summary>
		public static EngineException StatementMustDefineACatchBlockOrAFinallyBlockOrBoth()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StatementMustDefineACatchBlockOrAFinallyBlockOrBoth, EngineExceptionTemplates.StatementMustDefineACatchBlockOrAFinallyBlockOrBoth));
		}

		/// <summary>
		/// Inner-exception form of the catch-or-finally error.
		/// </summary>
		public static EngineException StatementMustDefineACatchBlockOrAFinallyBlockOrBoth(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StatementMustDefineACatchBlockOrAFinallyBlockOrBoth, EngineExceptionTemplates.StatementMustDefineACatchBlockOrAFinallyBlockOrBoth), innerException);
		}

		/// <summary>
		/// No argument carries the offending index, so the message cannot say how far out of range
		/// it was.
		/// </summary>
		public static EngineException StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields, EngineExceptionTemplates.StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields));
		}

		/// <summary>
		/// Attach the caught exception, for example an ArgumentOutOfRangeException, so the actual
		/// index stays available for diagnosis.
		/// </summary>
		public static EngineException StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields, EngineExceptionTemplates.StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields), innerException);
		}

		/// <summary>
		/// arg0 is the single member-name string forwarded to Create.
		/// </summary>
		public static EngineException StateUnableToBindToPropertyOrField(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToBindToPropertyOrField, EngineExceptionTemplates.StateUnableToBindToPropertyOrField, arg0));
		}

		/// <summary>
		/// Binding error with the caught exception attached.
		/// </summary>
		public static EngineException StateUnableToBindToPropertyOrField(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToBindToPropertyOrField, EngineExceptionTemplates.StateUnableToBindToPropertyOrField, arg0), innerException);
		}

		/// <summary>
		/// One string describing the node. Callers holding a node object must reduce it to text
		/// before calling.
		/// </summary>
		public static EngineException StateUnexpectedNodeReturnFromXPathQuery(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnexpectedNodeReturnFromXPathQuery, EngineExceptionTemplates.StateUnexpectedNodeReturnFromXPathQuery, arg0));
		}

		/// <summary>
		/// Inner-exception form of the XPath node error.
		/// </summary>
		public static EngineException StateUnexpectedNodeReturnFromXPathQuery(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnexpectedNodeReturnFromXPathQuery, EngineExceptionTemplates.StateUnexpectedNodeReturnFromXPathQuery, arg0), innerException);
		}

		/// <summary>
		/// Three anonymous strings, arg0 to arg2, in fixed order. Counts must be converted to text,
		/// and the template decides which position is the expected count and which is the actual
		/// one.
		/// </summary>
		public static EngineException UdfArgCountMismatch(string arg0, string arg1, string arg2)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfArgCountMismatch, EngineExceptionTemplates.UdfArgCountMismatch, arg0, arg1, arg2));
		}

		/// <summary>
		/// Same three strings in the same order, with the caught exception last.
		/// </summary>
		public static EngineException UdfArgCountMismatch(string arg0, string arg1, string arg2, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfArgCountMismatch, EngineExceptionTemplates.UdfArgCountMismatch, arg0, arg1, arg2), innerException);
		}

		/// <summary>
		/// Two strings, arg0 then arg1. Mixing up the argument name and the global it clashes with
		/// would produce a misleading message.
		/// </summary>
		public static EngineException UdfArgNameConflictsWithGlobal(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfArgNameConflictsWithGlobal, EngineExceptionTemplates.UdfArgNameConflictsWithGlobal, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the global-name conflict error.
		/// </summary>
		public static EngineException UdfArgNameConflictsWithGlobal(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfArgNameConflictsWithGlobal, EngineExceptionTemplates.UdfArgNameConflictsWithGlobal, arg0, arg1), innerException);
		}

		/// <summary>
		/// Two strings in fixed order. Its code differs from the global-conflict error above, so
		/// keyword clashes are reported separately.
		/// </summary>
		public static EngineException UdfArgNamesConflictWithKeywords(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfArgNamesConflictWithKeywords, EngineExceptionTemplates.UdfArgNamesConflictWithKeywords, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the keyword-conflict error.
		/// </summary>
		public static EngineException UdfArgNamesConflictWithKeywords(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfArgNamesConflictWithKeywords, EngineExceptionTemplates.UdfArgNamesConflictWithKeywords, arg0, arg1), innerException);
		}

		/// <summary>
		/// arg0 is the single identifying string. Its code is the mirror image of
		/// UdfConfiguredToReturnValueButBodyReturnsNone below.
		/// </summary>
		public static EngineException UdfBodyReturnsValueButNotConfigured(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfBodyReturnsValueButNotConfigured, EngineExceptionTemplates.UdfBodyReturnsValueButNotConfigured, arg0));
		}

		/// <summary>
		/// Inner-exception form of the unexpected-return-value error.
		/// </summary>
		public static EngineException UdfBodyReturnsValueButNotConfigured(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfBodyReturnsValueButNotConfigured, EngineExceptionTemplates.UdfBodyReturnsValueButNotConfigured, arg0), innerException);
		}

		/// <summary>
		/// innerMessage comes before udfName. Passing the name first would put it in the message
		/// slot and the compiler text in the name slot.
		/// </summary>
		public static EngineException UdfCompilationError(string innerMessage, string udfName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfCompilationError, EngineExceptionTemplates.UdfCompilationError, innerMessage, udfName));
		}

		/// <summary>
		/// Same order as above, with the compiler's exception attached as the cause.
		/// </summary>
		public static EngineException UdfCompilationError(string innerMessage, string udfName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfCompilationError, EngineExceptionTemplates.UdfCompilationError, innerMessage, udfName), innerException);
		}

		public static EngineException UdfCompilationErrorAtLocation(string innerMessage, string udfName, string lineNumber, string colNumber)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfCompilationErrorAtLocation, EngineExceptionTemplates.UdfCompilationErrorAtLocation, innerMessage, udfName, lineNumber, colNumber));
		}

		/// <summary>
		/// Same four strings in the same order, then the caught exception.
		/// </summary>
		public static EngineException UdfCompilationErrorAtLocation(string innerMessage, string udfName, string lineNumber, string colNumber, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfCompilationErrorAtLocation, EngineExceptionTemplates.UdfCompilationErrorAtLocation, innerMessage, udfName, lineNumber, colNumber), innerException);
		}

		/// <summary>
		/// The counterpart of UdfBodyReturnsValueButNotConfigured, with a single string.
		/// </summary>
		public static EngineException UdfConfiguredToReturnValueButBodyReturnsNone(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfConfiguredToReturnValueButBodyReturnsNone, EngineExceptionTemplates.UdfConfiguredToReturnValueButBodyReturnsNone, arg0));
		}

		/// <summary>
		/// Inner-exception form of the missing-return-value error.
		/// </summary>
		public static EngineException UdfConfiguredToReturnValueButBodyReturnsNone(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfConfiguredToReturnValueButBodyReturnsNone, EngineExceptionTemplates.UdfConfiguredToReturnValueButBodyReturnsNone, arg0), innerException);
		}

		/// <summary>
		/// Order is innerMessage, udfName, udfLibName, running from the message to the function to
		/// the library that holds it.
		/// </summary>
		public static EngineException UdfError(string innerMessage, string udfName, string udfLibName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfError, EngineExceptionTemplates.UdfError, innerMessage, udfName, udfLibName));
		}

		/// <summary>
		/// Inner-exception form of UdfError, keeping the same three-string order.
		/// </summary>
		public static EngineException UdfError(string innerMessage, string udfName, string udfLibName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfError, EngineExceptionTemplates.UdfError, innerMessage, udfName, udfLibName), innerException);
		}

		/// <summary>
		/// Here the location comes right after innerMessage: innerMessage, lineNumber, colNumber,
		/// udfName, udfLibName. This differs from UdfCompilationErrorAtLocation, where udfName
		/// precedes the line, so a call copied between the two would shift every value by a slot.
		/// </summary>
		public static EngineException UdfErrorAtLocation(string innerMessage, string lineNumber, string colNumber, string udfName, string udfLibName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfErrorAtLocation, EngineExceptionTemplates.UdfErrorAtLocation, innerMessage, lineNumber, colNumber, udfName, udfLibName));
		}

		/// <summary>
		/// Five strings in the same order as above, followed by the caught exception.
		/// </summary>
		public static EngineException UdfErrorAtLocation(string innerMessage, string lineNumber, string colNumber, string udfName, string udfLibName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfErrorAtLocation, EngineExceptionTemplates.UdfErrorAtLocation, innerMessage, lineNumber, colNumber, udfName, udfLibName), innerException);
		}

		/// <summary>
		/// arg0 is the single identifying string.
		/// </summary>
		public static EngineException UdfHasOutArgsCannotBeCalledFromUdf(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfHasOutArgsCannotBeCalledFromUdf, EngineExceptionTemplates.UdfHasOutArgsCannotBeCalledFromUdf, arg0));
		}

		/// <summary>
		/// Inner-exception form of the out-argument error.
		/// </summary>
		public static EngineException UdfHasOutArgsCannotBeCalledFromUdf(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfHasOutArgsCannotBeCalledFromUdf, EngineExceptionTemplates.UdfHasOutArgsCannotBeCalledFromUdf, arg0), innerException);
		}

		/// <summary>
		/// Two type descriptions, arg0 then arg1. The names suggest source then target, which the
		/// template text should confirm before relying on it.
		/// </summary>
		public static EngineException UnableToCastFromTo(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToCastFromTo, EngineExceptionTemplates.UnableToCastFromTo, arg0, arg1));
		}

		/// <summary>
		/// Wrap the original InvalidCastException or conversion error here so its details survive.
		/// </summary>
		public static EngineException UnableToCastFromTo(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToCastFromTo, EngineExceptionTemplates.UnableToCastFromTo, arg0, arg1), innerException);
		}

		/// <summary>
		/// The one string forwarded to Create. A Type must be converted to its name by the caller.
		/// </summary>
		public static EngineException UnableToLoadTargetType(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToLoadTargetType, EngineExceptionTemplates.UnableToLoadTargetType, arg0));
		}

		/// <summary>
		/// Attach the exception thrown by the type-loading call, for example from Type.GetType with
		/// throwing enabled.
		/// </summary>
		public static EngineException UnableToLoadTargetType(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToLoadTargetType, EngineExceptionTemplates.UnableToLoadTargetType, arg0), innerException);
		}

		/// <summary>
		/// arg0 is the ruleset argument that found no match. It is passed as plain text.
		/// </summary>
		public static EngineException UnableToMatchUpRulesetArgumentWithIncomingParameter(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToMatchUpRulesetArgumentWithIncomingParameter, EngineExceptionTemplates.UnableToMatchUpRulesetArgumentWithIncomingParameter, arg0));
		}

		/// <summary>
		/// Inner-exception form of the ruleset-argument error.
		/// </summary>
		public static EngineException UnableToMatchUpRulesetArgumentWithIncomingParameter(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToMatchUpRulesetArgumentWithIncomingParameter, EngineExceptionTemplates.UnableToMatchUpRulesetArgumentWithIncomingParameter, arg0), innerException);
		}

		/// <summary>
		/// Two strings, arg0 then arg1, in fixed order. Keep call sites consistent with the
		/// template.
		/// </summary>
		public static EngineException UnableToResolveFieldOnBoundType(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToResolveFieldOnBoundType, EngineExceptionTemplates.UnableToResolveFieldOnBoundType, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the field-resolution error.
		/// </summary>
		public static EngineException UnableToResolveFieldOnBoundType(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToResolveFieldOnBoundType, EngineExceptionTemplates.UnableToResolveFieldOnBoundType, arg0, arg1), innerException);
		}

		/// <summary>
		/// Two strings, arg0 then arg1, for the web-service operation lookup. The caller formats
		/// both.
		/// </summary>
		public static EngineException UnableToResolveWebServiceOperation(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToResolveWebServiceOperation, EngineExceptionTemplates.UnableToResolveWebServiceOperation, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the web-service operation error.
		/// </summary>
		public static EngineException UnableToResolveWebServiceOperation(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToResolveWebServiceOperation, EngineExceptionTemplates.UnableToResolveWebServiceOperation, arg0, arg1), innerException);
		}

		/// <summary>
		/// A separate code from UnableToCastFromTo above, with the same two-string shape. Choose
		/// the code that matches the layer raising it, since handlers cannot merge the two by code.
		/// </summary>
		public static EngineException UtilInvalidCastFromXToY(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilInvalidCastFromXToY, EngineExceptionTemplates.UtilInvalidCastFromXToY, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the util cast error.
		/// </summary>
		public static EngineException UtilInvalidCastFromXToY(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilInvalidCastFromXToY, EngineExceptionTemplates.UtilInvalidCastFromXToY, arg0, arg1), innerException);
		}

		/// <summary>
		/// Parameterless, so the non-date argument is not shown in the message.
		/// </summary>
		public static EngineException UtilsArgumentMustBeADate()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsArgumentMustBeADate, EngineExceptionTemplates.UtilsArgumentMustBeADate));
		}

		/// <summary>
		/// Inner-exception form of the date-argument error.
		/// </summary>
		public static EngineException UtilsArgumentMustBeADate(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsArgumentMustBeADate, EngineExceptionTemplates.UtilsArgumentMustBeADate), innerException);
		}

		/// <summary>
		/// Fixed text with no arguments. It does not say how many parameters were already present.
		/// </summary>
		public static EngineException UtilsCannotAddMoreParametersToThisMethodCallExpression()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsCannotAddMoreParametersToThisMethodCallExpression, EngineExceptionTemplates.UtilsCannotAddMoreParametersToThisMethodCallExpression));
		}

		/// <summary>
		/// Inner-exception form of the parameter-limit error.
		/// </summary>
		public static EngineException UtilsCannotAddMoreParametersToThisMethodCallExpression(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsCannotAddMoreParametersToThisMethodCallExpression, EngineExceptionTemplates.UtilsCannotAddMoreParametersToThisMethodCallExpression), innerException);
		}

		/// <summary>
		/// Two strings, arg0 then arg1, for the static-method lookup. Keep the order consistent
		/// across callers.
		/// </summary>
		public static EngineException UtilsCannotResolveStaticMethodOnType(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsCannotResolveStaticMethodOnType, EngineExceptionTemplates.UtilsCannotResolveStaticMethodOnType, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the static-method resolution error.
		/// </summary>
		public static EngineException UtilsCannotResolveStaticMethodOnType(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsCannotResolveStaticMethodOnType, EngineExceptionTemplates.UtilsCannotResolveStaticMethodOnType, arg0, arg1), innerException);
		}

		/// <summary>
		/// Parameterless error with a fixed message.
		/// </summary>
		public static EngineException UtilsCannotValidateCastingFromTypeofObject()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsCannotValidateCastingFromTypeofObject, EngineExceptionTemplates.UtilsCannotValidateCastingFromTypeofObject));
		}

		/// <summary>
		/// Inner-exception form of the object-cast validation error.
		/// </summary>
		public static EngineException UtilsCannotValidateCastingFromTypeofObject(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsCannotValidateCastingFromTypeofObject, EngineExceptionTemplates.UtilsCannotValidateCastingFromTypeofObject), innerException);
		}

		/// <summary>
		/// arg0 is the value that failed to cast, already rendered as text. How it is rendered, for
		/// example the culture used for a number, is up to the caller.
		/// </summary>
		public static EngineException UtilsUnableToCastValueToDate(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToDate, EngineExceptionTemplates.UtilsUnableToCastValueToDate, arg0));
		}

		/// <summary>
		/// Keeps the parsing exception, such as a FormatException, as the cause.
		/// </summary>
		public static EngineException UtilsUnableToCastValueToDate(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToDate, EngineExceptionTemplates.UtilsUnableToCastValueToDate, arg0), innerException);
		}

		/// <summary>
		/// DateTime counterpart of the date cast error, with its own code so handlers can tell the
		/// targets apart.
		/// </summary>
		public static EngineException UtilsUnableToCastValueToDateTime(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToDateTime, EngineExceptionTemplates.UtilsUnableToCastValueToDateTime, arg0));
		}

		/// <summary>
		/// Inner-exception form of the DateTime cast error.
		/// </summary>
		public static EngineException UtilsUnableToCastValueToDateTime(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToDateTime, EngineExceptionTemplates.UtilsUnableToCastValueToDateTime, arg0), innerException);
		}

		/// <summary>
		/// Generic numeric-cast error taking the value as text.
		/// UtilsUnableToCastValueToNumber_Helper near the end of this class routes non-NaN values
		/// here after formatting them.
		/// </summary>
		public static EngineException UtilsUnableToCastValueToNumber(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToNumber, EngineExceptionTemplates.UtilsUnableToCastValueToNumber, arg0));
		}

		/// <summary>
		/// Also reached from the helper when it is given an inner exception, so the caught
		/// conversion error ends up attached here.
		/// </summary>
		public static EngineException UtilsUnableToCastValueToNumber(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToNumber, EngineExceptionTemplates.UtilsUnableToCastValueToNumber, arg0), innerException);
		}

		/// <summary>
		/// arg0 is the single detail string.
		/// </summary>
		public static EngineException ValueCannotAddPropertyGetter(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValueCannotAddPropertyGetter, EngineExceptionTemplates.ValueCannotAddPropertyGetter, arg0));
		}

		/// <summary>
		/// Inner-exception form of the getter-addition error.
		/// </summary>
		public static EngineException ValueCannotAddPropertyGetter(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValueCannotAddPropertyGetter, EngineExceptionTemplates.ValueCannotAddPropertyGetter, arg0), innerException);
		}

		/// <summary>
		/// arg0 describes the right-hand side as text. Expression objects must be rendered to a
		/// string first.
		/// </summary>
		public static EngineException ValueDateOperationRequiresADateRightHandSideExpression(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValueDateOperationRequiresADateRightHandSideExpression, EngineExceptionTemplates.ValueDateOperationRequiresADateRightHandSideExpression, arg0));
		}

		/// <summary>
		/// Inner-exception form of the date-operand error.
		/// </summary>
		public static EngineException ValueDateOperationRequiresADateRightHandSideExpression(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValueDateOperationRequiresADateRightHandSideExpression, EngineExceptionTemplates.ValueDateOperationRequiresADateRightHandSideExpression, arg0), innerException);
		}

		/// <summary>
		/// arg0 is the member name, and it has a separate code from the Boolean and enum member
		/// errors.
		/// </summary>
		public static EngineException ValueMemberIsNotACallablePropertyOnDateObjects(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValueMemberIsNotACallablePropertyOnDateObjects, EngineExceptionTemplates.ValueMemberIsNotACallablePropertyOnDateObjects, arg0));
		}

		/// <summary>
		/// Inner-exception form of the date-member error.
		/// </summary>
		public static EngineException ValueMemberIsNotACallablePropertyOnDateObjects(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValueMemberIsNotACallablePropertyOnDateObjects, EngineExceptionTemplates.ValueMemberIsNotACallablePropertyOnDateObjects, arg0), innerException);
		}

		/// <summary>
		/// A single member-name string. The code differs from
		/// ValuesMemberMethodNotFoundOnScriptObject further down.
		/// </summary>
		public static EngineException ValueMemberNotFoundOnScriptObject(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValueMemberNotFoundOnScriptObject, EngineExceptionTemplates.ValueMemberNotFoundOnScriptObject, arg0));
		}

		/// <summary>
		/// Inner-exception form of the script-object member error.
		/// </summary>
		public static EngineException ValueMemberNotFoundOnScriptObject(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValueMemberNotFoundOnScriptObject, EngineExceptionTemplates.ValueMemberNotFoundOnScriptObject, arg0), innerException);
		}

		/// <summary>
		/// arg0 is the single detail string for the enum-operation mismatch.
		/// </summary>
		public static EngineException ValuesArgumentsForEnumOperationMustBeOfTheSameType(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentsForEnumOperationMustBeOfTheSameType, EngineExceptionTemplates.ValuesArgumentsForEnumOperationMustBeOfTheSameType, arg0));
		}

		/// <summary>
		/// Inner-exception form of the enum-type mismatch error.
		/// </summary>
		public static EngineException ValuesArgumentsForEnumOperationMustBeOfTheSameType(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentsForEnumOperationMustBeOfTheSameType, EngineExceptionTemplates.ValuesArgumentsForEnumOperationMustBeOfTheSameType, arg0), innerException);
		}

		/// <summary>
		/// First of five parameterless argument-type errors for collection methods. Each has its
		/// own code, which is the only thing that names the method involved.
		/// </summary>
		public static EngineException ValuesArgumentToFilterMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToFilterMethodMustBeX, EngineExceptionTemplates.ValuesArgumentToFilterMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the filter-argument error.
		/// </summary>
		public static EngineException ValuesArgumentToFilterMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToFilterMethodMustBeX, EngineExceptionTemplates.ValuesArgumentToFilterMethodMustBeX), innerException);
		}

		/// <summary>
		/// ForEach member of the group. It has a fixed message and no arguments.
		/// </summary>
		public static EngineException ValuesArgumentToForEachMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToForEachMethodMustBeX, EngineExceptionTemplates.ValuesArgumentToForEachMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the ForEach argument error.
		/// </summary>
		public static EngineException ValuesArgumentToForEachMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToForEachMethodMustBeX, EngineExceptionTemplates.ValuesArgumentToForEachMethodMustBeX), innerException);
		}

		/// <summary>
		/// Transform member of the group, with fixed text.
		/// </summary>
		public static EngineException ValuesArgumentToTransformMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToTransformMethodMustBeX, EngineExceptionTemplates.ValuesArgumentToTransformMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the Transform argument error.
		/// </summary>
		public static EngineException ValuesArgumentToTransformMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToTransformMethodMustBeX, EngineExceptionTemplates.ValuesArgumentToTransformMethodMustBeX), innerException);
		}

		/// <summary>
		/// TrueForAll member of the group. Note that its name lacks the Method suffix the
		/// neighbours use, so search for it by exact name.
		/// </summary>
		public static EngineException ValuesArgumentToTrueForAllMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToTrueForAllMustBeX, EngineExceptionTemplates.ValuesArgumentToTrueForAllMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the TrueForAll argument error.
		/// </summary>
		public static EngineException ValuesArgumentToTrueForAllMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToTrueForAllMustBeX, EngineExceptionTemplates.ValuesArgumentToTrueForAllMustBeX), innerException);
		}

		/// <summary>
		/// TrueForAny member of the group, with fixed text.
		/// </summary>
		public static EngineException ValuesArgumentToTrueForAnyMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToTrueForAnyMethodMustBeX, EngineExceptionTemplates.ValuesArgumentToTrueForAnyMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the TrueForAny argument error.
		/// </summary>
		public static EngineException ValuesArgumentToTrueForAnyMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesArgumentToTrueForAnyMethodMustBeX, EngineExceptionTemplates.ValuesArgumentToTrueForAnyMethodMustBeX), innerException);
		}

		/// <summary>
		/// arg0 describes the right-hand side. It parallels the date-operand factory above with a
		/// different code.
		/// </summary>
		public static EngineException ValuesBooleanOperationRequiresABooleanRightHandSideExpression(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesBooleanOperationRequiresABooleanRightHandSideExpression, EngineExceptionTemplates.ValuesBooleanOperationRequiresABooleanRightHandSideExpression, arg0));
		}

		/// <summary>
		/// Inner-exception form of the Boolean-operand error.
		/// </summary>
		public static EngineException ValuesBooleanOperationRequiresABooleanRightHandSideExpression(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesBooleanOperationRequiresABooleanRightHandSideExpression, EngineExceptionTemplates.ValuesBooleanOperationRequiresABooleanRightHandSideExpression, arg0), innerException);
		}

		/// <summary>
		/// One string identifying the member. It is distinct from ValueCannotAddPropertyGetter,
		/// which covers getters alone.
		/// </summary>
		public static EngineException ValuesCannotAddGetterOrSetter(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotAddGetterOrSetter, EngineExceptionTemplates.ValuesCannotAddGetterOrSetter, arg0));
		}

		/// <summary>
		/// Inner-exception form of the getter-or-setter error.
		/// </summary>
		public static EngineException ValuesCannotAddGetterOrSetter(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotAddGetterOrSetter, EngineExceptionTemplates.ValuesCannotAddGetterOrSetter, arg0), innerException);
		}

		/// <summary>
		/// arg0 is the type name as text.
		/// </summary>
		public static EngineException ValuesCannotLoadType(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotLoadType, EngineExceptionTemplates.ValuesCannotLoadType, arg0));
		}

		/// <summary>
		/// Attach the exception from the failed type load so the loader's reason is kept.
		/// </summary>
		public static EngineException ValuesCannotLoadType(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotLoadType, EngineExceptionTemplates.ValuesCannotLoadType, arg0), innerException);
		}

		/// <summary>
		/// Parameterless, so the message cannot name the class or the property.
		/// </summary>
		public static EngineException ValuesCannotSetClassProperty()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotSetClassProperty, EngineExceptionTemplates.ValuesCannotSetClassProperty));
		}

		/// <summary>
		/// Inner-exception form of the class-property error.
		/// </summary>
		public static EngineException ValuesCannotSetClassProperty(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotSetClassProperty, EngineExceptionTemplates.ValuesCannotSetClassProperty), innerException);
		}

		/// <summary>
		/// Fixed text, a sibling of the class-property error with its own code.
		/// </summary>
		public static EngineException ValuesCannotSetPrototypeProperty()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotSetPrototypeProperty, EngineExceptionTemplates.ValuesCannotSetPrototypeProperty));
		}

		/// <summary>
		/// Inner-exception form of the prototype-property error.
		/// </summary>
		public static EngineException ValuesCannotSetPrototypeProperty(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCannotSetPrototypeProperty, EngineExceptionTemplates.ValuesCannotSetPrototypeProperty), innerException);
		}

		/// <summary>
		/// No arguments, so the message does not say which collection or which operation needed an
		/// element.
		/// </summary>
		public static EngineException ValuesCollectionIsEmpty()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCollectionIsEmpty, EngineExceptionTemplates.ValuesCollectionIsEmpty));
		}

		/// <summary>
		/// Inner-exception form of the empty-collection error. Useful when a first-element lookup
		/// throws.
		/// </summary>
		public static EngineException ValuesCollectionIsEmpty(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesCollectionIsEmpty, EngineExceptionTemplates.ValuesCollectionIsEmpty), innerException);
		}

		/// <summary>
		/// Parameterless. The offending operand is not described in the message.
		/// </summary>
		public static EngineException ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression, EngineExceptionTemplates.ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression));
		}

		/// <summary>
		/// Inner-exception form of the decimal-operand error.
		/// </summary>
		public static EngineException ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression, EngineExceptionTemplates.ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression), innerException);
		}

		/// <summary>
		/// arg0 carries the type name that is not an enumeration.
		/// </summary>
		public static EngineException ValuesEnumIsNotAnEnumeratedType(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesEnumIsNotAnEnumeratedType, EngineExceptionTemplates.ValuesEnumIsNotAnEnumeratedType, arg0));
		}

		/// <summary>
		/// Inner-exception form of the not-an-enum error.
		/// </summary>
		public static EngineException ValuesEnumIsNotAnEnumeratedType(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesEnumIsNotAnEnumeratedType, EngineExceptionTemplates.ValuesEnumIsNotAnEnumeratedType, arg0), innerException);
		}

		/// <summary>
		/// Parameterless. The second-argument counterpart is
		/// ValuesSecondArgumentToOrderByMethodMustBeX further down.
		/// </summary>
		public static EngineException ValuesFirstArgumentToOrderByMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesFirstArgumentToOrderByMethodMustBeX, EngineExceptionTemplates.ValuesFirstArgumentToOrderByMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the OrderBy first-argument error.
		/// </summary>
		public static EngineException ValuesFirstArgumentToOrderByMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesFirstArgumentToOrderByMethodMustBeX, EngineExceptionTemplates.ValuesFirstArgumentToOrderByMethodMustBeX), innerException);
		}

		/// <summary>
		/// Fixed text. Its second-argument counterpart appears later under its own code.
		/// </summary>
		public static EngineException ValuesFirstArgumentToTheIntersectMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesFirstArgumentToTheIntersectMethodMustBeX, EngineExceptionTemplates.ValuesFirstArgumentToTheIntersectMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the Intersect first-argument error.
		/// </summary>
		public static EngineException ValuesFirstArgumentToTheIntersectMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesFirstArgumentToTheIntersectMethodMustBeX, EngineExceptionTemplates.ValuesFirstArgumentToTheIntersectMethodMustBeX), innerException);
		}

		/// <summary>
		/// Takes no arguments, so the message cannot echo what was passed instead of two integers.
		/// </summary>
		public static EngineException ValuesGetRangeMethodTakesTwoIntegerArguments()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesGetRangeMethodTakesTwoIntegerArguments, EngineExceptionTemplates.ValuesGetRangeMethodTakesTwoIntegerArguments));
		}

		/// <summary>
		/// Inner-exception form of the GetRange argument-type error.
		/// </summary>
		public static EngineException ValuesGetRangeMethodTakesTwoIntegerArguments(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesGetRangeMethodTakesTwoIntegerArguments, EngineExceptionTemplates.ValuesGetRangeMethodTakesTwoIntegerArguments), innerException);
		}

		/// <summary>
		/// Generic argument-count error with one string. The method-specific variants below carry
		/// their own codes.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArguments(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArguments, EngineExceptionTemplates.ValuesIncorrectNumberOfArguments, arg0));
		}

		/// <summary>
		/// Inner-exception form of the generic count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArguments(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArguments, EngineExceptionTemplates.ValuesIncorrectNumberOfArguments, arg0), innerException);
		}

		/// <summary>
		/// Count error for Filter with one string. A separate parameterless PassedTo variant for
		/// Filter exists further down, and callers must choose between them.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForFilterMethod(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForFilterMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForFilterMethod, arg0));
		}

		/// <summary>
		/// Inner-exception form of the Filter count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForFilterMethod(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForFilterMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForFilterMethod, arg0), innerException);
		}

		/// <summary>
		/// ForEach count error with one detail string. A parameterless PassedTo variant exists
		/// separately.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForForEachMethod(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForForEachMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForForEachMethod, arg0));
		}

		/// <summary>
		/// Inner-exception form of the ForEach count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForForEachMethod(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForForEachMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForForEachMethod, arg0), innerException);
		}

		/// <summary>
		/// GetRange count error. It is distinct from the argument-type error for GetRange above.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForGetRange(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForGetRange, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForGetRange, arg0));
		}

		/// <summary>
		/// Inner-exception form of the GetRange count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForGetRange(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForGetRange, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForGetRange, arg0), innerException);
		}

		/// <summary>
		/// Spelled Interset in the method, code and template alike. Use that spelling when calling.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForInterset(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForInterset, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForInterset, arg0));
		}

		/// <summary>
		/// Inner-exception form of the Intersect count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForInterset(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForInterset, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForInterset, arg0), innerException);
		}

		/// <summary>
		/// Count error for Reverse with one string.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForReverseMethod(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForReverseMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForReverseMethod, arg0));
		}

		/// <summary>
		/// Inner-exception form of the Reverse count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForReverseMethod(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForReverseMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForReverseMethod, arg0), innerException);
		}

		/// <summary>
		/// Transform count error. Its parameterless sibling is
		/// ValuesIncorrectNumberOfArgumentsPassToTransform.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForTransformMethod(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForTransformMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForTransformMethod, arg0));
		}

		/// <summary>
		/// Inner-exception form of the Transform count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForTransformMethod(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForTransformMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForTransformMethod, arg0), innerException);
		}

		/// <summary>
		/// TrueForAll count error with one detail string.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForTrueForAll(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForTrueForAll, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForTrueForAll, arg0));
		}

		/// <summary>
		/// Inner-exception form of the TrueForAll count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForTrueForAll(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForTrueForAll, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForTrueForAll, arg0), innerException);
		}

		/// <summary>
		/// TrueForAny count error with one detail string.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForTrueForAny(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForTrueForAny, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForTrueForAny, arg0));
		}

		/// <summary>
		/// Inner-exception form of the TrueForAny count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForTrueForAny(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForTrueForAny, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForTrueForAny, arg0), innerException);
		}

		/// <summary>
		/// Union count error with one detail string.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForUnionMethod(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForUnionMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForUnionMethod, arg0));
		}

		/// <summary>
		/// Inner-exception form of the Union count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsForUnionMethod(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsForUnionMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsForUnionMethod, arg0), innerException);
		}

		/// <summary>
		/// Parameterless counterpart of ValuesIncorrectNumberOfArgumentsForFilterMethod. Both exist
		/// with different codes, so a handler matching on one will not catch the other.
		/// </summary>
		public static EngineException ValuesIncorrectNumberofArgumentsPassedToFilterMethod()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberofArgumentsPassedToFilterMethod, EngineExceptionTemplates.ValuesIncorrectNumberofArgumentsPassedToFilterMethod));
		}

		/// <summary>
		/// Inner-exception form of the parameterless Filter count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberofArgumentsPassedToFilterMethod(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberofArgumentsPassedToFilterMethod, EngineExceptionTemplates.ValuesIncorrectNumberofArgumentsPassedToFilterMethod), innerException);
		}

		/// <summary>
		/// Parameterless ForEach count error, separate in code from the one-string ForEach variant
		/// above.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsPassedToForEachMethod()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassedToForEachMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsPassedToForEachMethod));
		}

		/// <summary>
		/// Inner-exception form of the parameterless ForEach count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsPassedToForEachMethod(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassedToForEachMethod, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsPassedToForEachMethod), innerException);
		}

		/// <summary>
		/// Parameterless TrueForAll count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsPassedToTrueForAll()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassedToTrueForAll, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsPassedToTrueForAll));
		}

		/// <summary>
		/// Inner-exception form of the parameterless TrueForAll count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsPassedToTrueForAll(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassedToTrueForAll, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsPassedToTrueForAll), innerException);
		}

		/// <summary>
		/// Parameterless TrueForAny count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsPassedToTrueForAny()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassedToTrueForAny, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsPassedToTrueForAny));
		}

		/// <summary>
		/// Inner-exception form of the parameterless TrueForAny count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsPassedToTrueForAny(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassedToTrueForAny, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsPassedToTrueForAny), innerException);
		}

		/// <summary>
		/// Parameterless Transform count error, named PassToTransform rather than PassedTo. Use the
		/// exact spelling.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsPassToTransform()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassToTransform, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsPassToTransform));
		}

		/// <summary>
		/// Inner-exception form of the parameterless Transform count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsPassToTransform(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsPassToTransform, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsPassToTransform), innerException);
		}

		/// <summary>
		/// Two strings, arg0 then arg1. Counts must be formatted first, for example an expected 2
		/// and an actual 3 as "2" and "3", in the order the template expects.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the script-function count error.
		/// </summary>
		public static EngineException ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction, EngineExceptionTemplates.ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction, arg0, arg1), innerException);
		}

		/// <summary>
		/// Integer counterpart of the decimal-operand error, with no arguments.
		/// </summary>
		public static EngineException ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression, EngineExceptionTemplates.ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression));
		}

		/// <summary>
		/// Inner-exception form of the integer-operand error.
		/// </summary>
		public static EngineException ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression, EngineExceptionTemplates.ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression), innerException);
		}

		/// <summary>
		/// arg0 is the member name for the enum method lookup.
		/// </summary>
		public static EngineException ValuesMemberIsNotACallableMethodOnEnumInstances(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotACallableMethodOnEnumInstances, EngineExceptionTemplates.ValuesMemberIsNotACallableMethodOnEnumInstances, arg0));
		}

		/// <summary>
		/// Inner-exception form of the enum method error.
		/// </summary>
		public static EngineException ValuesMemberIsNotACallableMethodOnEnumInstances(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotACallableMethodOnEnumInstances, EngineExceptionTemplates.ValuesMemberIsNotACallableMethodOnEnumInstances, arg0), innerException);
		}

		/// <summary>
		/// The gettable-property sibling of the enum method error, with its own code.
		/// </summary>
		public static EngineException ValuesMemberIsNotAGettablePropertyOnEnumInstances(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotAGettablePropertyOnEnumInstances, EngineExceptionTemplates.ValuesMemberIsNotAGettablePropertyOnEnumInstances, arg0));
		}

		/// <summary>
		/// Inner-exception form of the enum getter error.
		/// </summary>
		public static EngineException ValuesMemberIsNotAGettablePropertyOnEnumInstances(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotAGettablePropertyOnEnumInstances, EngineExceptionTemplates.ValuesMemberIsNotAGettablePropertyOnEnumInstances, arg0), innerException);
		}

		/// <summary>
		/// Setter error for decimal objects, with one member-name string.
		/// </summary>
		public static EngineException ValuesMemberIsNotASettablePropertyonDecimalObjects(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyonDecimalObjects, EngineExceptionTemplates.ValuesMemberIsNotASettablePropertyonDecimalObjects, arg0));
		}

		/// <summary>
		/// Inner-exception form of the decimal setter error.
		/// </summary>
		public static EngineException ValuesMemberIsNotASettablePropertyonDecimalObjects(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyonDecimalObjects, EngineExceptionTemplates.ValuesMemberIsNotASettablePropertyonDecimalObjects, arg0), innerException);
		}

		/// <summary>
		/// Setter error for enum instances, completing the enum method, getter and setter trio.
		/// </summary>
		public static EngineException ValuesMemberIsNotASettablePropertyOnEnumInstances(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyOnEnumInstances, EngineExceptionTemplates.ValuesMemberIsNotASettablePropertyOnEnumInstances, arg0));
		}

		/// <summary>
		/// Inner-exception form of the enum setter error.
		/// </summary>
		public static EngineException ValuesMemberIsNotASettablePropertyOnEnumInstances(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyOnEnumInstances, EngineExceptionTemplates.ValuesMemberIsNotASettablePropertyOnEnumInstances, arg0), innerException);
		}

		/// <summary>
		/// Setter error for integer objects with a single member-name string.
		/// </summary>
		public static EngineException ValuesMemberIsNotASettablePropertyOnIntegerObjects(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyOnIntegerObjects, EngineExceptionTemplates.ValuesMemberIsNotASettablePropertyOnIntegerObjects, arg0));
		}

		/// <summary>
		/// Inner-exception form of the integer setter error.
		/// </summary>
		public static EngineException ValuesMemberIsNotASettablePropertyOnIntegerObjects(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyOnIntegerObjects, EngineExceptionTemplates.ValuesMemberIsNotASettablePropertyOnIntegerObjects, arg0), innerException);
		}

		/// <summary>
		/// Setter error for text objects with a single member-name string.
		/// </summary>
		public static EngineException ValuesMemberIsNotASettablePropertyOnTextObjects(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyOnTextObjects, EngineExceptionTemplates.ValuesMemberIsNotASettablePropertyOnTextObjects, arg0));
		}

		/// <summary>
		/// Inner-exception form of the text setter error.
		/// </summary>
		public static EngineException ValuesMemberIsNotASettablePropertyOnTextObjects(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberIsNotASettablePropertyOnTextObjects, EngineExceptionTemplates.ValuesMemberIsNotASettablePropertyOnTextObjects, arg0), innerException);
		}

		/// <summary>
		/// Method-lookup counterpart of ValueMemberNotFoundOnScriptObject, with a separate code for
		/// methods.
		/// </summary>
		public static EngineException ValuesMemberMethodNotFoundOnScriptObject(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberMethodNotFoundOnScriptObject, EngineExceptionTemplates.ValuesMemberMethodNotFoundOnScriptObject, arg0));
		}

		/// <summary>
		/// Inner-exception form of the script-object method error.
		/// </summary>
		public static EngineException ValuesMemberMethodNotFoundOnScriptObject(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMemberMethodNotFoundOnScriptObject, EngineExceptionTemplates.ValuesMemberMethodNotFoundOnScriptObject, arg0), innerException);
		}

		/// <summary>
		/// arg0 is the method name as text.
		/// </summary>
		public static EngineException ValuesMethodNotFound(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMethodNotFound, EngineExceptionTemplates.ValuesMethodNotFound, arg0));
		}

		/// <summary>
		/// Inner-exception form of the method-not-found error.
		/// </summary>
		public static EngineException ValuesMethodNotFound(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesMethodNotFound, EngineExceptionTemplates.ValuesMethodNotFound, arg0), innerException);
		}

		/// <summary>
		/// arg0 names the operation. Its code is distinct from ValuesOperationNotSupported below,
		/// so pick the one that matches the situation.
		/// </summary>
		public static EngineException ValuesOperationIsNotSupportedInThisContext(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesOperationIsNotSupportedInThisContext, EngineExceptionTemplates.ValuesOperationIsNotSupportedInThisContext, arg0));
		}

		/// <summary>
		/// Inner-exception form of the context-specific operation error.
		/// </summary>
		public static EngineException ValuesOperationIsNotSupportedInThisContext(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesOperationIsNotSupportedInThisContext, EngineExceptionTemplates.ValuesOperationIsNotSupportedInThisContext, arg0), innerException);
		}

		/// <summary>
		/// Generic unsupported-operation error with one string.
		/// </summary>
		public static EngineException ValuesOperationNotSupported(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesOperationNotSupported, EngineExceptionTemplates.ValuesOperationNotSupported, arg0));
		}

		/// <summary>
		/// Inner-exception form of the generic operation error.
		/// </summary>
		public static EngineException ValuesOperationNotSupported(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesOperationNotSupported, EngineExceptionTemplates.ValuesOperationNotSupported, arg0), innerException);
		}

		/// <summary>
		/// arg0 describes the right-hand side for the enum operation.
		/// </summary>
		public static EngineException ValuesRightHandSideArgumentForEnumOperationMustBeX(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesRightHandSideArgumentForEnumOperationMustBeX, EngineExceptionTemplates.ValuesRightHandSideArgumentForEnumOperationMustBeX, arg0));
		}

		/// <summary>
		/// Inner-exception form of the enum right-hand-side error.
		/// </summary>
		public static EngineException ValuesRightHandSideArgumentForEnumOperationMustBeX(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesRightHandSideArgumentForEnumOperationMustBeX, EngineExceptionTemplates.ValuesRightHandSideArgumentForEnumOperationMustBeX, arg0), innerException);
		}

		/// <summary>
		/// Parameterless. The message cannot show what the indexer received instead of a single
		/// string.
		/// </summary>
		public static EngineException ValuesScriptObjectIndexerRequiresASingleStringParameter()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesScriptObjectIndexerRequiresASingleStringParameter, EngineExceptionTemplates.ValuesScriptObjectIndexerRequiresASingleStringParameter));
		}

		/// <summary>
		/// Inner-exception form of the script-object indexer error.
		/// </summary>
		public static EngineException ValuesScriptObjectIndexerRequiresASingleStringParameter(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesScriptObjectIndexerRequiresASingleStringParameter, EngineExceptionTemplates.ValuesScriptObjectIndexerRequiresASingleStringParameter), innerException);
		}

		/// <summary>
		/// OrderBy second-argument error, the pair of the first-argument factory above.
		/// </summary>
		public static EngineException ValuesSecondArgumentToOrderByMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesSecondArgumentToOrderByMethodMustBeX, EngineExceptionTemplates.ValuesSecondArgumentToOrderByMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the OrderBy second-argument error.
		/// </summary>
		public static EngineException ValuesSecondArgumentToOrderByMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesSecondArgumentToOrderByMethodMustBeX, EngineExceptionTemplates.ValuesSecondArgumentToOrderByMethodMustBeX), innerException);
		}

		/// <summary>
		/// Intersect second-argument error with fixed text.
		/// </summary>
		public static EngineException ValuesSecondArgumentToTheIntersectMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesSecondArgumentToTheIntersectMethodMustBeX, EngineExceptionTemplates.ValuesSecondArgumentToTheIntersectMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the Intersect second-argument error.
		/// </summary>
		public static EngineException ValuesSecondArgumentToTheIntersectMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesSecondArgumentToTheIntersectMethodMustBeX, EngineExceptionTemplates.ValuesSecondArgumentToTheIntersectMethodMustBeX), innerException);
		}

		/// <summary>
		/// Union second-argument error. Its first-argument pair is spelled
		/// VaulesFirstArgumentToTheUnionMethodMustBeX.
		/// </summary>
		public static EngineException ValuesSecondArgumentToTheUnionMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesSecondArgumentToTheUnionMethodMustBeX, EngineExceptionTemplates.ValuesSecondArgumentToTheUnionMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the Union second-argument error.
		/// </summary>
		public static EngineException ValuesSecondArgumentToTheUnionMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesSecondArgumentToTheUnionMethodMustBeX, EngineExceptionTemplates.ValuesSecondArgumentToTheUnionMethodMustBeX), innerException);
		}

		/// <summary>
		/// Parameterless text-add operand error. The operand is not described in the message.
		/// </summary>
		public static EngineException ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression, EngineExceptionTemplates.ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression));
		}

		/// <summary>
		/// Inner-exception form of the text-add operand error.
		/// </summary>
		public static EngineException ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression, EngineExceptionTemplates.ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression), innerException);
		}

		/// <summary>
		/// First of four text-comparison operand errors. Each operator has its own code.
		/// </summary>
		public static EngineException ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression, EngineExceptionTemplates.ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression));
		}

		/// <summary>
		/// Inner-exception form of the greater-than error.
		/// </summary>
		public static EngineException ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression, EngineExceptionTemplates.ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression), innerException);
		}

		/// <summary>
		/// Greater-than-or-equal member of the text-comparison group.
		/// </summary>
		public static EngineException ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression, EngineExceptionTemplates.ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression));
		}

		/// <summary>
		/// Inner-exception form of the greater-or-equal error.
		/// </summary>
		public static EngineException ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression, EngineExceptionTemplates.ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression), innerException);
		}

		/// <summary>
		/// Less-than member of the text-comparison group.
		/// </summary>
		public static EngineException ValuesTextLessThanOperationRequiresATextRightHandSideExpression()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextLessThanOperationRequiresATextRightHandSideExpression, EngineExceptionTemplates.ValuesTextLessThanOperationRequiresATextRightHandSideExpression));
		}

		/// <summary>
		/// Inner-exception form of the less-than error.
		/// </summary>
		public static EngineException ValuesTextLessThanOperationRequiresATextRightHandSideExpression(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextLessThanOperationRequiresATextRightHandSideExpression, EngineExceptionTemplates.ValuesTextLessThanOperationRequiresATextRightHandSideExpression), innerException);
		}

		/// <summary>
		/// Less-than-or-equal member of the text-comparison group.
		/// </summary>
		public static EngineException ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression, EngineExceptionTemplates.ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression));
		}

		/// <summary>
		/// Inner-exception form of the less-or-equal error.
		/// </summary>
		public static EngineException ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression, EngineExceptionTemplates.ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression), innerException);
		}

		/// <summary>
		/// Two strings, arg0 then arg1, for the getter lookup. The names suggest member then type,
		/// which the template should confirm.
		/// </summary>
		public static EngineException ValuesUnableToResolveGetterForMemberOnType(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesUnableToResolveGetterForMemberOnType, EngineExceptionTemplates.ValuesUnableToResolveGetterForMemberOnType, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the getter-resolution error.
		/// </summary>
		public static EngineException ValuesUnableToResolveGetterForMemberOnType(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesUnableToResolveGetterForMemberOnType, EngineExceptionTemplates.ValuesUnableToResolveGetterForMemberOnType, arg0, arg1), innerException);
		}

		/// <summary>
		/// Setter counterpart of the getter-resolution error, with the same two-string shape and
		/// order.
		/// </summary>
		public static EngineException ValuesUnableToResolveSetterForMemberOnType(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesUnableToResolveSetterForMemberOnType, EngineExceptionTemplates.ValuesUnableToResolveSetterForMemberOnType, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the setter-resolution error.
		/// </summary>
		public static EngineException ValuesUnableToResolveSetterForMemberOnType(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesUnableToResolveSetterForMemberOnType, EngineExceptionTemplates.ValuesUnableToResolveSetterForMemberOnType, arg0, arg1), innerException);
		}

		/// <summary>
		/// Two strings, arg0 then arg1, for the enum value lookup.
		/// </summary>
		public static EngineException ValuesUnableToResolveValueForEnumeratedType(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesUnableToResolveValueForEnumeratedType, EngineExceptionTemplates.ValuesUnableToResolveValueForEnumeratedType, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the enum-value resolution error.
		/// </summary>
		public static EngineException ValuesUnableToResolveValueForEnumeratedType(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ValuesUnableToResolveValueForEnumeratedType, EngineExceptionTemplates.ValuesUnableToResolveValueForEnumeratedType, arg0, arg1), innerException);
		}

		/// <summary>
		/// Spelled Vaules in the method, code and template. Use that spelling to reach this
		/// factory.
		/// </summary>
		public static EngineException VaulesFirstArgumentToTheUnionMethodMustBeX()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.VaulesFirstArgumentToTheUnionMethodMustBeX, EngineExceptionTemplates.VaulesFirstArgumentToTheUnionMethodMustBeX));
		}

		/// <summary>
		/// Inner-exception form of the Union first-argument error.
		/// </summary>
		public static EngineException VaulesFirstArgumentToTheUnionMethodMustBeX(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.VaulesFirstArgumentToTheUnionMethodMustBeX, EngineExceptionTemplates.VaulesFirstArgumentToTheUnionMethodMustBeX), innerException);
		}

		/// <summary>
		/// arg0 is the single detail string about the abort.
		/// </summary>
		public static EngineException WorkflowAborted(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowAborted, EngineExceptionTemplates.WorkflowAborted, arg0));
		}

		/// <summary>
		/// Inner-exception form of the abort error, for when an exception caused the abort.
		/// </summary>
		public static EngineException WorkflowAborted(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowAborted, EngineExceptionTemplates.WorkflowAborted, arg0), innerException);
		}

		/// <summary>
		/// Parameterless, so the message has no detail beyond the code.
		/// </summary>
		public static EngineException WorkflowDefinitionReaderIsNull()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowDefinitionReaderIsNull, EngineExceptionTemplates.WorkflowDefinitionReaderIsNull));
		}

		/// <summary>
		/// Inner-exception form of the null-reader error.
		/// </summary>
		public static EngineException WorkflowDefinitionReaderIsNull(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowDefinitionReaderIsNull, EngineExceptionTemplates.WorkflowDefinitionReaderIsNull), innerException);
		}

		/// <summary>
		/// Two strings, arg0 then arg1. Multiple validation errors have to be joined into one
		/// string by the caller.
		/// </summary>
		public static EngineException WorkflowFailedValidation(string arg0, string arg1)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowFailedValidation, EngineExceptionTemplates.WorkflowFailedValidation, arg0, arg1));
		}

		/// <summary>
		/// Inner-exception form of the validation error.
		/// </summary>
		public static EngineException WorkflowFailedValidation(string arg0, string arg1, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowFailedValidation, EngineExceptionTemplates.WorkflowFailedValidation, arg0, arg1), innerException);
		}

		/// <summary>
		/// Parameterless. The rejected value is not shown in the message.
		/// </summary>
		public static EngineException WorkflowMaxExecutionTimeValueInvalid()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowMaxExecutionTimeValueInvalid, EngineExceptionTemplates.WorkflowMaxExecutionTimeValueInvalid));
		}

		/// <summary>
		/// Inner-exception form of the max-execution-time error.
		/// </summary>
		public static EngineException WorkflowMaxExecutionTimeValueInvalid(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowMaxExecutionTimeValueInvalid, EngineExceptionTemplates.WorkflowMaxExecutionTimeValueInvalid), innerException);
		}

		/// <summary>
		/// arg0 is the single detail string.
		/// </summary>
		public static EngineException WorkflowSuspendNotSupported(string arg0)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowSuspendNotSupported, EngineExceptionTemplates.WorkflowSuspendNotSupported, arg0));
		}

		/// <summary>
		/// Inner-exception form of the suspend error.
		/// </summary>
		public static EngineException WorkflowSuspendNotSupported(string arg0, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowSuspendNotSupported, EngineExceptionTemplates.WorkflowSuspendNotSupported, arg0), innerException);
		}

		/// <summary>
		/// Parameterless. The broader of the two activity checks, paired with
		/// WorkflowTypeMustBeRootActivity below.
		/// </summary>
		public static EngineException WorkflowTypeMustBeActivity()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowTypeMustBeActivity, EngineExceptionTemplates.WorkflowTypeMustBeActivity));
		}

		/// <summary>
		/// Inner-exception form of the activity-type error.
		/// </summary>
		public static EngineException WorkflowTypeMustBeActivity(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowTypeMustBeActivity, EngineExceptionTemplates.WorkflowTypeMustBeActivity), innerException);
		}

		/// <summary>
		/// Fixed text, kept under its own code so it stays distinct from the plain activity check.
		/// </summary>
		public static EngineException WorkflowTypeMustBeRootActivity()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowTypeMustBeRootActivity, EngineExceptionTemplates.WorkflowTypeMustBeRootActivity));
		}

		/// <summary>
		/// Inner-exception form of the root-activity error.
		/// </summary>
		public static EngineException WorkflowTypeMustBeRootActivity(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WorkflowTypeMustBeRootActivity, EngineExceptionTemplates.WorkflowTypeMustBeRootActivity), innerException);
		}

		/// <summary>
		/// Parameterless XML binding error.
		/// </summary>
		public static EngineException XmlBindingToXElementOnly()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.XmlBindingToXElementOnly, EngineExceptionTemplates.XmlBindingToXElementOnly));
		}

		/// <summary>
		/// Inner-exception form of the XML binding error.
		/// </summary>
		public static EngineException XmlBindingToXElementOnly(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.XmlBindingToXElementOnly, EngineExceptionTemplates.XmlBindingToXElementOnly), innerException);
		}

		/// <summary>
		/// Parameterless. Neither compared value nor its type appears in the message.
		/// </summary>
		public static EngineException OnlyPrimitiveTypesSupportedForScalerComparisons()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.OnlyPrimitiveTypesSupportedForScalerComparisons, EngineExceptionTemplates.OnlyPrimitiveTypesSupportedForScalerComparisons));
		}

		/// <summary>
		/// Inner-exception form of the scalar-comparison error.
		/// </summary>
		public static EngineException OnlyPrimitiveTypesSupportedForScalerComparisons(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.OnlyPrimitiveTypesSupportedForScalerComparisons, EngineExceptionTemplates.OnlyPrimitiveTypesSupportedForScalerComparisons), innerException);
		}

		/// <summary>
		/// returnedPropertyCount comes first, fieldCount second. Five properties against three
		/// fields is passed as ("5", "3").
		/// </summary>
		public static EngineException UnableToMapResultsByIndex(string returnedPropertyCount, string fieldCount)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToMapResultsByIndex, EngineExceptionTemplates.UnableToMapResultsByIndex, returnedPropertyCount, fieldCount));
		}

		/// <summary>
		/// Same count order as above, with the mapping exception attached.
		/// </summary>
		public static EngineException UnableToMapResultsByIndex(string returnedPropertyCount, string fieldCount, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToMapResultsByIndex, EngineExceptionTemplates.UnableToMapResultsByIndex, returnedPropertyCount, fieldCount), innerException);
		}

		/// <summary>
		/// lhs then rhs, both as text. Rendering the two sides of the expression into strings is
		/// the caller's job.
		/// </summary>
		public static EngineException EntityExpressionIsNull(string lhs, string rhs)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.EntityExpressionIsNull, EngineExceptionTemplates.EntityExpressionIsNull, lhs, rhs));
		}

		/// <summary>
		/// Inner-exception form, keeping lhs before rhs.
		/// </summary>
		public static EngineException EntityExpressionIsNull(string lhs, string rhs, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.EntityExpressionIsNull, EngineExceptionTemplates.EntityExpressionIsNull, lhs, rhs), innerException);
		}

		/// <summary>
		/// Order is decimalValue, minInt, maxInt. For an Int32 target, 3000000000.5 would be passed
		/// with "-2147483648" and "2147483647" as the bounds. All three are pre-formatted, so the
		/// caller controls how the numbers read.
		/// </summary>
		public static EngineException UtilsUnableToCastDecimalValueToInteger(string decimalValue, string minInt,
			string maxInt)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastDecimalValueToInteger,
					EngineExceptionTemplates.UtilsUnableToCastDecimalValueToInteger, decimalValue, minInt, maxInt));
		}

		/// <summary>
		/// Same three strings in the same order, then the OverflowException or other caught error.
		/// </summary>
		public static EngineException UtilsUnableToCastDecimalValueToInteger(string decimalValue, string minInt,
			string maxInt, Exception innerException)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastDecimalValueToInteger,
					EngineExceptionTemplates.UtilsUnableToCastDecimalValueToInteger, decimalValue, minInt, maxInt),
				innerException);
		}

		/// <summary>
		/// The rejected text goes in as uncastableStringExpression, so the message can show what
		/// could not become a Boolean.
		/// </summary>
		public static EngineException UtilsUnableToCastStringValueToBoolean(string uncastableStringExpression)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastStringValueToBoolean,
					EngineExceptionTemplates.UtilsUnableToCastStringValueToBoolean, uncastableStringExpression));
		}

		/// <summary>
		/// Inner-exception form, for example wrapping a FormatException from bool.Parse.
		/// </summary>
		public static EngineException UtilsUnableToCastStringValueToBoolean(string uncastableStringExpression,
			Exception innerException)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastStringValueToBoolean,
					EngineExceptionTemplates.UtilsUnableToCastStringValueToBoolean, uncastableStringExpression),
				innerException);
		}

		/// <summary>
		/// stringValue is the text that failed integer conversion. It is a separate code from the
		/// decimal-range error above.
		/// </summary>
		public static EngineException UtilsUnableToCastStringValueToInteger(string stringValue)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastStringValueToInteger,
					EngineExceptionTemplates.UtilsUnableToCastStringValueToInteger, stringValue));
		}

		/// <summary>
		/// Keeps the parser's exception, for example from int.Parse, as the cause.
		/// </summary>
		public static EngineException UtilsUnableToCastStringValueToInteger(string stringValue, Exception innerException)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastStringValueToInteger,
					EngineExceptionTemplates.UtilsUnableToCastStringValueToInteger, stringValue), innerException);
		}

		/// <summary>
		/// attributeName is the only value passed. It names what was being looked up when no
		/// default applied.
		/// </summary>
		public static EngineException UtilsLookupFailedWithNoDefaultValue(string attributeName)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsLookupFailedWithNoDefaultValue,
					EngineExceptionTemplates.UtilsLookupFailedWithNoDefaultValue, attributeName));
		}

		/// <summary>
		/// Inner-exception form of the lookup error.
		/// </summary>
		public static EngineException UtilsLookupFailedWithNoDefaultValue(string attributeName, Exception innerException)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsLookupFailedWithNoDefaultValue,
					EngineExceptionTemplates.UtilsLookupFailedWithNoDefaultValue, attributeName), innerException);
		}

		/// <summary>
		/// innerErrorMessage comes before exceptionType. From a caught ex, a caller would pass
		/// ex.Message and then the type name from ex.GetType().
		/// </summary>
		public static EngineException UnexpectedExecutionException(string innerErrorMessage, string exceptionType)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnexpectedExecutionException,
				EngineExceptionTemplates.UnexpectedExecutionException, innerErrorMessage, exceptionType));
		}

		/// <summary>
		/// Passing the caught exception as well keeps its stack, which the two strings alone do not
		/// carry.
		/// </summary>
		public static EngineException UnexpectedExecutionException(string innerErrorMessage, string exceptionType,
			Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnexpectedExecutionException,
				EngineExceptionTemplates.UnexpectedExecutionException, innerErrorMessage, exceptionType), innerException);
		}

		/// <summary>
		/// integrationErrorMessage is the only text forwarded, so collapse any structured details
		/// into it.
		/// </summary>
		public static EngineException IntegrationExceptionOccured(string integrationErrorMessage)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IntegrationExceptionOccured,
				EngineExceptionTemplates.IntegrationExceptionOccured, integrationErrorMessage));
		}

		/// <summary>
		/// Inner-exception form, keeping the integration layer's own exception.
		/// </summary>
		public static EngineException IntegrationExceptionOccured(string integrationErrorMessage, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IntegrationExceptionOccured,
				EngineExceptionTemplates.IntegrationExceptionOccured, integrationErrorMessage), innerException);
		}

		/// <summary>
		/// Takes no value, because a NaN carries nothing worth printing.
		/// UtilsUnableToCastValueToNumber_Helper returns this for double or float NaN.
		/// </summary>
		public static EngineException UtilsUnableToCastNANFloatToNumber()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastNANFloatToNumber,
				EngineExceptionTemplates.UtilsUnableToCastNANFloatToNumber));
		}

		/// <summary>
		/// Reached from the helper when it is given an inner exception. That argument may be null,
		/// in which case null is what gets passed on.
		/// </summary>
		public static EngineException UtilsUnableToCastNANFloatToNumber(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastNANFloatToNumber,
				EngineExceptionTemplates.UtilsUnableToCastNANFloatToNumber), innerException);
		}

		/// <summary>
		/// stringValue is the text that failed numeric conversion. It is a separate code from the
		/// generic UtilsUnableToCastValueToNumber.
		/// </summary>
		public static EngineException UtilsUnableToCastStringValueToNumber(string stringValue)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastStringValueToNumber,
				EngineExceptionTemplates.UtilsUnableToCastStringValueToNumber, stringValue));
		}

		/// <summary>
		/// Inner-exception form of the string-to-number error.
		/// </summary>
		public static EngineException UtilsUnableToCastStringValueToNumber(string stringValue, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastStringValueToNumber,
				EngineExceptionTemplates.UtilsUnableToCastStringValueToNumber, stringValue), innerException);
		}

		/// <summary>
		/// value is already text. Its code differs from UtilsUnableToCastStringValueToInteger, so
		/// pick by the source kind.
		/// </summary>
		public static EngineException UtilsUnableToCastValueToInteger(string value)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToInteger,
				EngineExceptionTemplates.UtilsUnableToCastValueToInteger, value));
		}

		/// <summary>
		/// Inner-exception form of the value-to-integer error.
		/// </summary>
		public static EngineException UtilsUnableToCastValueToInteger(string value, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilsUnableToCastValueToInteger,
				EngineExceptionTemplates.UtilsUnableToCastValueToInteger, value), innerException);
		}

		/// <summary>
		/// Only the service name is passed. The communication failure itself belongs in the inner
		/// exception of the overload below.
		/// </summary>
		public static EngineException WebServiceCommunicationException(string webServiceName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WebServiceCommunicationException,
				EngineExceptionTemplates.WebServiceCommunicationException, webServiceName));
		}

		/// <summary>
		/// Preferred when a transport exception was caught, so its details stay attached.
		/// </summary>
		public static EngineException WebServiceCommunicationException(string webServiceName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WebServiceCommunicationException,
				EngineExceptionTemplates.WebServiceCommunicationException, webServiceName), innerException);
		}

		/// <summary>
		/// webServiceName first, then innerErrorMessage. Swapping them would put the fault text
		/// where the service name belongs.
		/// </summary>
		public static EngineException WebServiceException(string webServiceName, string innerErrorMessage)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WebServiceException,
				EngineExceptionTemplates.WebServiceException, webServiceName, innerErrorMessage));
		}

		/// <summary>
		/// Same order as above, with the caught exception last.
		/// </summary>
		public static EngineException WebServiceException(string webServiceName, string innerErrorMessage, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WebServiceException,
				EngineExceptionTemplates.WebServiceException, webServiceName, innerErrorMessage), innerException);
		}

		/// <summary>
		/// Order is webServiceName, timeout, retryCount. A 30-second timeout after 3 retries is
		/// passed as text, for example "30" and "3", in that order.
		/// </summary>
		public static EngineException WebServiceTimeoutException(string webServiceName, string timeout, string retryCount)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WebServiceTimeoutException,
				EngineExceptionTemplates.WebServiceTimeoutException, webServiceName, timeout, retryCount));
		}

		/// <summary>
		/// Timeout error with the caught exception. The three strings keep the same order.
		/// </summary>
		public static EngineException WebServiceTimeoutException(string webServiceName, string timeout, string retryCount, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.WebServiceTimeoutException,
				EngineExceptionTemplates.WebServiceTimeoutException, webServiceName, timeout, retryCount), innerException);
		}

		/// <summary>
		/// compilerErrorMessage is the single detail string. Multiple diagnostics must be joined by
		/// the caller.
		/// </summary>
		public static EngineException CompilerExceptionOccured(string compilerErrorMessage)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CompilerExceptionOccured,
				EngineExceptionTemplates.CompilerExceptionOccured, compilerErrorMessage));
		}

		/// <summary>
		/// Inner-exception form of the compiler error.
		/// </summary>
		public static EngineException CompilerExceptionOccured(string compilerErrorMessage, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CompilerExceptionOccured,
				EngineExceptionTemplates.CompilerExceptionOccured, compilerErrorMessage), innerException);
		}

		/// <summary>
		/// innerErrorMessage is the only text passed. Keep the method name's spelling exact when
		/// calling.
		/// </summary>
		public static EngineException ErrorDurringDataOperation(string innerErrorMessage)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorDurringDataOperation,
				EngineExceptionTemplates.ErrorDurringDataOperation, innerErrorMessage));
		}

		/// <summary>
		/// Inner-exception form. Wrap the data-layer exception here so its details survive.
		/// </summary>
		public static EngineException ErrorDurringDataOperation(string innerErrorMessage, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorDurringDataOperation,
				EngineExceptionTemplates.ErrorDurringDataOperation, innerErrorMessage), innerException);
		}

		/// <summary>
		/// dataElementName is the name that failed to resolve.
		/// </summary>
		public static EngineException DataElementCouldNotBeResolved(string dataElementName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.DataElementCouldNotBeResolved,
				EngineExceptionTemplates.DataElementCouldNotBeResolved, dataElementName));
		}

		/// <summary>
		/// Inner-exception form of the data-element error.
		/// </summary>
		public static EngineException DataElementCouldNotBeResolved(string dataElementName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.DataElementCouldNotBeResolved,
				EngineExceptionTemplates.DataElementCouldNotBeResolved, dataElementName), innerException);
		}

		/// <summary>
		/// invalidIndex is the rejected position as text. Rejecting 0 passes "0", and rejecting -2
		/// passes "-2".
		/// </summary>
		public static EngineException CollectionMemberIndexIsLessThanOne(string invalidIndex)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CollectionMemberIndexIsLessThanOne,
				EngineExceptionTemplates.CollectionMemberIndexIsLessThanOne, invalidIndex));
		}

		/// <summary>
		/// Inner-exception form of the index error.
		/// </summary>
		public static EngineException CollectionMemberIndexIsLessThanOne(string invalidIndex,
			Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CollectionMemberIndexIsLessThanOne,
				EngineExceptionTemplates.CollectionMemberIndexIsLessThanOne, invalidIndex), innerException);
		}

		/// <summary>
		/// The parser's message text goes in as the only value. To keep the parser exception
		/// itself, use the overload below.
		/// </summary>
		public static EngineException XmlParseException(string xmlParseExceptionMessage)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.XmlParseException,
				EngineExceptionTemplates.XmlParseException, xmlParseExceptionMessage));
		}

		/// <summary>
		/// Wraps the XML parser's exception while its message text also appears as the detail
		/// string.
		/// </summary>
		public static EngineException XmlParseException(string xmlParseExceptionMessage, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.XmlParseException,
				EngineExceptionTemplates.XmlParseException, xmlParseExceptionMessage), innerException);
		}

		/// <summary>
		/// Query text first, then the error message. Mixing the two up puts the message where the
		/// query should appear.
		/// </summary>
		public static EngineException XPathQueryException(string xPathQueryText, string xPathQueryExecptionMessage)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.XPathQueryException,
				EngineExceptionTemplates.XPathQueryException, xPathQueryText, xPathQueryExecptionMessage));
		}

		/// <summary>
		/// Same order as above, with the XPath engine's exception attached.
		/// </summary>
		public static EngineException XPathQueryException(string xPathQueryText, string xPathQueryExecptionMessage, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.XPathQueryException,
				EngineExceptionTemplates.XPathQueryException, xPathQueryText, xPathQueryExecptionMessage), innerException);
		}

		/// <summary>
		/// valueListName is the only detail. The expected and actual counts are not passed.
		/// </summary>
		public static EngineException IncorrectNumberOfValueListPassThruArguments(string valueListName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectNumberOfValueListPassThruArguments,
				EngineExceptionTemplates.IncorrectNumberOfValueListPassThruArguments, valueListName));
		}

		/// <summary>
		/// Inner-exception form of the value-list argument error.
		/// </summary>
		public static EngineException IncorrectNumberOfValueListPassThruArguments(string valueListName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectNumberOfValueListPassThruArguments,
				EngineExceptionTemplates.IncorrectNumberOfValueListPassThruArguments, valueListName), innerException);
		}

		/// <summary>
		/// First of four parameterless rate-function checks. Each condition has its own code, and
		/// none passes the offending value.
		/// </summary>
		public static EngineException RateFunctionFutureValueCannotBeZero()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionFutureValueCannotBeZero,
				EngineExceptionTemplates.RateFunctionFutureValueCannotBeZero));
		}

		/// <summary>
		/// Inner-exception form of the zero future-value error.
		/// </summary>
		public static EngineException RateFunctionFutureValueCannotBeZero(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionFutureValueCannotBeZero,
				EngineExceptionTemplates.RateFunctionFutureValueCannotBeZero), innerException);
		}

		/// <summary>
		/// Parameterless. The rejected period count, for example 0 or -1, is not shown.
		/// </summary>
		public static EngineException RateFunctionNumberOfPeriodsMustBeGreaterThanZero()
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionNumberOfPeriodsMustBeGreaterThanZero,
					EngineExceptionTemplates.RateFunctionNumberOfPeriodsMustBeGreaterThanZero));
		}

		/// <summary>
		/// Inner-exception form of the period-count error.
		/// </summary>
		public static EngineException RateFunctionNumberOfPeriodsMustBeGreaterThanZero(Exception innerException)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionNumberOfPeriodsMustBeGreaterThanZero,
					EngineExceptionTemplates.RateFunctionNumberOfPeriodsMustBeGreaterThanZero), innerException);
		}

		/// <summary>
		/// Parameterless sign check. A present value of -100 with a future value of 200 would be
		/// reported without either number appearing.
		/// </summary>
		public static EngineException RateFunctionPresentValueAndFutureValueMustBeSameSign()
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionPresentValueAndFutureValueMustBeSameSign,
					EngineExceptionTemplates.RateFunctionPresentValueAndFutureValueMustBeSameSign));
		}

		/// <summary>
		/// Inner-exception form of the sign error.
		/// </summary>
		public static EngineException RateFunctionPresentValueAndFutureValueMustBeSameSign(Exception innerException)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionPresentValueAndFutureValueMustBeSameSign,
					EngineExceptionTemplates.RateFunctionPresentValueAndFutureValueMustBeSameSign), innerException);
		}

		/// <summary>
		/// Parameterless zero present-value check, the last of the rate group.
		/// </summary>
		public static EngineException RateFunctionPresentValueCannotBeZero()
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionPresentValueCannotBeZero,
					EngineExceptionTemplates.RateFunctionPresentValueCannotBeZero));
		}

		/// <summary>
		/// Inner-exception form of the zero present-value error.
		/// </summary>
		public static EngineException RateFunctionPresentValueCannotBeZero(Exception innerException)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.RateFunctionPresentValueCannotBeZero,
					EngineExceptionTemplates.RateFunctionPresentValueCannotBeZero), innerException);
		}

		/// <summary>
		/// elementName is the element at which the cycle was detected. The rest of the path is not
		/// passed.
		/// </summary>
		public static EngineException CircularExecutionError(string elementName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CircularExecutionError,
				EngineExceptionTemplates.CircularExecutionError, elementName));
		}

		/// <summary>
		/// Inner-exception form of the circular-execution error.
		/// </summary>
		public static EngineException CircularExecutionError(string elementName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CircularExecutionError,
				EngineExceptionTemplates.CircularExecutionError, elementName), innerException);
		}

		/// <summary>
		/// Order is infoTypeName, infoName, containerName. The variant below appends the container
		/// that would have been correct.
		/// </summary>
		public static EngineException IncorrectElementAccessOnContainer(string infoTypeName, string infoName, string containerName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectElementAccessOnContainer,
				EngineExceptionTemplates.IncorrectElementAccessOnContainer, infoTypeName, infoName, containerName));
		}

		/// <summary>
		/// Inner-exception form, keeping the three-string order.
		/// </summary>
		public static EngineException IncorrectElementAccessOnContainer(string infoTypeName, string infoName, string containerName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectElementAccessOnContainer,
				EngineExceptionTemplates.IncorrectElementAccessOnContainer, infoTypeName, infoName, containerName), innerException);
		}

		/// <summary>
		/// The same three strings as IncorrectElementAccessOnContainer, followed by
		/// correctContainerName, under a separate code. Use it when the right container is known.
		/// </summary>
		public static EngineException IncorrectElementAccessOnContainerShowCorrectContainer(string infoTypeName, string infoName, string containerName, string correctContainerName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectElementAccessOnContainerShowCorrectContainer,
				EngineExceptionTemplates.IncorrectElementAccessOnContainerShowCorrectContainer, infoTypeName, infoName, containerName, correctContainerName));
		}

		/// <summary>
		/// Four strings in the same order, then the caught exception.
		/// </summary>
		public static EngineException IncorrectElementAccessOnContainerShowCorrectContainer(string infoTypeName, string infoName, string containerName, string correctContainerName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectElementAccessOnContainerShowCorrectContainer,
				EngineExceptionTemplates.IncorrectElementAccessOnContainerShowCorrectContainer, infoTypeName, infoName, containerName, correctContainerName), innerException);
		}

		/// <summary>
		/// Takes only infoId, so the message names neither container.
		/// </summary>
		public static EngineException IncorrectElementAccessOnContainerWrongRuleApplication(string infoId)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectElementAccessOnContainerWrongRuleApplication,
				EngineExceptionTemplates.IncorrectElementAccessOnContainerWrongRuleApplication, infoId));
		}

		/// <summary>
		/// Inner-exception form of the wrong-rule-application error.
		/// </summary>
		public static EngineException IncorrectElementAccessOnContainerWrongRuleApplication(string infoId, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.IncorrectElementAccessOnContainerWrongRuleApplication,
				EngineExceptionTemplates.IncorrectElementAccessOnContainerWrongRuleApplication, infoId), innerException);
		}

		/// <summary>
		/// fieldName, then oneBasedIndex. The parameter name asks for a one-based position, so a
		/// zero-based index of 2 would be passed as "3".
		/// </summary>
		public static EngineException OrdinalBasedMappingNotSupported(string fieldName, string oneBasedIndex)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.OrdinalBasedMappingNotSupported,
				EngineExceptionTemplates.OrdinalBasedMappingNotSupported, fieldName, oneBasedIndex));
		}

		/// <summary>
		/// Inner-exception form, keeping the same order and index convention.
		/// </summary>
		public static EngineException OrdinalBasedMappingNotSupported(string fieldName, string oneBasedIndex, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.OrdinalBasedMappingNotSupported,
				EngineExceptionTemplates.OrdinalBasedMappingNotSupported, fieldName, oneBasedIndex), innerException);
		}

		/// <summary>
		/// typeName first, then collectionName.
		/// </summary>
		public static EngineException CannotAssignValueToCollection(string typeName, string collectionName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignValueToCollection,
				EngineExceptionTemplates.CannotAssignValueToCollection, typeName, collectionName));
		}

		/// <summary>
		/// Inner-exception form of the collection-assignment error.
		/// </summary>
		public static EngineException CannotAssignValueToCollection(string typeName, string collectionName,
			Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignValueToCollection,
				EngineExceptionTemplates.CannotAssignValueToCollection, typeName, collectionName), innerException);
		}

		/// <summary>
		/// rowCount is the number of rows actually returned, as text, for example "2".
		/// </summary>
		public static EngineException SqlExecuteScalarExpectedZeroOrOneRow(string rowCount)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SqlExecuteScalarExpectedZeroOrOneRow,
				EngineExceptionTemplates.SqlExecuteScalarExpectedZeroOrOneRow, rowCount));
		}

		/// <summary>
		/// Inner-exception form of the scalar row-count error.
		/// </summary>
		public static EngineException SqlExecuteScalarExpectedZeroOrOneRow(string rowCount, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SqlExecuteScalarExpectedZeroOrOneRow,
				EngineExceptionTemplates.SqlExecuteScalarExpectedZeroOrOneRow, rowCount), innerException);
		}

		/// <summary>
		/// columnName first, then queryName.
		/// </summary>
		public static EngineException SqlQueryCannotFindColumn(string columnName, string queryName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SqlQueryCannotFindColumn,
				EngineExceptionTemplates.SqlQueryCannotFindColumn, columnName, queryName));
		}

		/// <summary>
		/// Inner-exception form of the missing-column error.
		/// </summary>
		public static EngineException SqlQueryCannotFindColumn(string columnName, string queryName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.SqlQueryCannotFindColumn,
				EngineExceptionTemplates.SqlQueryCannotFindColumn, columnName, queryName), innerException);
		}

		/// <summary>
		/// infoName is the only detail passed.
		/// </summary>
		public static EngineException CannotFindExecutableFunctionForInfo(string infoName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindExecutableFunctionForInfo,
				EngineExceptionTemplates.CannotFindExecutableFunctionForInfo, infoName));
		}

		/// <summary>
		/// Inner-exception form of the executable-function error.
		/// </summary>
		public static EngineException CannotFindExecutableFunctionForInfo(string infoName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindExecutableFunctionForInfo,
				EngineExceptionTemplates.CannotFindExecutableFunctionForInfo, infoName), innerException);
		}

		/// <summary>
		/// Get-indexer counterpart of CannotFindSetIndexerForReferencedObject, also parameterless.
		/// </summary>
		public static EngineException CannotFindGetIndexerForReferencedObject()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindGetIndexerForReferencedObject,
                EngineExceptionTemplates.CannotFindGetIndexerForReferencedObject));
        }

		/// <summary>
		/// Inner-exception form of the get-indexer error.
		/// </summary>
		public static EngineException CannotFindGetIndexerForReferencedObject(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindGetIndexerForReferencedObject,
                EngineExceptionTemplates.CannotFindGetIndexerForReferencedObject), innerException);
        }

		/// <summary>
		/// arg0 is the only text forwarded.
		/// </summary>
		public static EngineException ErrorTagWithErrorMessage(string arg0)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorTagWithErrorMessage,
                EngineExceptionTemplates.ErrorTagWithErrorMessage, arg0));
        }

		/// <summary>
		/// Inner-exception form of the error-tag error.
		/// </summary>
		public static EngineException ErrorTagWithErrorMessage(string arg0, Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ErrorTagWithErrorMessage,
                EngineExceptionTemplates.ErrorTagWithErrorMessage, arg0), innerException);
        }

		/// <summary>
		/// First of three parameterless literal-parsing errors, one per node kind. The unparsable
		/// text is not passed.
		/// </summary>
		public static EngineException ExpressionCannotParseValueForBooleanNode()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotParseValueForBooleanNode,
                EngineExceptionTemplates.ExpressionCannotParseValueForBooleanNode));
        }

		/// <summary>
		/// Wrap a caught parse exception, for example from bool.Parse, to keep the bad input
		/// visible.
		/// </summary>
		public static EngineException ExpressionCannotParseValueForBooleanNode(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotParseValueForBooleanNode,
                EngineExceptionTemplates.ExpressionCannotParseValueForBooleanNode), innerException);
        }

		/// <summary>
		/// Date member of the literal-parsing group.
		/// </summary>
		public static EngineException ExpressionCannotParseValueForDateNode()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotParseValueForDateNode,
                EngineExceptionTemplates.ExpressionCannotParseValueForDateNode));
        }

		/// <summary>
		/// Inner-exception form of the date-literal error.
		/// </summary>
		public static EngineException ExpressionCannotParseValueForDateNode(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotParseValueForDateNode,
                EngineExceptionTemplates.ExpressionCannotParseValueForDateNode), innerException);
        }

		/// <summary>
		/// Decimal member of the literal-parsing group.
		/// </summary>
		public static EngineException ExpressionCannotParseValueForDecimalNode()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotParseValueForDecimalNode,
                EngineExceptionTemplates.ExpressionCannotParseValueForDecimalNode));
        }

		/// <summary>
		/// Inner-exception form of the decimal-literal error.
		/// </summary>
		public static EngineException ExpressionCannotParseValueForDecimalNode(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpressionCannotParseValueForDecimalNode,
                EngineExceptionTemplates.ExpressionCannotParseValueForDecimalNode), innerException);
        }

		/// <summary>
		/// arg0 names the rejected data type. It is a separate code from the parameterless
		/// format-string error.
		/// </summary>
		public static EngineException InvalidDataTypeForFormatFunction(string arg0)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidDataTypeForFormatFunction,
                EngineExceptionTemplates.InvalidDataTypeForFormatFunction, arg0));
        }

		/// <summary>
		/// Inner-exception form of the format data-type error.
		/// </summary>
		public static EngineException InvalidDataTypeForFormatFunction(string arg0, Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidDataTypeForFormatFunction,
                EngineExceptionTemplates.InvalidDataTypeForFormatFunction, arg0), innerException);
        }

		/// <summary>
		/// Parameterless. It does not say whether break or continue was used.
		/// </summary>
		public static EngineException InvalidUseOfBreakContinueStatement()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidUseOfBreakContinueStatement,
                EngineExceptionTemplates.InvalidUseOfBreakContinueStatement));
        }

		/// <summary>
		/// Inner-exception form of the break/continue error.
		/// </summary>
		public static EngineException InvalidUseOfBreakContinueStatement(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidUseOfBreakContinueStatement,
                EngineExceptionTemplates.InvalidUseOfBreakContinueStatement), innerException);
        }

		/// <summary>
		/// Also exposed to generated code through Expressions.DivideByZero, whose MethodInfo is
		/// bound to this parameterless overload.
		/// </summary>
		public static EngineException MathFunctionBaseDivideByZero()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MathFunctionBaseDivideByZero,
                EngineExceptionTemplates.MathFunctionBaseDivideByZero));
        }

		/// <summary>
		/// Lets hand-written code wrap a caught DivideByZeroException under the same code that the
		/// generated expressions use.
		/// </summary>
		public static EngineException MathFunctionBaseDivideByZero(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MathFunctionBaseDivideByZero,
                EngineExceptionTemplates.MathFunctionBaseDivideByZero), innerException);
        }

		/// <summary>
		/// Also exposed through Expressions.NumericOverflow, which caches this parameterless
		/// overload's MethodInfo.
		/// </summary>
		public static EngineException MathFunctionBaseNumericOverflow()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MathFunctionBaseNumericOverflow,
                EngineExceptionTemplates.MathFunctionBaseNumericOverflow));
        }

		/// <summary>
		/// Wrap a caught OverflowException here so it reports the same code as the generated
		/// overflow path.
		/// </summary>
		public static EngineException MathFunctionBaseNumericOverflow(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MathFunctionBaseNumericOverflow,
                EngineExceptionTemplates.MathFunctionBaseNumericOverflow), innerException);
        }

		/// <summary>
		/// Parameterless. Neither the recursion depth reached nor the limit is passed.
		/// </summary>
		public static EngineException MaxScriptFunctionRecursionExceeded()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MaxScriptFunctionRecursionExceeded,
                EngineExceptionTemplates.MaxScriptFunctionRecursionExceeded));
        }

		/// <summary>
		/// Inner-exception form of the recursion error.
		/// </summary>
		public static EngineException MaxScriptFunctionRecursionExceeded(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.MaxScriptFunctionRecursionExceeded,
                EngineExceptionTemplates.MaxScriptFunctionRecursionExceeded), innerException);
        }

		/// <summary>
		/// arg0 is the single text value.
		/// </summary>
		public static EngineException OtherErrorsTotal(string arg0)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.OtherErrorsTotal,
                EngineExceptionTemplates.OtherErrorsTotal, arg0));
        }

		/// <summary>
		/// Inner-exception form of OtherErrorsTotal.
		/// </summary>
		public static EngineException OtherErrorsTotal(string arg0, Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.OtherErrorsTotal,
                EngineExceptionTemplates.OtherErrorsTotal, arg0), innerException);
        }

		/// <summary>
		/// Parameterless parser check on location pairs.
		/// </summary>
		public static EngineException ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid,
                EngineExceptionTemplates.ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid));
        }

		/// <summary>
		/// Inner-exception form of the location-validity error.
		/// </summary>
		public static EngineException ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid,
                EngineExceptionTemplates.ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid), innerException);
        }

		/// <summary>
		/// Parameterless ordering check. The two locations are not included in the message.
		/// </summary>
		public static EngineException ParserStartLocationMustComeBeforeEndLocation()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ParserStartLocationMustComeBeforeEndLocation,
                EngineExceptionTemplates.ParserStartLocationMustComeBeforeEndLocation));
        }

		/// <summary>
		/// Inner-exception form of the location-order error.
		/// </summary>
		public static EngineException ParserStartLocationMustComeBeforeEndLocation(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ParserStartLocationMustComeBeforeEndLocation,
                EngineExceptionTemplates.ParserStartLocationMustComeBeforeEndLocation), innerException);
        }

		/// <summary>
		/// Parameterless. The reserved name itself is not passed.
		/// </summary>
		public static EngineException RootPrototypeVariableNameReserved()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.RootPrototypeVariableNameReserved,
                EngineExceptionTemplates.RootPrototypeVariableNameReserved));
        }

		/// <summary>
		/// Inner-exception form of the reserved prototype-name error.
		/// </summary>
		public static EngineException RootPrototypeVariableNameReserved(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.RootPrototypeVariableNameReserved,
                EngineExceptionTemplates.RootPrototypeVariableNameReserved), innerException);
        }

		/// <summary>
		/// Parameterless catch-all. Use the inner-exception overload below when a cause exists, or
		/// the message carries nothing about it.
		/// </summary>
		public static EngineException RuleEnginerUnexpectedException()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.RuleEnginerUnexpectedException,
                EngineExceptionTemplates.RuleEnginerUnexpectedException));
        }

		/// <summary>
		/// Wraps the unexpected exception. Keep the exact method spelling when calling.
		/// </summary>
		public static EngineException RuleEnginerUnexpectedException(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.RuleEnginerUnexpectedException,
                EngineExceptionTemplates.RuleEnginerUnexpectedException), innerException);
        }

		/// <summary>
		/// arg0 is the name that failed to resolve.
		/// </summary>
		public static EngineException UdfCannotResolveName(string arg0)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfCannotResolveName,
                EngineExceptionTemplates.UdfCannotResolveName, arg0));
        }

		/// <summary>
		/// Inner-exception form of the name-resolution error.
		/// </summary>
		public static EngineException UdfCannotResolveName(string arg0, Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UdfCannotResolveName,
                EngineExceptionTemplates.UdfCannotResolveName, arg0), innerException);
        }

		/// <summary>
		/// arg0 names the operation.
		/// </summary>
		public static EngineException UnableToExecuteOperation(string arg0)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToExecuteOperation,
                EngineExceptionTemplates.UnableToExecuteOperation, arg0));
        }

		/// <summary>
		/// Inner-exception form of the operation error.
		/// </summary>
		public static EngineException UnableToExecuteOperation(string arg0, Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToExecuteOperation,
                EngineExceptionTemplates.UnableToExecuteOperation, arg0), innerException);
        }

		/// <summary>
		/// arg0 names the method. This is the reflection-invoke counterpart of the getter and
		/// setter factories below.
		/// </summary>
		public static EngineException UnableToInvokeMethod(string arg0)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokeMethod,
                EngineExceptionTemplates.UnableToInvokeMethod, arg0));
        }

		/// <summary>
		/// When the target method itself threw, its exception may arrive wrapped, for example in a
		/// TargetInvocationException; pass whichever level the caller wants kept.
		/// </summary>
		public static EngineException UnableToInvokeMethod(string arg0, Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokeMethod,
                EngineExceptionTemplates.UnableToInvokeMethod, arg0), innerException);
        }

		/// <summary>
		/// arg0 names the property whose getter failed.
		/// </summary>
		public static EngineException UnableToInvokePropertyGetter(string arg0)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokePropertyGetter,
                EngineExceptionTemplates.UnableToInvokePropertyGetter, arg0));
        }

		/// <summary>
		/// Inner-exception form of the getter-invocation error.
		/// </summary>
		public static EngineException UnableToInvokePropertyGetter(string arg0, Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokePropertyGetter,
                EngineExceptionTemplates.UnableToInvokePropertyGetter, arg0), innerException);
        }

		/// <summary>
		/// arg0 names the property whose setter failed.
		/// </summary>
		public static EngineException UnableToInvokePropertySetter(string arg0)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokePropertySetter,
                EngineExceptionTemplates.UnableToInvokePropertySetter, arg0));
        }

		/// <summary>
		/// Inner-exception form of the setter-invocation error.
		/// </summary>
		public static EngineException UnableToInvokePropertySetter(string arg0, Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokePropertySetter,
                EngineExceptionTemplates.UnableToInvokePropertySetter, arg0), innerException);
        }

		/// <summary>
		/// Parameterless set-indexer invocation error, distinct from the lookup error
		/// CannotFindSetIndexerForReferencedObject.
		/// </summary>
		public static EngineException UnableToInvokeSetIndexer()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokeSetIndexer,
                EngineExceptionTemplates.UnableToInvokeSetIndexer));
        }

		/// <summary>
		/// Inner-exception form of the set-indexer invocation error.
		/// </summary>
		public static EngineException UnableToInvokeSetIndexer(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToInvokeSetIndexer,
                EngineExceptionTemplates.UnableToInvokeSetIndexer), innerException);
        }

		/// <summary>
		/// Parameterless get-indexer resolution error.
		/// </summary>
		public static EngineException UnableToResolveGetIndexer()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToResolveGetIndexer,
                EngineExceptionTemplates.UnableToResolveGetIndexer));
        }

		/// <summary>
		/// Inner-exception form of the get-indexer resolution error.
		/// </summary>
		public static EngineException UnableToResolveGetIndexer(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToResolveGetIndexer,
                EngineExceptionTemplates.UnableToResolveGetIndexer), innerException);
        }

		/// <summary>
		/// Parameterless reserved-name error on the util side, separate in code from
		/// RootPrototypeVariableNameReserved.
		/// </summary>
		public static EngineException UtilVariableNameReserved()
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilVariableNameReserved,
                EngineExceptionTemplates.UtilVariableNameReserved));
        }

		/// <summary>
		/// Inner-exception form of the util reserved-name error.
		/// </summary>
		public static EngineException UtilVariableNameReserved(Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UtilVariableNameReserved,
                EngineExceptionTemplates.UtilVariableNameReserved), innerException);
        }

		/// <summary>
		/// typeName is the only detail, so the value that could not be compared is not shown.
		/// </summary>
		public static EngineException UnableToCompareValue(string typeName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToCompareValue,
				EngineExceptionTemplates.UnableToCompareValue, typeName));
		}

		/// <summary>
		/// Inner-exception form of the comparison error.
		/// </summary>
		public static EngineException UnableToCompareValue(string typeName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToCompareValue,
				EngineExceptionTemplates.UnableToCompareValue, typeName), innerException);
		}

		 /// <summary>
		 /// Query text first, then the error message, the same order as XPathQueryException above.
		 /// </summary>
		 public static EngineException JsonPathQueryException(string jsonPathQueryText, string jsonQueryExceptionMessage)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.JsonPathQueryException,
                EngineExceptionTemplates.JsonPathQueryException, jsonPathQueryText, jsonQueryExceptionMessage));
        }

        /// <summary>
        /// Same order as above, with the JSON engine's exception attached.
        /// </summary>
        public static EngineException JsonPathQueryException(string jsonPathQueryText, string jsonQueryExceptionMessage, Exception innerException)
        {
            return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.JsonPathQueryException,
                EngineExceptionTemplates.JsonPathQueryException, jsonPathQueryText, jsonQueryExceptionMessage), innerException);
        }

		/// <summary>
		/// elementName first, then the required typeName.
		/// </summary>
		public static EngineException ElementMustBeOfType(string elementName, string typeName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ElementMustBeOfType,
				EngineExceptionTemplates.ElementMustBeOfType, elementName, typeName));
		}

		/// <summary>
		/// Inner-exception form of the element-type error.
		/// </summary>
		public static EngineException ElementMustBeOfType(string elementName, string typeName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ElementMustBeOfType,
				EngineExceptionTemplates.ElementMustBeOfType, elementName, typeName), innerException);
		}

		/// <summary>
		/// pathToField is the only detail, so build the full path as text before calling.
		/// </summary>
		public static EngineException CannotAssignArrayToAField(string pathToField)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignArrayToAField,
				EngineExceptionTemplates.CannotAssignArrayToAField, pathToField));
		}

		/// <summary>
		/// Inner-exception form of the array-to-field error.
		/// </summary>
		public static EngineException CannotAssignArrayToAField(string pathToField, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignArrayToAField,
				EngineExceptionTemplates.CannotAssignArrayToAField, pathToField), innerException);
		}

		/// <summary>
		/// pathToCollection is the only detail. This is the reverse case of
		/// CannotAssignArrayToAField.
		/// </summary>
		public static EngineException CannotAssignObjectToACollection(string pathToCollection)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignObjectToACollection,
				EngineExceptionTemplates.CannotAssignObjectToACollection, pathToCollection));
		}

		/// <summary>
		/// Inner-exception form of the object-to-collection error.
		/// </summary>
		public static EngineException CannotAssignObjectToACollection(string pathToCollection, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignObjectToACollection,
				EngineExceptionTemplates.CannotAssignObjectToACollection, pathToCollection), innerException);
		}

		/// <summary>
		/// Parameterless error with a fixed message.
		/// </summary>
		public static EngineException CannotAssignReturnValueToNonPrimitive()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignReturnValueToNonPrimitive,
				EngineExceptionTemplates.CannotAssignReturnValueToNonPrimitive));
		}

		/// <summary>
		/// Inner-exception form of the return-value assignment error.
		/// </summary>
		public static EngineException CannotAssignReturnValueToNonPrimitive(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAssignReturnValueToNonPrimitive,
				EngineExceptionTemplates.CannotAssignReturnValueToNonPrimitive), innerException);
		}

		/// <summary>
		/// exceptionMessage is the parser's text. Use the overload below to keep the parser
		/// exception itself.
		/// </summary>
		public static EngineException InvalidJson(string exceptionMessage)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidJson,
				EngineExceptionTemplates.InvalidJson, exceptionMessage));
		}

		/// <summary>
		/// Wraps the JSON parser's exception while its message also appears as the detail string.
		/// </summary>
		public static EngineException InvalidJson(string exceptionMessage, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidJson,
				EngineExceptionTemplates.InvalidJson, exceptionMessage), innerException);
		}

		/// <summary>
		/// Generic empty-input error. The JSON and XML variants below carry their own codes.
		/// </summary>
		public static EngineException StringCannotBeNullOrEmpty()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StringCannotBeNullOrEmpty,
				EngineExceptionTemplates.StringCannotBeNullOrEmpty));
		}

		/// <summary>
		/// Inner-exception form of the empty-string error.
		/// </summary>
		public static EngineException StringCannotBeNullOrEmpty(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.StringCannotBeNullOrEmpty,
				EngineExceptionTemplates.StringCannotBeNullOrEmpty), innerException);
		}

		/// <summary>
		/// JSON-specific empty-input error, so handlers can separate JSON from generic string
		/// input.
		/// </summary>
		public static EngineException JsonStringCannotBeNullOrEmpty()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.JsonStringCannotBeNullOrEmpty,
				EngineExceptionTemplates.JsonStringCannotBeNullOrEmpty));
		}

		/// <summary>
		/// Inner-exception form of the empty-JSON error.
		/// </summary>
		public static EngineException JsonStringCannotBeNullOrEmpty(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.JsonStringCannotBeNullOrEmpty,
				EngineExceptionTemplates.JsonStringCannotBeNullOrEmpty), innerException);
		}

		/// <summary>
		/// XML-specific empty-input error.
		/// </summary>
		public static EngineException XmlStringCannotBeNullOrEmpty()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.XmlStringCannotBeNullOrEmpty,
				EngineExceptionTemplates.XmlStringCannotBeNullOrEmpty));
		}

		/// <summary>
		/// Inner-exception form of the empty-XML error.
		/// </summary>
		public static EngineException XmlStringCannotBeNullOrEmpty(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.XmlStringCannotBeNullOrEmpty,
				EngineExceptionTemplates.XmlStringCannotBeNullOrEmpty), innerException);
		}

		/// <summary>
		/// fieldName is the only detail passed.
		/// </summary>
		public static EngineException CannotMapDataToPrimitiveField(string fieldName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotMapDataToPrimitiveField,
				EngineExceptionTemplates.CannotMapDataToPrimitiveField, fieldName));
		}

		/// <summary>
		/// Inner-exception form of the primitive-field mapping error.
		/// </summary>
		public static EngineException CannotMapDataToPrimitiveField(string fieldName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotMapDataToPrimitiveField,
				EngineExceptionTemplates.CannotMapDataToPrimitiveField, fieldName), innerException);
		}

		/// <summary>
		/// dataTypeName is the unrecognised name as text.
		/// </summary>
		public static EngineException UnknownDataType(string dataTypeName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnknownDataType,
				EngineExceptionTemplates.UnknownDataType, dataTypeName));
		}

		/// <summary>
		/// Inner-exception form of the unknown-type error.
		/// </summary>
		public static EngineException UnknownDataType(string dataTypeName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnknownDataType,
				EngineExceptionTemplates.UnknownDataType, dataTypeName), innerException);
		}

		/// <summary>
		/// Parameterless. The message cannot say which member held the null.
		/// </summary>
		public static EngineException UnableToSerializeNullValue()
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToSerializeNullValue,
				EngineExceptionTemplates.UnableToSerializeNullValue));
		}

		/// <summary>
		/// Inner-exception form of the null-serialization error.
		/// </summary>
		public static EngineException UnableToSerializeNullValue(Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToSerializeNullValue,
				EngineExceptionTemplates.UnableToSerializeNullValue), innerException);
		}

		/// <summary>
		/// typeFullName first, then collectionName.
		/// </summary>
		public static EngineException BoundArrayCreatedWithZeroLengthNotSupported(string typeFullName,
			string collectionName)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.BoundArrayCreatedWithZeroLengthNotSupported,
					EngineExceptionTemplates.BoundArrayCreatedWithZeroLengthNotSupported, typeFullName, collectionName));
		}

		/// <summary>
		/// Inner-exception form with the same two-string order.
		/// </summary>
		public static EngineException BoundArrayCreatedWithZeroLengthNotSupported(string typeFullName,
			string collectionName, Exception innerException)
		{
			return new EngineException(
				RuntimeErrorMessage.Create(RuntimeErrorCode.BoundArrayCreatedWithZeroLengthNotSupported,
					EngineExceptionTemplates.BoundArrayCreatedWithZeroLengthNotSupported, typeFullName, collectionName),
				innerException);
		}

		/// <summary>
		/// ruleSetElementId is the only detail passed.
		/// </summary>
		public static EngineException ActiveRuleSetContainerOrphaned(string ruleSetElementId)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ActiveRuleSetContainerOrphaned,
				EngineExceptionTemplates.ActiveRuleSetContainerOrphaned, ruleSetElementId));
		}

		/// <summary>
		/// Inner-exception form of the orphaned-container error.
		/// </summary>
		public static EngineException ActiveRuleSetContainerOrphaned(string ruleSetElementId, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ActiveRuleSetContainerOrphaned,
				EngineExceptionTemplates.ActiveRuleSetContainerOrphaned, ruleSetElementId), innerException);
		}

		/// <summary>
		/// The xml text is handed to Create unchanged, so a large document becomes a large message
		/// argument. Trim it first if that matters to the call site.
		/// </summary>
		public static EngineException InvalidXml(string xml)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidXml,
				EngineExceptionTemplates.InvalidXml, xml));
		}

		/// <summary>
		/// Inner-exception form. The parser's exception travels alongside the raw xml string.
		/// </summary>
		public static EngineException InvalidXml(string xml, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidXml,
				EngineExceptionTemplates.InvalidXml, xml), innerException);
		}

		/// <summary>
		/// fieldName is the only detail passed.
		/// </summary>
		public static EngineException CannotAccessParentContext(string fieldName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAccessParentContext,
				EngineExceptionTemplates.CannotAccessParentContext, fieldName));
		}

		/// <summary>
		/// Inner-exception form of the parent-context error.
		/// </summary>
		public static EngineException CannotAccessParentContext(string fieldName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotAccessParentContext,
				EngineExceptionTemplates.CannotAccessParentContext, fieldName), innerException);
		}

		/// <summary>
		/// Order is period, functionName, totalPeriods, with the name between the two numbers.
		/// Period 13 of a 12-period payment is passed as ("13", name, "12").
		/// </summary>
		public static EngineException PMTFunctionInvalidPeriodNumber(string period, string functionName, string totalPeriods)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.PMTFunctionInvalidPeriodNumber,
				EngineExceptionTemplates.PMTFunctionInvalidPeriodNumber, period, functionName, totalPeriods));
		}

		/// <summary>
		/// Same three strings in the same order, then the caught exception.
		/// </summary>
		public static EngineException PMTFunctionInvalidPeriodNumber(string period, string functionName, string totalPeriods, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.PMTFunctionInvalidPeriodNumber,
				EngineExceptionTemplates.PMTFunctionInvalidPeriodNumber, period, functionName, totalPeriods), innerException);
		}

		/// <summary>
		/// Takes only functionName, so the rejected total is not shown.
		/// </summary>
		public static EngineException PMTFunctionInvalidTotalPeriod(string functionName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.PMTFunctionInvalidTotalPeriod,
				EngineExceptionTemplates.PMTFunctionInvalidTotalPeriod, functionName));
		}

		/// <summary>
		/// Inner-exception form of the total-period error.
		/// </summary>
		public static EngineException PMTFunctionInvalidTotalPeriod(string functionName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.PMTFunctionInvalidTotalPeriod,
				EngineExceptionTemplates.PMTFunctionInvalidTotalPeriod, functionName), innerException);
		}

		/// <summary>
		/// Order is methodType, className, methodName, matchCount. Three candidates matching is
		/// passed with matchCount "3".
		/// </summary>
		public static EngineException ExecuteMethodAmbiguousMethodMatch(string methodType, string className, string methodName,
			string matchCount)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExecuteMethodAmbiguousMethodMatch,
				EngineExceptionTemplates.ExecuteMethodAmbiguousMethodMatch, methodType, className, methodName, matchCount));
		}

		/// <summary>
		/// Same four strings in the same order, then the caught exception.
		/// </summary>
		public static EngineException ExecuteMethodAmbiguousMethodMatch(string methodType, string className, string methodName,
			string matchCount, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExecuteMethodAmbiguousMethodMatch,
				EngineExceptionTemplates.ExecuteMethodAmbiguousMethodMatch, methodType, className, methodName, matchCount), innerException);
		}

		/// <summary>
		/// Same first three strings as the ambiguous-match error, without a count.
		/// </summary>
		public static EngineException ExecuteMethodNoMatchFound(string methodType, string className, string methodName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExecuteMethodNoMatchFound,
				EngineExceptionTemplates.ExecuteMethodNoMatchFound, methodType, className, methodName));
		}

		/// <summary>
		/// Inner-exception form of the no-match error.
		/// </summary>
		public static EngineException ExecuteMethodNoMatchFound(string methodType, string className, string methodName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExecuteMethodNoMatchFound,
				EngineExceptionTemplates.ExecuteMethodNoMatchFound, methodType, className, methodName), innerException);
		}

		/// <summary>
		/// typeName is the only detail passed.
		/// </summary>
		public static EngineException CollectionModifiedWhileIterating(string typeName)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CollectionModifiedWhileIterating,
				EngineExceptionTemplates.CollectionModifiedWhileIterating, typeName));
		}

		/// <summary>
		/// Commonly paired with the InvalidOperationException that .NET collections raise when
		/// modified during enumeration, passed here as the cause.
		/// </summary>
		public static EngineException CollectionModifiedWhileIterating(string typeName, Exception innerException)
		{
			return new EngineException(RuntimeErrorMessage.Create(RuntimeErrorCode.CollectionModifiedWhileIterating,
				EngineExceptionTemplates.CollectionModifiedWhileIterating, typeName), innerException);
		}

		// If the string is not a valid RuntimeErrorCode, default to "UnclassifiedError".
		internal static RuntimeErrorCode ParseRuntimeErrorCodeString(string runtimeCodeString)
		{
			// The out variable receives the parsed value when parsing succeeds. On failure it is
			// ignored, and UnclassifiedError is returned instead.
			RuntimeErrorCode eRuntimeCode;
			// Enum.TryParse with no ignoreCase argument matches names case-sensitively, so
			// "WorkflowAborted" parses while "workflowaborted" falls back to UnclassifiedError. A
			// null or empty string also returns false and takes the fallback.
			bool bSuccess = Enum.TryParse(runtimeCodeString, out eRuntimeCode);
			if (bSuccess)
				return eRuntimeCode;
			else
				return RuntimeErrorCode.UnclassifiedError;
		}

		/// <summary>
		/// Chooses between two cast errors. innerException defaults to null and is passed on as
		/// given, so both branches reach the inner-exception overloads even when no cause was
		/// supplied.
		/// </summary>
		public static EngineException UtilsUnableToCastValueToNumber_Helper(object rawValue, Exception innerException = null)
		{
			// NaN never equals itself, so double.IsNaN and float.IsNaN are used instead of
			// comparisons. A boxed float is not a double, so it needs its own check. A decimal
			// cannot be NaN and goes to the generic branch.
			if (((rawValue is double && double.IsNaN((double) rawValue))
				|| (rawValue is float && float.IsNaN((float) rawValue))))
			{
				// For double.NaN or float.NaN the message has no value to show, so the dedicated
				// NaN code is used.
				return EngineExceptionFactory.UtilsUnableToCastNANFloatToNumber(innerException);
			}

			// Any other value is formatted by string interpolation, which uses the current
			// culture. 1.5 therefore prints as "1,5" under a culture with a decimal comma.
			return EngineExceptionFactory.UtilsUnableToCastValueToNumber($"{rawValue}", innerException);
		}

		/// <summary>
		/// Bridges the factories into LINQ expression trees. Code that builds expressions can embed
		/// a call to a factory instead of calling it at build time.
		/// </summary>
		public static class Expressions
		{
			/// <summary>
			/// Cached once per AppDomain by the static constructor, so repeated NumericOverflow
			/// calls do not repeat the reflection lookup.
			/// </summary>
			private static readonly MethodInfo _numericOverflowErrorMethodInfo;
			/// <summary>
			/// Cached the same way for the divide-by-zero factory.
			/// </summary>
			private static readonly MethodInfo _divideByZeroErrorMethodInfo;

			/// <summary>
			/// Runs before the first use of either field. Both MethodInfos are therefore set before
			/// NumericOverflow or DivideByZero can read them.
			/// </summary>
			static Expressions()
			{
				// Both factories are overloaded. Converting the method group to
				// Func<EngineException> selects the parameterless overload, whose MethodInfo
				// GetMethodInfo then returns. Picking the inner-exception overload here would need
				// a one-argument delegate type.
				_numericOverflowErrorMethodInfo =
					new Func<EngineException>(EngineExceptionFactory.MathFunctionBaseNumericOverflow).GetMethodInfo();

				// Same delegate trick as above, binding MathFunctionBaseDivideByZero without its
				// inner-exception overload.
				_divideByZeroErrorMethodInfo = new Func<EngineException>(EngineExceptionFactory.MathFunctionBaseDivideByZero).GetMethodInfo();
			}

			/// <summary>
			/// Builds a fresh expression on every call from the cached MethodInfo, so separate
			/// trees do not share a node.
			/// </summary>
			public static LinqExpression NumericOverflow()
			{
				// ExpressionFactory.Call receives only the MethodInfo with no arguments, which
				// fits the parameterless overload cached above.
				return ExpressionFactory.Call(_numericOverflowErrorMethodInfo);
			}

			/// <summary>
			/// Divide-by-zero counterpart of NumericOverflow, also built from a cached MethodInfo.
			/// </summary>
			public static LinqExpression DivideByZero()
			{
				// As in NumericOverflow, the cached parameterless MethodInfo is passed with no
				// arguments.
				return ExpressionFactory.Call(_divideByZeroErrorMethodInfo);
			}
		}
	}
}
