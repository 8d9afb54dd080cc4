/*
 * Declares the runtime's shared contracts and enumerations: a string-keyed value store, the public
 * error, session-status and value-change codes, the shape of agenda items, the delegate signatures
 * and wrappers for compiled rule code, and interfaces for table, query, database, mail and SOAP
 * connections. None of the members has a body, so all behaviour lives in implementing types. Every
 * delegate declared here carries a DependencyScope, a long frame id and an IValueStack, in that
 * order and followed by nothing but an optional TArg, so those values travel together through
 * compiled code. The ServiceModel and certificate imports serve only ISoapProxy.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine
{
    /// <summary>
    /// Named value store whose contract is purely string-keyed and untyped; Indent and Outer each
    /// return another IValueStack, so code holding one can move to a related store without knowing
    /// the implementing class.
    /// </summary>
    internal interface IValueStack
    {
        /// <summary>
        /// Returns object, so every caller must cast or convert the result itself; what comes back
        /// for an unknown name depends on the implementation.
        /// </summary>
        object GetValue(string name);

        /// <summary>
        /// Value types passed here are boxed because the parameter is object, e.g. an int 5 arrives
        /// as a boxed Int32 and must be unboxed as Int32, not as long.
        /// </summary>
        void SetValue(string name, object value);

        /// <summary>
        /// Returns a store rather than mutating in place, so a caller must keep and use the
        /// returned instance for later reads and writes to reach it.
        /// </summary>
        IValueStack Indent();

        /// <summary>
        /// Counterpart to Indent; like it, the result is another IValueStack that the caller has to
        /// keep hold of to use.
        /// </summary>
        IValueStack Outer();
    }
}


namespace IxbeLix.Runtime
{
    /// <summary>
    /// Numeric error codes with every value written out, running 0 through 420 with no gaps.
    /// Because each number is explicit, moving or renaming a member keeps its value, but changing a
    /// number changes what stored or logged codes mean; a new member should take 421.
    /// </summary>
    public enum RuntimeErrorCode
    {
        /// <summary>
        /// Zero is the default of the enum, so an unassigned RuntimeErrorCode field or a
        /// default(RuntimeErrorCode) reads as UnclassifiedError.
        /// </summary>
        UnclassifiedError = 0,
        AssignmentLeftHandSideIsInvalid = 1,
        AssignmentRightHandSideIsInvalid = 2,
        ErrorOccurredDuringScriptCompilation = 3,
        ErrorOccurredDuringScriptExecution = 4,
        ExpressionArgumentSyntaxIsInvalid = 5,
        ExpressionCannotUseReservedKeywordAsFunctionName = 6,
        ExpressionCannotUseReservedKeywordAsIdentifier = 7,
        ExpressionComplexSyntaxIsInvalid = 8,
        ExpressionConditionalBranchesMustEitherBothReturnAValueOrNot = 9,
        ExpressionFalseBranchIsInvalid = 10,
        ExpressionFunctionArgumentSyntaxIsInvalid = 11,
        ExpressionFunctionBodySyntaxIsInvalid = 12,
        ExpressionIdentifierSyntaxIsInvalid = 13,
        ExpressionLeftHandSideIsInvalid = 14,
        ExpressionOperandIsInvalid = 15,
        ExpressionPropertyNameSyntaxIsInvalid = 16,
        ExpressionRightHandSideIsInvalid = 17,
        ExpressionSpecifiedIndexIsInvalid = 18,
        ExpressionTargetSpecifierSyntaxIsInvalid = 19,
        ExpressionTrueBranchIsInvalid = 20,
        ParseErrorTagWithErrorMessage = 21,
        ParserInputXMLIsNotARecognizableXScriptProgram = 22,
        ScriptParserExceptionPassthru = 23,
        ScriptParserSyntaxErrorFoundNear = 24,
        ScriptRuntimeExceptionPassthru = 25,
        StatementBlockSyntaxIsInvalid = 26,
        StatementBodyOfCatchBlockIsInvalid = 27,
        StatementBodyOfDoStatementIsInvalid = 28,
        StatementBodyOfFinallyBlockCannotReturnAValue = 29,
        StatementBodyOfForLoopisInvalid = 30,
        StatementBodyOfIfStatementIsInvalid = 31,
        StatementBodyOfTryStatementIsInvalid = 32,
        StatementBodyOfWhileLoopIsInvalid = 33,
        StatementCaseClausesForSwitchStatementHaveOneOrMoreSyntaxErrors = 34,
        StatementConditionForDoStatementIsInvalid = 35,
        StatementConditionForIfStatementIsInvalid = 36,
        StatementConditionForWhileLoopIsInvalid = 37,
        StatementDeclarationStatementHasInvalidSyntax = 38,
        StatementSyntaxErrorInForLoopPreamble = 39,
        StatementTargetExpressionOfSwitchStatementIsInvalid = 40,
        StatementThrowStatementHasInvalidSyntax = 41,
        StatementTryStatementMustContainAtLeastOneCatchClauseOrFinallyClause = 42,
        StatmentBodyofFinallyBlockIsInvalid = 43,
        BoundTypeCannotBeAbstract = 44,
        BoundTypeCannotBeInterface = 45,
        BoundTypeCannotBeObject = 46,
        BoundValueCannotBeNull = 47,
        CannotAssignGlobalScriptObjectPrototype = 48,
        CannotAssignGlobalUtilInstance = 49,
        CannotConfigureWorkflowLoaderService = 50,
        CannotConfigureWorkflowPersistenceService = 51,
        CannotConfigureWorkflowSchedulerService = 52,
        CannotConfigureWorkflowTypeProvider = 53,
        CannotConvertNegativeNumberToDate = 54,
        CannotConvertNegativeNumberToDateTime = 55,
        CannotCreateWorkflowType = 56,
        CannotFindSetIndexerForReferencedObject = 57,
        CannotLoadAssemblyReferenceForWorkflow = 58,
        CannotLoadProxyTypeForWebService = 59,
        CannotLoadWorkflow = 60,
        CannotLoadWorkflowType = 61,
        CannotLoadXomlWorkflow = 62,
        CannotResolvePropertyForWorkflowType = 63,
        CannotSetValueOfCollection = 64,
        CompileErrorsFoundInUdfLibrary = 65,
        ComplexInstancesAreNotSupportedUDFArguments = 66,
        ErrorDuringWorkflowExecution = 67,
        ErrorInWorkflowService = 68,
        ErrorWhileCreatingWorkflowType = 69,
        ErrorWhileExecutingWorkflowAction = 70,
        ExpectingewframeIdOnEngineSessionInstrumentation = 71,
        ExpectingNewframeIdForAggregateEvaluateFunctionArgumentInstrumentation = 72,
        ExpressionCannotAssignAValueToThisExpression = 73,
        FunctionCannotProduceAnAsssignmentTarget = 74,
        InlineTableQueriesOnlySupportInputArgs = 75,
        InvalidFormatStringForFormatFunction = 76,
        InvalidNumberOfGroupsSpecifiedInMatchedRegex = 77,
        InvalidNumberOfGroupsSpecifiedInSpecifiedRegex = 78,
        /// <summary>
        /// Cycle-count and timeout limits have separate codes, so handlers can tell the two kinds
        /// of limit apart by value.
        /// </summary>
        LogicalExecutionCycleCountExceeded = 79,
        LogicalExecutionTimeoutExceeded = 80,
        MembeIsNotACallablePropertyOnBooleanObjects = 81,
        MemberIsNotAcallableMethod = 82,
        MemberIsNotACallableProperty = 83,
        NoDefaultCtorForBoundType = 84,
        NoInstanceMethodMatchForConfiguredArgumentTypes = 85,
        NoMatchingCollectionMemberFound = 86,
        NoStaticMethodMatchForConfiguredArgumentTypes = 87,
        ParserParameterAlreadyDeclaredInThisScope = 88,
        ParserVariableAlreadyDeclaredInThisScope = 89,
        PropertySettersAreNotSupportedFoIxbeLixRepository = 90,
        QueryArgumentCountMismatch = 91,
        SessionStateAlreadyRunning = 92,
        SetConfiguredWorkflowTypePropertyBeforeLoadingInstance = 93,
        SetIndexersAreNotSupportedForIxbeLixRepository = 94,
        StateIncompatibleStateTypesForAssignment = 95,
        StatementMustDefineACatchBlockOrAFinallyBlockOrBoth = 96,
        StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields = 97,
        StateUnableToBindToPropertyOrField = 98,
        StateUnexpectedNodeReturnFromXPathQuery = 99,
        UdfArgCountMismatch = 100,
        UdfArgNameConflictsWithGlobal = 101,
        UdfArgNamesConflictWithKeywords = 102,
        UdfBodyReturnsValueButNotConfigured = 103,
        UdfCompilationError = 104,
        UdfCompilationErrorAtLocation = 105,
        UdfConfiguredToReturnValueButBodyReturnsNone = 106,
        UdfError = 107,
        UdfErrorAtLocation = 108,
        UdfHasOutArgsCannotBeCalledFromUdf = 109,
        UnableToCastFromTo = 110,
        UnableToLoadTargetType = 111,
        UnableToMatchUpRulesetArgumentWithIncomingParameter = 112,
        UnableToResolveFieldOnBoundType = 113,
        UnableToResolveWebServiceOperation = 114,
        UtilInvalidCastFromXToY = 115,
        UtilsArgumentMustBeADate = 116,
        UtilsCannotAddMoreParametersToThisMethodCallExpression = 117,
        UtilsCannotResolveStaticMethodOnType = 118,
        UtilsCannotValidateCastingFromTypeofObject = 119,
        UtilsUnableToCastValueToDate = 120,
        UtilsUnableToCastValueToDateTime = 121,
        UtilsUnableToCastValueToNumber = 122,
        ValueCannotAddPropertyGetter = 123,
        ValueDateOperationRequiresADateRightHandSideExpression = 124,
        ValueMemberIsNotACallablePropertyOnDateObjects = 125,
        ValueMemberNotFoundOnScriptObject = 126,
        ValuesArgumentsForEnumOperationMustBeOfTheSameType = 127,
        ValuesArgumentToFilterMethodMustBeX = 128,
        ValuesArgumentToForEachMethodMustBeX = 129,
        ValuesArgumentToTransformMethodMustBeX = 130,
        ValuesArgumentToTrueForAllMustBeX = 131,
        ValuesArgumentToTrueForAnyMethodMustBeX = 132,
        ValuesBooleanOperationRequiresABooleanRightHandSideExpression = 133,
        ValuesCannotAddGetterOrSetter = 134,
        ValuesCannotLoadType = 135,
        ValuesCannotSetClassProperty = 136,
        ValuesCannotSetPrototypeProperty = 137,
        ValuesCollectionIsEmpty = 138,
        ValuesDecimalBinaryOperationRequiresANumericRightHandSideExpression = 139,
        ValuesEnumIsNotAnEnumeratedType = 140,
        ValuesFirstArgumentToOrderByMethodMustBeX = 141,
        ValuesFirstArgumentToTheIntersectMethodMustBeX = 142,
        ValuesGetRangeMethodTakesTwoIntegerArguments = 143,
        ValuesIncorrectNumberOfArguments = 144,
        ValuesIncorrectNumberOfArgumentsForFilterMethod = 145,
        ValuesIncorrectNumberOfArgumentsForForEachMethod = 146,
        ValuesIncorrectNumberOfArgumentsForGetRange = 147,
        ValuesIncorrectNumberOfArgumentsForInterset = 148,
        ValuesIncorrectNumberOfArgumentsForReverseMethod = 149,
        ValuesIncorrectNumberOfArgumentsForTransformMethod = 150,
        ValuesIncorrectNumberOfArgumentsForTrueForAll = 151,
        ValuesIncorrectNumberOfArgumentsForTrueForAny = 152,
        ValuesIncorrectNumberOfArgumentsForUnionMethod = 153,
        ValuesIncorrectNumberofArgumentsPassedToFilterMethod = 154,
        ValuesIncorrectNumberOfArgumentsPassedToForEachMethod = 155,
        ValuesIncorrectNumberOfArgumentsPassedToTrueForAll = 156,
        ValuesIncorrectNumberOfArgumentsPassedToTrueForAny = 157,
        ValuesIncorrectNumberOfArgumentsPassToTransform = 158,
        ValuesIncorrectNumberOfArgumentsSuppliedForScriptFunction = 159,
        ValuesIntegerBinaryOperationRequiresANumericRightHandSideExpression = 160,
        ValuesMemberIsNotACallableMethodOnEnumInstances = 161,
        ValuesMemberIsNotAGettablePropertyOnEnumInstances = 162,
        ValuesMemberIsNotASettablePropertyonDecimalObjects = 163,
        ValuesMemberIsNotASettablePropertyOnEnumInstances = 164,
        ValuesMemberIsNotASettablePropertyOnIntegerObjects = 165,
        ValuesMemberIsNotASettablePropertyOnTextObjects = 166,
        ValuesMemberMethodNotFoundOnScriptObject = 167,
        ValuesMethodNotFound = 168,
        ValuesOperationIsNotSupportedInThisContext = 169,
        ValuesOperationNotSupported = 170,
        ValuesRightHandSideArgumentForEnumOperationMustBeX = 171,
        ValuesScriptObjectIndexerRequiresASingleStringParameter = 172,
        ValuesSecondArgumentToOrderByMethodMustBeX = 173,
        ValuesSecondArgumentToTheIntersectMethodMustBeX = 174,
        ValuesSecondArgumentToTheUnionMethodMustBeX = 175,
        ValuesTextAddOperationRequiresATextOrNumericRightHandSideExpression = 176,
        ValuesTextGreaterThanOperationRequiresATextRightHandSideExpression = 177,
        ValuesTextGreaterThanOrEqualOperationRequiresATextRightHandSideExpression = 178,
        ValuesTextLessThanOperationRequiresATextRightHandSideExpression = 179,
        ValuesTextLessThanOrEqualOperationRequiresATextRightHandSideExpression = 180,
        ValuesUnableToResolveGetterForMemberOnType = 181,
        ValuesUnableToResolveSetterForMemberOnType = 182,
        ValuesUnableToResolveValueForEnumeratedType = 183,
        VaulesFirstArgumentToTheUnionMethodMustBeX = 184,
        WorkflowAborted = 185,
        WorkflowDefinitionReaderIsNull = 186,
        /// <summary>
        /// The four Rate function codes, 215 to 218, sit next to each other, giving that function a
        /// contiguous block of values.
        /// </summary>
        WorkflowFailedValidation = 187,
        WorkflowMaxExecutionTimeValueInvalid = 188,
        WorkflowSuspendNotSupported = 189,
        WorkflowTypeMustBeActivity = 190,
        WorkflowTypeMustBeRootActivity = 191,
        XmlBindingToXElementOnly = 192,
        OnlyPrimitiveTypesSupportedForScalerComparisons = 193,
        UnableToMapResultsByIndex = 194,
        EntityExpressionIsNull = 195,
        UtilsUnableToCastDecimalValueToInteger = 196,
        UtilsUnableToCastStringValueToBoolean = 197,
        UtilsUnableToCastStringValueToInteger = 198,
        UtilsLookupFailedWithNoDefaultValue = 199,
        UnexpectedExecutionException = 200,
        IntegrationExceptionOccured = 201,
        UtilsUnableToCastNANFloatToNumber = 202,
        UtilsUnableToCastStringValueToNumber = 203,
        UtilsUnableToCastValueToInteger = 204,
        WebServiceCommunicationException = 205,
        WebServiceException = 206,
        WebServiceTimeoutException = 207,
        CompilerExceptionOccured = 208,
        ErrorDurringDataOperation = 209,
        DataElementCouldNotBeResolved = 210,
        CollectionMemberIndexIsLessThanOne = 211,
        XmlParseException = 212,
        XPathQueryException = 213,
        IncorrectNumberOfValueListPassThruArguments = 214,
        RateFunctionFutureValueCannotBeZero = 215,
        RateFunctionNumberOfPeriodsMustBeGreaterThanZero = 216,
        RateFunctionPresentValueAndFutureValueMustBeSameSign = 217,
        RateFunctionPresentValueCannotBeZero = 218,
        CircularExecutionError = 219,
        IncorrectElementAccessOnContainer = 220,
        IncorrectElementAccessOnContainerShowCorrectContainer = 221,
        IncorrectElementAccessOnContainerWrongRuleApplication = 222,
        OrdinalBasedMappingNotSupported = 223,
        CannotAssignValueToCollection = 224,
        SqlExecuteScalarExpectedZeroOrOneRow = 225,
        SqlQueryCannotFindColumn = 226,
        CannotFindExecutableFunctionForInfo = 227,
        CannotFindGetIndexerForReferencedObject = 228,
        ErrorTagWithErrorMessage = 229,
        ExpressionCannotParseValueForBooleanNode = 230,
        ExpressionCannotParseValueForDateNode = 231,
        ExpressionCannotParseValueForDecimalNode = 232,
        InvalidDataTypeForFormatFunction = 233,
        InvalidUseOfBreakContinueStatement = 234,
        MathFunctionBaseDivideByZero = 235,
        MathFunctionBaseNumericOverflow = 236,
        MaxScriptFunctionRecursionExceeded = 237,
        /// <summary>
        /// Name used as it stands; it is an ordinary member with value 238, and later members
        /// continue from 239 regardless of it.
        /// </summary>
        OtherErrorsTotal = 238,
        ParserStartAndEndLocationsMustBothEitherBeValidOrInvalid = 239,
        ParserStartLocationMustComeBeforeEndLocation = 240,
        RootPrototypeVariableNameReserved = 241,
        RuleEnginerUnexpectedException = 242,
        UdfCannotResolveName = 243,
        UnableToExecuteOperation = 244,
        UnableToInvokeMethod = 245,
        UnableToInvokePropertyGetter = 246,
        UnableToInvokePropertySetter = 247,
        UnableToInvokeSetIndexer = 248,
        UnableToResolveGetIndexer = 249,
        UtilVariableNameReserved = 250,
        UnableToCompareValue = 251,
        JsonPathQueryException = 252,
        ElementMustBeOfType = 253,
        CannotAssignArrayToAField = 254,
        CannotAssignObjectToACollection = 255,
        CannotAssignReturnValueToNonPrimitive = 256,
        InvalidJson = 257,
        StringCannotBeNullOrEmpty = 258,
        JsonStringCannotBeNullOrEmpty = 259,
        XmlStringCannotBeNullOrEmpty = 260,
        CannotMapDataToPrimitiveField = 261,
        UnknownDataType = 262,
        UnableToSerializeNullValue = 263,
        /// <summary>
        /// Members up to this point keep their numbers even though codes added after them follow no
        /// alphabetical order.
        /// </summary>
        BoundArrayCreatedWithZeroLengthNotSupported = 264,
        ActiveRuleSetContainerOrphaned = 265,
        InvalidXml = 266,
        CannotAccessParentContext = 267,
        PMTFunctionInvalidPeriodNumber = 268,
        PMTFunctionInvalidTotalPeriod = 269,
        ExecuteMethodAmbiguousMethodMatch = 270,
        ExecuteMethodNoMatchFound = 271,
        CollectionModifiedWhileIterating = 272,
        AppSettingsSectionMissingOrMalformed = 273,
        CannotFindExternalAssemblyEndpoint = 274,
        CannotGenerateManifestForInMemoryTrace = 275,
        CannotWriteExportPackageForInMemoryTrace = 276,
        ConfigurationReadingError = 277,
        ConfigurationSectionMalformed = 278,
        ConfigurationSectionMissing = 279,
        EntityNameNotFound = 280,
        ExpectingRelativeElementIdentifierButGotRooted = 281,
        IndependentRuleSetNameNotFound = 282,
        InvalidIndexInElementIdentifier = 283,
        NotACallableEndpointMethod = 284,
        ObjectCollectionMustImplementIList = 285,
        OutArgsNotSupportedForCLRMethodsInUdfs = 286,
        SDKAcceptableTypesToPassForTheValueArgumentAreX = 287,
        SDKAssignedValueIsNotAnEntity = 288,
        SDKAsynchronousRefreshNotYetImplemented = 289,
        SDKCannotAccessEngineStateDuringRuleExecution = 290,
        SDKCannotAccessRuleSessionWhileEngineIsExecuting = 291,
        SDKCannotAddEntityInstanceToComplexCollection = 292,
        SDKCannotConfigureMemberNameMappingForACollectionMember = 293,
        SDKCannotDeserializeCatalogRuleApplicationFromEmptyXML = 294,
        SDKCannotRemoveEntityFromSessionWhenApplyingRules = 295,
        SDKCannotResetWorkingMemoryWhileRulesAreExecuting = 296,
        SDKCannotSetTheValueOfARuleElement = 297,
        SDKCannotSetValueOfComplexField = 298,
        SDKCatalogRefreshFailureHasExceededTimeLimit = 299,
        SDKCatalogUnableToAcquireExclusiveLock = 300,
        SDKCatalogUnableToReadLockFile = 301,
        SDKElementNameArgumentCannotBeEmpty = 302,
        SDKElementNoLongerValidInSession = 303,
        SDKElementPathMustBeginWithX = 304,
        SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath = 305,
        SDKIndexMustBeGreaterThanOrEqualToZero = 306,
        SDKInvalidStepInElementPath = 307,
        SDKLogResultsAreStillPending = 308,
        SDKMaxAsyncRefreshPeriodMustBeGreaterOrEqualThanTheRefreshInterval = 309,
        SDKMustSpecifyAPasswordToConnectToTheCatalogIfNotUsingSSO = 310,
        SDKMustSpecifyCredentialsToConnectToTheCatalog = 311,
        SDKMustSpecifyRefreshSettingsToConnectToTheCatalog = 312,
        SDKMustSpecifyRuleApplicationDescriptorByNameOrID = 313,
        SDKMustSpecifyRuleApplicationVersionByX = 314,
        SDKMustSpecifyValidCatalogURIToConnectToTheCatalog = 315,
        SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution = 316,
        SDKNoExecutionResultExistsForExecutionID = 317,
        SDKPrimitiveFieldsHaveNoChildCollections = 318,
        SDKPrimitiveFieldsHaveNoChildElements = 319,
        SDKPrimitiveFieldsHaveNoChildFields = 320,
        SDKPrimitiveFieldsHaveNoRuleSets = 321,
        SDKRankMustBeGreaterOrequalToZero = 322,
        SDKRefreshFailureLimitMustBeGreaterThanTheRefreshInterval = 323,
        SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid = 324,
        SDKRuleApplicationIDIsInvalid = 325,
        SDKRuleApplicationNameIsInvalid = 326,
        SDKRuleSessionBoundStateCachingModesRequireIncomingBoundValue = 327,
        SDKRuleSessionElementHasNoValue = 328,
        SDKRuleSessionElementValueCannotBeSet = 329,
        SDKRuleSessionRulesetParameterCountMismatch = 330,
        SDKRuleSessionRuleSetXArgumentsNotSupported = 331,
        SDKRuleSessionSpecifiedStateSettingsIncompatibleWithCurrentApplication = 332,
        SDKRuleSetNotFound = 333,
        SDKStateScraperValuesAlreadyCopiedToContainer = 334,
        SDKStateScraperValuesAlreadyExtractedFromContainer = 335,
        SDKStringIndexerNotSupportedForThisCollection = 336,
        SDKUnableToCastToBoundValue = 337,
        SDKUnableToCastToDiscreteValue = 338,
        SDKUnableToCastToEntity = 339,
        SDKUnableToFindComplexCollection = 340,
        SDKUnableToFindComplexField = 341,
        SDKUnableToFindElementAtIndexInCollection = 342,
        SDKUnableToFindEntityCollection = 343,
        SDKUnableToFindEntityField = 344,
        SDKUnableToFindPrimitiveField = 345,
        SDKUnableToResolveEntity = 346,
        SDKUnableToResolvePath = 347,
        SDKUnexpectedCharacter = 348,
        SDKUnexpectedPrimitiveDataType = 349,
        SDKValueIsNoACacheRetentionObject = 350,
        StateCannotReadXMLWithUnhandledSerializer = 351,
        StateCannotWriteXMLWithUnhandledSerializer = 352,
        StateDatabaseUnableToInstantiateCustomADONETConnectionOfType = 353,
        StateMailServerAddressHasOneOrMoreCommas = 354,
        StateNoDelegateMapping = 355,
        StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices = 356,
        StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509 = 357,
        StateUnableToBindToMember = 358,
        StateUnableToLoadBoundTypeSpecifiedForEntity = 359,
        StateUnableToResolveValueOnBoundObject = 360,
        StateUnableToResolveValueOnContainer = 361,
        StateUnableToXMLDeserializeUnhandledFieldOfType = 362,
        StateUnableToXMLSerializeUnhandledFieldOfType = 363,
        SDKUnableToParseElementIdentifier = 364,
        UnhandledRuleApplicationCachePolicyError = 365,
        StateUnableToLoadBoundAssemblySpecifiedForEntity = 366,
        ExternalMemberThrewException = 367,
        SDKErrorCreatingElementValue = 368,
        SDKInvalidElementValueSourceType = 369,
        IntegrationExceptionWrapper = 370,
        CatalogRefreshSettingsMayNotBeNull = 371,
        SDKCatalogConnectionFailure = 372,
        SDKCatalogUnableToReadCachedRuleApp = 373,
        SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection = 374,
        SDKCannotCreateEngineObjectOnThreadExecutingRules = 375,
        StateUnableToReadXml = 376,
        StateUnableToWriteXml = 377,
        StateUnableToWriteTempXml = 378,
        StateUnableToLoadBoundObject = 379,
        StateUnableToLoadSessionState = 380,
        StateUnableToSaveSessionState = 381,
        SdkUnableToCreateEntity = 382,
        SDKUnableToCreateIndependentRuleSet = 383,
        SDKUnableToFindElement = 384,
        SDKUnableToGetValue = 385,
        SDKUnableToRemoveEntity = 386,
        SDKUnableToSetValue = 387,
        StateCannotConsumeValueFromAnotherSession = 388,
        SDKUnableToResolveIndependentRuleSet = 389,
        SDKUnableToRemoveIndependentRuleSet = 390,
        CannotFindExternalAssemblyForType = 391,
        StateUnableToAssignDuplicateInstanceId = 392,
        SDKRuleExecutionCountCanOnlyBeAccessedWhenStoringRuleValues = 393,
        SDKRuleValuesCanOnlyBeAccessedWhenStoringRuleValues = 394,
        UnableToLoadDatabaseDriver = 395,
        CannotFindDynamicMethodAssemblyKeyPair = 396,
        UnableToEnumerateAssemblyTypes = 397,
        UnableToLoadTypeFromAssembly = 398,
        DatabaseQueryError = 399,
        UnableToOpenInvalidRuleTraceFile = 400,
        SDKUnableToFindCategory = 401,
        StateUnableToReadJson = 402,
        StateUnableToWriteJson = 403,
        StateContainerDisconnectedFromSession = 404,
        LocaleEnUsPosixIsNotSupportedNetCore = 405,
        UnsupportedBoundCollectionAddMember = 406,
        UnsupportedBoundCollectionRemoveByIndex = 407,
        UnsupportedBoundCollectionSetMember = 408,
        UnsupportedBoundCollectionSort = 409,
        UnsupportedBoundCollectionClear = 410,
        UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers = 411,
        BoundCollectionDidNotAddItem = 412,
        CannotSerializeHierarchicalJsonWithCircularReference = 413,
        CannotCallAsyncMethodsFromAUDF = 414,
        SdkUnableToCreateDecision = 415,
        DecisionNameNotFound = 416,
        SDKUnableToApplyOverrides = 417,
        UnableToInitializeBoundField = 418,
        UnableToGetOrCreateCreateBoundCollectionWithInitialCapacity = 419,
        /// <summary>
        /// Highest value in the enum; code that sizes a table by the largest code must grow if
        /// members are added past 420.
        /// </summary>
        RuntimeCannotCreateInstanceWithImplicitConstructor = 420
    }

    /// <summary>
    /// No explicit values, so members number 0 to 3 in declaration order and default(SessionStatus)
    /// is Idle; inserting a member anywhere but the end shifts every later value.
    /// </summary>
    public enum SessionStatus
    {
        /// <summary>
        /// Value 0, which is also what a freshly allocated SessionStatus field holds before any
        /// assignment.
        /// </summary>
        Idle,
        Disposed,
        Reserved,
        /// <summary>
        /// Value 3; reordering the members above would change it, since it is not set explicitly.
        /// </summary>
        WaitingForResponse
    }
    /// <summary>
    /// Numbering starts at 1, so default(ValueChangeType), which is 0, matches no named member and
    /// can be detected as unset.
    /// </summary>
    public enum ValueChangeType
    {
        /// <summary>
        /// Explicit 1; Rule and Calculation follow as 2 and 3.
        /// </summary>
        Field = 1,
        Rule = 2,
        Calculation = 3
    }
}

namespace IxbeLix.Runtime.Engine.Agenda
{
    /// <summary>
    /// One entry on an agenda, pairing an executable element with two ordering-related numbers and
    /// a completion callback that receives a ring number.
    /// </summary>
    internal interface IAgendaItem
    {
        /// <summary>
        /// Fully qualified because the State.Elements namespace is not imported at the top of the
        /// file.
        /// </summary>
        IxbeLix.Runtime.Engine.State.Elements.IExecutableElement Element { get; }

        /// <summary>
        /// An int, while the sequence below is a long, so the sequence can run past Int32.MaxValue
        /// within a single ring number.
        /// </summary>
        int RingNumber { get; }

        /// <summary>
        /// Declared long, giving a range up to 9,223,372,036,854,775,807 before overflow.
        /// </summary>
        long IntraRingSequence { get; }

        /// <summary>
        /// Takes the ring number as an argument instead of reading the RingNumber property, so the
        /// caller decides which ring number is reported.
        /// </summary>
        void AgendaExecutionComplete(int ringNumber);
    }
}

namespace IxbeLix.Runtime.Engine.Compiler
{
    /// <summary>
    /// Gives back an untyped Delegate; callers must cast it to the concrete delegate type or call
    /// it through DynamicInvoke.
    /// </summary>
    internal interface IDelegateWrapper
    {
        Delegate GetDelegate();
    }

    /// <summary>
    /// Pairs an int InfoId with a strongly typed ExecutionDelegate, so the delegate and the id it
    /// is tied to can be fetched from one object.
    /// </summary>
    internal interface IExecutionDelegateWrapper
    {
        int InfoId { get; }
        /// <summary>
        /// Returns the non-generic ExecutionDelegate declared below, which yields a bool.
        /// </summary>
        ExecutionDelegate GetExecutionDelegate();
    }

    /// <summary>
    /// Both members return System.Linq.Expressions nodes rather than values, so their output is
    /// material to build into a larger expression tree, not a result to read directly.
    /// </summary>
    internal interface IContextualStackValueResolver
    {
        /// <summary>
        /// Takes a StackValueExpression and produces an expression for reading that value; nothing
        /// is read until the produced tree is itself run.
        /// </summary>
        System.Linq.Expressions.Expression MakeGetValue(StackValueExpression expr);

        /// <summary>
        /// The rhs is an expression, not a value, so the right-hand side is supplied as tree nodes
        /// and woven into the resulting write expression.
        /// </summary>
        System.Linq.Expressions.Expression MakeSetValue(StackValueExpression expr, System.Linq.Expressions.Expression rhs);
    }

    /// <summary>
    /// Adds a second StateContainer for the new member between the container and the common scope,
    /// frame id and value stack arguments; returns nothing.
    /// </summary>
    internal delegate void NewMemberCascasdeDelegate(IxbeLix.Runtime.Engine.State.StateContainer container, IxbeLix.Runtime.Engine.State.StateContainer newMemberContainer, IxbeLix.Runtime.Engine.Dependencies.DependencyScope scope, long frameId, IValueStack valueStack);
    /// <summary>
    /// Same arguments as ExecutionDelegate but returns void, so no outcome flag comes back to the
    /// caller.
    /// </summary>
    internal delegate void ValueChangeCascasdeDelegate(IxbeLix.Runtime.Engine.State.StateContainer container, IxbeLix.Runtime.Engine.Dependencies.DependencyScope scope, long frameId, IValueStack valueStack);
    /// <summary>
    /// Returns bool, unlike the cascade delegates; IExecutionDelegateWrapper hands out this type.
    /// </summary>
    internal delegate bool ExecutionDelegate(IxbeLix.Runtime.Engine.State.StateContainer container, IxbeLix.Runtime.Engine.Dependencies.DependencyScope scope, long frameId, IValueStack valueStack);
    /// <summary>
    /// TResult is covariant (out), so with reference types an EvaluationDelegate&lt;string&gt; can
    /// be assigned to an EvaluationDelegate&lt;object&gt;; with a value type such as int that
    /// conversion is not allowed.
    /// </summary>
    internal delegate TResult EvaluationDelegate<out TResult>(IxbeLix.Runtime.Engine.State.StateContainer container, IxbeLix.Runtime.Engine.Dependencies.DependencyScope scope, long frameId, IValueStack valueStack);
    /// <summary>
    /// TArg is contravariant (in), so an ExecutionDelegate&lt;object&gt; can be used where an
    /// ExecutionDelegate&lt;string&gt; is expected, because any string passed in is also an object.
    /// </summary>
    internal delegate bool ExecutionDelegate<in TArg>(IxbeLix.Runtime.Engine.State.StateContainer container, IxbeLix.Runtime.Engine.Dependencies.DependencyScope scope, long frameId, IValueStack valueStack, TArg arg);
    /// <summary>
    /// Combines both variances: an EvaluationDelegate&lt;object, string&gt; converts to
    /// EvaluationDelegate&lt;string, object&gt;, since input widens in one direction and output in
    /// the other.
    /// </summary>
    internal delegate TResult EvaluationDelegate<in TArg, out TResult>(IxbeLix.Runtime.Engine.State.StateContainer container, IxbeLix.Runtime.Engine.Dependencies.DependencyScope scope, long frameId, IValueStack valueStack, TArg arg);
    /// <summary>
    /// Takes a collection member and its collection in place of the leading StateContainer the
    /// other delegates use, then the same scope, frame id and value stack.
    /// </summary>
    internal delegate TResult EvaluateCollectionMemberDelegate<out TResult>(IxbeLix.Runtime.Engine.State.CollectionMemberContainer<IxbeLix.Runtime.Engine.State.StateContainer> member, IxbeLix.Runtime.Engine.State.IEngineCollection<IxbeLix.Runtime.Engine.State.StateContainer> collection, IxbeLix.Runtime.Engine.Dependencies.DependencyScope scope, long frameId, IValueStack valueStack);
}



namespace IxbeLix.Runtime.Engine.Data
{
    /// <summary>
    /// Base contract shared by ITableDataContainer and IQueryDataContainer: a Guid id, a name and
    /// an IInfo from the repository infos namespace.
    /// </summary>
    internal interface IDataContainer
    {
        /// <summary>
        /// A Guid, so ids can be produced without a central counter; Guid.Empty is an all-zero
        /// value any implementation could return.
        /// </summary>
        Guid DataContainerId { get; }
        string Name { get; }
        IInfo Info { get; }
    }

    /// <summary>
    /// Table-backed data source that tracks query counts and cache hits, exposes a cache timeout
    /// and a result cache clear, and answers scalar, row-set and value-list requests.
    /// </summary>
    internal interface ITableDataContainer : IDataContainer
    {
        string ConnectionString { get; }
        /// <summary>
        /// Together with QueryCacheHits this gives a hit ratio, e.g. 40 hits over 100 queries is
        /// 0.4, if hits are counted among the queries.
        /// </summary>
        int QueryCount { get; }
        int QueryCacheHits { get; }
        /// <summary>
        /// A per-container timeout, while ExecuteRows also takes its own cacheTimeout argument, so
        /// each call can supply a value separate from this property.
        /// </summary>
        TimeSpan CacheTimeout { get; }

        /// <summary>
        /// Clears cached results without touching the query counters, as far as this contract goes,
        /// since the counters have their own read-only properties and no reset member.
        /// </summary>
        void ClearResultCache();
        /// <summary>
        /// filter and defaultValue are optional and default to null; C# places those defaults into
        /// each call site at compile time, so changing them here takes a rebuild of callers to
        /// matter.
        /// </summary>
        DataQueryScalarResult ExecuteScalar(RuleEngine engine, IDataInfo info, long frameId, ScalarResultRowsBehavior rowsBehavior, string columnName, string filter = null, object defaultValue = null);
        /// <summary>
        /// The out bool cacheHit reports per call whether the cache served the rows; callers read
        /// it after the call returns. Optional filter and orderBy come after the QueryParameter
        /// array and default to null.
        /// </summary>
        DataQueryResultSet ExecuteRows(RuleEngine engine, IDataInfo info, long frameId, TimeSpan cacheTimeout, string[] columnNames, out bool cacheHit, QueryParameter[] args, string filter = null, string orderBy = null);
        /// <summary>
        /// Takes separate value and display column names, so one column can supply stored values
        /// and another the text shown for them.
        /// </summary>
        ValueListDataContainer ToList(RuleEngine engine, IDataInfo info, long frameId, RuleSessionDataProvider dataProvider, string valueColumn, string displayColumn);
        /// <summary>
        /// Lets SQL text be built with the data source's own spelling for true and false instead of
        /// a fixed literal.
        /// </summary>
        string GetBooleanLiteral(bool value);
    }

    /// <summary>
    /// Query-backed data source whose members receive their positional arguments as an object array
    /// rather than QueryParameter values.
    /// </summary>
    internal interface IQueryDataContainer : IDataContainer
    {
        int QueryCount { get; }
        int QueryCacheHits { get; }

        /// <summary>
        /// Unlike ITableDataContainer, this takes no IDataInfo; the query comes from the container
        /// itself and only arguments are passed.
        /// </summary>
        DataQueryExecuteResult Execute(RuleEngine engine, long frameId, object[] args);

        /// <summary>
        /// defaultValue is optional and null by default; rowsBehavior is the same
        /// ScalarResultRowsBehavior type used by the table variant.
        /// </summary>
        DataQueryScalarResult ExecuteScalar(RuleEngine engine, long frameId, object[] args, ScalarResultRowsBehavior rowsBehavior, object defaultValue = null);
        /// <summary>
        /// firstRowOnly is a required bool, so each caller states whether it wants a single row or
        /// all of them.
        /// </summary>
        DataQueryResultSet ExecuteRows(RuleEngine engine, long frameId, object[] args, bool firstRowOnly);

        /// <summary>
        /// Same shape as the table ToList, with the query arguments appended as the last parameter.
        /// </summary>
        ValueListDataContainer ToList(RuleEngine engine, IDataInfo info, long frameId, RuleSessionDataProvider dataProvider, string valueColumn, string displayColumn, object[] args);
    }

    /// <summary>
    /// Named database connection that runs raw query text with an array of DatabaseQueryArgument
    /// values, either for an execute result or for rows.
    /// </summary>
    internal interface IDatabaseConnection
    {
        string Name { get; }
        string ConnectionString { get; }
        /// <summary>
        /// Both query methods take the query string and its arguments separately, which keeps
        /// argument values apart from the SQL text they are used with.
        /// </summary>
        DataQueryExecuteResult Execute(RuleEngine engine, IDataInfo queryInfo, long frameId, string query, DatabaseQueryArgument[] arguments);
        DataQueryResultSet ExecuteRows(RuleEngine engine, IDataInfo queryInfo, long frameId, string query, DatabaseQueryArgument[] arguments);

        /// <summary>
        /// Takes no arguments and returns nothing, so callers cannot tell from the contract whether
        /// a connection was actually open.
        /// </summary>
        void ClosePriorConnection();
    }

    /// <summary>
    /// Named mail connection with a server address override that can be set and cleared, plus a
    /// single send operation.
    /// </summary>
    internal interface IMailServerConnection
    {
        string Name { get; }

        /// <summary>
        /// Takes the server address as a plain string; any checking of its form is left to the
        /// implementation.
        /// </summary>
        void Override(string serverAddress);

        /// <summary>
        /// Undoes Override; the contract has no getter, so callers cannot ask whether an override
        /// is in force.
        /// </summary>
        void ClearOverride();

        /// <summary>
        /// Returns a bool instead of throwing by contract, so callers should check it. Attachments
        /// come as an IEnumerable of file names, so an empty sequence means no attachments and a
        /// lazy sequence runs during the call.
        /// </summary>
        bool SendMail(string fromAddress, string fromName, string toAddress, bool isHtml, string subject, string message, IEnumerable<string> attachmentFileNames);
    }

    /// <summary>
    /// WCF client wrapper that returns a communication object per operation name and allows five
    /// separate overrides, of address, certificate, binding, WSDL location and maximum received
    /// message size, all reset by ClearOverrides.
    /// </summary>
    internal interface ISoapProxy
    {
        IInfo Info { get; }
        /// <summary>
        /// Returns ICommunicationObject, the WCF base contract with Open, Close, Abort and State,
        /// so callers needing the service methods must cast to the concrete client type.
        /// </summary>
        ICommunicationObject GetInnerProxyForOperation(string operation);
        /// <summary>
        /// EndpointAddress is the WCF address type, carrying a URI and optional identity and
        /// headers rather than a bare string.
        /// </summary>
        void OverrideAddress(EndpointAddress addr);
        /// <summary>
        /// X509Certificate2 is the System.Security.Cryptography certificate type that can carry a
        /// private key, as WCF client authentication needs.
        /// </summary>
        void OverrideCertificate(X509Certificate2 certificate);
        /// <summary>
        /// Binding is the abstract WCF base, so any concrete binding type fits this signature.
        /// </summary>
        void OverrideBinding(Binding binding);
        /// <summary>
        /// Unlike the address override this takes a plain string for the WSDL location.
        /// </summary>
        void OverrideWsdlUri(string wsdlUri);
        /// <summary>
        /// An int, so the largest size that can be passed is Int32.MaxValue, 2,147,483,647 bytes.
        /// </summary>
        void OverrideMaxReceivedMessageSize(int size);
        /// <summary>
        /// One call resets all five overrides; the contract has no member to clear only one of
        /// them.
        /// </summary>
        void ClearOverrides();
    }

}
