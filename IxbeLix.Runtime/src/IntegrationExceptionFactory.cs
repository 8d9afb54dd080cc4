/*
 * Builds the IntegrationException objects the runtime reports, one error kind at a time. Each kind
 * has a pair of static methods: one builds a fresh exception, and the other builds the same
 * message and also hands a caught exception to the IntegrationException constructor. Every builder
 * looks up a message template in IntegrationExceptionTemplates under a resource key spelled like
 * its RuntimeErrorCode member. It passes the code, the template and any string values to
 * RuntimeErrorMessage.Create and wraps the result. The builders only construct, and the caller
 * throws. PackageAsIntegrationException turns any other caught exception into one of these kinds,
 * reusing the wrapper builder.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using IxbeLix.Runtime.Exceptions;
namespace IxbeLix.Runtime
{
	/// <summary>
	/// Keeps no fields and no state, so calls are independent and their order never matters;
	/// nothing uses an instance, even though the class is not declared static. Adding an error kind
	/// takes three matching pieces: a RuntimeErrorCode member, a template resource whose name is
	/// the same string, and a pair of methods of the same shape as the rest.
	/// </summary>
	internal class IntegrationExceptionFactory
	{
		/// <summary>
		/// Takes no values, so Create receives only the code and the template. GetString is called
		/// without a culture argument, so the template is resolved for the calling thread's current
		/// UI culture when the exception is built, not when it is later thrown or logged.
		/// </summary>
		public static IntegrationException AppSettingsSectionMissingOrMalformed()
		{
			// The key is a plain string literal the compiler does not link to the enum member, so
			// renaming one does not rename the other. ResourceManager.GetString returns null when
			// no resource has that name, and that null is what Create would then receive as its
			// template.
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.AppSettingsSectionMissingOrMalformed, IntegrationExceptionTemplates.ResourceManager.GetString("AppSettingsSectionMissingOrMalformed")));
		}

		/// <summary>
		/// Builds the message exactly as the parameterless overload does; the only difference is
		/// the extra IntegrationException constructor argument carrying the caught exception.
		/// </summary>
		public static IntegrationException AppSettingsSectionMissingOrMalformed(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.AppSettingsSectionMissingOrMalformed, IntegrationExceptionTemplates.ResourceManager.GetString("AppSettingsSectionMissingOrMalformed")), innerException);
		}

		/// <summary>
		/// The single value goes to Create right after the template. Every value parameter in this
		/// class is a string, so callers convert names, numbers or types to text themselves before
		/// calling.
		/// </summary>
		public static IntegrationException CannotFindExternalAssemblyEndpoint(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindExternalAssemblyEndpoint, IntegrationExceptionTemplates.ResourceManager.GetString("CannotFindExternalAssemblyEndpoint"), arg0));
		}

		/// <summary>
		/// As in every pair here, innerException is the last parameter, after the values. Passing
		/// an Exception where a string is expected does not compile, so the two overloads cannot be
		/// confused at a call site.
		/// </summary>
		public static IntegrationException CannotFindExternalAssemblyEndpoint(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindExternalAssemblyEndpoint, IntegrationExceptionTemplates.ResourceManager.GetString("CannotFindExternalAssemblyEndpoint"), arg0), innerException);
		}

		/// <summary>
		/// Takes no values, so nothing about the particular trace reaches the message; any detail
		/// about the failure can come only from an exception passed to the second overload.
		/// </summary>
		public static IntegrationException CannotGenerateManifestForInMemoryTrace()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotGenerateManifestForInMemoryTrace, IntegrationExceptionTemplates.ResourceManager.GetString("CannotGenerateManifestForInMemoryTrace")));
		}

		/// <summary>
		/// Chooses the same RuntimeErrorCode and template as the overload above, so both forms
		/// report the same kind and differ only in whether a cause is attached.
		/// </summary>
		public static IntegrationException CannotGenerateManifestForInMemoryTrace(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotGenerateManifestForInMemoryTrace, IntegrationExceptionTemplates.ResourceManager.GetString("CannotGenerateManifestForInMemoryTrace")), innerException);
		}

		/// <summary>
		/// Mirrors the manifest builder above but passes its own code and key. The two stay
		/// distinct kinds even though both take no values.
		/// </summary>
		public static IntegrationException CannotWriteExportPackageForInMemoryTrace()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotWriteExportPackageForInMemoryTrace, IntegrationExceptionTemplates.ResourceManager.GetString("CannotWriteExportPackageForInMemoryTrace")));
		}

		public static IntegrationException CannotWriteExportPackageForInMemoryTrace(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotWriteExportPackageForInMemoryTrace, IntegrationExceptionTemplates.ResourceManager.GetString("CannotWriteExportPackageForInMemoryTrace")), innerException);
		}

		/// <summary>
		/// Four values are passed in declaration order, arg0 through arg3, and Create receives them
		/// in exactly that order. Swapping two arguments at a call site still compiles but changes
		/// which value lands in which position of the message.
		/// </summary>
		public static IntegrationException ConfigurationReadingError(string arg0, string arg1, string arg2, string arg3)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ConfigurationReadingError, IntegrationExceptionTemplates.ResourceManager.GetString("ConfigurationReadingError"), arg0, arg1, arg2, arg3));
		}

		/// <summary>
		/// The five-parameter form adds the cause after all four strings. Overload resolution picks
		/// it only when an Exception is supplied in fifth position.
		/// </summary>
		public static IntegrationException ConfigurationReadingError(string arg0, string arg1, string arg2, string arg3, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ConfigurationReadingError, IntegrationExceptionTemplates.ResourceManager.GetString("ConfigurationReadingError"), arg0, arg1, arg2, arg3), innerException);
		}

		/// <summary>
		/// Two values, arg0 then arg1, reach Create in that order; the builder cannot tell which
		/// one the caller meant as which.
		/// </summary>
		public static IntegrationException ConfigurationSectionMalformed(string arg0, string arg1)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ConfigurationSectionMalformed, IntegrationExceptionTemplates.ResourceManager.GetString("ConfigurationSectionMalformed"), arg0, arg1));
		}

		public static IntegrationException ConfigurationSectionMalformed(string arg0, string arg1, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ConfigurationSectionMalformed, IntegrationExceptionTemplates.ResourceManager.GetString("ConfigurationSectionMalformed"), arg0, arg1), innerException);
		}

		/// <summary>
		/// Carries one value, compared with two for the malformed-section builder just above, so
		/// the two kinds report different amounts of detail.
		/// </summary>
		public static IntegrationException ConfigurationSectionMissing(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ConfigurationSectionMissing, IntegrationExceptionTemplates.ResourceManager.GetString("ConfigurationSectionMissing"), arg0));
		}

		public static IntegrationException ConfigurationSectionMissing(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ConfigurationSectionMissing, IntegrationExceptionTemplates.ResourceManager.GetString("ConfigurationSectionMissing"), arg0), innerException);
		}

		/// <summary>
		/// The parameter is named entityName, but it is handed to Create exactly as received; no
		/// lookup or check is done on it here.
		/// </summary>
		public static IntegrationException EntityNameNotFound(string entityName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.EntityNameNotFound, IntegrationExceptionTemplates.ResourceManager.GetString("EntityNameNotFound"), entityName));
		}

		public static IntegrationException EntityNameNotFound(string entityName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.EntityNameNotFound, IntegrationExceptionTemplates.ResourceManager.GetString("EntityNameNotFound"), entityName), innerException);
		}

		/// <summary>
		/// Takes no values, so the identifier that was rejected is not part of the message produced
		/// here.
		/// </summary>
		public static IntegrationException ExpectingRelativeElementIdentifierButGotRooted()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpectingRelativeElementIdentifierButGotRooted, IntegrationExceptionTemplates.ResourceManager.GetString("ExpectingRelativeElementIdentifierButGotRooted")));
		}

		public static IntegrationException ExpectingRelativeElementIdentifierButGotRooted(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExpectingRelativeElementIdentifierButGotRooted, IntegrationExceptionTemplates.ResourceManager.GetString("ExpectingRelativeElementIdentifierButGotRooted")), innerException);
		}

		/// <summary>
		/// Nothing identifies which rule set name was missing; the message text is the same for
		/// every call under a given UI culture.
		/// </summary>
		public static IntegrationException IndependentRuleSetNameNotFound()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.IndependentRuleSetNameNotFound, IntegrationExceptionTemplates.ResourceManager.GetString("IndependentRuleSetNameNotFound")));
		}

		public static IntegrationException IndependentRuleSetNameNotFound(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.IndependentRuleSetNameNotFound, IntegrationExceptionTemplates.ResourceManager.GetString("IndependentRuleSetNameNotFound")), innerException);
		}

		/// <summary>
		/// The offending index is not passed, so it cannot appear in the resulting message.
		/// </summary>
		public static IntegrationException InvalidIndexInElementIdentifier()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidIndexInElementIdentifier, IntegrationExceptionTemplates.ResourceManager.GetString("InvalidIndexInElementIdentifier")));
		}

		public static IntegrationException InvalidIndexInElementIdentifier(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.InvalidIndexInElementIdentifier, IntegrationExceptionTemplates.ResourceManager.GetString("InvalidIndexInElementIdentifier")), innerException);
		}

		/// <summary>
		/// One string value, passed unchanged after the template.
		/// </summary>
		public static IntegrationException NotACallableEndpointMethod(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.NotACallableEndpointMethod, IntegrationExceptionTemplates.ResourceManager.GetString("NotACallableEndpointMethod"), arg0));
		}

		public static IntegrationException NotACallableEndpointMethod(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.NotACallableEndpointMethod, IntegrationExceptionTemplates.ResourceManager.GetString("NotACallableEndpointMethod"), arg0), innerException);
		}

		/// <summary>
		/// Takes no values, so the collection type that was rejected is not named in the message
		/// built here.
		/// </summary>
		public static IntegrationException ObjectCollectionMustImplementIList()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ObjectCollectionMustImplementIList, IntegrationExceptionTemplates.ResourceManager.GetString("ObjectCollectionMustImplementIList")));
		}

		public static IntegrationException ObjectCollectionMustImplementIList(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ObjectCollectionMustImplementIList, IntegrationExceptionTemplates.ResourceManager.GetString("ObjectCollectionMustImplementIList")), innerException);
		}

		/// <summary>
		/// The method that was rejected is not passed in, so the message is the same for every
		/// call.
		/// </summary>
		public static IntegrationException OutArgsNotSupportedForCLRMethodsInUdfs()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.OutArgsNotSupportedForCLRMethodsInUdfs, IntegrationExceptionTemplates.ResourceManager.GetString("OutArgsNotSupportedForCLRMethodsInUdfs")));
		}

		public static IntegrationException OutArgsNotSupportedForCLRMethodsInUdfs(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.OutArgsNotSupportedForCLRMethodsInUdfs, IntegrationExceptionTemplates.ResourceManager.GetString("OutArgsNotSupportedForCLRMethodsInUdfs")), innerException);
		}

		/// <summary>
		/// Takes no values even though the key ends in X; whatever the template holds is used as it
		/// stands, with nothing supplied to fill it.
		/// </summary>
		public static IntegrationException SDKAcceptableTypesToPassForTheValueArgumentAreX()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKAcceptableTypesToPassForTheValueArgumentAreX, IntegrationExceptionTemplates.ResourceManager.GetString("SDKAcceptableTypesToPassForTheValueArgumentAreX")));
		}

		public static IntegrationException SDKAcceptableTypesToPassForTheValueArgumentAreX(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKAcceptableTypesToPassForTheValueArgumentAreX, IntegrationExceptionTemplates.ResourceManager.GetString("SDKAcceptableTypesToPassForTheValueArgumentAreX")), innerException);
		}

		/// <summary>
		/// No values: the assigned value that was rejected does not travel with this exception
		/// except through an inner exception.
		/// </summary>
		public static IntegrationException SDKAssignedValueIsNotAnEntity()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKAssignedValueIsNotAnEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SDKAssignedValueIsNotAnEntity")));
		}

		public static IntegrationException SDKAssignedValueIsNotAnEntity(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKAssignedValueIsNotAnEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SDKAssignedValueIsNotAnEntity")), innerException);
		}

		/// <summary>
		/// Builds only the message object; whether the caller throws it or stores it is up to the
		/// calling code.
		/// </summary>
		public static IntegrationException SDKAsynchronousRefreshNotYetImplemented()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKAsynchronousRefreshNotYetImplemented, IntegrationExceptionTemplates.ResourceManager.GetString("SDKAsynchronousRefreshNotYetImplemented")));
		}

		public static IntegrationException SDKAsynchronousRefreshNotYetImplemented(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKAsynchronousRefreshNotYetImplemented, IntegrationExceptionTemplates.ResourceManager.GetString("SDKAsynchronousRefreshNotYetImplemented")), innerException);
		}

		/// <summary>
		/// No values are passed, so the exception does not record which engine state was requested.
		/// </summary>
		public static IntegrationException SDKCannotAccessEngineStateDuringRuleExecution()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotAccessEngineStateDuringRuleExecution, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotAccessEngineStateDuringRuleExecution")));
		}

		public static IntegrationException SDKCannotAccessEngineStateDuringRuleExecution(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotAccessEngineStateDuringRuleExecution, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotAccessEngineStateDuringRuleExecution")), innerException);
		}

		/// <summary>
		/// Like the engine-state builder above, this takes no values but has its own
		/// RuntimeErrorCode member, so the two conditions stay distinguishable by code.
		/// </summary>
		public static IntegrationException SDKCannotAccessRuleSessionWhileEngineIsExecuting()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotAccessRuleSessionWhileEngineIsExecuting, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotAccessRuleSessionWhileEngineIsExecuting")));
		}

		public static IntegrationException SDKCannotAccessRuleSessionWhileEngineIsExecuting(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotAccessRuleSessionWhileEngineIsExecuting, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotAccessRuleSessionWhileEngineIsExecuting")), innerException);
		}

		/// <summary>
		/// Takes no values; the entity and the collection involved are not part of the message.
		/// </summary>
		public static IntegrationException SDKCannotAddEntityInstanceToComplexCollection()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotAddEntityInstanceToComplexCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotAddEntityInstanceToComplexCollection")));
		}

		public static IntegrationException SDKCannotAddEntityInstanceToComplexCollection(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotAddEntityInstanceToComplexCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotAddEntityInstanceToComplexCollection")), innerException);
		}

		/// <summary>
		/// The member whose mapping was refused is not named in the message built here.
		/// </summary>
		public static IntegrationException SDKCannotConfigureMemberNameMappingForACollectionMember()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotConfigureMemberNameMappingForACollectionMember, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotConfigureMemberNameMappingForACollectionMember")));
		}

		public static IntegrationException SDKCannotConfigureMemberNameMappingForACollectionMember(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotConfigureMemberNameMappingForACollectionMember, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotConfigureMemberNameMappingForACollectionMember")), innerException);
		}

		/// <summary>
		/// No values, so the XML that was found empty is not echoed into the message.
		/// </summary>
		public static IntegrationException SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML")));
		}

		public static IntegrationException SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML")), innerException);
		}

		/// <summary>
		/// No values; unlike SDKUnableToRemoveEntity further down, this kind carries no entity id
		/// or error text.
		/// </summary>
		public static IntegrationException SDKCannotRemoveEntityFromSessionWhenApplyingRules()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotRemoveEntityFromSessionWhenApplyingRules, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotRemoveEntityFromSessionWhenApplyingRules")));
		}

		public static IntegrationException SDKCannotRemoveEntityFromSessionWhenApplyingRules(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotRemoveEntityFromSessionWhenApplyingRules, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotRemoveEntityFromSessionWhenApplyingRules")), innerException);
		}

		/// <summary>
		/// Takes no values and passes only its code and template to Create.
		/// </summary>
		public static IntegrationException SDKCannotResetWorkingMemoryWhileRulesAreExecuting()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotResetWorkingMemoryWhileRulesAreExecuting, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotResetWorkingMemoryWhileRulesAreExecuting")));
		}

		public static IntegrationException SDKCannotResetWorkingMemoryWhileRulesAreExecuting(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotResetWorkingMemoryWhileRulesAreExecuting, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotResetWorkingMemoryWhileRulesAreExecuting")), innerException);
		}

		/// <summary>
		/// The rule element concerned is not named; compare SDKRuleSessionElementValueCannotBeSet,
		/// which carries an elementId.
		/// </summary>
		public static IntegrationException SDKCannotSetTheValueOfARuleElement()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotSetTheValueOfARuleElement, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotSetTheValueOfARuleElement")));
		}

		public static IntegrationException SDKCannotSetTheValueOfARuleElement(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotSetTheValueOfARuleElement, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotSetTheValueOfARuleElement")), innerException);
		}

		/// <summary>
		/// Takes no values, so the field concerned is not identified in the message.
		/// </summary>
		public static IntegrationException SDKCannotSetValueOfComplexField()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotSetValueOfComplexField, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotSetValueOfComplexField")));
		}

		public static IntegrationException SDKCannotSetValueOfComplexField(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotSetValueOfComplexField, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotSetValueOfComplexField")), innerException);
		}

		/// <summary>
		/// One string value; any duration or count the caller wants shown must already be formatted
		/// as text, because nothing here converts values.
		/// </summary>
		public static IntegrationException SDKCatalogRefreshFailureHasExceededTimeLimit(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogRefreshFailureHasExceededTimeLimit, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogRefreshFailureHasExceededTimeLimit"), arg0));
		}

		public static IntegrationException SDKCatalogRefreshFailureHasExceededTimeLimit(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogRefreshFailureHasExceededTimeLimit, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogRefreshFailureHasExceededTimeLimit"), arg0), innerException);
		}

		/// <summary>
		/// One string value passed unchanged; acquiring or releasing any lock happens entirely in
		/// the caller.
		/// </summary>
		public static IntegrationException SDKCatalogUnableToAcquireExclusiveLock(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogUnableToAcquireExclusiveLock, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogUnableToAcquireExclusiveLock"), arg0));
		}

		public static IntegrationException SDKCatalogUnableToAcquireExclusiveLock(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogUnableToAcquireExclusiveLock, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogUnableToAcquireExclusiveLock"), arg0), innerException);
		}

		/// <summary>
		/// No values: the lock file's location is not passed, so it can reach a handler only
		/// through an inner exception.
		/// </summary>
		public static IntegrationException SDKCatalogUnableToReadLockFile()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogUnableToReadLockFile, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogUnableToReadLockFile")));
		}

		public static IntegrationException SDKCatalogUnableToReadLockFile(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogUnableToReadLockFile, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogUnableToReadLockFile")), innerException);
		}

		/// <summary>
		/// Takes no values; the empty-name case is the same for every call.
		/// </summary>
		public static IntegrationException SDKElementNameArgumentCannotBeEmpty()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKElementNameArgumentCannotBeEmpty, IntegrationExceptionTemplates.ResourceManager.GetString("SDKElementNameArgumentCannotBeEmpty")));
		}

		public static IntegrationException SDKElementNameArgumentCannotBeEmpty(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKElementNameArgumentCannotBeEmpty, IntegrationExceptionTemplates.ResourceManager.GetString("SDKElementNameArgumentCannotBeEmpty")), innerException);
		}

		/// <summary>
		/// Two values in order arg0 then arg1, handed to Create unchanged.
		/// </summary>
		public static IntegrationException SDKElementNoLongerValidInSession(string arg0, string arg1)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKElementNoLongerValidInSession, IntegrationExceptionTemplates.ResourceManager.GetString("SDKElementNoLongerValidInSession"), arg0, arg1));
		}

		public static IntegrationException SDKElementNoLongerValidInSession(string arg0, string arg1, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKElementNoLongerValidInSession, IntegrationExceptionTemplates.ResourceManager.GetString("SDKElementNoLongerValidInSession"), arg0, arg1), innerException);
		}

		/// <summary>
		/// Takes no values, so the path that failed the check is not included; the key ends in X,
		/// and no value is supplied for it.
		/// </summary>
		public static IntegrationException SDKElementPathMustBeginWithX()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKElementPathMustBeginWithX, IntegrationExceptionTemplates.ResourceManager.GetString("SDKElementPathMustBeginWithX")));
		}

		public static IntegrationException SDKElementPathMustBeginWithX(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKElementPathMustBeginWithX, IntegrationExceptionTemplates.ResourceManager.GetString("SDKElementPathMustBeginWithX")), innerException);
		}

		/// <summary>
		/// The path string is passed exactly as received. A relative path stays relative in the
		/// message, because nothing here resolves it against a directory.
		/// </summary>
		public static IntegrationException SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath(string path)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath, IntegrationExceptionTemplates.ResourceManager.GetString("SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath"), path));
		}

		public static IntegrationException SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath(string path, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath, IntegrationExceptionTemplates.ResourceManager.GetString("SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath"), path), innerException);
		}

		/// <summary>
		/// The rejected index is not passed, so a value such as -1 does not appear in the message;
		/// only the condition is reported.
		/// </summary>
		public static IntegrationException SDKIndexMustBeGreaterThanOrEqualToZero()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKIndexMustBeGreaterThanOrEqualToZero, IntegrationExceptionTemplates.ResourceManager.GetString("SDKIndexMustBeGreaterThanOrEqualToZero")));
		}

		public static IntegrationException SDKIndexMustBeGreaterThanOrEqualToZero(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKIndexMustBeGreaterThanOrEqualToZero, IntegrationExceptionTemplates.ResourceManager.GetString("SDKIndexMustBeGreaterThanOrEqualToZero")), innerException);
		}

		/// <summary>
		/// Unlike SDKUnableToResolvePath, this builder carries one value, so the message can
		/// include the part of the path the caller chose to pass.
		/// </summary>
		public static IntegrationException SDKInvalidStepInElementPath(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKInvalidStepInElementPath, IntegrationExceptionTemplates.ResourceManager.GetString("SDKInvalidStepInElementPath"), arg0));
		}

		public static IntegrationException SDKInvalidStepInElementPath(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKInvalidStepInElementPath, IntegrationExceptionTemplates.ResourceManager.GetString("SDKInvalidStepInElementPath"), arg0), innerException);
		}

		/// <summary>
		/// Takes no values and only builds the exception; it does not wait on or inspect any
		/// pending results.
		/// </summary>
		public static IntegrationException SDKLogResultsAreStillPending()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKLogResultsAreStillPending, IntegrationExceptionTemplates.ResourceManager.GetString("SDKLogResultsAreStillPending")));
		}

		public static IntegrationException SDKLogResultsAreStillPending(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKLogResultsAreStillPending, IntegrationExceptionTemplates.ResourceManager.GetString("SDKLogResultsAreStillPending")), innerException);
		}

		/// <summary>
		/// Neither of the two compared settings is passed, so a maximum of 5 against an interval of
		/// 10 yields the same message as any other failing pair.
		/// </summary>
		public static IntegrationException SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval")));
		}

		public static IntegrationException SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval")), innerException);
		}

		/// <summary>
		/// No values; the credentials themselves never pass through this builder.
		/// </summary>
		public static IntegrationException SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO")));
		}

		public static IntegrationException SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO")), innerException);
		}

		/// <summary>
		/// Takes no values and passes only its code and template.
		/// </summary>
		public static IntegrationException SDKMustSpecifyCredentialsToConnectToTheCatalog()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyCredentialsToConnectToTheCatalog, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyCredentialsToConnectToTheCatalog")));
		}

		public static IntegrationException SDKMustSpecifyCredentialsToConnectToTheCatalog(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyCredentialsToConnectToTheCatalog, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyCredentialsToConnectToTheCatalog")), innerException);
		}

		/// <summary>
		/// No values, so the message is identical on every call.
		/// </summary>
		public static IntegrationException SDKMustSpecifyRefreshSettingsToConnectToTheCatalog()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyRefreshSettingsToConnectToTheCatalog, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyRefreshSettingsToConnectToTheCatalog")));
		}

		public static IntegrationException SDKMustSpecifyRefreshSettingsToConnectToTheCatalog(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyRefreshSettingsToConnectToTheCatalog, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyRefreshSettingsToConnectToTheCatalog")), innerException);
		}

		/// <summary>
		/// Takes no values; the descriptor that lacked a name or ID is not part of the message.
		/// </summary>
		public static IntegrationException SDKMustSpecifyRuleApplicationDescriptorByNameOrID()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyRuleApplicationDescriptorByNameOrID, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyRuleApplicationDescriptorByNameOrID")));
		}

		public static IntegrationException SDKMustSpecifyRuleApplicationDescriptorByNameOrID(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyRuleApplicationDescriptorByNameOrID, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyRuleApplicationDescriptorByNameOrID")), innerException);
		}

		/// <summary>
		/// Takes no values even though the key ends in X.
		/// </summary>
		public static IntegrationException SDKMustSpecifyRuleApplicationVersionByX()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyRuleApplicationVersionByX, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyRuleApplicationVersionByX")));
		}

		public static IntegrationException SDKMustSpecifyRuleApplicationVersionByX(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyRuleApplicationVersionByX, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyRuleApplicationVersionByX")), innerException);
		}

		/// <summary>
		/// The URI that was judged invalid is not passed, so it cannot appear in the message built
		/// here.
		/// </summary>
		public static IntegrationException SDKMustSpecifyValidCatalogURIToConnectToTheCatalog()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyValidCatalogURIToConnectToTheCatalog, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyValidCatalogURIToConnectToTheCatalog")));
		}

		public static IntegrationException SDKMustSpecifyValidCatalogURIToConnectToTheCatalog(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKMustSpecifyValidCatalogURIToConnectToTheCatalog, IntegrationExceptionTemplates.ResourceManager.GetString("SDKMustSpecifyValidCatalogURIToConnectToTheCatalog")), innerException);
		}

		/// <summary>
		/// No values; the entity type involved is not reported.
		/// </summary>
		public static IntegrationException SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution, IntegrationExceptionTemplates.ResourceManager.GetString("SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution")));
		}

		public static IntegrationException SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution, IntegrationExceptionTemplates.ResourceManager.GetString("SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution")), innerException);
		}

		/// <summary>
		/// The execution ID that was looked up is not passed, so the message does not say which one
		/// was missing.
		/// </summary>
		public static IntegrationException SDKNoExecutionResultExistsForExecutionID()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKNoExecutionResultExistsForExecutionID, IntegrationExceptionTemplates.ResourceManager.GetString("SDKNoExecutionResultExistsForExecutionID")));
		}

		public static IntegrationException SDKNoExecutionResultExistsForExecutionID(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKNoExecutionResultExistsForExecutionID, IntegrationExceptionTemplates.ResourceManager.GetString("SDKNoExecutionResultExistsForExecutionID")), innerException);
		}

		/// <summary>
		/// One of four related primitive-field builders, for child collections, elements, fields
		/// and rule sets. Each has its own code and key, and none takes values.
		/// </summary>
		public static IntegrationException SDKPrimitiveFieldsHaveNoChildCollections()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoChildCollections, IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoChildCollections")));
		}

		public static IntegrationException SDKPrimitiveFieldsHaveNoChildCollections(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoChildCollections, IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoChildCollections")), innerException);
		}

		/// <summary>
		/// Same shape as the collection variant above, with its own code and key.
		/// </summary>
		public static IntegrationException SDKPrimitiveFieldsHaveNoChildElements()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoChildElements, IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoChildElements")));
		}

		public static IntegrationException SDKPrimitiveFieldsHaveNoChildElements(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoChildElements, IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoChildElements")), innerException);
		}

		/// <summary>
		/// Same shape again, with the child-fields code and key.
		/// </summary>
		public static IntegrationException SDKPrimitiveFieldsHaveNoChildFields()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoChildFields, IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoChildFields")));
		}

		public static IntegrationException SDKPrimitiveFieldsHaveNoChildFields(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoChildFields, IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoChildFields")), innerException);
		}

		/// <summary>
		/// Last of the primitive-field group, for rule sets; it takes no values.
		/// </summary>
		public static IntegrationException SDKPrimitiveFieldsHaveNoRuleSets()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoRuleSets, IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoRuleSets")));
		}

		public static IntegrationException SDKPrimitiveFieldsHaveNoRuleSets(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKPrimitiveFieldsHaveNoRuleSets, IntegrationExceptionTemplates.ResourceManager.GetString("SDKPrimitiveFieldsHaveNoRuleSets")), innerException);
		}

		/// <summary>
		/// The rank that was rejected is not passed, so a value like -3 is not shown; the key keeps
		/// its lowercase "equal" and must match the resource name exactly.
		/// </summary>
		public static IntegrationException SDKRankMustBeGreaterOrequalToZero()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRankMustBeGreaterOrequalToZero, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRankMustBeGreaterOrequalToZero")));
		}

		public static IntegrationException SDKRankMustBeGreaterOrequalToZero(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRankMustBeGreaterOrequalToZero, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRankMustBeGreaterOrequalToZero")), innerException);
		}

		/// <summary>
		/// The two values being compared are not passed; the message states the condition only.
		/// </summary>
		public static IntegrationException SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval")));
		}

		public static IntegrationException SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval")), innerException);
		}

		/// <summary>
		/// Takes no values; it reports that a precondition was unmet without naming the rule
		/// application.
		/// </summary>
		public static IntegrationException SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid")));
		}

		public static IntegrationException SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid")), innerException);
		}

		/// <summary>
		/// One value for the ID, passed as a string even if the caller holds it in another form, so
		/// conversion to text happens before the call.
		/// </summary>
		public static IntegrationException SDKRuleApplicationIDIsInvalid(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleApplicationIDIsInvalid, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleApplicationIDIsInvalid"), arg0));
		}

		public static IntegrationException SDKRuleApplicationIDIsInvalid(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleApplicationIDIsInvalid, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleApplicationIDIsInvalid"), arg0), innerException);
		}

		/// <summary>
		/// Unlike the ID builder above, this takes no values, so the invalid name itself is not
		/// reported.
		/// </summary>
		public static IntegrationException SDKRuleApplicationNameIsInvalid()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleApplicationNameIsInvalid, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleApplicationNameIsInvalid")));
		}

		public static IntegrationException SDKRuleApplicationNameIsInvalid(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleApplicationNameIsInvalid, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleApplicationNameIsInvalid")), innerException);
		}

		/// <summary>
		/// No values; the caching mode in force is not part of the message.
		/// </summary>
		public static IntegrationException SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue")));
		}

		public static IntegrationException SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue")), innerException);
		}

		/// <summary>
		/// The elementId is passed unchanged as the only value, so the caller decides which form of
		/// the identifier is shown.
		/// </summary>
		public static IntegrationException SDKRuleSessionElementHasNoValue(string elementId)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionElementHasNoValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionElementHasNoValue"), elementId));
		}

		public static IntegrationException SDKRuleSessionElementHasNoValue(string elementId, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionElementHasNoValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionElementHasNoValue"), elementId), innerException);
		}

		/// <summary>
		/// Same single elementId value as the builder above, but with its own code and key.
		/// </summary>
		public static IntegrationException SDKRuleSessionElementValueCannotBeSet(string elementId)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionElementValueCannotBeSet, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionElementValueCannotBeSet"), elementId));
		}

		public static IntegrationException SDKRuleSessionElementValueCannotBeSet(string elementId, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionElementValueCannotBeSet, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionElementValueCannotBeSet"), elementId), innerException);
		}

		/// <summary>
		/// Two strings in order arg0 then arg1. Any counts must be converted to text first; the
		/// builder does no arithmetic and no comparison.
		/// </summary>
		public static IntegrationException SDKRuleSessionRulesetParameterCountMismatch(string arg0, string arg1)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionRulesetParameterCountMismatch, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionRulesetParameterCountMismatch"), arg0, arg1));
		}

		public static IntegrationException SDKRuleSessionRulesetParameterCountMismatch(string arg0, string arg1, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionRulesetParameterCountMismatch, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionRulesetParameterCountMismatch"), arg0, arg1), innerException);
		}

		/// <summary>
		/// One value, passed after the template.
		/// </summary>
		public static IntegrationException SDKRuleSessionRuleSetXArgumentsNotSupported(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionRuleSetXArgumentsNotSupported, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionRuleSetXArgumentsNotSupported"), arg0));
		}

		public static IntegrationException SDKRuleSessionRuleSetXArgumentsNotSupported(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionRuleSetXArgumentsNotSupported, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionRuleSetXArgumentsNotSupported"), arg0), innerException);
		}

		/// <summary>
		/// Takes no values; neither the requested settings nor the application's settings are
		/// passed in.
		/// </summary>
		public static IntegrationException SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication")));
		}

		public static IntegrationException SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication")), innerException);
		}

		/// <summary>
		/// One value naming what was not found, passed exactly as given, so case and whitespace are
		/// preserved.
		/// </summary>
		public static IntegrationException SDKRuleSetNotFound(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSetNotFound, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSetNotFound"), arg0));
		}

		public static IntegrationException SDKRuleSetNotFound(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleSetNotFound, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleSetNotFound"), arg0), innerException);
		}

		/// <summary>
		/// Takes no values. Together with the extraction builder below, it covers the copied and
		/// extracted cases under separate codes.
		/// </summary>
		public static IntegrationException SDKStateScraperValuesAlreadyCopiedToContainer()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKStateScraperValuesAlreadyCopiedToContainer, IntegrationExceptionTemplates.ResourceManager.GetString("SDKStateScraperValuesAlreadyCopiedToContainer")));
		}

		public static IntegrationException SDKStateScraperValuesAlreadyCopiedToContainer(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKStateScraperValuesAlreadyCopiedToContainer, IntegrationExceptionTemplates.ResourceManager.GetString("SDKStateScraperValuesAlreadyCopiedToContainer")), innerException);
		}

		/// <summary>
		/// The counterpart of the copied-to-container builder above, with its own code and key.
		/// </summary>
		public static IntegrationException SDKStateScraperValuesAlreadyExtractedFromContainer()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKStateScraperValuesAlreadyExtractedFromContainer, IntegrationExceptionTemplates.ResourceManager.GetString("SDKStateScraperValuesAlreadyExtractedFromContainer")));
		}

		public static IntegrationException SDKStateScraperValuesAlreadyExtractedFromContainer(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKStateScraperValuesAlreadyExtractedFromContainer, IntegrationExceptionTemplates.ResourceManager.GetString("SDKStateScraperValuesAlreadyExtractedFromContainer")), innerException);
		}

		/// <summary>
		/// No values; the collection type is not named.
		/// </summary>
		public static IntegrationException SDKStringIndexerNotSupportedForThisCollection()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKStringIndexerNotSupportedForThisCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKStringIndexerNotSupportedForThisCollection")));
		}

		public static IntegrationException SDKStringIndexerNotSupportedForThisCollection(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKStringIndexerNotSupportedForThisCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKStringIndexerNotSupportedForThisCollection")), innerException);
		}

		/// <summary>
		/// First of three cast builders, for bound value, discrete value and entity. Each passes
		/// its own RuntimeErrorCode member, and none carries the source or target type.
		/// </summary>
		public static IntegrationException SDKUnableToCastToBoundValue()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCastToBoundValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCastToBoundValue")));
		}

		public static IntegrationException SDKUnableToCastToBoundValue(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCastToBoundValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCastToBoundValue")), innerException);
		}

		/// <summary>
		/// Same shape as the bound-value cast builder, with the discrete-value code and key.
		/// </summary>
		public static IntegrationException SDKUnableToCastToDiscreteValue()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCastToDiscreteValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCastToDiscreteValue")));
		}

		public static IntegrationException SDKUnableToCastToDiscreteValue(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCastToDiscreteValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCastToDiscreteValue")), innerException);
		}

		/// <summary>
		/// Completes the cast group, with the entity code and key.
		/// </summary>
		public static IntegrationException SDKUnableToCastToEntity()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCastToEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCastToEntity")));
		}

		public static IntegrationException SDKUnableToCastToEntity(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCastToEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCastToEntity")), innerException);
		}

		/// <summary>
		/// One value. The five builders from here to SDKUnableToFindPrimitiveField share this
		/// single-string shape and differ only in code and key.
		/// </summary>
		public static IntegrationException SDKUnableToFindComplexCollection(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindComplexCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindComplexCollection"), arg0));
		}

		public static IntegrationException SDKUnableToFindComplexCollection(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindComplexCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindComplexCollection"), arg0), innerException);
		}

		/// <summary>
		/// Same single-value shape, with the complex-field code and key.
		/// </summary>
		public static IntegrationException SDKUnableToFindComplexField(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindComplexField, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindComplexField"), arg0));
		}

		public static IntegrationException SDKUnableToFindComplexField(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindComplexField, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindComplexField"), arg0), innerException);
		}

		/// <summary>
		/// One string; an integer index must be formatted by the caller, for example 3 passed as
		/// "3".
		/// </summary>
		public static IntegrationException SDKUnableToFindElementAtIndexInCollection(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindElementAtIndexInCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindElementAtIndexInCollection"), arg0));
		}

		public static IntegrationException SDKUnableToFindElementAtIndexInCollection(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindElementAtIndexInCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindElementAtIndexInCollection"), arg0), innerException);
		}

		/// <summary>
		/// Single-value builder with the entity-collection code and key.
		/// </summary>
		public static IntegrationException SDKUnableToFindEntityCollection(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindEntityCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindEntityCollection"), arg0));
		}

		public static IntegrationException SDKUnableToFindEntityCollection(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindEntityCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindEntityCollection"), arg0), innerException);
		}

		/// <summary>
		/// Single-value builder with the entity-field code and key.
		/// </summary>
		public static IntegrationException SDKUnableToFindEntityField(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindEntityField, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindEntityField"), arg0));
		}

		public static IntegrationException SDKUnableToFindEntityField(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindEntityField, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindEntityField"), arg0), innerException);
		}

		/// <summary>
		/// Last of the single-value lookup group, with the primitive-field code and key.
		/// </summary>
		public static IntegrationException SDKUnableToFindPrimitiveField(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindPrimitiveField, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindPrimitiveField"), arg0));
		}

		public static IntegrationException SDKUnableToFindPrimitiveField(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindPrimitiveField, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindPrimitiveField"), arg0), innerException);
		}

		/// <summary>
		/// The entityId is passed unchanged as the only value.
		/// </summary>
		public static IntegrationException SDKUnableToResolveEntity(string entityId)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToResolveEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToResolveEntity"), entityId));
		}

		public static IntegrationException SDKUnableToResolveEntity(string entityId, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToResolveEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToResolveEntity"), entityId), innerException);
		}

		/// <summary>
		/// No values, so the path that could not be resolved is not included in the message built
		/// here.
		/// </summary>
		public static IntegrationException SDKUnableToResolvePath()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToResolvePath, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToResolvePath")));
		}

		public static IntegrationException SDKUnableToResolvePath(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToResolvePath, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToResolvePath")), innerException);
		}

		/// <summary>
		/// Both values must be strings, so a char such as ',' arrives as ","; the position or
		/// context given in the other value is likewise text the caller has already formatted.
		/// </summary>
		public static IntegrationException SDKUnexpectedCharacter(string arg0, string arg1)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnexpectedCharacter, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnexpectedCharacter"), arg0, arg1));
		}

		public static IntegrationException SDKUnexpectedCharacter(string arg0, string arg1, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnexpectedCharacter, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnexpectedCharacter"), arg0, arg1), innerException);
		}

		/// <summary>
		/// One value; a type name must be turned into text before the call.
		/// </summary>
		public static IntegrationException SDKUnexpectedPrimitiveDataType(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnexpectedPrimitiveDataType, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnexpectedPrimitiveDataType"), arg0));
		}

		public static IntegrationException SDKUnexpectedPrimitiveDataType(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnexpectedPrimitiveDataType, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnexpectedPrimitiveDataType"), arg0), innerException);
		}

		/// <summary>
		/// Takes no values, so the object that failed the check is not described in the message.
		/// </summary>
		public static IntegrationException SDKValueIsNoACacheRetentionObject()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKValueIsNoACacheRetentionObject, IntegrationExceptionTemplates.ResourceManager.GetString("SDKValueIsNoACacheRetentionObject")));
		}

		public static IntegrationException SDKValueIsNoACacheRetentionObject(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKValueIsNoACacheRetentionObject, IntegrationExceptionTemplates.ResourceManager.GetString("SDKValueIsNoACacheRetentionObject")), innerException);
		}

		/// <summary>
		/// One value, handed to Create unchanged; the read builder and the write builder below have
		/// separate codes.
		/// </summary>
		public static IntegrationException StateCannotReadXMLWithUnhandledSerializer(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateCannotReadXMLWithUnhandledSerializer, IntegrationExceptionTemplates.ResourceManager.GetString("StateCannotReadXMLWithUnhandledSerializer"), arg0));
		}

		public static IntegrationException StateCannotReadXMLWithUnhandledSerializer(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateCannotReadXMLWithUnhandledSerializer, IntegrationExceptionTemplates.ResourceManager.GetString("StateCannotReadXMLWithUnhandledSerializer"), arg0), innerException);
		}

		/// <summary>
		/// The write-side counterpart of the read builder above, with the same one-value shape.
		/// </summary>
		public static IntegrationException StateCannotWriteXMLWithUnhandledSerializer(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateCannotWriteXMLWithUnhandledSerializer, IntegrationExceptionTemplates.ResourceManager.GetString("StateCannotWriteXMLWithUnhandledSerializer"), arg0));
		}

		public static IntegrationException StateCannotWriteXMLWithUnhandledSerializer(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateCannotWriteXMLWithUnhandledSerializer, IntegrationExceptionTemplates.ResourceManager.GetString("StateCannotWriteXMLWithUnhandledSerializer"), arg0), innerException);
		}

		/// <summary>
		/// One value, passed as given, so a type name arrives in whatever form the caller took it
		/// from.
		/// </summary>
		public static IntegrationException StateDatabaseUnableToInstantiateCustomADONETConnectionOfType(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateDatabaseUnableToInstantiateCustomADONETConnectionOfType, IntegrationExceptionTemplates.ResourceManager.GetString("StateDatabaseUnableToInstantiateCustomADONETConnectionOfType"), arg0));
		}

		public static IntegrationException StateDatabaseUnableToInstantiateCustomADONETConnectionOfType(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateDatabaseUnableToInstantiateCustomADONETConnectionOfType, IntegrationExceptionTemplates.ResourceManager.GetString("StateDatabaseUnableToInstantiateCustomADONETConnectionOfType"), arg0), innerException);
		}

		/// <summary>
		/// One value holding whatever text the caller supplies; the builder does not inspect it for
		/// commas or anything else.
		/// </summary>
		public static IntegrationException StateMailServerAddressHasOneOrMoreCommas(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateMailServerAddressHasOneOrMoreCommas, IntegrationExceptionTemplates.ResourceManager.GetString("StateMailServerAddressHasOneOrMoreCommas"), arg0));
		}

		public static IntegrationException StateMailServerAddressHasOneOrMoreCommas(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateMailServerAddressHasOneOrMoreCommas, IntegrationExceptionTemplates.ResourceManager.GetString("StateMailServerAddressHasOneOrMoreCommas"), arg0), innerException);
		}

		/// <summary>
		/// The functionName is the only value, passed unchanged.
		/// </summary>
		public static IntegrationException StateNoDelegateMapping(string functionName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateNoDelegateMapping, IntegrationExceptionTemplates.ResourceManager.GetString("StateNoDelegateMapping"), functionName));
		}

		public static IntegrationException StateNoDelegateMapping(string functionName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateNoDelegateMapping, IntegrationExceptionTemplates.ResourceManager.GetString("StateNoDelegateMapping"), functionName), innerException);
		}

		/// <summary>
		/// Takes no values, so the binding type that was rejected is not named; compare the next
		/// builder, which carries one.
		/// </summary>
		public static IntegrationException StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices, IntegrationExceptionTemplates.ResourceManager.GetString("StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices")));
		}

		public static IntegrationException StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices, IntegrationExceptionTemplates.ResourceManager.GetString("StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices")), innerException);
		}

		/// <summary>
		/// One value, passed after the template.
		/// </summary>
		public static IntegrationException StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509, IntegrationExceptionTemplates.ResourceManager.GetString("StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509"), arg0));
		}

		public static IntegrationException StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509, IntegrationExceptionTemplates.ResourceManager.GetString("StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509"), arg0), innerException);
		}

		/// <summary>
		/// One value naming the member, passed unchanged.
		/// </summary>
		public static IntegrationException StateUnableToBindToMember(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToBindToMember, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToBindToMember"), arg0));
		}

		public static IntegrationException StateUnableToBindToMember(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToBindToMember, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToBindToMember"), arg0), innerException);
		}

		/// <summary>
		/// Three values in order arg0, arg1, arg2; compare
		/// StateUnableToLoadBoundAssemblySpecifiedForEntity, whose three parameters have
		/// descriptive names.
		/// </summary>
		public static IntegrationException StateUnableToLoadBoundTypeSpecifiedForEntity(string arg0, string arg1, string arg2)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadBoundTypeSpecifiedForEntity, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadBoundTypeSpecifiedForEntity"), arg0, arg1, arg2));
		}

		public static IntegrationException StateUnableToLoadBoundTypeSpecifiedForEntity(string arg0, string arg1, string arg2, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadBoundTypeSpecifiedForEntity, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadBoundTypeSpecifiedForEntity"), arg0, arg1, arg2), innerException);
		}

		/// <summary>
		/// One value, passed unchanged; the bound-object and container builders below differ only
		/// in code and key.
		/// </summary>
		public static IntegrationException StateUnableToResolveValueOnBoundObject(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToResolveValueOnBoundObject, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToResolveValueOnBoundObject"), arg0));
		}

		public static IntegrationException StateUnableToResolveValueOnBoundObject(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToResolveValueOnBoundObject, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToResolveValueOnBoundObject"), arg0), innerException);
		}

		/// <summary>
		/// Same one-value shape as the bound-object builder above.
		/// </summary>
		public static IntegrationException StateUnableToResolveValueOnContainer(string arg0)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToResolveValueOnContainer, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToResolveValueOnContainer"), arg0));
		}

		public static IntegrationException StateUnableToResolveValueOnContainer(string arg0, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToResolveValueOnContainer, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToResolveValueOnContainer"), arg0), innerException);
		}

		/// <summary>
		/// Two values in order arg0 then arg1; the deserialize and serialize builders below are
		/// otherwise identical except for code and key.
		/// </summary>
		public static IntegrationException StateUnableToXMLDeserializeUnhandledFieldOfType(string arg0, string arg1)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToXMLDeserializeUnhandledFieldOfType, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToXMLDeserializeUnhandledFieldOfType"), arg0, arg1));
		}

		public static IntegrationException StateUnableToXMLDeserializeUnhandledFieldOfType(string arg0, string arg1, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToXMLDeserializeUnhandledFieldOfType, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToXMLDeserializeUnhandledFieldOfType"), arg0, arg1), innerException);
		}

		/// <summary>
		/// Serialize-side counterpart of the builder above.
		/// </summary>
		public static IntegrationException StateUnableToXMLSerializeUnhandledFieldOfType(string arg0, string arg1)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToXMLSerializeUnhandledFieldOfType, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToXMLSerializeUnhandledFieldOfType"), arg0, arg1));
		}

		public static IntegrationException StateUnableToXMLSerializeUnhandledFieldOfType(string arg0, string arg1, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToXMLSerializeUnhandledFieldOfType, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToXMLSerializeUnhandledFieldOfType"), arg0, arg1), innerException);
		}

		/// <summary>
		/// The elementId is passed unchanged, so a text that failed to parse is reproduced as it
		/// was given.
		/// </summary>
		public static IntegrationException SDKUnableToParseElementIdentifier(string elementId)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToParseElementIdentifier, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToParseElementIdentifier"), elementId));
		}

		public static IntegrationException SDKUnableToParseElementIdentifier(string elementId, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToParseElementIdentifier, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToParseElementIdentifier"), elementId), innerException);
		}

		/// <summary>
		/// Two values in order policy then error; both are strings, so any policy object is
		/// described in text by the caller first.
		/// </summary>
		public static IntegrationException UnhandledRuleApplicationCachePolicyError(string policy, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnhandledRuleApplicationCachePolicyError, IntegrationExceptionTemplates.ResourceManager.GetString("UnhandledRuleApplicationCachePolicyError"), policy, error));
		}

		public static IntegrationException UnhandledRuleApplicationCachePolicyError(string policy, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnhandledRuleApplicationCachePolicyError, IntegrationExceptionTemplates.ResourceManager.GetString("UnhandledRuleApplicationCachePolicyError"), policy, error), innerException);
		}

		/// <summary>
		/// Three named values go to Create in order assemblyName, endpointPath, entityName. A call
		/// that swaps, say, the assembly name and the entity name still compiles.
		/// </summary>
		public static IntegrationException StateUnableToLoadBoundAssemblySpecifiedForEntity(string assemblyName, string endpointPath, string entityName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadBoundAssemblySpecifiedForEntity, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadBoundAssemblySpecifiedForEntity"), assemblyName, endpointPath, entityName));
		}

		public static IntegrationException StateUnableToLoadBoundAssemblySpecifiedForEntity(string assemblyName, string endpointPath, string entityName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadBoundAssemblySpecifiedForEntity, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadBoundAssemblySpecifiedForEntity"), assemblyName, endpointPath, entityName), innerException);
		}

		/// <summary>
		/// Four values in order memberName, classFullName, exceptionTypeFullName,
		/// externalErrorMessage. The caller extracts the type's full name and the external message
		/// as strings; passing the external exception itself as innerException is a separate choice
		/// made through the next overload.
		/// </summary>
		public static IntegrationException ExternalMemberThrewException(string memberName, string classFullName, string exceptionTypeFullName, string externalErrorMessage)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExternalMemberThrewException, IntegrationExceptionTemplates.ResourceManager.GetString("ExternalMemberThrewException"), memberName, classFullName, exceptionTypeFullName, externalErrorMessage));
		}

		/// <summary>
		/// Lets a caller keep the thrown external exception attached while also copying its type
		/// name and message into the values, so the same facts can appear twice in different forms.
		/// </summary>
		public static IntegrationException ExternalMemberThrewException(string memberName, string classFullName, string exceptionTypeFullName, string externalErrorMessage, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.ExternalMemberThrewException, IntegrationExceptionTemplates.ResourceManager.GetString("ExternalMemberThrewException"), memberName, classFullName, exceptionTypeFullName, externalErrorMessage), innerException);
		}

		/// <summary>
		/// One value, the inner error's message text; passing only the text drops the stack trace
		/// unless the second overload is used with the exception itself.
		/// </summary>
		public static IntegrationException SDKErrorCreatingElementValue(string innerErrorMessage)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKErrorCreatingElementValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKErrorCreatingElementValue"), innerErrorMessage));
		}

		public static IntegrationException SDKErrorCreatingElementValue(string innerErrorMessage, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKErrorCreatingElementValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKErrorCreatingElementValue"), innerErrorMessage), innerException);
		}

		/// <summary>
		/// The unsupported type's name is the only value, so the caller formats the type as text.
		/// </summary>
		public static IntegrationException SDKInvalidElementValueSourceType(string unsupportedElementValueTypeName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKInvalidElementValueSourceType, IntegrationExceptionTemplates.ResourceManager.GetString("SDKInvalidElementValueSourceType"), unsupportedElementValueTypeName));
		}

		public static IntegrationException SDKInvalidElementValueSourceType(string unsupportedElementValueTypeName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKInvalidElementValueSourceType, IntegrationExceptionTemplates.ResourceManager.GetString("SDKInvalidElementValueSourceType"), unsupportedElementValueTypeName), innerException);
		}

		/// <summary>
		/// The general fallback kind, used by PackageAsIntegrationException with the caught
		/// exception's Message as the single value. Any exception type can therefore end up under
		/// this one code.
		/// </summary>
		public static IntegrationException IntegrationExceptionWrapper(string integrationErrorMessage)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.IntegrationExceptionWrapper, IntegrationExceptionTemplates.ResourceManager.GetString("IntegrationExceptionWrapper"), integrationErrorMessage));
		}

		/// <summary>
		/// The overload PackageAsIntegrationException calls, passing ex.Message and ex, so the text
		/// appears both as a value and inside the attached cause.
		/// </summary>
		public static IntegrationException IntegrationExceptionWrapper(string integrationErrorMessage, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.IntegrationExceptionWrapper, IntegrationExceptionTemplates.ResourceManager.GetString("IntegrationExceptionWrapper"), integrationErrorMessage), innerException);
		}

		/// <summary>
		/// Takes no values; it reports only that the settings argument was null, without naming
		/// which caller passed it.
		/// </summary>
		public static IntegrationException CatalogRefreshSettingsMayNotBeNull()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CatalogRefreshSettingsMayNotBeNull, IntegrationExceptionTemplates.ResourceManager.GetString("CatalogRefreshSettingsMayNotBeNull")));
		}

		public static IntegrationException CatalogRefreshSettingsMayNotBeNull(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CatalogRefreshSettingsMayNotBeNull, IntegrationExceptionTemplates.ResourceManager.GetString("CatalogRefreshSettingsMayNotBeNull")), innerException);
		}

		/// <summary>
		/// Four strings in order catalogUri, timeoutSeconds, elapsedSeconds, error. For a 30-second
		/// timeout reached after 31.5 seconds, the caller passes "30" and "31.5"; decimal places
		/// and culture formatting are fixed before the call, since nothing here converts numbers.
		/// </summary>
		public static IntegrationException SDKCatalogConnectionFailure(string catalogUri, string timeoutSeconds, string elapsedSeconds, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogConnectionFailure, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogConnectionFailure"), catalogUri, timeoutSeconds, elapsedSeconds, error));
		}

		public static IntegrationException SDKCatalogConnectionFailure(string catalogUri, string timeoutSeconds, string elapsedSeconds, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogConnectionFailure, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogConnectionFailure"), catalogUri, timeoutSeconds, elapsedSeconds, error), innerException);
		}

		/// <summary>
		/// No values; the cached file's location is not passed, so only an attached inner exception
		/// can say why the read failed.
		/// </summary>
		public static IntegrationException SDKCatalogUnableToReadCachedRuleApp()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogUnableToReadCachedRuleApp, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogUnableToReadCachedRuleApp")));
		}

		public static IntegrationException SDKCatalogUnableToReadCachedRuleApp(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCatalogUnableToReadCachedRuleApp, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCatalogUnableToReadCachedRuleApp")), innerException);
		}

		/// <summary>
		/// Takes no values, so the entity, and the field or collection it is assigned to, are not
		/// named.
		/// </summary>
		public static IntegrationException SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection")));
		}

		public static IntegrationException SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection")), innerException);
		}

		/// <summary>
		/// One value with the object type's name; the thread itself is not recorded in the message.
		/// </summary>
		public static IntegrationException SDKCannotCreateEngineObjectOnThreadExecutingRules(string objectTypeName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotCreateEngineObjectOnThreadExecutingRules, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotCreateEngineObjectOnThreadExecutingRules"), objectTypeName));
		}

		public static IntegrationException SDKCannotCreateEngineObjectOnThreadExecutingRules(string objectTypeName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKCannotCreateEngineObjectOnThreadExecutingRules, IntegrationExceptionTemplates.ResourceManager.GetString("SDKCannotCreateEngineObjectOnThreadExecutingRules"), objectTypeName), innerException);
		}

		/// <summary>
		/// One value holding the error text, so a parser's position details survive only if the
		/// caller put them into that string.
		/// </summary>
		public static IntegrationException StateUnableToReadXml(string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToReadXml, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToReadXml"), error));
		}

		public static IntegrationException StateUnableToReadXml(string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToReadXml, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToReadXml"), error), innerException);
		}

		/// <summary>
		/// Write-side counterpart with the same single-string shape.
		/// </summary>
		public static IntegrationException StateUnableToWriteXml(string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToWriteXml, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToWriteXml"), error));
		}

		public static IntegrationException StateUnableToWriteXml(string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToWriteXml, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToWriteXml"), error), innerException);
		}

		/// <summary>
		/// Same shape as the write builder above, with its own code and key.
		/// </summary>
		public static IntegrationException StateUnableToWriteTempXml(string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToWriteTempXml, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToWriteTempXml"), error));
		}

		public static IntegrationException StateUnableToWriteTempXml(string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToWriteTempXml, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToWriteTempXml"), error), innerException);
		}

		/// <summary>
		/// One error string, passed as given.
		/// </summary>
		public static IntegrationException StateUnableToLoadBoundObject(string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadBoundObject, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadBoundObject"), error));
		}

		public static IntegrationException StateUnableToLoadBoundObject(string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadBoundObject, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadBoundObject"), error), innerException);
		}

		/// <summary>
		/// The load-state and save-state builders share the single error-string shape and differ in
		/// code and key.
		/// </summary>
		public static IntegrationException StateUnableToLoadSessionState(string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadSessionState, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadSessionState"), error));
		}

		public static IntegrationException StateUnableToLoadSessionState(string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToLoadSessionState, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToLoadSessionState"), error), innerException);
		}

		/// <summary>
		/// Save-side counterpart of the builder above.
		/// </summary>
		public static IntegrationException StateUnableToSaveSessionState(string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToSaveSessionState, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToSaveSessionState"), error));
		}

		public static IntegrationException StateUnableToSaveSessionState(string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToSaveSessionState, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToSaveSessionState"), error), innerException);
		}

		/// <summary>
		/// The key and enum member use "Sdk", not "SDK" as most builders here do. ResourceManager
		/// lookups are case-sensitive unless IgnoreCase is set, so the resource must be named with
		/// exactly this casing.
		/// </summary>
		public static IntegrationException SdkUnableToCreateEntity(string entityName, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SdkUnableToCreateEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SdkUnableToCreateEntity"), entityName, error));
		}

		public static IntegrationException SdkUnableToCreateEntity(string entityName, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SdkUnableToCreateEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SdkUnableToCreateEntity"), entityName, error), innerException);
		}

		/// <summary>
		/// Two values in order ruleSetName then error.
		/// </summary>
		public static IntegrationException SDKUnableToCreateIndependentRuleSet(string ruleSetName, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCreateIndependentRuleSet, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCreateIndependentRuleSet"), ruleSetName, error));
		}

		public static IntegrationException SDKUnableToCreateIndependentRuleSet(string ruleSetName, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToCreateIndependentRuleSet, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToCreateIndependentRuleSet"), ruleSetName, error), innerException);
		}

		/// <summary>
		/// Two values in order elementId then error; the find, get, remove and set builders below
		/// share this two-string shape.
		/// </summary>
		public static IntegrationException SDKUnableToFindElement(string elementId, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindElement, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindElement"), elementId, error));
		}

		public static IntegrationException SDKUnableToFindElement(string elementId, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindElement, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindElement"), elementId, error), innerException);
		}

		/// <summary>
		/// Same elementId-then-error order as the find builder.
		/// </summary>
		public static IntegrationException SDKUnableToGetValue(string elementId, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToGetValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToGetValue"), elementId, error));
		}

		public static IntegrationException SDKUnableToGetValue(string elementId, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToGetValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToGetValue"), elementId, error), innerException);
		}

		/// <summary>
		/// Takes an entityId rather than an elementId, followed by the error text.
		/// </summary>
		public static IntegrationException SDKUnableToRemoveEntity(string entityId, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToRemoveEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToRemoveEntity"), entityId, error));
		}

		public static IntegrationException SDKUnableToRemoveEntity(string entityId, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToRemoveEntity, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToRemoveEntity"), entityId, error), innerException);
		}

		/// <summary>
		/// Same elementId-then-error order as the get builder above.
		/// </summary>
		public static IntegrationException SDKUnableToSetValue(string elementId, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToSetValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToSetValue"), elementId, error));
		}

		public static IntegrationException SDKUnableToSetValue(string elementId, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToSetValue, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToSetValue"), elementId, error), innerException);
		}

		/// <summary>
		/// Takes no values, so neither session is identified.
		/// </summary>
		public static IntegrationException StateCannotConsumeValueFromAnotherSession()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateCannotConsumeValueFromAnotherSession, IntegrationExceptionTemplates.ResourceManager.GetString("StateCannotConsumeValueFromAnotherSession")));
		}

		public static IntegrationException StateCannotConsumeValueFromAnotherSession(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateCannotConsumeValueFromAnotherSession, IntegrationExceptionTemplates.ResourceManager.GetString("StateCannotConsumeValueFromAnotherSession")), innerException);
		}

		/// <summary>
		/// The ruleSetId is the only value, passed unchanged.
		/// </summary>
		public static IntegrationException SDKUnableToResolveIndependentRuleSet(string ruleSetId)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToResolveIndependentRuleSet, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToResolveIndependentRuleSet"), ruleSetId));
		}

		public static IntegrationException SDKUnableToResolveIndependentRuleSet(string ruleSetId, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToResolveIndependentRuleSet, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToResolveIndependentRuleSet"), ruleSetId), innerException);
		}

		/// <summary>
		/// Two values in order ruleSetId then error.
		/// </summary>
		public static IntegrationException SDKUnableToRemoveIndependentRuleSet(string ruleSetId, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToRemoveIndependentRuleSet, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToRemoveIndependentRuleSet"), ruleSetId, error));
		}

		public static IntegrationException SDKUnableToRemoveIndependentRuleSet(string ruleSetId, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToRemoveIndependentRuleSet, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToRemoveIndependentRuleSet"), ruleSetId, error), innerException);
		}

		/// <summary>
		/// Two values in order assemblyName then typeName. The type name comes second even though
		/// it is the narrower of the two.
		/// </summary>
		public static IntegrationException CannotFindExternalAssemblyForType(string assemblyName, string typeName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindExternalAssemblyForType, IntegrationExceptionTemplates.ResourceManager.GetString("CannotFindExternalAssemblyForType"), assemblyName, typeName));
		}

		public static IntegrationException CannotFindExternalAssemblyForType(string assemblyName, string typeName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindExternalAssemblyForType, IntegrationExceptionTemplates.ResourceManager.GetString("CannotFindExternalAssemblyForType"), assemblyName, typeName), innerException);
		}

		/// <summary>
		/// Three values in order instanceId, newEntityId, existingEntityId, so the message can name
		/// both entities that claimed the same instance id. Passing the two entity ids the other
		/// way round still compiles.
		/// </summary>
		public static IntegrationException StateUnableToAssignDuplicateInstanceId(string instanceId, string newEntityId, string existingEntityId)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToAssignDuplicateInstanceId, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToAssignDuplicateInstanceId"), instanceId, newEntityId, existingEntityId));
		}

		public static IntegrationException StateUnableToAssignDuplicateInstanceId(string instanceId, string newEntityId, string existingEntityId, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToAssignDuplicateInstanceId, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToAssignDuplicateInstanceId"), instanceId, newEntityId, existingEntityId), innerException);
		}

		/// <summary>
		/// Takes no values; this builder and the rule-values builder below report the same
		/// precondition under separate codes.
		/// </summary>
		public static IntegrationException SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues")));
		}

		public static IntegrationException SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues")), innerException);
		}

		/// <summary>
		/// Counterpart of the execution-count builder above, with its own code and key.
		/// </summary>
		public static IntegrationException SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues")));
		}

		public static IntegrationException SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues, IntegrationExceptionTemplates.ResourceManager.GetString("SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues")), innerException);
		}

		/// <summary>
		/// Two values in order connectionTypeName then assemblyName, the reverse of
		/// CannotFindExternalAssemblyForType, which puts the assembly first.
		/// </summary>
		public static IntegrationException UnableToLoadDatabaseDriver(string connectionTypeName, string assemblyName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToLoadDatabaseDriver, IntegrationExceptionTemplates.ResourceManager.GetString("UnableToLoadDatabaseDriver"), connectionTypeName, assemblyName));
		}

		public static IntegrationException UnableToLoadDatabaseDriver(string connectionTypeName, string assemblyName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToLoadDatabaseDriver, IntegrationExceptionTemplates.ResourceManager.GetString("UnableToLoadDatabaseDriver"), connectionTypeName, assemblyName), innerException);
		}

		/// <summary>
		/// One value, the resource identifier, passed unchanged.
		/// </summary>
		public static IntegrationException CannotFindDynamicMethodAssemblyKeyPair(string resourceIdentifier)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindDynamicMethodAssemblyKeyPair, IntegrationExceptionTemplates.ResourceManager.GetString("CannotFindDynamicMethodAssemblyKeyPair"), resourceIdentifier));
		}

		public static IntegrationException CannotFindDynamicMethodAssemblyKeyPair(string resourceIdentifier, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotFindDynamicMethodAssemblyKeyPair, IntegrationExceptionTemplates.ResourceManager.GetString("CannotFindDynamicMethodAssemblyKeyPair"), resourceIdentifier), innerException);
		}

		/// <summary>
		/// One value with the assembly name.
		/// </summary>
		public static IntegrationException UnableToEnumerateAssemblyTypes(string assemblyName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToEnumerateAssemblyTypes, IntegrationExceptionTemplates.ResourceManager.GetString("UnableToEnumerateAssemblyTypes"), assemblyName));
		}

		public static IntegrationException UnableToEnumerateAssemblyTypes(string assemblyName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToEnumerateAssemblyTypes, IntegrationExceptionTemplates.ResourceManager.GetString("UnableToEnumerateAssemblyTypes"), assemblyName), innerException);
		}

		/// <summary>
		/// One value with the type name, passed as given, fully qualified or not.
		/// </summary>
		public static IntegrationException UnableToLoadTypeFromAssembly(string fqTypeName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToLoadTypeFromAssembly, IntegrationExceptionTemplates.ResourceManager.GetString("UnableToLoadTypeFromAssembly"), fqTypeName));
		}

		public static IntegrationException UnableToLoadTypeFromAssembly(string fqTypeName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToLoadTypeFromAssembly, IntegrationExceptionTemplates.ResourceManager.GetString("UnableToLoadTypeFromAssembly"), fqTypeName), innerException);
		}

		/// <summary>
		/// Two values in order queryName then error.
		/// </summary>
		public static IntegrationException DatabaseQueryError(string queryName, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.DatabaseQueryError, IntegrationExceptionTemplates.ResourceManager.GetString("DatabaseQueryError"), queryName, error));
		}

		public static IntegrationException DatabaseQueryError(string queryName, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.DatabaseQueryError, IntegrationExceptionTemplates.ResourceManager.GetString("DatabaseQueryError"), queryName, error), innerException);
		}

		/// <summary>
		/// Takes no values, so the file's path does not appear in the message.
		/// </summary>
		public static IntegrationException UnableToOpenInvalidRuleTraceFile()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToOpenInvalidRuleTraceFile, IntegrationExceptionTemplates.ResourceManager.GetString("UnableToOpenInvalidRuleTraceFile")));
		}

		public static IntegrationException UnableToOpenInvalidRuleTraceFile(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnableToOpenInvalidRuleTraceFile, IntegrationExceptionTemplates.ResourceManager.GetString("UnableToOpenInvalidRuleTraceFile")), innerException);
		}

		/// <summary>
		/// One value with the category name, passed unchanged.
		/// </summary>
		public static IntegrationException SDKUnableToFindCategory(string categoryName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindCategory, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindCategory"), categoryName));
		}

		public static IntegrationException SDKUnableToFindCategory(string categoryName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToFindCategory, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToFindCategory"), categoryName), innerException);
		}

		/// <summary>
		/// JSON counterpart of StateUnableToReadXml, with the same single error-string shape.
		/// </summary>
		public static IntegrationException StateUnableToReadJson(string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToReadJson, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToReadJson"), error));
		}

		public static IntegrationException StateUnableToReadJson(string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToReadJson, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToReadJson"), error), innerException);
		}

		/// <summary>
		/// JSON counterpart of StateUnableToWriteXml.
		/// </summary>
		public static IntegrationException StateUnableToWriteJson(string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToWriteJson, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToWriteJson"), error));
		}

		public static IntegrationException StateUnableToWriteJson(string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateUnableToWriteJson, IntegrationExceptionTemplates.ResourceManager.GetString("StateUnableToWriteJson"), error), innerException);
		}

		/// <summary>
		/// One value, the entityId of the container, passed unchanged.
		/// </summary>
		public static IntegrationException StateContainerDisconnectedFromSession(string entityId)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateContainerDisconnectedFromSession, IntegrationExceptionTemplates.ResourceManager.GetString("StateContainerDisconnectedFromSession"), entityId));
		}

		public static IntegrationException StateContainerDisconnectedFromSession(string entityId, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.StateContainerDisconnectedFromSession, IntegrationExceptionTemplates.ResourceManager.GetString("StateContainerDisconnectedFromSession"), entityId), innerException);
		}

		/// <summary>
		/// Takes no values; the culture that was rejected is fixed by the kind, not passed in.
		/// </summary>
		public static IntegrationException LocaleEnUsPosixIsNotSupportedNetCore()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.LocaleEnUsPosixIsNotSupportedNetCore, IntegrationExceptionTemplates.ResourceManager.GetString("LocaleEnUsPosixIsNotSupportedNetCore")));
		}

		public static IntegrationException LocaleEnUsPosixIsNotSupportedNetCore(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.LocaleEnUsPosixIsNotSupportedNetCore, IntegrationExceptionTemplates.ResourceManager.GetString("LocaleEnUsPosixIsNotSupportedNetCore")), innerException);
		}

		/// <summary>
		/// First of five unsupported bound-collection builders, for add, remove by index, set, sort
		/// and clear. Each has its own code and key, and none takes values.
		/// </summary>
		public static IntegrationException UnsupportedBoundCollectionAddMember()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionAddMember, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionAddMember")));
		}

		public static IntegrationException UnsupportedBoundCollectionAddMember(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionAddMember, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionAddMember")), innerException);
		}

		/// <summary>
		/// Remove-by-index member of the group; the index is not passed.
		/// </summary>
		public static IntegrationException UnsupportedBoundCollectionRemoveByIndex()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionRemoveByIndex, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionRemoveByIndex")));
		}

		public static IntegrationException UnsupportedBoundCollectionRemoveByIndex(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionRemoveByIndex, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionRemoveByIndex")), innerException);
		}

		/// <summary>
		/// Set member of the group, with no values.
		/// </summary>
		public static IntegrationException UnsupportedBoundCollectionSetMember()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionSetMember, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionSetMember")));
		}

		public static IntegrationException UnsupportedBoundCollectionSetMember(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionSetMember, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionSetMember")), innerException);
		}

		/// <summary>
		/// Sort member of the group, with no values.
		/// </summary>
		public static IntegrationException UnsupportedBoundCollectionSort()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionSort, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionSort")));
		}

		public static IntegrationException UnsupportedBoundCollectionSort(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionSort, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionSort")), innerException);
		}

		/// <summary>
		/// Clear member of the group, with no values.
		/// </summary>
		public static IntegrationException UnsupportedBoundCollectionClear()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionClear, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionClear")));
		}

		public static IntegrationException UnsupportedBoundCollectionClear(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionClear, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionClear")), innerException);
		}

		/// <summary>
		/// A separate code from UnsupportedBoundCollectionRemoveByIndex, so the duplicate-members
		/// case is reported as its own kind.
		/// </summary>
		public static IntegrationException UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers")));
		}

		public static IntegrationException UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers, IntegrationExceptionTemplates.ResourceManager.GetString("UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers")), innerException);
		}

		/// <summary>
		/// No values; the item that was not added is not described.
		/// </summary>
		public static IntegrationException BoundCollectionDidNotAddItem()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundCollectionDidNotAddItem, IntegrationExceptionTemplates.ResourceManager.GetString("BoundCollectionDidNotAddItem")));
		}

		public static IntegrationException BoundCollectionDidNotAddItem(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.BoundCollectionDidNotAddItem, IntegrationExceptionTemplates.ResourceManager.GetString("BoundCollectionDidNotAddItem")), innerException);
		}

		/// <summary>
		/// Takes no values, so the objects forming the cycle are not named.
		/// </summary>
		public static IntegrationException CannotSerializeHierarchicalJsonWithCircularReference()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotSerializeHierarchicalJsonWithCircularReference, IntegrationExceptionTemplates.ResourceManager.GetString("CannotSerializeHierarchicalJsonWithCircularReference")));
		}

		public static IntegrationException CannotSerializeHierarchicalJsonWithCircularReference(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotSerializeHierarchicalJsonWithCircularReference, IntegrationExceptionTemplates.ResourceManager.GetString("CannotSerializeHierarchicalJsonWithCircularReference")), innerException);
		}

		/// <summary>
		/// No values, so the async method concerned is not named.
		/// </summary>
		public static IntegrationException CannotCallAsyncMethodsFromAUDF()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotCallAsyncMethodsFromAUDF, IntegrationExceptionTemplates.ResourceManager.GetString("CannotCallAsyncMethodsFromAUDF")));
		}

		public static IntegrationException CannotCallAsyncMethodsFromAUDF(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.CannotCallAsyncMethodsFromAUDF, IntegrationExceptionTemplates.ResourceManager.GetString("CannotCallAsyncMethodsFromAUDF")), innerException);
		}

		/// <summary>
		/// Uses the "Sdk" casing like SdkUnableToCreateEntity, with two values in order
		/// decisionName then error.
		/// </summary>
		public static IntegrationException SdkUnableToCreateDecision(string decisionName, string error)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SdkUnableToCreateDecision, IntegrationExceptionTemplates.ResourceManager.GetString("SdkUnableToCreateDecision"), decisionName, error));
		}

		public static IntegrationException SdkUnableToCreateDecision(string decisionName, string error, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SdkUnableToCreateDecision, IntegrationExceptionTemplates.ResourceManager.GetString("SdkUnableToCreateDecision"), decisionName, error), innerException);
		}

		/// <summary>
		/// One value with the decision name, passed unchanged.
		/// </summary>
		public static IntegrationException DecisionNameNotFound(string decisionName)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.DecisionNameNotFound, IntegrationExceptionTemplates.ResourceManager.GetString("DecisionNameNotFound"), decisionName));
		}

		public static IntegrationException DecisionNameNotFound(string decisionName, Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.DecisionNameNotFound, IntegrationExceptionTemplates.ResourceManager.GetString("DecisionNameNotFound"), decisionName), innerException);
		}

		/// <summary>
		/// Takes no values, so an attached inner exception is the only carrier of which override
		/// failed.
		/// </summary>
		public static IntegrationException SDKUnableToApplyOverrides()
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToApplyOverrides, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToApplyOverrides")));
		}

		public static IntegrationException SDKUnableToApplyOverrides(Exception innerException)
		{
			return new IntegrationException(RuntimeErrorMessage.Create(RuntimeErrorCode.SDKUnableToApplyOverrides, IntegrationExceptionTemplates.ResourceManager.GetString("SDKUnableToApplyOverrides")), innerException);
		}

		/// <summary>
		/// Turns any caught exception into one this runtime reports. The checks run in order and
		/// the first match wins. IntegrationException and RuntimeException come back as the same
		/// object, EngineException is rewrapped with its code and message kept, and anything else
		/// goes through IntegrationExceptionWrapper. Both paths that create an object return an
		/// IntegrationException, so calling this again on its own result returns that result
		/// unchanged. A null argument matches none of the type tests and reaches ex.Message, which
		/// throws NullReferenceException.
		/// </summary>
		internal static Exception PackageAsIntegrationException(Exception ex)
		{
			// Returned as it is, so an exception already built by this class is not nested inside
			// a second wrapper.
			if (ex is IntegrationException)
			{
				return ex;
			}
			// Also passed through without conversion. Because the declared return type is
			// Exception, callers get no compile-time guarantee that the result is an
			// IntegrationException.
			if (ex is RuntimeException)
			{
				return ex;
			}
			// Builds the message with the RuntimeErrorMessage constructor instead of Create. No
			// template is looked up, so the engine's own code and already formed Message text are
			// kept, and the text is not resolved again for the current UI culture. The original
			// goes in as the second constructor argument.
			if (ex is EngineException)
			{
				EngineException engineException = (EngineException)ex;
				return new IntegrationException(new RuntimeErrorMessage(engineException.RuntimeErrorCode, engineException.Message), ex);
			}
			// Every other type lands here. For example, an InvalidOperationException whose Message
			// is "x" becomes an IntegrationException with code IntegrationExceptionWrapper, with
			// "x" as its only value and the original exception attached.
			return IntegrationExceptionWrapper(ex.Message, ex);
		}
	}
}
