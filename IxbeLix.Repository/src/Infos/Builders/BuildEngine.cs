/*
 * Builds a rule application's runtime info graph from its definitions and turns expression text
 * into EvalInfo trees. The static entry points run in a fixed order: they load the definitions,
 * build the infos through an IRuleAppInfoProvider, score calculated fields by what they read, and
 * fill each container's execution rings. Info Build methods and function builders call back into
 * the instance methods to parse and resolve expressions, rewrite value paths, and compose copies,
 * data access and calls. Authoring failures arrive as BuildException and are recorded on the
 * shared RuleApplicationInfo. An error-raising eval is left in place so building can continue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Created only through the private constructor, by the static entry points
	/// BuildRuleApplicationInfo and BuildEvalInfoForEvalExpression, so one engine serves one build.
	/// Info Build methods and function builders receive it and call back into its eval-building,
	/// error-recording and ring helpers.
	/// </summary>
	internal sealed class BuildEngine
	{
		/// <summary>
		/// Static, so this one setting applies to every engine in the process. WriteToDebug prints
		/// only while it is true.
		/// </summary>
		public static bool AllowWriteToConsole = true;

		/// <summary>
		/// Started in the constructor, so CurrentTicks measures the time since this engine was
		/// created, not since any particular build step.
		/// </summary>
		private readonly Stopwatch _buildTimer;
		private readonly RuleApplicationInfo _ruleAppInfo;
		/// <summary>
		/// Cache of ClearAgendaBehaviorInfo objects, one entry for each ring number and clear mode
		/// pair that GetClearAgendaAction has been asked for. It belongs to this engine only.
		/// </summary>
		private readonly List<ClearAgendaBehaviorInfo> _cachedAgendaActions = new List<ClearAgendaBehaviorInfo>();
		private readonly IRuleAppInfoProvider _provider;

		/// <summary>
		/// The timer starts before anything else, so CurrentTicks covers the whole build. The rule
		/// application info is read once from the provider and kept for the engine's lifetime.
		/// </summary>
		private BuildEngine(IRuleAppInfoProvider provider, PlatformValidation platform, bool includeNetFxOnlyActions = true)
		{
			_buildTimer = new Stopwatch();
			_buildTimer.Start();
			_provider = provider;
			Platform = platform;
			IncludeNetFxOnlyActions = includeNetFxOnlyActions;
			_ruleAppInfo = provider.RuleApplicationInfo;
		}

		/// <summary>
		/// Log lines written during load, build and solve all go to the rule application's own log,
		/// so they travel with the built result.
		/// </summary>
		public BuildLog BuildLog
		{
			get
			{
				return _ruleAppInfo.BuildLog;
			}
		}

		/// <summary>
		/// Builds a new accessor over the rule application on every read, including each use such
		/// as DataTypes.Boolean.
		/// </summary>
		public DataTypesAccessor DataTypes
		{
			get
			{
				return new DataTypesAccessor(RuleAppInfo);
			}
		}

		/// <summary>
		/// Elapsed Stopwatch ticks since construction. These are in units of the timer frequency,
		/// not TimeSpan ticks.
		/// </summary>
		public long CurrentTicks
		{
			get
			{
				return _buildTimer.ElapsedTicks;
			}
		}

		/// <summary>
		/// Build an eval only, not bound to any context.  
		/// Used primarily by the management service for arbitrary expression and global data testing
		/// </summary>
		/// <param name="context"></param>
		/// <param name="expression"></param>
		/// <returns></returns>
		public static EvalInfo BuildEvalInfoForEvalExpression(IRuleAppInfoProvider provider, IContainerInfo context, string expression)
		{
			// Evaluation-only builds always validate against the IxbeLix platform and include
			// .NET-only actions by the constructor default, whatever target the rule application
			// names.
			BuildEngine engine = new BuildEngine(provider, PlatformValidation.IxbeLix);

			// The context must be a ContainerInfo; both casts throw InvalidCastException
			// otherwise.
			BuildTaskFrame taskFrame = BuildTaskFrame.CreateRootFrame(engine, (ContainerInfo)context, "Build " + expression);
			EvalSchemaContext evalContext = EvalSchemaContext.New((ContainerInfo)context);

			// Parsing and building go through the string overload of BuildEvalInfo, so a parse or
			// resolution failure reaches the caller as a BuildException instead of being recorded
			// as a build error.
			return engine.BuildEvalInfo(taskFrame, evalContext, expression);
		}

		public static PlatformValidation GetPlatformValidation(RuleApplicationDef ruleAppDef, bool enablePlatformValidation)
		{
			// When validation is disabled the authoring settings are never read, so an unsupported
			// target platform value raises nothing in that case.
			if (enablePlatformValidation == false)
				return PlatformValidation.None;

			// AllPlatforms maps to Universal. Any target value other than the three listed raises
			// a plain Exception that names it.
			switch (ruleAppDef.AuthoringSettings.TargetPlatform)
			{
				case TargetPlatform.IxbeLix:
					return PlatformValidation.IxbeLix;
				case TargetPlatform.JavaScript:
					return PlatformValidation.JavaScript;
				case TargetPlatform.AllPlatforms:
					return PlatformValidation.Universal;
				default:
					throw new Exception(String.Format("Platform '{0}' not supported.", ruleAppDef.AuthoringSettings.TargetPlatform));
			}
		}

		/// <summary>
		/// Runs the whole build of one rule application and returns the provider's
		/// RuleApplicationInfo. Failures are recorded on that info's Errors rather than thrown, so
		/// callers must inspect its errors. The order is fixed: load the definitions, then, only if
		/// no error is recorded, build, check calculated fields and populate the execution rings.
		/// </summary>
		public static RuleApplicationInfo BuildRuleApplicationInfo(IRuleAppInfoProvider provider, RuleApplicationDef ruleAppDef, PlatformValidation validation, bool includeNetFxOnlyActions = true)
		{
			BuildEngine engine = null;
			RuleApplicationInfo ruleAppInfo = null;
			// Every step runs with the thread culture switched to invariant, restored when the
			// using block ends, so culture-sensitive formatting and parsing behave the same on
			// every machine.
			using (CultureUtility.SwitchThreadCultureToInvariant())
			{
				try
				{
					engine = new BuildEngine(provider, validation, includeNetFxOnlyActions);
					ruleAppInfo = provider.RuleApplicationInfo;
					using (var taskFrame = BuildTaskFrame.CreateRootFrame(engine, ruleAppDef, "Build"))
					{
						try
						{
							// Loading runs first and fills the rule application info with the
							// infos that the build below works on. Any error it records stops the
							// later steps.
							LoadRuleApplicationDefs(taskFrame, engine, ruleAppDef);

							// Any recorded error skips the build, the consumption check and the
							// rings alike, leaving the loaded but unbuilt info as the result.
							if (engine.RuleAppInfo.HasErrors == false)
							{
								// The timer is started once and never reset, so the Solve line
								// includes the build time. For example, a 300 ms build followed by
								// 50 ms of checks and rings logs "Rule App Build: 300" and "Rule
								// App Solve: 350".
								Stopwatch kernelTime = new Stopwatch();
								kernelTime.Start();
								// Building starts from the rule application info. Any other info
								// is built when something calls BuildInfo for it, and that call
								// skips infos that are already built or being built.
								engine.BuildInfo(taskFrame, ruleAppInfo);
								engine.BuildLog.WriteLine("Rule App Build: " + kernelTime.ElapsedMilliseconds.ToString());
								// Consumption scores and intra-ring sequences are computed only
								// when the rule application has not set Skip_The_Consumption_Sort.
								if (ruleAppInfo.Skip_The_Consumption_Sort == false)
								{
									CheckForCircularCalculations(engine);
								}
								// Rings are populated last, so fields added during the build, such
								// as the partial fields from EnsurePartialValueForEvalInfo, are
								// already present when the containers are scanned.
								using (var frame = taskFrame.BeginFrame("PopulateExecutionRings"))
								{
									engine.PopulateExecutionRings(frame);
								}
								engine.BuildLog.WriteLine("Rule App Solve: " + kernelTime.ElapsedMilliseconds.ToString());
							}
						}
						catch (Exception exc)
						{
							// Exceptions thrown inside the root frame are handed to the frame for
							// processing. They reach the outer catch blocks only if
							// ProcessException itself throws.
							taskFrame.ProcessException(exc);
						}
					}
				}
				catch (CriticalBuildException criticalBuildException)
				{
					// A CriticalBuildException that escapes becomes an error entry carrying its
					// source definition, aspect, error code and full exception text.
					engine.RecordInternalBuildException(criticalBuildException);
				}
				catch (Exception exc)
				{
					// Any other exception is wrapped as an Internal Error attributed to the whole
					// rule application definition, with the caught exception passed to the
					// wrapper's constructor.
					CriticalBuildException criticalBuildException = new CriticalBuildException(ruleAppDef, AuthoringErrorMessages.Factory.AdhocErrorMessage("Internal Error"), null, exc);
					engine.RecordInternalBuildException(criticalBuildException);
				}
			}
			// The same object the provider exposes is returned, whether or not the build
			// succeeded.
			return ruleAppInfo;
		}

		public static RuleApplicationInfo BuildRuleApplicationInfo(RuleApplicationDef ruleAppDef, PlatformValidation validation,  bool includeNetFxOnlyActions = true)
		{
			// Convenience overload for a definition held in memory. A new
			// InMemoryRuleAppInfoProvider is created for each call.
			return BuildRuleApplicationInfo(InMemoryRuleAppInfoProvider.CreateNew(ruleAppDef), ruleAppDef, validation, includeNetFxOnlyActions);
		}

		/// <summary>
		/// Loading is done by a separate InfoLoadEngine that is given this engine. The elapsed load
		/// time in milliseconds is logged afterwards.
		/// </summary>
		private static void LoadRuleApplicationDefs(BuildTaskFrame parentTaskFrame, BuildEngine buildEngine, RuleApplicationDef ruleAppDef)
		{
			InfoLoadEngine loadEngine = new InfoLoadEngine(buildEngine, ruleAppDef);
			Stopwatch kernelTime = new Stopwatch();
			kernelTime.Start();
			loadEngine.Load(parentTaskFrame);
			buildEngine.BuildLog.WriteLine("Rule App Load: " + kernelTime.ElapsedMilliseconds.ToString());
		}

		/// <summary>
		/// Builds one info at most once per provider: an info that the provider reports as built,
		/// or as currently building, is skipped with a feedback line. The building check is what
		/// stops cycles. If an info's Build asks for an info further up the same chain, the call
		/// returns at once instead of recursing forever, and the asking info proceeds while the
		/// other has not finished building.
		/// </summary>
		public void BuildInfo(BuildTaskFrame parentFrame, IBuildableInfo info)
		{
			if (_provider.IsBuilt(info.InfoId))
			{
				parentFrame.WriteFeedback(" - Already Built - " + info);
				return;
			}
			if (_provider.IsBuilding(info.InfoId))
			{
				parentFrame.WriteFeedback(" - Is Building - " + info);
				return;
			}

			using (BuildTaskFrame taskFrame = parentFrame.BeginFrame("Build", info))
			{
				// The building flag is set before Build runs and CompletedBuilding is called only
				// after InvokeWithErrorCheck returns, so the pair brackets any nested BuildInfo
				// calls made from inside Build.
				_provider.StartedBuilding(info.InfoId);
				taskFrame.InvokeWithErrorCheck(info.Build, this, taskFrame);
				_provider.CompletedBuilding(info.InfoId);
			}
		}

		/// <summary>
		/// Every info the engine creates comes from the provider, never from a constructor here.
		/// </summary>
		public T NewInfo<T>() where T : class, IInfo
		{
			return _provider.NewInfo<T>();
		}

		public IRuleAppInfoProvider InfoProvider
		{
			get
			{
				return _provider;
			}
		}

		public RuleApplicationInfo RuleAppInfo
		{
			get
			{
				return _ruleAppInfo;
			}
		}

		/// <summary>
		/// The platform validation chosen when the engine was created; it is fixed for the engine's
		/// lifetime.
		/// </summary>
		public PlatformValidation Platform { get; }

		/// <summary>
		/// Set once at construction and true unless a caller passes false.
		/// </summary>
		public bool IncludeNetFxOnlyActions { get; }

		/// <summary>
		/// Warnings go to the separate Warnings collection. Unlike errors, they do not count toward
		/// the error limit and carry no source path, row or column.
		/// </summary>
		public BuildErrorInfo RecordAuthoringWarning(Guid sourceDefGuid, string sourceDefAspect, BuildErrorMessage authoringErrorMessage)
		{
			BuildErrorInfo buildWarning = RuleAppInfo.Warnings.AddNew<BuildErrorInfo>();
			buildWarning.SourceDefAspect = sourceDefAspect;
			buildWarning.UserMessage = authoringErrorMessage.ToString();
			buildWarning.AuthoringErrorCode = authoringErrorMessage.AuthoringErrorCode;
			buildWarning.SourceDefGuid = sourceDefGuid;

			return buildWarning;
		}

		/// <summary>
		/// Called only from the top-level catch blocks of BuildRuleApplicationInfo. It does not
		/// check the error limit, because the build ends right after it.
		/// </summary>
		private void RecordInternalBuildException(CriticalBuildException ex)
		{
			BuildErrorInfo buildError = RuleAppInfo.Errors.AddNew<BuildErrorInfo>();
			buildError.UserMessage = ex.Message;
			buildError.AuthoringErrorCode = ex.SourceAuthoringErrorCode;
			buildError.SourceDefGuid = ex.SourceDefGuid;
			buildError.SourceDefAspect = ex.SourceDefAspect;
			buildError.SystemExceptionData = ex.ToString();
		}

		/// <summary>
		/// Copies every detail the compile error carries, including its own source path and element
		/// type name, instead of resolving the path from an owner as the other overloads do.
		/// </summary>
		public BuildErrorInfo RecordAuthoringError(CompileError compileError)
		{
			BuildErrorInfo buildError = RuleAppInfo.Errors.AddNew<BuildErrorInfo>();
			buildError.UserMessage = compileError.Message;
			buildError.AuthoringErrorCode = compileError.AuthoringErrorCode;
			buildError.AuthoringElementTypeName = compileError.AuthoringElementTypeName;
			buildError.SourceDefGuid = compileError.SourceDefGuid;
			buildError.SourceDefAspect = compileError.SourceDefAspect;
			buildError.SourceDefPath = compileError.SourceDefPath;
			buildError.SystemExceptionData = compileError.SystemMessage;
			// The error is added before the count is checked, so the entry that pushes the total
			// past 100 (the 101st) is kept before MaxNumberOfBuildErrorsException ends the current
			// step. Entries added by RecordInternalBuildException also count toward this total.
			if (RuleAppInfo.Errors.Count > 100)
			{
				throw new MaxNumberOfBuildErrorsException(AuthoringErrorMessages.Factory.AdhocErrorMessage("The maximum number of build errors had been exceeded").ToString());
			}
			return buildError;
		}

		/// <summary>
		/// Prefers the full name of the source definition registered under the owner's definition
		/// guid. It falls back to the owner's own full name when the guid is empty, no source
		/// definition is found, or that definition's name is blank.
		/// </summary>
		private string GetBestSourcePathForError(IBuildErrorOwner onInfo)
		{
			Guid sourceDefGuid = onInfo.GetBuildErrorOwnerDefGuid();
			if (sourceDefGuid != Guid.Empty)
			{
				SourceDefInfo sourceDefInfo = RuleAppInfo.GetSourceDefInfo(sourceDefGuid);
				if (sourceDefInfo != null && String.IsNullOrWhiteSpace(sourceDefInfo.FullName) == false)
				{
					return sourceDefInfo.FullName;
				}
			}
			return onInfo.GetBuildErrorOwnerFullName();
		}

		/// <summary>
		/// Errors without a position are recorded at row 0, column 0.
		/// </summary>
		public BuildErrorInfo RecordAuthoringError(IBuildErrorOwner onInfo, string sourceAspectName, AuthoringErrorCode errorCode, string errorMessage)
		{
			return RecordAuthoringError(onInfo, sourceAspectName, errorCode, errorMessage, 0, 0);
		}

		/// <summary>
		/// The recorder that all the owner-based overloads end in. Its limit check matches the one
		/// in the compile-error overload.
		/// </summary>
		public BuildErrorInfo RecordAuthoringError(IBuildErrorOwner onInfo, string sourceAspectName, AuthoringErrorCode errorCode, string errorMessage, int row, int column)
		{
			BuildErrorInfo buildError = RuleAppInfo.Errors.AddNew<BuildErrorInfo>();
			buildError.UserMessage = errorMessage;
			buildError.AuthoringErrorCode = errorCode;
			buildError.SourceDefGuid = onInfo.GetBuildErrorOwnerDefGuid();
			buildError.SourceDefPath = GetBestSourcePathForError(onInfo);
			buildError.SourceDefAspect = sourceAspectName;
			buildError.SourceRow = row;
			buildError.SourceColumn = column;
			if (RuleAppInfo.Errors.Count > 100)
			{
				throw new MaxNumberOfBuildErrorsException(AuthoringErrorMessages.Factory.AdhocErrorMessage("The maximum number of build errors had been exceeded").ToString());
			}
			return buildError;
		}

		/// <summary>
		/// Decision table messages carry their own row and column, so they go to the positioned
		/// overload. Any other message is recorded without a position.
		/// </summary>
		public BuildErrorInfo RecordAuthoringError(IBuildErrorOwner onInfo, string sourceAspectName, BuildErrorMessage authoringErrorMessage)
		{
			DecisionTableBuildErrorMessage dtgeErrorMessage = authoringErrorMessage as DecisionTableBuildErrorMessage;
			if (dtgeErrorMessage != null)
			{
				return RecordAuthoringError(onInfo, sourceAspectName, dtgeErrorMessage.AuthoringErrorCode, dtgeErrorMessage.ErrorMessage, dtgeErrorMessage.Row, dtgeErrorMessage.Column);
			}
			return RecordAuthoringError(onInfo, sourceAspectName, authoringErrorMessage.AuthoringErrorCode, authoringErrorMessage.ErrorMessage);
		}

		/// <summary>
		/// A BuildException already holds an error code and a message, so both are passed on
		/// unchanged.
		/// </summary>
		public BuildErrorInfo RecordAuthoringError(IBuildErrorOwner onInfo, string sourceDefAspectName, BuildException buildException)
		{
			return RecordAuthoringError(onInfo, sourceDefAspectName, buildException.ErrorCode, buildException.Message);
		}

		/// <summary>
		/// Builds the effective-date and created-date expressions only to find errors; the
		/// resulting evals are discarded. Each expression is tried separately, so both can be
		/// recorded against the owner under their own aspect names. A null formulas object, or a
		/// flag that is off, skips the check.
		/// </summary>
		public void CheckVersionSelectionFormulasForErrors(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, IBuildErrorOwner owningInfo, VersionSelectionFormulasInfo versionFormulas)
		{
			if (versionFormulas == null)
			{
				return;
			}

			if (versionFormulas.UseEffectiveDate)
			{
				try
				{
					// Only BuildException is caught; any other exception propagates to the
					// caller's task frame.
					BuildEvalInfo(taskFrame, schemaContext, versionFormulas.EffectiveDateExpression);
				}
				catch (BuildException exc)
				{
					RecordAuthoringError(owningInfo, "VersionEffectiveDate", exc);
				}
			}
			if (versionFormulas.UseCreatedDate)
			{
				try
				{
					BuildEvalInfo(taskFrame, schemaContext, versionFormulas.CreatedDateExpression);
				}
				catch (BuildException exc)
				{
					RecordAuthoringError(owningInfo, "VersionCreatedDate", exc);
				}
			}
		}

		/// <summary>
		/// Returns its input so it can wrap a string inline. Printing happens only while
		/// AllowWriteToConsole is true.
		/// </summary>
		internal static string WriteToDebug(string text)
		{
			if (BuildEngine.AllowWriteToConsole)
			{
				Console.WriteLine(text);
			}
			return text;
		}

		/// <summary>
		/// The Conditional attribute removes calls to this method unless the DEBUG symbol is
		/// defined at the call site.
		/// </summary>
		[Conditional("DEBUG")]
		private static void WriteDebug(string text)
		{
		}

		/// <summary>
		/// Anytime we generate a ClearAgenda action with a LessThan agenda clear mode and ringnumber, ensure that we have only
		/// one for each ringnumber.  This allows us to use the dictionary based RemoveAllLessThan function which is more efficient
		/// and generates more efficient code.
		/// 
		/// We bundle the all actions together at the end of the build process.  ClearAgendaBehaviorInfos that are not used are
		/// discarded.
		/// </summary>
		public ClearAgendaBehaviorInfo GetClearAgendaAction(int belowRingNumber, AgendaClearMode clearMode)
		{
			// Fast path without taking the lock: an existing behavior for the same ring number and
			// clear mode is returned directly. For example, two requests for ring 3 with the same
			// mode return the same object.
			ClearAgendaBehaviorInfo retValue = _cachedAgendaActions.FirstOrDefault(item => item.BelowRingNumber == belowRingNumber && item.ClearMode == clearMode);
			if (retValue != null)
			{
				return retValue;
			}
			// The lock serializes creation. The lookup is repeated inside it because another
			// thread may have added a matching behavior between the first check and acquiring the
			// lock.
			lock (_cachedAgendaActions)
			{
				retValue = _cachedAgendaActions.FirstOrDefault(item => item.BelowRingNumber == belowRingNumber && item.ClearMode == clearMode);
				if (retValue != null)
				{
					return retValue;
				}
				else
				{
					// Created through the provider and cached before returning, so every later
					// request for this pair gets this same instance.
					retValue = NewInfo<ClearAgendaBehaviorInfo>();
					retValue.BelowRingNumber = belowRingNumber;
					retValue.ClearMode = clearMode;
					_cachedAgendaActions.Add(retValue);
					return retValue;
				}
			}
		}

		/// <summary>
		/// A field default is resolved by the field's data type. Primitives use the data-type
		/// overload and are never flagged as a new container. Containers build a create-container
		/// eval bound to the field itself. Every other data type is rejected with
		/// FieldDefaultValueNotSupported.
		/// </summary>
		public EvalInfo BuildEvalInfoForDefaultValue(BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, FieldInfo fieldInfo, string rawDefaultValueText)
		{
			if (fieldInfo.DataType.IsPrimitive)
			{
				return BuildEvalInfoForDefaultValue(taskFrame, evalSchemaContext, fieldInfo.DataType, rawDefaultValueText, false);
			}
			if (fieldInfo.DataType.IsContainer)
			{
				// There are three container cases. Null text gives a literal null default, blank
				// text gives an empty new container, and XML text becomes the initial state of the
				// new container. Any other text fails with DefaultValueCouldNotParseToXml.
				if (rawDefaultValueText == null)
				{
					return LiteralNullFunctionBuilder.BuildEvalToLiteralNull(this);
				}
				if (String.IsNullOrWhiteSpace(rawDefaultValueText))
				{
					return BuildEvalToCreateContainerForField(fieldInfo, null);
				}
				if (InfoLoadEngine.CanParseToXml(rawDefaultValueText))
				{
					// xml string default value.. ensure it is at least loadable and runnable
					LiteralStringEvalInfo defaultValueLiteralString = LiteralStringFunctionBuilder.BuildEvalToLiteralString(this, rawDefaultValueText);

					return BuildEvalToCreateContainerForField(fieldInfo, defaultValueLiteralString);
				}

				throw new BuildException(AuthoringErrorMessages.Factory.DefaultValueCouldNotParseToXml());
			}
			// Reject other cases until we have defined default values in these cases.
			throw new BuildException(AuthoringErrorMessages.Factory.FieldDefaultValueNotSupported());
		}

		/// <summary>
		/// The flag reaches only the container branch, where it is passed to the create-container
		/// eval. For primitives, null text gives a literal null and blank text an empty string
		/// literal. Otherwise the text must parse in literals-only mode to a single literal node.
		/// </summary>
		public EvalInfo BuildEvalInfoForDefaultValue(BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, DataTypeInfo dataTypeInfo, string rawDefaultValueText, bool flagAsNewContainerOnDependencyScope)
		{
			if (dataTypeInfo.IsPrimitive)
			{
				if (rawDefaultValueText == null)
				{
					return LiteralNullFunctionBuilder.BuildEvalToLiteralNull(this);
				}
				if (String.IsNullOrWhiteSpace(rawDefaultValueText))
				{
					return LiteralStringFunctionBuilder.BuildEvalToEmptyLiteralString(this);
				}
				// Example: "42" parses to a literal and is built as usual, while text whose root
				// node is an operator or a function call is rejected.
				try
				{
					Expression expression = ParseLiteralExpression(rawDefaultValueText);
					// Ensure that the expression is a literal.
					if ((expression.RootNode is LiteralNode) == false)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.DefaultValueDidNotParseToLiteralExpression(rawDefaultValueText));
					}
					return BuildEvalInfo(taskFrame, evalSchemaContext, expression);
				}
				catch
				{
					throw new BuildException(AuthoringErrorMessages.Factory.DefaultValueDidNotParseToLiteralExpression(rawDefaultValueText));
				}
			}
			else if (dataTypeInfo.IsContainer)
			{
				// The container info is taken before the null check. The cases below mirror the
				// field overload, but the create-container eval is built for the container type
				// and carries the new-container flag.
				ContainerInfo containerInfo = dataTypeInfo.ToContainerInfo();
				if (rawDefaultValueText == null)
				{
					return LiteralNullFunctionBuilder.BuildEvalToLiteralNull(this);
				}
				if (String.IsNullOrWhiteSpace(rawDefaultValueText))
				{
					return BuildEvalToCreateContainer(containerInfo, null, flagAsNewContainerOnDependencyScope);
				}
				if (InfoLoadEngine.CanParseToXml(rawDefaultValueText))
				{
					// xml string default value.. ensure it is at least loadable and runnable
					LiteralStringEvalInfo defaultValueLiteralString = LiteralStringFunctionBuilder.BuildEvalToLiteralString(this, rawDefaultValueText);

					return BuildEvalToCreateContainer(containerInfo, defaultValueLiteralString, flagAsNewContainerOnDependencyScope);
				}
				throw new BuildException(AuthoringErrorMessages.Factory.DefaultValueCouldNotParseToXml());
			}
			// Reject other cases until we have defined default values in these cases.
			throw new BuildException(AuthoringErrorMessages.Factory.FieldDefaultValueNotSupported());
		}

		#region "Eval Build Logic"

		/// <summary>
		/// Handles the situation where the eval defines a target user attribute is neing accessed
		/// </summary>
		public EvalInfo BuildEvalToUserAttribute(EvalInfo evalToTarget, string attributeName)
		{
			// Dispatches on what the target eval resolves to. Each branch starts a new InfoHashSet
			// that the whole lookup chain shares to avoid revisiting infos. The
			// ContextContainerInfo test comes before the ContainerInfo test so that context
			// containers take their own route. Targets that are neither a value nor a container
			// fail with UserAttributesAreNotAvailableInThisContext.
			var resultContext = evalToTarget.ResultContext;
			if (resultContext.IsValueInfo)
			{
				return BuildEvalToUserAttribute_ValueInfo(new InfoHashSet(), resultContext.ToValueInfo(), attributeName);
			}
			else if (resultContext.DataTypeInfo is ContextContainerInfo)
			{
				ContextContainerInfo contextContainerInfo = (ContextContainerInfo)resultContext.DataTypeInfo;
				return BuildEvalToUserAttribute_ContextContainerInfo(new InfoHashSet(), contextContainerInfo, attributeName);
			}
			else if (resultContext.DataTypeInfo is ContainerInfo)
			{
				ContainerInfo containerInfo = (ContainerInfo)resultContext.DataTypeInfo;
				return BuildEvalToUserAttribute_ContainerInfo(new InfoHashSet(), containerInfo, attributeName);
			}
			else
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UserAttributesAreNotAvailableInThisContext());
			}
		}

		/// <summary>
		/// Looks the attribute up by name, ignoring case, on the info's source definition; an info
		/// without a source definition reports not found. A hit is always returned as a literal
		/// string of the stored value.
		/// </summary>
		private bool TryGetAttributeOnDefInfo(IDefInfo defInfo, string attributeName, out EvalInfo evalToAttributeValue)
		{
			SourceDefAttributeInfo sourceDefAttributeInfo = defInfo.SourceDefInfo?.FindAttributeByNameCaseInsensitive(attributeName);
			if (sourceDefAttributeInfo != null)
			{
				evalToAttributeValue = LiteralStringFunctionBuilder.BuildEvalToLiteralString(this, sourceDefAttributeInfo.Value);
				return true;
			}
			evalToAttributeValue = null;
			return false;
		}

		/// <summary>
		/// The value's own attribute wins. Otherwise the lookup moves to its logical parent, which
		/// may be another value, a context container or a container. Example: "Region" read on a
		/// field whose definition lacks it returns the literal "East" if its container's parent
		/// container field defines Region = "East". A chain that ends without a match yields an
		/// empty string literal.
		/// </summary>
		public EvalInfo BuildEvalToUserAttribute_ValueInfo(InfoHashSet checkList, ValueInfo valueInfo, string attributeName)
		{
			// A value already visited in this lookup returns an empty string literal, which ends
			// cycles in the parent chain.
			if (checkList.Add(valueInfo) == false)
				return LiteralStringFunctionBuilder.BuildEvalToEmptyLiteralString(this);

			EvalInfo evalToAttributeValue;
			if (TryGetAttributeOnDefInfo(valueInfo, attributeName, out evalToAttributeValue))
			{
				return evalToAttributeValue;
			}

			ValueInfo forwardToValueInfo = valueInfo.LogicalParentContainer as ValueInfo;
			if (forwardToValueInfo != null)
			{
				return BuildEvalToUserAttribute_ValueInfo(checkList, forwardToValueInfo, attributeName);
			}

			ContextContainerInfo forwardToContextContainerInfo = valueInfo.LogicalParentContainer as ContextContainerInfo;
			if (forwardToContextContainerInfo != null)
			{
				return BuildEvalToUserAttribute_ContextContainerInfo(checkList, forwardToContextContainerInfo, attributeName);
			}

			ContainerInfo forwardToContainerInfo = valueInfo.LogicalParentContainer as ContainerInfo;
			if (forwardToContainerInfo != null)
			{
				return BuildEvalToUserAttribute_ContainerInfo(checkList, forwardToContainerInfo, attributeName);
			}
			return LiteralStringFunctionBuilder.BuildEvalToEmptyLiteralString(this);
		}

		/// <summary>
		/// Containers are searched in order: their own attribute, then the anchored parent
		/// collection field, else a sole anchored parent field, else the parent container field,
		/// and finally the rule application's own attribute.
		/// </summary>
		public EvalInfo BuildEvalToUserAttribute_ContainerInfo(InfoHashSet checkList, ContainerInfo containerInfo, string attributeName)
		{
			if (checkList.Add(containerInfo) == false)
				return LiteralStringFunctionBuilder.BuildEvalToEmptyLiteralString(this);

			EvalInfo evalToAttributeValue;
			if (TryGetAttributeOnDefInfo(containerInfo, attributeName, out evalToAttributeValue))
			{
				return evalToAttributeValue;
			}
			// Try to build this eval from data context path instead.
			if (containerInfo.AnchoredParentCollectionField != null)
			{
				// An anchored parent collection field takes over the whole lookup. Its result is
				// returned even when empty, so the rule application fallback below is not reached
				// from here.
				return BuildEvalToUserAttribute_ValueInfo(checkList, containerInfo.AnchoredParentCollectionField, attributeName);
			}
			else if (containerInfo.AnchoredParentFields_HasMembers && containerInfo.AnchoredParentFields.Count == 1)
			{
				// Single field here.. otherwise ambiguous to rule ns.
				foreach (FieldInfo fieldInfo in containerInfo.AnchoredParentFields)
				{
					// Returns on the first and only member of the set. With two or more anchored
					// fields this branch is skipped and the parent container field is tried next.
					return BuildEvalToUserAttribute_ValueInfo(checkList, fieldInfo, attributeName);
				}
			}
			if (containerInfo.ParentContainerFieldInfo != null)
			{
				// Returns whatever that field's chain produces, including an empty string, so the
				// rule application fallback applies only to containers without a parent container
				// field.
				return BuildEvalToUserAttribute_ValueInfo(checkList, containerInfo.ParentContainerFieldInfo, attributeName);
			}
			// A top-level container falls back to the rule application's attribute.
			if (TryGetAttributeOnDefInfo(RuleAppInfo, attributeName, out evalToAttributeValue))
			{
				return evalToAttributeValue;
			}
			return LiteralStringFunctionBuilder.BuildEvalToEmptyLiteralString(this);
		}

		/// <summary>
		/// Context containers are tracked in the set by InfoId rather than by the info itself.
		/// Their lookup is always forwarded to the field that holds the context.
		/// </summary>
		public EvalInfo BuildEvalToUserAttribute_ContextContainerInfo(InfoHashSet checkList, ContextContainerInfo contextContainerInfo, string attributeName)
		{
			if (checkList.Add(contextContainerInfo.InfoId) == false)
				return LiteralStringFunctionBuilder.BuildEvalToEmptyLiteralString(this);

			return BuildEvalToUserAttribute_ValueInfo(checkList, contextContainerInfo.ContextParentContainerFieldInfo, attributeName);
		}
		#endregion

		/// <summary>
		/// A classification is found in one of two ways. On a value, it is looked up in the parent
		/// container's values for that value and replaces the value at the end of the path. On a
		/// container result, it is looked up for the container and appended to the path. If a value
		/// finds none, the container test still runs when its result type is a container. When both
		/// fail, UnableToResolveClassification is thrown with an empty second argument.
		/// </summary>
		public EvalInfo BuildEvalToClassification(EvalSchemaContext schemaContext, EvalInfo evalToTarget, string classificationName)
		{
			// Check to see if it is a field itself
			if (evalToTarget.ResultContext.IsValueInfo)
			{
				ValueInfo valueInfo = evalToTarget.ResultContext.ToValueInfo();
				ClassificationInfo classificationInfo = valueInfo.ParentContainer.Values.GetClassification(valueInfo, classificationName);
				if (classificationInfo != null)
				{
					ValueEvalInfo valueEvalInfo = BuildEvalToValueInfo(classificationInfo);

					return ReplaceTailValueEvalInfo(new CheckedEvalToValueInfo(evalToTarget), valueEvalInfo);
				}
			}
			if (evalToTarget.ResultDataType is ContainerInfo)
			{
				ContainerInfo containerInfo = evalToTarget.ResultDataType.ToContainerInfo();
				ClassificationInfo classificationInfo = containerInfo.Values.GetClassification(containerInfo, classificationName);
				if (classificationInfo != null)
				{
					return BuildEvalToContextValueEvalInfo(evalToTarget, classificationInfo);
				}
			}
			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveClassification(classificationName, ""));
		}

		/// <summary>
		/// Swaps the last step of a path for a new eval. If the checked eval is just a
		/// ValueEvalInfo, a single-step path, the new eval replaces it outright. Otherwise the
		/// inner eval supplies an eval to its tail container context, and the new eval is chained
		/// onto that, keeping every earlier step.
		/// </summary>
		private EvalInfo ReplaceTailValueEvalInfo(CheckedEvalToValueInfo evalInfo, EvalInfo newTailValueInfoEval)
		{
			if (evalInfo.InnerEvalInfo is ValueEvalInfo)
			{
				return newTailValueInfoEval;
			}
			var tailContainerEvalInfo = evalInfo.InnerEvalInfo.GetEvalToTailContainerContext(this);
			return BuildEvalToContextValueEvalInfo(tailContainerEvalInfo, newTailValueInfoEval);
		}

		/// <summary>
		/// Resolves an expression to the IsInvalid field of a field, or of an authored entity
		/// container. That field is created on demand through FieldDefLoader before the eval points
		/// at it. Context containers and non-authored containers are rejected.
		/// </summary>
		public EvalInfo BuildEvalToIsInvalidFieldAndEnsureIsInvalidFieldInfo(EvalInfo evalToTarget)
		{
			// Check to see if it is a field itself
			if (evalToTarget.ResultContext.IsFieldInfo)
			{
				FieldInfo fieldInfo = (FieldInfo)evalToTarget.ResultContext.ToValueInfo();
				// The IsInvalid field must exist before the next line reads
				// fieldInfo.IsInvalidFieldInfo.
				FieldDefLoader.EnsureFieldHasIsInvalidFieldInfo(this, fieldInfo);
				return ReplaceTailValueEvalInfo(new CheckedEvalToValueInfo(evalToTarget), BuildEvalToValueInfo(fieldInfo.IsInvalidFieldInfo));
			}
			// Check to see if it is an anchored entity
			else if (evalToTarget.ResultDataType is ContextContainerInfo == false && evalToTarget.ResultDataType is ContainerInfo)
			{
				ContainerInfo containerInfo = (ContainerInfo)evalToTarget.ResultDataType;
				if (containerInfo.IsAuthoredEntity)
				{
					FieldDefLoader.EnsureContainerHasIsInvalidFieldInfo(this, containerInfo);
					return BuildEvalToContextValueEvalInfo(evalToTarget, BuildEvalToValueInfo(containerInfo.IsInvalidFieldInfo));
				}
			}
			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToElementThatSupportsValidity());
		}

		/// <summary>
		/// Turns an expression into an element reference. A value has its final step replaced by a
		/// get-element eval, and a container is wrapped in the GetContainerElementReference
		/// function. Anything else fails.
		/// </summary>
		public EvalInfo BuildEvalToElement(EvalInfo evalToValue)
		{
			if (evalToValue.ResultContext.IsValueInfo)
			{
				ValueInfo valueInfo = evalToValue.ResultContext.ToValueInfo();

				return ReplaceTailValueEvalInfo(new CheckedEvalToValueInfo(evalToValue), BuildEvalToGetElement(valueInfo));
			}
			// Containers are the one element that never is accesible as a context
			else if (evalToValue.ResultDataType is ContainerInfo)
			{
				return BuildEvalToGetContainerElement(new CheckedEvalToContainer(evalToValue));
			}
			throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unable to resolve expression to an element"));
		}

		/// <summary>
		/// Reads the invalid state through dedicated Boolean evals, a read-field-invalid eval for
		/// fields and a read-container-invalid eval for authored entity containers, without
		/// creating IsInvalid fields as BuildEvalToIsInvalidFieldAndEnsureIsInvalidFieldInfo does.
		/// </summary>
		public EvalInfo BuildEvalToReadIsInvalid(EvalInfo evalToTarget)
		{
			// Check to see if it is a field itself
			if (evalToTarget.ResultContext.IsFieldInfo)
			{
				FieldInfo fieldInfo = evalToTarget.ResultContext.ToFieldInfo();
				ReadFieldInvalidEvalInfo evalInfo = NewInfo<ReadFieldInvalidEvalInfo>();
				evalInfo.SourceFieldInfo = fieldInfo;
				evalInfo.FunctionId = FunctionIds.ReadFieldInvalidEvalFunction;
				evalInfo.FunctionSyntax = FunctionIds.GetFunctionName(evalInfo.FunctionId);
				evalInfo.ResultDataType = DataTypes.Boolean;

				return ReplaceTailValueEvalInfo(new CheckedEvalToValueInfo(evalToTarget), evalInfo);
			}
			// Check to see if it is an anchored entity
			else if (evalToTarget.ResultDataType is ContextContainerInfo == false && evalToTarget.ResultDataType.IsContainer)
			{
				ContainerInfo containerInfo = (ContainerInfo)evalToTarget.ResultDataType;
				if (containerInfo.IsAuthoredEntity)
				{
					ReadContainerInvalidEvalInfo evalInfo = ReadContainerInvalidEvalInfo.Factory.Create(this, containerInfo);
					return BuildEvalToContextValueEvalInfo(evalToTarget, evalInfo);
				}
			}
			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToElementThatSupportsValidity());
		}

		/// <summary>
		/// Builds the _SetValue action that writes the value eval into the target eval; no result
		/// type is set on it. Passing false skips the assignment check and leaves type
		/// compatibility to the caller.
		/// </summary>
		public SetValueEvalInfo BuildEvalForSetValue(EvalInfo targetEvalInfo, EvalInfo valueEvalInfo, bool ensureTypeCompatability = true)
		{
			if (ensureTypeCompatability)
			{
				EnsureEvalTypesForSetValue(targetEvalInfo, valueEvalInfo);
			}

			SetValueEvalInfo setValueAction = NewInfo<SetValueEvalInfo>();
			setValueAction.FunctionId = FunctionIds.SetValueEvalFunction;
			setValueAction.FunctionSyntax = "_SetValue";
			setValueAction.TargetEvalInfo = targetEvalInfo;
			setValueAction.ValueEvalInfo = valueEvalInfo;
			return setValueAction;
		}

		/// <summary>
		/// Checks neighbours only: for [a, b, c] it checks (a, b) and then (b, c), never (a, c). A
		/// sequence with fewer than two evals checks nothing.
		/// </summary>
		public void EnsureEvalTypesSupportEqualityComparison(IEnumerable<EvalInfo> evalInfos)
		{
			EvalInfo previousEvalInfo = null;
			EvalInfo currentEvalInfo = null;
			foreach (var evalInfo in evalInfos)
			{
				previousEvalInfo = currentEvalInfo;
				currentEvalInfo = evalInfo;
				if (previousEvalInfo != null)
					EnsureEvalTypesSupportEqualityComparison(previousEvalInfo, currentEvalInfo);
			}
		}

		/// <summary>
		/// The order of the checks decides the message. A table on either side fails first, then a
		/// collection on either side, and only then the left type's own equality support for the
		/// right type.
		/// </summary>
		public void EnsureEvalTypesSupportEqualityComparison(EvalInfo leftInfo, EvalInfo rightInfo)
		{
			if (leftInfo.ResultDataType.IsTable || rightInfo.ResultDataType.IsTable)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedEqualityComparison(leftInfo.ResultDataType.FullName, rightInfo.ResultDataType.FullName));
			}
			if (leftInfo.ResultDataType.IsCollection || rightInfo.ResultDataType.IsCollection)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedCollectionComparisonOperation());
			}
			if (leftInfo.ResultDataType.SupportsEqualityComparisonWith(rightInfo.ResultDataType) == false)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedEqualityComparison(leftInfo.ResultDataType.FullName, rightInfo.ResultDataType.FullName));
			}
		}

		/// <summary>
		/// The same neighbour-only walk as the equality version, applied to scalar comparisons.
		/// </summary>
		public void EnsureEvalTypesSupportScalarComparison(IEnumerable<EvalInfo> evalInfos)
		{
			EvalInfo previousEvalInfo = null;
			EvalInfo currentEvalInfo = null;
			foreach (var evalInfo in evalInfos)
			{
				previousEvalInfo = currentEvalInfo;
				currentEvalInfo = evalInfo;
				if (previousEvalInfo != null)
					EnsureEvalTypesSupportScalarComparison(previousEvalInfo, currentEvalInfo);
			}
		}

		/// <summary>
		/// Same order of checks as for equality, but the last test is SupportsScalarComparisonWith
		/// on the left type.
		/// </summary>
		public void EnsureEvalTypesSupportScalarComparison(EvalInfo leftInfo, EvalInfo rightInfo)
		{
			if (leftInfo.ResultDataType.IsTable || rightInfo.ResultDataType.IsTable)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedScalerComparison(leftInfo.ResultDataType.FullName, rightInfo.ResultDataType.FullName));
			}
			if (leftInfo.ResultDataType.IsCollection || rightInfo.ResultDataType.IsCollection)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedCollectionComparisonOperation());
			}
			if (leftInfo.ResultDataType.SupportsScalarComparisonWith(rightInfo.ResultDataType) == false)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedScalerComparison(leftInfo.ResultDataType.FullName, rightInfo.ResultDataType.FullName));
			}
		}

		/// <summary>
		/// Compatibility is asked of the target type with the source type as argument. The message
		/// lists the source type first, then the target.
		/// </summary>
		public void EnsureEvalTypesForSetValue(EvalInfo targetEvalInfo, EvalInfo sourceEvalInfo)
		{
			if (targetEvalInfo.ResultDataType.SupportsAssignmentFrom(sourceEvalInfo.ResultDataType) == false)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.TargetTypeDoesNotSupportAssignmentFromSourceType(sourceEvalInfo.ResultDataType.FullName, targetEvalInfo.ResultDataType.FullName));
			}
		}

		/// <summary>
		/// The rule set eval is first turned into an element reference, so the action receives a
		/// reference to the rule set rather than its value. The action itself has the Null result
		/// type.
		/// </summary>
		public ExecuteRuleSetEvalInfo BuildEvalToExecuteRuleSet(EvalInfo targetRuleSetEvalInfo)
		{
			var evalInfo = NewInfo<ExecuteRuleSetEvalInfo>();

			evalInfo.FunctionId = FunctionIds.ExecuteRuleSetEvalFunction;
			evalInfo.FunctionSyntax = "ExecuteRuleSet";
			evalInfo.TargetRuleSetEvalInfo = BuildEvalToElement(targetRuleSetEvalInfo);
			evalInfo.ResultDataType = DataTypes.Null;
			return evalInfo;
		}

		/// <summary>
		/// Builds a call to an external method. An instance eval whose type is a container is
		/// recorded as the pre-refresh context; a null or non-container instance leaves it null.
		/// Arguments are built in the caller's schema context, and each is checked for
		/// assignability to its parameter type. Evals that refresh values after the call are
		/// appended last.
		/// </summary>
		public ExternalMethodEvalInfo BuildEvalToExternalMethodCall(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, EvalInfo instanceContainerEval, ExternalMethodInfo methodInfo, ArgumentListNode arguments)
		{
			ContainerInfo preRefreshContext = null;
			if (instanceContainerEval != null && instanceContainerEval.ResultDataType.IsContainer)
			{
				preRefreshContext = (ContainerInfo)instanceContainerEval.ResultDataType;
			}
			ExternalMethodEvalInfo evalInfo = NewInfo<ExternalMethodEvalInfo>();
			evalInfo.FunctionId = FunctionIds.MethodExpressionEvalFunction;
			evalInfo.FunctionSyntax = "Method";
			evalInfo.MethodContainerEval = instanceContainerEval;
			evalInfo.ExternalMethodInfo = methodInfo;
			int index = 0;
			var parameterArray = methodInfo.Parameters.ToArray();
			foreach (ExpressionNode argument in arguments)
			{
				// Arguments are paired with parameters by position: the n-th argument is checked
				// against the n-th declared parameter.
				var parameterInfo = parameterArray[index];
				var expectedArgumentInfo = BuildEvalInfo(taskFrame, schemaContext, argument);
				ExecuteMethodActionInfo.EnsureTypeCompatabilityForAssignment(parameterInfo.ParameterType, expectedArgumentInfo.ResultDataType, expectedArgumentInfo.ExpressionSyntax);
				evalInfo.Arguments.Add(expectedArgumentInfo);
				index++;
			}
			evalInfo.ResultDataType = methodInfo.ReturnType;
			FunctionInfo.AppendRefreshValueEvalsToExternalMethodEval(this, taskFrame, methodInfo, preRefreshContext, evalInfo.ValueRefreshEvalInfos.Add);
			return evalInfo;
		}

		/// <summary>
		/// Builds a call to a user-defined function. The calling context decides what the call is
		/// bound to. A field source sets ContextCalcField, a logic source sets ContextRule, and any
		/// other context sets neither.
		/// </summary>
		public EvalInfo BuildEvalToInvokeUdfFunction(BuildTaskFrame taskFrame, UdfInfo udfInfo, EvalSchemaContext sourceSchemaContext, FunctionNode funcNode )
		{
			var evalInfo = NewInfo<UdfFunctionEvalInfo>();
			evalInfo.FunctionSyntax = "InvokeUdf";
			evalInfo.FunctionId = FunctionIds.InvokeUdfFunction;
			evalInfo.Udf = udfInfo;

			// Determine the execution context of this udf
			var callingContext = sourceSchemaContext.CallingContext;
			if (callingContext is SourceCallingContext)
			{
				var sourceContext = (SourceCallingContext)callingContext;
				if (sourceContext.ValueInfo is FieldInfo)
				{
					evalInfo.ContextCalcField = (FieldInfo)sourceContext.ValueInfo;
				}
				else if (sourceContext.ValueInfo is LogicInfo)
				{
					evalInfo.ContextRule = (LogicInfo)sourceContext.ValueInfo;
				}

			}

			// Arguments are built in the caller's schema context in source order. A UDF without a
			// return value gets the Null result type.
			if (funcNode.Arguments.Count > 0)
			{
				foreach (var argExpression in funcNode.Arguments)
				{
					evalInfo.Arguments.Add(BuildEvalInfo(taskFrame, sourceSchemaContext, argExpression));
				}
			}

			if (udfInfo.HasReturnValue)
			{
				evalInfo.ResultDataType = udfInfo.ReturnType;
			}
			else
			{
				evalInfo.ResultDataType = DataTypes.Null;
			}

			// Refresh evals are based on the container that the active context expects to be
			// current.
			FunctionInfo.AppendRefreshValueEvalsToExternalMethodEval(this, taskFrame, udfInfo, sourceSchemaContext.ActiveContext.ExpectedCurrentContainerInfo, evalInfo.ValueRefreshEvalInfos.Add);

			return evalInfo;
		}

		/// <summary>
		/// Adds one member to the target collection and places it on the stack under
		/// newMemberContextStackKey for nested actions. A source eval, when given, becomes the new
		/// member's source. With null there is no source, and the member is filled through
		/// NewMemberActions, as BuildEvalToCopyCollection does.
		/// </summary>
		public AddCollectionMemberEvalInfo BuildEvalToAddCollectionMemberAction(CheckedEvalToCollection checkedTargetCollectionEvalInfo, EvalInfo sourceContainerEvalInfo, string newMemberContextStackKey, CopyMode copyContainerMode)
		{
			var targetCollectionEvalInfo = checkedTargetCollectionEvalInfo.InnerEvalInfo;

			var fieldSetInfo = targetCollectionEvalInfo.ResultDataType.ToCollectionInfo();
			AddCollectionMemberEvalInfo evalInfo = NewInfo<AddCollectionMemberEvalInfo>();
			evalInfo.FunctionId = FunctionIds.AddCollectionMemberEvalFunction;
			evalInfo.FunctionSyntax = "AddCollectionMember";
			evalInfo.TargetCollectionEvalInfo = targetCollectionEvalInfo;
			evalInfo.NewMemberStackKey = newMemberContextStackKey;
			evalInfo.ExistingContainerLookupKey = "ExistingContainerLookupKey";
			evalInfo.CopyContainerMode = copyContainerMode;
			if (sourceContainerEvalInfo != null)
			{
				evalInfo.NewMemberSource = sourceContainerEvalInfo;
			}
			return evalInfo;
		}

		/// <summary>
		/// Walks the source collection, exposing the collection and each member on the stack under
		/// the two keys. A filter, when given, is built by the delegate in a schema context nested
		/// for collection members, so names inside it resolve against a member. The eval itself has
		/// the Null result type.
		/// </summary>
		public ReadCollectionEvalInfo BuildEvalToReadCollection(BuildTaskFrame taskFrame, EvalSchemaContext outerSchemaContext, CheckedEvalToCollection checkedSourceCollectionEval, Func<BuildEngine, BuildTaskFrame, EvalSchemaContext, EvalInfo> buildMemberFilterDelegate, string collectionContextStackKey, string memberContextStackKey)
		{
			ReadCollectionEvalInfo evalInfo = NewInfo<ReadCollectionEvalInfo>();
			evalInfo.FunctionId = FunctionIds.ReadCollectionEvalFunction;
			evalInfo.FunctionSyntax = "ReadCollection";
			evalInfo.SourceCollectionStackKey = collectionContextStackKey;
			evalInfo.SourceMemberStackKey = memberContextStackKey;
			evalInfo.SourceCollectionEval = checkedSourceCollectionEval.InnerEvalInfo;
			evalInfo.ExistingContainerLookupKey = "ExistingContainerLookupKey";
			if (buildMemberFilterDelegate != null)
			{
				var nestedSchemaContext = outerSchemaContext.BeginInnerCollectionMemberContext(checkedSourceCollectionEval);
				evalInfo.MemberFilter = buildMemberFilterDelegate(this, taskFrame, nestedSchemaContext);
			}
			evalInfo.ResultDataType = DataTypes.Null;
			return evalInfo;
		}

		/// <summary>
		/// Builds the tree for copying one collection into another. UpdateCollection on the target
		/// (stack key TargetCollection) has ReadCollection on the source (keys SourceCollection and
		/// SourceMember) as its first action, and that read's per-member action adds a member to
		/// the target. The key strings must match across these builders, because each nested eval
		/// reads values stored by an outer one.
		/// </summary>
		public EvalInfo BuildEvalToCopyCollection(BuildTaskFrame taskFrame, EvalSchemaContext outerSchemaContext, CheckedEvalToComplexOrEntityCollection checkedSourceCollectionEvalInfo, CheckedEvalToComplexOrEntityCollection checkedTargetCollectionEvalInfo, CopyMode copyMembersMode, bool clearTargetCollection, Func<BuildEngine, BuildTaskFrame, EvalSchemaContext, EvalInfo> buildMemberFilter, Stack<ContainerInfo> sourceInfoStack)
		{
			var sourceCollectionEvalInfo = checkedSourceCollectionEvalInfo.InnerEvalInfo;
			var targetCollectionEvalInfo = checkedTargetCollectionEvalInfo.InnerEvalInfo;

			UpdateCollectionEvalInfo updateCollectionActionInfo = BuildEvalToUpdateCollectionAction(checkedTargetCollectionEvalInfo, clearTargetCollection, "TargetCollection");
			ReadCollectionEvalInfo queryAction = BuildEvalToReadCollection(taskFrame, outerSchemaContext, checkedSourceCollectionEvalInfo, buildMemberFilter, "SourceCollection", "SourceMember");

			// First Action of Update Collection
			updateCollectionActionInfo.Actions.Add(queryAction);

			CollectionInfo sourceFieldSetInfo = sourceCollectionEvalInfo.ResultDataType.ToCollectionInfo();
			CollectionInfo destinationFieldSetInfo = targetCollectionEvalInfo.ResultDataType.ToCollectionInfo();

			DataTypeInfo sourceMemberInfo = sourceFieldSetInfo.MemberDataType;
			DataTypeInfo destMemberInfo = destinationFieldSetInfo.MemberDataType;

			var stackValueEvalInfo = BuildEvalToStackValue("TargetCollection", destinationFieldSetInfo);

			// Members are added by reference only when the mode is ByReference, both collections
			// share the same member data type and neither is a complex collection. Example: two
			// collections of the same entity type under ByReference add each source member itself.
			// A complex collection or differing member types fall to the copy branch.
			if (copyMembersMode == CopyMode.ByReference && sourceMemberInfo == destMemberInfo && !destinationFieldSetInfo.IsComplexCollection && !sourceFieldSetInfo.IsComplexCollection)
			{
				var sourceMemberContext = BuildEvalToStackValue("SourceMember", sourceMemberInfo);

				var addCollectioneActionInfo = BuildEvalToAddCollectionMemberAction(
					new CheckedEvalToCollection(stackValueEvalInfo),
					sourceMemberContext,
					"NewMember",
					copyMembersMode);
				queryAction.PerMemberActions.Add(addCollectioneActionInfo);
			}
			else
			{

				// Otherwise each source member gets a new target member on the stack under
				// NewMember. A container copy from SourceMember into NewMember fills it, with the
				// same copy mode and source stack passed down.
				AddCollectionMemberEvalInfo addMemberAction = BuildEvalToAddCollectionMemberAction(
					new CheckedEvalToCollection(stackValueEvalInfo),
					null,
					"NewMember",
					copyMembersMode);
				var containerValueEvalInfo = BuildEvalToStackValue("SourceMember", sourceMemberInfo);
				// Second Action of AddCollectionMember
				addMemberAction.NewMemberActions.Add(
					BuildEvalToCopyContainer(
						taskFrame,
						new CheckedEvalToContainer(containerValueEvalInfo),
						new CheckedEvalToContainer(BuildEvalToStackValue("NewMember", destMemberInfo)),
						copyMembersMode,
						sourceInfoStack));

				queryAction.PerMemberActions.Add(addMemberAction);
			}
			// The outer update action is returned; the read and add actions hang beneath it.
			return updateCollectionActionInfo;
		}

		/// <summary>
		/// Builds the action that updates the target collection, placed on the stack under the
		/// given key and emptied first when clearTargetCollection is true. Actions are added to it
		/// by the caller.
		/// </summary>
		public UpdateCollectionEvalInfo BuildEvalToUpdateCollectionAction(CheckedEvalToCollection checkedTargetCollectionEvalInfo, bool clearTargetCollection, string collectionContextStackKey)
		{
			var targetCollectionEvalInfo = checkedTargetCollectionEvalInfo.InnerEvalInfo;

			UpdateCollectionEvalInfo evalInfo = NewInfo<UpdateCollectionEvalInfo>();
			evalInfo.FunctionId = FunctionIds.UpdateCollectionEvalFunction;
			evalInfo.FunctionSyntax = "UpdateCollection";
			evalInfo.TargetCollectionEval = targetCollectionEvalInfo;
			evalInfo.ClearTargetCollection = clearTargetCollection;
			evalInfo.ResultDataType = DataTypes.Null;
			evalInfo.TargetCollectionStackKey = collectionContextStackKey;
			return evalInfo;
		}

		/// <summary>
		/// Wraps the container eval as the single argument of GetContainerElementReference, typed
		/// as an element reference.
		/// </summary>
		public EvalInfo BuildEvalToGetContainerElement(CheckedEvalToContainer checkedEvalToContainer)
		{
			EvalInfo targetInfo = checkedEvalToContainer.InnerEvalInfo;
			FunctionEvalInfo functionEvalInfo = NewInfo<FunctionEvalInfo>();
			functionEvalInfo.Arguments.Add(targetInfo);
			functionEvalInfo.FunctionId = FunctionIds.GetContainerElementReference;
			functionEvalInfo.FunctionSyntax = FunctionIds.GetFunctionName(functionEvalInfo.FunctionId);
			functionEvalInfo.ResultDataType = DataTypes.ElementReference;
			return functionEvalInfo;
		}

		/// <summary>
		/// Delegates to the CreateContainerEvalInfo factory for a container that belongs to the
		/// given field.
		/// </summary>
		public CreateContainerEvalInfo BuildEvalToCreateContainerForField(FieldInfo field, EvalInfo initialStateEval)
		{
			return CreateContainerEvalInfo.Factory.CreateForContainerField(this, field, initialStateEval);
		}

		/// <summary>
		/// Delegates to the same factory for a bare container type, passing the new-container flag
		/// through.
		/// </summary>
		public CreateContainerEvalInfo BuildEvalToCreateContainer(ContainerInfo containerInfo, EvalInfo initialStateEval, bool flagAsNewContainerOnDependencyScope)
		{
			return CreateContainerEvalInfo.Factory.Create(this, containerInfo, initialStateEval, flagAsNewContainerOnDependencyScope);
		}

		/// <summary>
		/// Wrapping the target in a using-stack-value eval places it on the stack under the key for
		/// the actions attached to it.
		/// </summary>
		public UsingStackValueEvalInfo BuildEvalToUpdateContainerAction(CheckedEvalToContainer checkedTargetContainer, string targetContainerStackKey)
		{
			var targetContainerEvalInfo = checkedTargetContainer.InnerEvalInfo;
			return UsingStackValueEvalInfo.BuildEvalToUsingStackValueEval(this, targetContainerStackKey, targetContainerEvalInfo);
		}

		/// <summary>
		/// Reads the object produced by the eval and stores it under contextStackKey, with the Null
		/// result type. Callers hang actions on it, as BuildEvalToCopyContainer does with
		/// NotNullActions.
		/// </summary>
		public ReadObjectEvalInfo BuildEvalToReadObjectAction(EvalInfo objectEval, string contextStackKey)
		{
			var evalInfo = NewInfo<ReadObjectEvalInfo>();
			evalInfo.FunctionId = FunctionIds.ReadObjectFunction;
			evalInfo.FunctionSyntax = "ReadObject";
			evalInfo.SourceObjectEval = objectEval;
			evalInfo.ResultDataType = DataTypes.Null;
			evalInfo.ContextStackKey = contextStackKey;
			return evalInfo;
		}

		/// <summary>
		/// Finds the first name resolvable from the target container that is a field able to take a
		/// state value: not calculated, not a system field and not read-only. A later candidate
		/// with the same name is considered only when earlier ones fail these tests.
		/// </summary>
		private bool TryGetAssignableLocalTargetFieldByName(BuildTaskFrame taskFrame, ContainerInfo targetContainerInfo, string targetFieldName, out EvalInfo relativeEvalToTarget, out FieldInfo targetFieldInfo)
		{
			InfoHashSet checkList = new InfoHashSet();
			foreach (ResolvableNamePath nameResolvable in targetContainerInfo.GetResolvableNames(checkList, true, targetFieldName).Where(item => item.Info is FieldInfo))
			{
				targetFieldInfo = (FieldInfo)nameResolvable.Info;
				if (targetFieldInfo.IsCalculatedField == false && targetFieldInfo.IsSystemField == false && targetFieldInfo.StateValueIsReadOnly == false)
				{
					relativeEvalToTarget = nameResolvable.GetEvalInfo(this, taskFrame);
					return true;
				}
			}
			relativeEvalToTarget = null;
			targetFieldInfo = null;
			return false;
		}

		/// <summary>
		/// Builds a field-by-field copy from one container into another. The source is read under
		/// SourceContainer and, through NotNullActions, the target is held under TargetContainer
		/// while the copy actions run. Source fields are matched to assignable target fields by
		/// name. Primitive pairs are set directly, collection pairs become collection copies, and
		/// container pairs are recursed into, assigned or deep copied according to their types and
		/// the mode. Pairs of different kinds get no action.
		/// </summary>
		public EvalInfo BuildEvalToCopyContainer(BuildTaskFrame taskFrame, CheckedEvalToContainer checkedSourceContainerEvalInfo, CheckedEvalToContainer checkedTargetContainerEvalInfo, CopyMode copyMode, Stack<ContainerInfo> sourceInfoStack)
		{
			var sourceContainerEvalInfo = checkedSourceContainerEvalInfo.InnerEvalInfo;
			var targetContainerEvalInfo = checkedTargetContainerEvalInfo.InnerEvalInfo;

			ContainerInfo sourceContainerInfo = sourceContainerEvalInfo.ResultDataType.ToContainerInfo("Source container does not resolve to a container");
			ContainerInfo targetContainerInfo = targetContainerEvalInfo.ResultDataType.ToContainerInfo("Target container does not resolve to a container");

			// Deep copies refuse to enter a container type that is already being copied further
			// up. Example: a Person with a Spouse field of type Person reaches Person again while
			// it is on the stack and raises DeepCopyCircularReference. Other modes do not check
			// here.
			if (sourceInfoStack.Contains(sourceContainerInfo) && copyMode == CopyMode.DeepCopy)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.DeepCopyCircularReference(sourceContainerInfo.Name));
			}
			// Pushed here and popped at the end, so the stack holds the chain of container types
			// currently being copied.
			sourceInfoStack.Push(sourceContainerInfo);

			// The key strings SourceContainer and TargetContainer must match the keys used by
			// BuildEvalToValueOnStackContainer calls below, which read the two objects back off
			// the stack.
			ReadObjectEvalInfo readEval = BuildEvalToReadObjectAction(sourceContainerEvalInfo, "SourceContainer");
			UsingStackValueEvalInfo updateEval = BuildEvalToUpdateContainerAction(new CheckedEvalToContainer(targetContainerEvalInfo), "TargetContainer");
			readEval.NotNullActions.Add(updateEval);

			// Only non-system source fields are copied.
			foreach (FieldInfo sourceFieldInfo in sourceContainerInfo.Values.NonSystemFields)
			{
				EvalInfo relativeEvalToTarget;
				FieldInfo targetFieldInfo;

				// Only copy to state fields.
				if (TryGetAssignableLocalTargetFieldByName(taskFrame, targetContainerInfo, sourceFieldInfo.Name, out relativeEvalToTarget, out targetFieldInfo))
				{
					// Primitive fields are copied value to value. Both sides are read from the
					// stack containers rather than from the outer evals.
					if (targetFieldInfo.DataType.IsPrimitive && sourceFieldInfo.DataType.IsPrimitive)
					{
						EvalInfo sourcePrimitiveFieldEval = BuildEvalToValueOnStackContainer("SourceContainer", sourceContainerInfo, sourceFieldInfo);
						EvalInfo targetPrimitiveFieldEval = BuildEvalToValueOnStackContainer("TargetContainer", targetContainerInfo, targetFieldInfo);

						updateEval.Actions.Add(BuildEvalForSetValue(targetPrimitiveFieldEval, sourcePrimitiveFieldEval));
					}
					else if (targetFieldInfo.DataType.IsCollection && sourceFieldInfo.DataType.IsCollection)
					{
						EvalInfo sourceCollectionEvalInfo = BuildEvalToValueOnStackContainer("SourceContainer", sourceContainerInfo, sourceFieldInfo);
						EvalInfo targetCollectionEvalInfo = BuildEvalToValueOnStackContainer("TargetContainer", targetContainerInfo, targetFieldInfo);

						CollectionInfo sourceCollectionInfo = sourceFieldInfo.DataType.ToCollectionInfo();
						CollectionInfo targetCollectionInfo = targetFieldInfo.DataType.ToCollectionInfo();

						// Collections are copied only when both member types are containers; other
						// collection pairs get no action from this branch.
						if (sourceCollectionInfo.MemberDataType.IsContainer && targetCollectionInfo.MemberDataType.IsContainer)
						{
							CopyMode copyCollectionMode = copyMode;
							// The two WhenMismatched modes become a concrete mode for each
							// collection pair: ByReference by default, or ShallowCopy when either
							// collection is complex or the member types differ. Example: two
							// collections of the same non-complex entity type under
							// DeepCopyWhenMismatchedMemberTypes are copied ByReference. Any other
							// mode passes through unchanged.
							switch (copyMode)
							{
								case CopyMode.ShallowCopyWhenMismatchedMemberTypes:
								case CopyMode.DeepCopyWhenMismatchedMemberTypes:
								{
									copyCollectionMode = CopyMode.ByReference;
									if (targetCollectionInfo.IsComplexCollection || sourceCollectionInfo.IsComplexCollection)
									{
										copyCollectionMode = CopyMode.ShallowCopy;
									}
									else if (sourceCollectionInfo.MemberDataType != targetCollectionInfo.MemberDataType)
									{
										copyCollectionMode = CopyMode.ShallowCopy;
									}
									break;
								}
							}

							// Nested collection copies clear the target first and use no filter.
							// The schema context is a fresh one for the source container.
							EvalInfo copyCollectionEvalInfo = BuildEvalToCopyCollection(
								taskFrame,
								EvalSchemaContext.New(sourceContainerInfo),
								new CheckedEvalToComplexOrEntityCollection(sourceCollectionEvalInfo),
								new CheckedEvalToComplexOrEntityCollection(targetCollectionEvalInfo),
								copyCollectionMode,
								true,
								null,
								sourceInfoStack);

							updateEval.Actions.Add(copyCollectionEvalInfo);
						}
					}
					else if (targetFieldInfo.DataType.IsContainer && sourceFieldInfo.DataType.IsContainer)
					{
						ContainerInfo sourceFieldContainerInfo = sourceFieldInfo.DataType.ToContainerInfo();
						ContainerInfo targetFieldContainerInfo = targetFieldInfo.DataType.ToContainerInfo();
						// Complex containers, or differing container types, are copied field by
						// field by recursing into this method. The target is read through a
						// get-or-create eval on the target field, so an absent target container is
						// created before copying.
						if (sourceFieldContainerInfo.IsComplex || targetFieldContainerInfo.IsComplex || sourceFieldContainerInfo != targetFieldContainerInfo)
						{
							EvalInfo sourceCollectionEvalInfo = BuildEvalToValueOnStackContainer("SourceContainer", sourceFieldContainerInfo, sourceFieldInfo);
							EvalInfo targetCollectionEvalInfo = BuildEvalToValueOnStackContainer("TargetContainer", targetFieldContainerInfo, BuildEvalToGetOrCreateContainer(targetFieldInfo));

							updateEval.Actions.Add(
								 BuildEvalToCopyContainer(taskFrame,
								 new CheckedEvalToContainer(sourceCollectionEvalInfo),
								 new CheckedEvalToContainer(targetCollectionEvalInfo),
								 copyMode,
								 sourceInfoStack));
						}
						else if (copyMode == CopyMode.DeepCopy)
						{
							// Build GetCollection on the source and do in the same way as a normal collection..
							EvalInfo sourceCollectionEvalInfo = BuildEvalToValueOnStackContainer("SourceContainer", sourceFieldContainerInfo, sourceFieldInfo);
							// For a deep copy of the same simple container type, the nested copy
							// is built first. It is then handed to DeepCopyContainerEvalInfo
							// together with the source, the target stack value and the target
							// field.
							var valueEvalInfo = BuildEvalToStackValue("TargetContainer", targetFieldContainerInfo);
							var targetCollectionEvalInfo = BuildEvalToContextValueEvalInfo(valueEvalInfo, BuildEvalToGetOrCreateContainer(targetFieldInfo));

							EvalInfo withinCopyContainerActionInfo = BuildEvalToCopyContainer(taskFrame,
								 new CheckedEvalToContainer(sourceCollectionEvalInfo),
								 new CheckedEvalToContainer(targetCollectionEvalInfo),
								 copyMode,
								 sourceInfoStack);

							// Shortcut to copy container value to target instead if field target entity knows that it is a complex entity.. likely more optimized
							EvalInfo deepCopyEntityEval = DeepCopyContainerEvalInfo.BuildEvalToDeepCopyContainer(this,
								sourceCollectionEvalInfo, valueEvalInfo, targetFieldInfo, withinCopyContainerActionInfo, "TargetContainer");

							updateEval.Actions.Add(deepCopyEntityEval);
						}
						else
						{
							// Same simple container type without DeepCopy: the target field is set
							// to the source field's container, with the assignment check on.
							EvalInfo sourceCollectionEvalInfo = BuildEvalToValueOnStackContainer("SourceContainer", sourceFieldContainerInfo, sourceFieldInfo);
							EvalInfo targetCollectionEvalInfo = BuildEvalToValueOnStackContainer("TargetContainer", targetFieldContainerInfo, targetFieldInfo); 

							updateEval.Actions.Add(
								 BuildEvalForSetValue(targetCollectionEvalInfo, sourceCollectionEvalInfo, true));
						}
					}
				}
			}

			// This pop matches the push above, leaving the stack as the caller passed it.
			sourceInfoStack.Pop();
			// The read of the source is the root of the returned tree; every copy action sits
			// under it.
			return readEval;
		}

		/// <summary>
		/// Builds a path that reads a field from the object stored on the stack under stackKey,
		/// typed as the given container.
		/// </summary>
		private EvalInfo BuildEvalToValueOnStackContainer(string stackKey, ContainerInfo sourceContainerInfo, FieldInfo sourceFieldInfo)
		{
			StackValueEvalInfo sourceContainerStackValueEvalInfo = BuildEvalToStackValue(stackKey, sourceContainerInfo);
			ValueEvalInfo sourceFieldValueEvalInfo = BuildEvalToValueInfo(sourceFieldInfo);
			return BuildEvalToContextValueEvalInfo(sourceContainerStackValueEvalInfo, sourceFieldValueEvalInfo);
		}

		/// <summary>
		/// Same as the field overload, but chains an already built eval, such as a get-or-create
		/// eval, onto the stack value.
		/// </summary>
		private EvalInfo BuildEvalToValueOnStackContainer(string stackKey, ContainerInfo stackContainerInfo, EvalInfo evalFromStackContainer)
		{
			StackValueEvalInfo sourceContainerStackValueEvalInfo = BuildEvalToStackValue(stackKey, stackContainerInfo);
			return BuildEvalToContextValueEvalInfo(sourceContainerStackValueEvalInfo, evalFromStackContainer);
		}

		/// <summary>
		/// Reads whatever an enclosing eval stored under objectKey. The result type is the one the
		/// caller passes.
		/// </summary>
		public StackValueEvalInfo BuildEvalToStackValue(string objectKey, DataTypeInfo objectDataType)
		{
			StackValueEvalInfo evalInfo = NewInfo<StackValueEvalInfo>();
			evalInfo.FunctionId = FunctionIds.GetStackValueFunction;
			evalInfo.FunctionSyntax = "_GetStackValue";
			evalInfo.ValueKey = objectKey;
			evalInfo.ResultDataType = objectDataType;
			return evalInfo;
		}

		/// <summary>
		/// Dispatches on the concrete data info type to the matching data-container builder. Value
		/// lists, tables, SQL queries, XPath queries and XML documents are handled; any other
		/// DataInfo gives false with a null out value.
		/// </summary>
		public bool TryBuildEvalToDataInfo(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, DataInfo dataInfo, out DataContainerEvalInfo evalToDataContainer )
		{
			if (dataInfo is ValueListInfo)
			{
				evalToDataContainer = BuildEvalToGetValueListDataContainer(taskFrame, schemaContext, (ValueListInfo)dataInfo);
				return true;
			}
			else if (dataInfo is TableInfo)
			{
				evalToDataContainer = BuildEvalToGetTableDataContainer(taskFrame, schemaContext, (TableInfo)dataInfo);
				return true;
			}
			else if (dataInfo is SqlQueryInfo)
			{
				evalToDataContainer = BuildEvalToGetSqlQueryDataContainer(taskFrame, schemaContext, (SqlQueryInfo)dataInfo);
				return true;
			}
			else if (dataInfo is XPathQueryInfo)
			{
				evalToDataContainer = BuildEvalToGetXPathQueryDataContainer(taskFrame, schemaContext, (XPathQueryInfo)dataInfo);
				return true;
			}
			else if (dataInfo is XmlDocumentInfo)
			{
				evalToDataContainer = BuildEvalToGetXmlDocumentDataContainer(taskFrame, schemaContext, (XmlDocumentInfo)dataInfo);
				return true;
			}
			else
			{
				evalToDataContainer = null;
				return false;
			}
		}

		/// <summary>
		/// Resolves an expression to a table. A table result is returned as it is, and a value list
		/// is rejected outright. With runtime name resolution, a primitive result, such as a string
		/// holding a table name, becomes a lookup by name at run time. Everything else fails with
		/// UnableToResolveExpressionToATable.
		/// </summary>
		public EvalInfo BuildEvalToTable(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode tableExpressionNode, bool allowRuntimeNameResolution)
		{
			var possibleDataElementEval = BuildEvalInfo(taskFrame, schemaContext, tableExpressionNode);
			if (possibleDataElementEval.ResultDataType.IsTable)
			{
				return possibleDataElementEval;
			}
			if (possibleDataElementEval.ResultDataType.IsValueList)
			{
				throw new BuildException( AuthoringErrorMessages.Factory.UnableToResolveExpressionToATable(tableExpressionNode.ToString()));
			}
			if (allowRuntimeNameResolution)
			{
				if (possibleDataElementEval.ResultDataType.IsPrimitive)
				{
					return BuildEvalToGetTableDataContainerByRuntimeNameResolution(taskFrame, schemaContext, possibleDataElementEval);
				}
			}
			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToATable(tableExpressionNode.ToString()));
		}

		/// <summary>
		/// Will return an EvalInfo with a ValueList result context.   Ensures that the DataElement passes thru the IPassThruParameterHandler
		/// Will fail if a DataElement/ValueList is not resolvable
		/// </summary>
		/// <param name="taskFrame"></param>
		/// <param name="schemaContext"></param>
		/// <param name="valueListExpressionNode"></param>
		/// <param name="useFieldsAssociatedListIfField"></param>
		/// <param name="allowRuntimeNameResolution"></param>
		/// <param name="passThruParameterList"></param>
		/// <returns></returns>
		public EvalInfo BuildEvalToValueList(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode valueListExpressionNode, bool useFieldsAssociatedListIfField, bool allowRuntimeNameResolution, List<NamedEvalValuePairInfo> passThruParameterList = null)
		{
			// Tried in order: a direct value list, then a field's associated list when allowed,
			// then runtime name resolution of whatever the expression produced. Unlike tables,
			// runtime resolution here accepts any result type, not only primitives.
			var possibleValueListEval = BuildEvalInfo(taskFrame, schemaContext, valueListExpressionNode);
			if (possibleValueListEval.ResultDataType.IsValueList)
			{
				// Pass-through parameters are checked and attached on the direct and runtime
				// paths. The field branch instead uses the parameters configured on the field's
				// association, not the list passed in.
				CheckForPassThruParameters(possibleValueListEval, passThruParameterList);
				return possibleValueListEval;
			}
			if (useFieldsAssociatedListIfField)
			{
				if (possibleValueListEval.ResultContext.IsFieldInfo)
				{
					var fieldInfo = possibleValueListEval.ResultContext.ToFieldInfo();
					if (fieldInfo.HasAssociatedValueList == false)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.FieldDoesNotHaveAssociatedValueList(valueListExpressionNode.ToString()));
					}
					return BuildEvalToFieldValueList(taskFrame, fieldInfo);
				}
			}
			if (allowRuntimeNameResolution)
			{
				possibleValueListEval = BuildEvalToGetValueListDataContainerByRuntimeNameResolution(taskFrame, schemaContext, possibleValueListEval, null);
				CheckForPassThruParameters(possibleValueListEval, passThruParameterList);
				return possibleValueListEval;
			}
			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToValueListOrFieldWithAValueList(valueListExpressionNode.ToString()));
		}

		/// <summary>
		/// Attaches pass-through parameters to a data-container eval and checks them against SQL
		/// query value lists. A null list skips all checks, and an empty list only checks that a
		/// SQL query value list expects none. A non-empty list needs a DataContainerEvalInfo: its
		/// pairs are added, their count must equal what the query expects, and unnamed pairs take
		/// the parameter name at their ordinal.
		/// </summary>
		private static void CheckForPassThruParameters(EvalInfo dataEvalInfo, List<NamedEvalValuePairInfo> passThruParameterList)
		{
			if (passThruParameterList == null)
				return;

			if (passThruParameterList.Count == 0)
			{
				// Check to see if the value list expects them.. if so, throw an error, otherwise allow it to pass thru
				if (dataEvalInfo.ResultContext.IsSqlQueryValueListInfo)
				{
					var sqlQuery = dataEvalInfo.ResultContext.ToSqlQueryValueListInfo();
					if (sqlQuery.ExpectedPassThruParameterCount != 0)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.UnmatchedValueListPassThruParameterCounts(sqlQuery.Name, sqlQuery.Parameters.Count.ToString(), "0"));
					}
				}
			}
			else
			{
				if ((dataEvalInfo is DataContainerEvalInfo) == false)
				{
					throw new BuildException(AuthoringErrorMessages.Factory.TargetDataElementDoesNotAcceptPassThruParameters());
				}

				var dataContainerEval = (DataContainerEvalInfo)dataEvalInfo;
				foreach (var pair in passThruParameterList)
				{
					dataContainerEval.PassThroughParameters.Add(pair);
				}
				if (dataEvalInfo.ResultContext.IsSqlQueryValueListInfo)
				{
					var sqlQuery = dataEvalInfo.ResultContext.ToSqlQueryValueListInfo();
					if (sqlQuery.ExpectedPassThruParameterCount != passThruParameterList.Count)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.UnmatchedValueListPassThruParameterCounts(sqlQuery.Name, sqlQuery.Parameters.Count.ToString(), passThruParameterList.Count.ToString()));
					}
					// Example: for a query expecting two parameters, two unnamed pairs with
					// ordinals 0 and 1 are named after the query's first and second parameters.
					// Named pairs keep their names.
					foreach (var pair in dataContainerEval.PassThroughParameters)
					{
						if (String.IsNullOrWhiteSpace(pair.Name))
						{
							var queryParameter = sqlQuery.Parameters.ToArray()[pair.OrdinalIndex];
							if (queryParameter == null)
							{
								throw new BuildException(AuthoringErrorMessages.Factory.UnmatchedValueListPassThruParameterCounts(sqlQuery.Name, sqlQuery.Parameters.Count.ToString(), passThruParameterList.Count.ToString()));
							}
							pair.Name = queryParameter.QueryParameter.ParameterName;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds access to a field's associated value list in a schema context taken from the
		/// field. Pass-through parameters configured on the association are built from their source
		/// expressions in the field's context and checked like those given to BuildEvalToValueList.
		/// </summary>
		public DataContainerEvalInfo BuildEvalToFieldValueList(BuildTaskFrame taskFrame, FieldInfo fieldInfo)
		{
			if (fieldInfo.HasAssociatedValueList == false)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.FieldDoesNotHaveAssociatedValueList(fieldInfo.Name));
			}
			var valueListInfo = fieldInfo.AssociatedValueList;
			var evalInfo = BuildEvalToGetValueListDataContainer(taskFrame, EvalSchemaContext.NewFromSource(fieldInfo), valueListInfo.ValueList);
			if (valueListInfo.HasPassThroughParameters)
			{
				List<NamedEvalValuePairInfo> passThruParameterList = new List<NamedEvalValuePairInfo>();

				foreach (var passThruParameter in valueListInfo.PassThroughParameters)
				{
					var namedPair = NewInfo<NamedEvalValuePairInfo>();
					namedPair.Name = passThruParameter.ParameterName;
					namedPair.ValueEvalInfo = BuildEvalInfo(taskFrame, fieldInfo, passThruParameter.SourceExpression);
					passThruParameterList.Add(namedPair);
				}
				CheckForPassThruParameters(evalInfo, passThruParameterList);
			}
			return evalInfo;
		}

		/// <summary>
		/// Any result that is not an XML document fails with
		/// UnableToResolveExpressionToXmlDocument.
		/// </summary>
		public EvalInfo BuildEvalToXmlDocument(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode xmlDocumentExpressionNode)
		{
			var possibleXmlDocumentEval = BuildEvalInfo(taskFrame, schemaContext, xmlDocumentExpressionNode);
			if (possibleXmlDocumentEval.ResultDataType.IsXmlDocument)
			{
				return possibleXmlDocumentEval;
			}
			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToXmlDocument(xmlDocumentExpressionNode.ToString()));
		}

		/// <summary>
		/// Looks up a collection member from the given member evals and value evals, storing
		/// canCreateIfNotFound on the eval as CreateIfNotFound. The result context is the
		/// collection's member context, so later path steps resolve against a member.
		/// </summary>
		public EvalInfo BuildEvalToCollectionMemberByDictionary(CheckedEvalToCollection checkedCollectionArgEval, List<EvalInfo> memberEvals, List<EvalInfo> valueEvals, bool canCreateIfNotFound)
		{
			var collectionArgInfo = checkedCollectionArgEval.InnerEvalInfo;
			var evalInfo = NewInfo<DictionaryCollectionAccessorEvalInfo>();
			evalInfo.FunctionId = FunctionIds.DictionaryCollectionAccessorFunction;
			evalInfo.TargetCollectionEvalInfo = collectionArgInfo;
			evalInfo.MemberEvals.AddRange(memberEvals);
			evalInfo.ValueEvals.AddRange(valueEvals);
			evalInfo.CreateIfNotFound = canCreateIfNotFound;
			evalInfo.ResultContext = checkedCollectionArgEval.InnerEvalInfo.ResultContext.GetMemberContext();
			return evalInfo;
		}

		/// <summary>
		/// Arguments are positional: the collection, the index, then a literal false for the
		/// negative-index flag. The result context is the member context, as in the dictionary
		/// accessor.
		/// </summary>
		public EvalInfo BuildEvalToCollectionMemberByIndex(CheckedEvalToCollection checkedCollectionArgEval, EvalInfo indexArgEval)
		{
			var collectionArgInfo = checkedCollectionArgEval.InnerEvalInfo;
			var evalInfo = NewInfo<FunctionEvalInfo>();
			evalInfo.FunctionId = GetMemberByIndexFunctionBuilder.FunctionId;
			evalInfo.FunctionSyntax = "GetMemberByIndex";
			evalInfo.Arguments.Add(collectionArgInfo);
			evalInfo.Arguments.Add(indexArgEval);
			evalInfo.ResultContext = checkedCollectionArgEval.InnerEvalInfo.ResultContext.GetMemberContext();
			evalInfo.Arguments.Add(LiteralBooleanFunctionBuilder.BuildEvalToLiteralBooleanFalse(this)); // AllowNagativeIndex
			return evalInfo;
		}

		/// <summary>
		/// All context value evals are made by ContextFunctionBuilder; this is the shared entry
		/// point for chaining a step onto a context.
		/// </summary>
		public ContextValueEvalInfo BuildEvalToContextValueEvalInfo(EvalInfo contextEvalInfo, EvalInfo fieldEvalInfo)
		{
			return ContextFunctionBuilder.BuildEvalToContextValueEvalInfo(this, contextEvalInfo, fieldEvalInfo);
		}

		/// <summary>
		/// Convenience overload that first turns the value into a value eval.
		/// </summary>
		private EvalInfo BuildEvalToContextValueEvalInfo(EvalInfo contextEvalInfo, ValueInfo fieldInfo)
		{
			var valueEval = BuildEvalToValueInfo(fieldInfo);
			return BuildEvalToContextValueEvalInfo(contextEvalInfo, valueEval);
		}

		/// <summary>
		/// Delegates to the ContainerEvalInfo factory.
		/// </summary>
		public ContainerEvalInfo BuildEvalToCurrentContainer(ContainerInfo containerInfo)
		{
			return ContainerEvalInfo.Factory.Create(this, containerInfo);
		}

		/// <summary>
		/// Value, get-element and get-or-create evals all come from the ValueEvalInfo factory;
		/// these three methods only forward to it.
		/// </summary>
		public ValueEvalInfo BuildEvalToValueInfo(ValueInfo valueInfo)
		{
			return ValueEvalInfo.Factory.BuildEvalToValueInfo(this, valueInfo);
		}

		public ValueEvalInfo BuildEvalToGetElement(ValueInfo valueInfo)
		{
			return ValueEvalInfo.Factory.BuildEvalToGetElement(this, valueInfo);
		}

		public ValueEvalInfo BuildEvalToGetOrCreateContainer(ValueInfo valueInfo)
		{
			return ValueEvalInfo.Factory.BuildEvalToGetOrCreateContainer(this, valueInfo);
		}

		/// <summary>
		/// A value gets its final step replaced by a get-or-create eval. A result already typed as
		/// a container is returned unchanged, and anything else fails.
		/// </summary>
		public EvalInfo BuildEvalToGetOrCreateContainer(EvalInfo evalToValue)
		{
			if (evalToValue.ResultContext.IsValueInfo)
			{
				var valueInfo = evalToValue.ResultContext.ToValueInfo();
				return ReplaceTailValueEvalInfo(new CheckedEvalToValueInfo(evalToValue), BuildEvalToGetOrCreateContainer(valueInfo));
			}
			else if (evalToValue.ResultDataType is ContainerInfo)
			{
				return evalToValue;
			}
			throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unable to resolve expression to a container element"));
		}
		/// <summary>
		/// Asks the active context for an eval to itself as a metadata source.
		/// </summary>
		public EvalInfo BuildEvalToSchemaContext(EvalSchemaContext schemaContext)
		{
			return schemaContext.ActiveContext.BuildEvalToActiveContextAsMetaDataSource(this);
		}

		/// <summary>
		/// Stands in for an expression that failed to build. The eval carries the recorded error so
		/// that the rest of the build can go on.
		/// </summary>
		public EvalInfo BuildEvalToRaiseAuthoringError(BuildErrorInfo associatedBuildError)
		{
			return AuthoringErrorEvalInfo.Create(this, associatedBuildError);
		}

		/// <summary>
		/// Runs the builder delegate and turns a BuildException into a recorded error plus an
		/// error-raising eval. Other exception types are not caught.
		/// </summary>
		public EvalInfo BuildEvalInfoWithErrorCheck(BuildTaskFrame taskFrame, IBuildErrorOwner owner, string targetAspectName, Func<EvalInfo> buildEvalFunc)
		{
			try
			{
				return buildEvalFunc();
			}
			catch (BuildException exc)
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(owner, targetAspectName, exc);
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}
		}

		/// <summary>
		/// Blank text yields an empty string literal with no error, unlike
		/// BuildEvalInfoWithErrorCheck, which records PropertyIsBlank. A result that resolves to a
		/// value must also allow authored access from defOwner; otherwise the reason that value
		/// gives is recorded as the error.
		/// </summary>
		public EvalInfo BuildEvalInfoForAuthoredValueExpressionWithErrorCheck(BuildTaskFrame taskFrame, ValueInfo defOwner, string targetAspectName, EvalSchemaContext evalSchemaContext, string targetExpression)
		{
			if (String.IsNullOrWhiteSpace(targetExpression))
			{
				return LiteralStringFunctionBuilder.BuildEvalToEmptyLiteralString(this);
			}

			try
			{
				var evalInfo = BuildEvalInfo(taskFrame, evalSchemaContext, targetExpression);
				BuildErrorMessage errorIfCantAccess;
				if (evalInfo.ResultContext.IsValueInfo)
				{
					var valueInfo = evalInfo.ResultContext.ToValueInfo();
					if (valueInfo.SupportsAuthoredValueAccess(defOwner, out errorIfCantAccess) == false)
					{
						throw new BuildException(errorIfCantAccess);
					}
				}
				return evalInfo;
			}
			catch (BuildException exc)
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(defOwner, targetAspectName, exc);
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}
		}

		/// <summary>
		/// Returns a value holding the result of an authored expression. That is the partial value
		/// cached on the container for the same eval, or else a new partial calculated field. A
		/// failed expression still yields a partial value, built over the error-raising eval.
		/// </summary>
		public ValueInfo BuildPartialValueForAuthoredValueExpressionWithErrorCheck(BuildTaskFrame taskFrame, BuildEngine engine, ValueInfo defOwner, string targetAspectName, ContainerInfo parentContainer,EvalSchemaContext evalSchemaContext, string targetExpression)
		{
			var evalInfo = BuildEvalInfoForAuthoredValueExpressionWithErrorCheck(taskFrame, defOwner, targetAspectName, evalSchemaContext, targetExpression);
			ValueInfo cachedPartialValue;
			if (parentContainer.TryGetCachedPartialValue(evalInfo, out cachedPartialValue))
			{
				return cachedPartialValue;
			}
			return EnsurePartialValueForEvalInfo(taskFrame, engine, parentContainer, evalInfo, targetExpression);
		}

		/// <summary>
		/// Creates a hidden calculated field, named by the rule application's unique-name generator
		/// with prefix _p, that computes the eval just in time. Because it is a system field, it is
		/// never a starting point of the consumption walk. Because it is just in time, it is never
		/// placed in an execution ring.
		/// </summary>
		public ValueInfo EnsurePartialValueForEvalInfo(BuildTaskFrame currentTaskFrame, BuildEngine engine, ContainerInfo parentContainer, EvalInfo evalInfo, string calcSourceExpression)
		{
			ValueInfo cachedPartialValue;
			if (parentContainer.TryGetCachedPartialValue(evalInfo, out cachedPartialValue))
			{
				return cachedPartialValue;
			}

			// The cache is checked here too because this method is also called directly, so the
			// same eval on the same container maps to one partial field.
			var partialFieldInfo = RuleAppInfo.GetNextUniqueValueName("_p");
			var fieldInfo = FieldDefLoader.AppendNewFieldInfo(parentContainer, partialFieldInfo, evalInfo.ResultDataType);
			fieldInfo.CalculationSourceExpression = calcSourceExpression;
			fieldInfo.IsCalculatedField = true;
			fieldInfo.OnlyCalculateJustInTime = true;
			fieldInfo.CalculationEvalInfo = evalInfo;
			fieldInfo.ExecutionModel = ExecutionModel.Infinite;
			fieldInfo.SystemFieldType = SystemFieldType.PartialCalcField;
			fieldInfo.IsSystemField = true;
			// Built at once through BuildInfo, then registered in the container's cache under the
			// eval.
			engine.BuildInfo(currentTaskFrame, fieldInfo);
			parentContainer.AddCachedPartialValue(evalInfo, fieldInfo);
			return fieldInfo;
		}

		/// <summary>
		/// Builds a blank-checked eval and, if it lands on a context container, extends it to the
		/// container field that receives assignments.
		/// </summary>
		public EvalInfo BuildEvalInfoForAssignableValueWithErrorCheck(BuildTaskFrame taskFrame, IBuildErrorOwner owner, string targetAspectName, EvalSchemaContext schemaContext, string targetExpression)
		{
			var sourceValueEval = BuildEvalInfoWithErrorCheck(taskFrame, owner, targetAspectName, schemaContext, targetExpression);
			return CheckAppendEvalToChildContainerIfContextContainer(sourceValueEval);
		}
		/// <summary>
		/// if contextcontainer, we must add the actual ref container field for the info to be assigned to.
		/// </summary>
		/// <param name="sourceValueEval"></param>
		/// <returns></returns>
		private EvalInfo CheckAppendEvalToChildContainerIfContextContainer(EvalInfo sourceValueEval)
		{
			// Any result that is not a context container is returned unchanged.
			if (sourceValueEval.ResultDataType is ContextContainerInfo)
			{
				var contextInfo = (ContextContainerInfo)sourceValueEval.ResultDataType;
				return BuildEvalToContextValueEvalInfo(sourceValueEval, contextInfo.ContextChildContainerFieldInfo);
			}
			return sourceValueEval;
		}

		/// <summary>
		/// Blank or whitespace-only text is recorded as PropertyIsBlank instead of being parsed.
		/// </summary>
		public EvalInfo BuildEvalInfoWithErrorCheck(BuildTaskFrame taskFrame, IBuildErrorOwner owner, string targetAspectName, EvalSchemaContext schemaContext, string targetExpression)
		{
			if (String.IsNullOrWhiteSpace(targetExpression))
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(owner, targetAspectName, new BuildException(AuthoringErrorMessages.Factory.PropertyIsBlank(targetAspectName)));
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}

			try
			{
				return BuildEvalInfo(taskFrame, schemaContext, targetExpression);
			}
			catch (BuildException exc)
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(owner, targetAspectName, exc);
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}
		}

		/// <summary>
		/// Uses IsNullOrEmpty, so whitespace-only text is parsed. ParseExpression turns it into an
		/// empty string literal, which is not a collection, so
		/// UnableToResolveExpressionToACollection is recorded rather than PropertyIsBlank.
		/// </summary>
		public EvalInfo BuildEvalInfoToCollectionWithErrorCheck(BuildTaskFrame taskFrame, IBuildErrorOwner owner, string targetAspectName, EvalSchemaContext schemaContext, string targetExpression)
		{
			if (String.IsNullOrEmpty(targetExpression))
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(owner, targetAspectName, new BuildException(AuthoringErrorMessages.Factory.PropertyIsBlank(targetAspectName)));
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}

			try
			{
				var evalInfo = BuildEvalInfo(taskFrame, schemaContext, targetExpression);
				if (evalInfo.ResultDataType.IsCollection == false)
				{
					BuildErrorInfo associatedBuildError = RecordAuthoringError(owner, targetAspectName, new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToACollection(targetExpression)));
					return BuildEvalToRaiseAuthoringError(associatedBuildError);
				}
				return evalInfo;
			}
			catch (BuildException exc)
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(owner, targetAspectName, exc);
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}
		}

		/// <summary>
		/// Same shape as the collection variant, but the result context must be a field.
		/// Whitespace-only text is likewise parsed and ends in UnableToResolveExpressionToAField.
		/// </summary>
		public EvalInfo BuildEvalInfoToFieldWithErrorCheck(BuildTaskFrame taskFrame, IBuildErrorOwner owner, string targetAspectName, EvalSchemaContext schemaContext, string targetExpression)
		{
			if (String.IsNullOrEmpty(targetExpression))
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(owner, targetAspectName, new BuildException(AuthoringErrorMessages.Factory.PropertyIsBlank(targetAspectName)));
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}

			try
			{
				var evalInfo = BuildEvalInfo(taskFrame, schemaContext, targetExpression);
				if (evalInfo.ResultContext.IsFieldInfo == false)
				{
					BuildErrorInfo associatedBuildError = RecordAuthoringError(owner, targetAspectName, new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAField(targetExpression)));
					return BuildEvalToRaiseAuthoringError(associatedBuildError);
				}
				return evalInfo;
			}
			catch (BuildException exc)
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(owner, targetAspectName, exc);
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}
		}

		/// <summary>
		/// Throws instead of recording. A result that is not a rule set raises
		/// UnableToResolveExpressionToARuleset, and a success comes back wrapped in
		/// CheckedEvalToRulesetInfo.
		/// </summary>
		public CheckedEvalToRulesetInfo BuildEvalInfoToRuleset(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, string targetExpression)
		{
			var evalInfo = BuildEvalInfo(taskFrame, schemaContext, targetExpression);
			if(CheckedEvalToRulesetInfo.IsEvalToRuleset(evalInfo) == false)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToARuleset(targetExpression));
			}
			return new CheckedEvalToRulesetInfo(evalInfo);
		}

		/// <summary>
		/// Resolves text to an explicit rule set and records any problem against the calling
		/// action. Rule sets with another execution model are refused. A rule set that is neither
		/// independent nor a decision start cannot be executed from an action inside itself, which
		/// is reported as circular.
		/// </summary>
		public EvalInfo BuildEvalInfoToExplicitRulesetWithErrorCheck(BuildTaskFrame taskFrame, LogicInfo callingAction, string targetAspectName, EvalSchemaContext schemaContext, string targetExpression)
		{
			if (String.IsNullOrEmpty(targetExpression))
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(callingAction, targetAspectName, new BuildException(AuthoringErrorMessages.Factory.PropertyIsBlank(targetAspectName)));
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}
			try
			{
				var checkedRulesetEvalInfo = BuildEvalInfoToRuleset(taskFrame, schemaContext, targetExpression);
				var ruleSetInfo = checkedRulesetEvalInfo.RuleSetInfo;
				if (ruleSetInfo.ExecutionModel != ExecutionModel.Explicit)
				{
					BuildErrorInfo associatedBuildError = RecordAuthoringError(callingAction, targetAspectName, new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAnExplicitRuleset(targetExpression)));
					return BuildEvalToRaiseAuthoringError(associatedBuildError);
				}
				if (ruleSetInfo.IsIndependent == false && ruleSetInfo.IsDecisionStartRuleSet == false)
				{
					// Example: an action nested under rule set R that names R is refused, while
					// naming an independent rule set from inside R is allowed.
					if (callingAction.IsDescendentOf(ruleSetInfo))
					{
						BuildErrorInfo associatedBuildError = RecordAuthoringError(callingAction, targetAspectName, new BuildException(AuthoringErrorMessages.Factory.CircularEntityExplicitRulesetExecute(targetExpression)));
						return BuildEvalToRaiseAuthoringError(associatedBuildError);
					}
				}
				return checkedRulesetEvalInfo.InnerEvalInfo;
			}
			catch (BuildException exc)
			{
				BuildErrorInfo associatedBuildError = RecordAuthoringError(callingAction, targetAspectName, exc);
				return BuildEvalToRaiseAuthoringError(associatedBuildError);
			}
		}

		/// <summary>
		/// Build and Eval info by parsing, then calling the heart of this function
		/// </summary>
		/// <param name="taskFrame"></param>
		/// <param name="schemaContext"></param>
		/// <param name="sourceExpression"></param>
		/// <returns></returns>
		public EvalInfo BuildEvalInfo(BuildTaskFrame taskFrame, ValueInfo schemaContext, string sourceExpression)
		{
			// Builds in a schema context whose source is the given value.
			return BuildEvalInfo(taskFrame, EvalSchemaContext.NewFromSource(schemaContext), sourceExpression);
		}

		/// <summary>
		/// Build and Eval info by parsing, then calling the heart of this function
		/// </summary>
		/// <param name="taskFrame"></param>
		/// <param name="schemaContext"></param>
		/// <param name="sourceExpression"></param>
		/// <returns></returns>
		public EvalInfo BuildEvalInfo(BuildTaskFrame taskFrame, ValueInfo schemaContext, CalcDef sourceCalcDef)
		{
			// The definition is first turned into formula text and then parsed like any other
			// expression.
			string sourceExpression = sourceCalcDef.BuildFormattedRuleFormula();
			return BuildEvalInfo(taskFrame, EvalSchemaContext.NewFromSource(schemaContext), sourceExpression);
		}

		/// <summary>
		/// Build and Eval info by parsing, then calling the heart of this function
		/// </summary>
		/// <param name="taskFrame"></param>
		/// <param name="evalSchemaContext"></param>
		/// <param name="sourceExpression"></param>
		/// <returns></returns>
		public EvalInfo BuildEvalInfo(BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, string sourceExpression)
		{
			// Parse errors become BuildException inside ParseExpression, so callers see one
			// exception type for both parse and resolution failures.
			var expression = ParseExpression(sourceExpression);
			return BuildEvalInfo(taskFrame, evalSchemaContext, expression.RootNode);
		}

		/// <summary>
		/// Simple accessor to build an eval from an already parsed expression
		/// </summary>
		/// <param name="taskFrame"></param>
		/// <param name="evalSchemaContext"></param>
		/// <param name="sourceExpression"></param>
		/// <returns></returns>
		public EvalInfo BuildEvalInfo(BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, Expression sourceExpression)
		{
			// Skips parsing and starts from the expression's root node.
			return BuildEvalInfo(taskFrame, evalSchemaContext, sourceExpression.RootNode);
		}

		/// <summary>
		/// Full parsing with no restriction flags.
		/// </summary>
		public static Expression ParseRawExpression(string expression)
		{
			return new Expression(expression, ExpressionParseFlags.None);
		}

		/// <summary>
		/// LiteralsOnly parsing, used for primitive default values.
		/// </summary>
		public static Expression ParseLiteralExpression(string expression)
		{
			return new Expression(expression, ExpressionParseFlags.LiteralsOnly);
		}

		/// <summary>
		/// Blank or whitespace-only text is replaced by an empty string literal before parsing, so
		/// it builds to an empty string instead of failing. A parse failure becomes
		/// UnableToParseExpression, with the inner exception's message when there is one and an
		/// empty detail otherwise.
		/// </summary>
		private static Expression ParseExpression(string sourceExpression)
		{
			if (String.IsNullOrWhiteSpace(sourceExpression))
			{
				sourceExpression = "\"\"";
			}
			try
			{
				return ParseRawExpression(sourceExpression);
			}
			catch (ExpressionParseException exc)
			{
				if (exc.InnerException != null)
				{
					throw new BuildException(AuthoringErrorMessages.Factory.UnableToParseExpression(sourceExpression, exc.InnerException.Message));
				}
				else
				{
					throw new BuildException(AuthoringErrorMessages.Factory.UnableToParseExpression(sourceExpression, ""));
				}
			}
		}

		/// <summary>
		/// Builds with authored-value access checks switched off on the given schema context for
		/// the duration of the call. The using block restores the previous setting even if the
		/// build throws.
		/// </summary>
		public EvalInfo BuildEvalInfo_SkipCheckForAuthoredAccess(BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, ExpressionNode expressionNode)
		{
			using (new SkipEvalSchemaContextChecksForAuthoredValueAccess(evalSchemaContext))
			{
				return BuildEvalInfo(taskFrame, evalSchemaContext, expressionNode);
			}
		}

		/// <summary>
		/// Disposable guard that sets SkipChecksForAuthoredValueAccess and puts back whatever value
		/// it replaced. Example: if an outer guard already set it to true, an inner guard's
		/// disposal restores true, so nested guards keep the outer setting.
		/// </summary>
		private class SkipEvalSchemaContextChecksForAuthoredValueAccess : IDisposable
		{
			private readonly EvalSchemaContext _evalSchemaContext;
			private readonly bool _priorValueForSkipChecksForAuthoredValueAccess;

			public SkipEvalSchemaContextChecksForAuthoredValueAccess(EvalSchemaContext evalSchemaContext)
			{
				_evalSchemaContext = evalSchemaContext;
				_priorValueForSkipChecksForAuthoredValueAccess = evalSchemaContext.SkipChecksForAuthoredValueAccess;
				_evalSchemaContext.SkipChecksForAuthoredValueAccess = true;
			}

			public void Dispose()
			{
				_evalSchemaContext.SkipChecksForAuthoredValueAccess = _priorValueForSkipChecksForAuthoredValueAccess;
			}
		}
		/// <summary>
		/// This method key API for the expression language - Every expression node will eventually
		/// end up here.
		/// </summary>
		/// <param name="taskFrame"></param>
		/// <param name="evalSchemaContext"></param>
		/// <param name="expressionNode"></param>
		/// <returns></returns>
		public EvalInfo BuildEvalInfo(BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, ExpressionNode expressionNode)
		{
			// Single entry point for all node builds. A null node, or a node no builder handles,
			// raises UnableToResolveExpression; otherwise the builder chosen for the node builds
			// it with this engine. A BuildException from below is tagged with this node and
			// rethrown with its stack trace kept, so each enclosing call of this method tags it in
			// turn.
			try
			{
				if (expressionNode == null)
				{
					throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpression(""));
				}
				var builder = FunctionBuilderFactory.CreateBuilder(expressionNode);
				if (builder == null)
				{
					throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpression(expressionNode.ToString()));
				}
				return builder.Build(this, taskFrame, evalSchemaContext, expressionNode);
			}
			catch (BuildException exc)
			{
				exc.RecordInvalidExpressionNode(expressionNode);
				throw;
			}
		}

		/// <summary>
		/// Wraps a single argument in the Not function, typed Boolean.
		/// </summary>
		public EvalInfo BuildEvalToNotFunction(EvalInfo valueEvalToNegate)
		{
			FunctionEvalInfo evalInfo = NewInfo<FunctionEvalInfo>();

			evalInfo.Arguments.Add(valueEvalToNegate);
			evalInfo.FunctionId = NotFunctionBuilder.FunctionId;
			evalInfo.FunctionSyntax = "Not";
			evalInfo.ResultDataType = DataTypes.Boolean;
			return evalInfo;
		}

		/// <summary>
		/// Wraps a single argument in the IsNull function, typed Boolean.
		/// </summary>
		public EvalInfo BuildEvalToIsNullFunction(EvalInfo valueEvalToCheck)
		{
			FunctionEvalInfo evalInfo = NewInfo<FunctionEvalInfo>();

			evalInfo.Arguments.Add(valueEvalToCheck);
			evalInfo.FunctionId = IsNullFunctionBuilder.FunctionId;
			evalInfo.FunctionSyntax = "IsNull";
			evalInfo.ResultDataType = DataTypes.Boolean;
			return evalInfo;
		}


		/// <summary>
		/// IsNotNull is built as Not(IsNull(x)) rather than as a function of its own.
		/// </summary>
		public EvalInfo BuildEvalToIsNotNull(EvalInfo valueEvalInfo)
		{
			return BuildEvalToNotFunction(BuildEvalToIsNullFunction(valueEvalInfo));
		}

		/// <summary>
		/// Arguments are the condition, the true branch and the false branch, in that order. The
		/// result type is always String, whatever the branches return.
		/// </summary>
		public FunctionEvalInfo BuildEvalToIfThen(EvalInfo conditionEvalInfo, EvalInfo isTrueEvalInfo, EvalInfo isFalseEvalInfo)
		{
			FunctionEvalInfo evalInfo = NewInfo<FunctionEvalInfo>();
			evalInfo.Arguments.Add(conditionEvalInfo);
			evalInfo.Arguments.Add(isTrueEvalInfo);
			evalInfo.Arguments.Add(isFalseEvalInfo);
			evalInfo.FunctionSyntax = "If";
			evalInfo.FunctionId = IfFunctionBuilder.FunctionId;
			evalInfo.ResultDataType = DataTypes.String;
			return evalInfo;
		}

		/// <summary>
		/// Unlike GetOrCreateEvalToOperatorEvalInfo, these operator builders always make a new eval
		/// and do not use the eval cache.
		/// </summary>
		public EvalInfo BuildEvalToAndOperator(EvalInfo valueEvalToLeftOperand, EvalInfo valueEvalToRightOperand)
		{
			OperatorEvalInfo evalInfo = NewInfo<OperatorEvalInfo>();

			evalInfo.Arguments.Add(valueEvalToLeftOperand);
			evalInfo.Arguments.Add(valueEvalToRightOperand);
			evalInfo.FunctionId = AndFunctionBuilder.FunctionId;
			evalInfo.FunctionSyntax = "And";
			evalInfo.ResultDataType = DataTypes.Boolean;
			return evalInfo;
		}

		public EvalInfo BuildEvalToOrOperator(EvalInfo valueEvalToLeftOperand, EvalInfo valueEvalToRightOperand)
		{
			OperatorEvalInfo evalInfo = NewInfo<OperatorEvalInfo>();

			evalInfo.Arguments.Add(valueEvalToLeftOperand);
			evalInfo.Arguments.Add(valueEvalToRightOperand);
			evalInfo.FunctionId = OrFunctionBuilder.FunctionId;
			evalInfo.FunctionSyntax = "Or";
			evalInfo.ResultDataType = DataTypes.Boolean;
			return evalInfo;
		}

		/// <summary>
		/// Left operand first, then right; the result is typed Boolean.
		/// </summary>
		public EvalInfo BuildEvalToGreaterThanOperator(EvalInfo leftEvalInfo, EvalInfo rightEvalInfo)
		{
			OperatorEvalInfo evalInfo = NewInfo<OperatorEvalInfo>();

			evalInfo.Arguments.Add(leftEvalInfo);
			evalInfo.Arguments.Add(rightEvalInfo);
			evalInfo.FunctionId = GreaterThanFunctionBuilder.FunctionId;
			evalInfo.FunctionSyntax = ">";
			evalInfo.ResultDataType = DataTypes.Boolean;
			return evalInfo;
		}


		/// <summary>
		/// All data-container builders share one pattern: a function id naming the container kind,
		/// a source info or a name eval, a result context or type, and version-date evals taken
		/// from the schema context. XPath queries are typed as Query.
		/// </summary>
		public DataContainerEvalInfo BuildEvalToGetXPathQueryDataContainer(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, XPathQueryInfo queryInfo)
		{
			DataContainerEvalInfo evalToDataContainer = NewInfo<DataContainerEvalInfo>();
			evalToDataContainer.FunctionId = FunctionIds._GetXPathQueryDataContainerFunction;
			evalToDataContainer.FunctionSyntax = "_GetXPathQueryDataContainer";
			evalToDataContainer.SourceInfo = queryInfo;
			evalToDataContainer.ResultContext = new DataElementInfoResultContext(queryInfo, DataTypes.Query);
			evalToDataContainer.SetVersionDateEvalsFromContext(this, taskFrame, schemaContext);
			return evalToDataContainer;
		}

		/// <summary>
		/// The result context uses the table's own return data type.
		/// </summary>
		public DataContainerEvalInfo BuildEvalToGetTableDataContainer(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, TableInfo tableInfo)
		{
			DataContainerEvalInfo evalToDataContainer = NewInfo<DataContainerEvalInfo>();
			evalToDataContainer.FunctionId = FunctionIds._GetTableDataContainerFunction;
			evalToDataContainer.FunctionSyntax = "_GetTableDataContainer";
			evalToDataContainer.SourceInfo = tableInfo;
			evalToDataContainer.ResultContext = new DataElementInfoResultContext(tableInfo, tableInfo.ReturnDataType); ;
			evalToDataContainer.SetVersionDateEvalsFromContext(this, taskFrame, schemaContext);
			return evalToDataContainer;
		}

		/// <summary>
		/// Runtime name resolution: there is no source info, only the eval that yields the table
		/// name, and the result type is the generic Table type.
		/// </summary>
		public DataContainerEvalInfo BuildEvalToGetTableDataContainerByRuntimeNameResolution(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, EvalInfo evalToTableName)
		{
			DataContainerEvalInfo evalToDataContainer = NewInfo<DataContainerEvalInfo>();
			evalToDataContainer.FunctionId = FunctionIds._GetTableDataContainerFunction;
			evalToDataContainer.FunctionSyntax = "_GetTableDataContainer";
			evalToDataContainer.SourceNameEval = evalToTableName;
			evalToDataContainer.ResultDataType = DataTypes.Table;
			evalToDataContainer.SetVersionDateEvalsFromContext(this, taskFrame, schemaContext);
			return evalToDataContainer;
		}

		/// <summary>
		/// SQL queries share the Query result type with XPath queries and differ only in function
		/// id and source.
		/// </summary>
		public DataContainerEvalInfo BuildEvalToGetSqlQueryDataContainer(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, SqlQueryInfo queryInfo)
		{
			DataContainerEvalInfo evalToDataContainer = NewInfo<DataContainerEvalInfo>();
			evalToDataContainer.FunctionId = FunctionIds._GetSqlQueryDataContainerFunction;
			evalToDataContainer.FunctionSyntax = "_GetSqlQueryDataContainer";
			evalToDataContainer.SourceInfo = queryInfo;
			evalToDataContainer.ResultContext = new DataElementInfoResultContext(queryInfo, DataTypes.Query);
			evalToDataContainer.SetVersionDateEvalsFromContext(this, taskFrame, schemaContext);
			return evalToDataContainer;
		}

		/// <summary>
		/// XML documents are typed XmlDocument, which BuildEvalToXmlDocument tests for.
		/// </summary>
		public DataContainerEvalInfo BuildEvalToGetXmlDocumentDataContainer(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, XmlDocumentInfo xmlDocumentInfo)
		{
			DataContainerEvalInfo evalToDataContainer = NewInfo<DataContainerEvalInfo>();
			evalToDataContainer.FunctionId = FunctionIds._GetXmlDocumentDataContainerFunction;
			evalToDataContainer.FunctionSyntax = "_GetXmlDocumentDataContainer";
			evalToDataContainer.SourceInfo = xmlDocumentInfo;
			evalToDataContainer.ResultContext = new DataElementInfoResultContext(xmlDocumentInfo, DataTypes.XmlDocument); ;
			evalToDataContainer.SetVersionDateEvalsFromContext(this, taskFrame, schemaContext);
			return evalToDataContainer;
		}

		/// <summary>
		/// Typed as a value list, which is what BuildEvalToValueList tests for first.
		/// </summary>
		public DataContainerEvalInfo BuildEvalToGetValueListDataContainer(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ValueListInfo valueListInfo)
		{
			DataContainerEvalInfo evalToDataContainer = NewInfo<DataContainerEvalInfo>();
			evalToDataContainer.FunctionId = FunctionIds._GetValueListDataContainerFunction;
			evalToDataContainer.FunctionSyntax = "_GetValueListDataContainer";
			evalToDataContainer.SourceInfo = valueListInfo;
			evalToDataContainer.ResultContext = new DataElementInfoResultContext(valueListInfo, DataTypes.ValueList); ;
			evalToDataContainer.SetVersionDateEvalsFromContext(this, taskFrame, schemaContext);
			return evalToDataContainer;
		}

		/// <summary>
		/// Pairs given here are added without checks. BuildEvalToValueList passes null and checks
		/// through CheckForPassThruParameters afterwards.
		/// </summary>
		public DataContainerEvalInfo BuildEvalToGetValueListDataContainerByRuntimeNameResolution(BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, EvalInfo evalToValueListName, IEnumerable<NamedEvalValuePairInfo> passThruParameterList)
		{
			DataContainerEvalInfo evalToDataContainer = NewInfo<DataContainerEvalInfo>();
			evalToDataContainer.FunctionId = FunctionIds._GetValueListDataContainerFunction;
			evalToDataContainer.FunctionSyntax = "_GetValueListDataContainer";
			evalToDataContainer.SourceNameEval = evalToValueListName;
			evalToDataContainer.ResultDataType = DataTypes.ValueList;
			evalToDataContainer.SetVersionDateEvalsFromContext(this, taskFrame, schemaContext);
			if (passThruParameterList != null)
			{
				foreach (var pair in passThruParameterList)
				{
					evalToDataContainer.PassThroughParameters.Add(pair);
				}
			}
			return evalToDataContainer;
		}

		/// <summary>
		/// The argument count must equal the query's parameter count. The data container becomes
		/// argument 0 and the built arguments follow in order. Example: a query with 2 parameters
		/// called with 3 arguments raises InvalidNumberOfQueryFunctionParameters with "2" and "3".
		/// </summary>
		public EvalInfo BuildEvalToXPathQuery(BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, FunctionNode funcNode, XPathQueryInfo queryInfo)
		{
			if (queryInfo.Parameters.Count != funcNode.Arguments.Count)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.InvalidNumberOfQueryFunctionParameters(queryInfo.Name, queryInfo.Parameters.Count.ToString(), funcNode.Arguments.Count.ToString()), funcNode);
			}

			FunctionEvalInfo evalInfo = NewInfo<FunctionEvalInfo>();
			evalInfo.FunctionId = FunctionIds._XPathQueryFunction;
			evalInfo.FunctionSyntax = "_XPathQuery";
			evalInfo.ResultDataType = DataTypes.String;

			var querySourceEvalInfo = BuildEvalToGetXPathQueryDataContainer(taskFrame, evalSchemaContext, queryInfo);
			evalInfo.Arguments.Add(querySourceEvalInfo);

			foreach (ExpressionNode argument in funcNode.Arguments)
			{
				evalInfo.Arguments.Add(BuildEvalInfo(taskFrame, evalSchemaContext, argument));
			}
			return evalInfo;
		}

		/// <summary>
		/// Same layout as the XPath call, but the result type comes from the query's
		/// ResultValueDataType.
		/// </summary>
		public EvalInfo BuildEvalToSqlQuery(BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, FunctionNode funcNode, SqlQueryInfo queryInfo)
		{
			if (queryInfo.Parameters.Count != funcNode.Arguments.Count)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.InvalidNumberOfQueryFunctionParameters(queryInfo.Name, queryInfo.Parameters.Count.ToString(), funcNode.Arguments.Count.ToString()), funcNode);
			}
			FunctionEvalInfo evalInfo = NewInfo<FunctionEvalInfo>();
			evalInfo.FunctionId = FunctionIds._SqlQueryFunction;
			evalInfo.FunctionSyntax = "_SqlQuery";
			evalInfo.ResultDataType = queryInfo.ResultValueDataType;

			var querySourceEvalInfo = BuildEvalToGetSqlQueryDataContainer(taskFrame, evalSchemaContext, queryInfo);
			evalInfo.Arguments.Add(querySourceEvalInfo);

			foreach (ExpressionNode argument in funcNode.Arguments)
			{
				evalInfo.Arguments.Add(BuildEvalInfo(taskFrame, evalSchemaContext, argument));
			}
			return evalInfo;
		}

		/// <summary>
		/// REST operation calls check the argument count against the operation's inputs. The
		/// function syntax is the operation's name, the result is typed String, and no
		/// data-container argument comes first.
		/// </summary>
		public EvalInfo BuildEvalToExecuteRestResource(BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, FunctionNode funcNode, RestOperationInfo templateInfo)
		{
			if (templateInfo.Inputs.Count != funcNode.Arguments.Count)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Invalid number of rest template arguments"), funcNode);
			}

			ExecuteRestServiceEvalInfo evalInfo = NewInfo<ExecuteRestServiceEvalInfo>();
			evalInfo.FunctionId = FunctionIds.ExecuteRestServiceEvalFunction;
			evalInfo.RestOperation = templateInfo;
			evalInfo.FunctionSyntax = templateInfo.Name;
			evalInfo.ResultDataType = DataTypes.String;

			foreach (ExpressionNode argument in funcNode.Arguments)
			{
				evalInfo.Arguments.Add(BuildEvalInfo(taskFrame, evalSchemaContext, argument));
			}
			return evalInfo;
		}

		#region Eval Cache Handling..  This is a cache placed here at build time to avoid creating duplicate eval infos

		/// <summary>
		/// Returns an existing operator eval with the same function id, syntax, result type and
		/// operand evals, or creates and caches one. Because the operands are themselves evals,
		/// sharing happens only when the operand evals match as the cache compares them.
		/// </summary>
		public EvalInfo GetOrCreateEvalToOperatorEvalInfo(Guid functionId, string functionSyntax, DataTypeInfo resultDataType, EvalInfo leftEval, EvalInfo rightEval)
		{
			OperatorEvalInfo cachedInfo;
			if (EvalInfoCache.OperatorEvalInfos.TryGetValue(functionId, functionSyntax, resultDataType, leftEval, rightEval, out cachedInfo) == false)
			{
				cachedInfo = NewInfo<OperatorEvalInfo>();
				cachedInfo.Arguments.Add(leftEval);
				cachedInfo.Arguments.Add(rightEval);
				cachedInfo.FunctionId = functionId;
				cachedInfo.FunctionSyntax = functionSyntax;
				cachedInfo.ResultDataType = resultDataType;
				EvalInfoCache.OperatorEvalInfos.Add(cachedInfo);
				return cachedInfo;
			}
			return cachedInfo;
		}

		/// <summary>
		/// Literals are cached by function id and search key only, so the data type and syntax of
		/// an entry come from the first request. A null key is stored under the text "null".
		/// setValue fills the literal's own value before the common properties are assigned.
		/// </summary>
		public T GetOrCreateEvalToLiteralEvalInfo<T>(Guid functionId, string valueSearchKey, DataTypeInfo resultDataType, string functionSyntax, Action<T> setValue) where T : LiteralValueEvalInfo
		{
			if (valueSearchKey == null)
			{
				valueSearchKey = "null";
			}

			LiteralValueEvalInfo cachedInfo;
			if (EvalInfoCache.LiteralEvalInfos.TryGetValue(functionId, valueSearchKey, out cachedInfo))
			{
				return (T)cachedInfo;
			}

			T evalInfo = NewInfo<T>();
			setValue(evalInfo);
			evalInfo.FunctionId = functionId;
			evalInfo.FunctionSyntax = functionSyntax;
			evalInfo.ResultDataType = resultDataType;
			EvalInfoCache.LiteralEvalInfos.Add(functionId, valueSearchKey, evalInfo);
			return evalInfo;
		}

		/// <summary>
		/// The cache lives on the rule application info, so every engine working on that info
		/// shares it.
		/// </summary>
		public EvalInfoCache EvalInfoCache => _ruleAppInfo.EvalInfoCache;
		#endregion
		#region Special Helper Evals
		/// <summary>
		/// Builds a _GetFilteredCollectionMembers call whose arguments are the collection and a
		/// filter parsed in the collection's member schema context, so the filter refers to a
		/// member's fields. Its parts are built through the engine passed in.
		/// </summary>
		public EvalInfo BuildGetFilteredCollectionEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext evalSchemaContext, EvalInfo collectionEvalInfo, string filterExpression)
		{
			var collectionMemberContext = FunctionEvalInfo.GetMemberSchemaContext(evalSchemaContext, new CheckedEvalToCollection(collectionEvalInfo));
			AggregateFunctionEvalInfo evalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();
			evalInfo.FunctionId = FunctionIds.GetFilteredCollectionMembersFunction;
			evalInfo.FunctionSyntax = "_GetFilteredCollectionMembers";
			// Result type of a collection is the collection itself.
			evalInfo.ResultContext = collectionEvalInfo.ResultContext;
			evalInfo.Arguments.Add(collectionEvalInfo);
			evalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, collectionMemberContext, filterExpression));
			return evalInfo;
		}
		#endregion

		/// <summary>
		/// Visits every container in a copied list, each inside its own frame, so errors are
		/// checked per container.
		/// </summary>
		private void PopulateExecutionRings(BuildTaskFrame parentTaskFrame)
		{
			foreach (ContainerInfo containerInfo in RuleAppInfo.Containers.ToList())
			{
				using (var frame = parentTaskFrame.BeginFrame("PopulateExecuteRing", containerInfo))
				{
					frame.InvokeWithErrorCheck(PopulateContainerExecutionRings, parentTaskFrame, this, containerInfo);
				}
			}
		}

		/// <summary>
		/// Fields that are calculated and not just-in-time go to the execute list of their own ring
		/// number. Just-in-time fields, including the partial fields made in
		/// EnsurePartialValueForEvalInfo, are left out because they are computed on demand. Only
		/// logic that runs automatically (Finite and Infinite) is placed in a ring.
		/// </summary>
		internal static void PopulateContainerExecutionRings(BuildTaskFrame parentTaskFrame, BuildEngine engine, ContainerInfo containerInfo)
		{
			// Places each container's own calculated fields and logic. Other containers may join
			// rings as a side effect of EnsureContainerExecutesInRing.
			using (parentTaskFrame.BeginFrame("Populate Ring Members", containerInfo))
			{
				foreach (FieldInfo fieldInfo in containerInfo.Values.AllFields().ToList())
				{
					if (fieldInfo.IsCalculatedField)
					{
						if (fieldInfo.OnlyCalculateJustInTime == false)
						{
							EnsureFieldExecutesInRing(engine, fieldInfo.RingNumber, fieldInfo);
						}
					}
				}

				foreach (LogicInfo logicInfo in containerInfo.ChildLogic.ToList())
				{
					switch (logicInfo.ExecutionModel)
					{
						case ExecutionModel.Finite:
						case ExecutionModel.Infinite:
						{
							// Logic with ring number 4 is not executed in ring 4; it is put on the
							// agenda list of ring 2 of its container. Every other ring number goes
							// to that ring's execute list.
							if (logicInfo.RingNumber == 4)
							{
								EnsureLogicAgendasInRing(engine, 2, logicInfo);
							}
							else
							{
								EnsureLogicExecutesInRing(engine, logicInfo.RingNumber, logicInfo);
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the container's ring entry for the number, creating it on the first request.
		/// Creation cascades: the context container's owner and each non-system field typed as this
		/// container, or as an array of it, are ensured in the same ring, which ensures their own
		/// containers. The new entry is added and numbered before this walk, so re-entry for the
		/// same container and ring can find it.
		/// </summary>
		private static ContainerExecutionRingInfo EnsureContainerExecutesInRing(BuildEngine engine, ContainerInfo containerInfo, int ringNumber)
		{
			ContainerExecutionRingInfo executionRingInfo = GetContainerExecutionRingInfo(containerInfo, ringNumber);

			if (executionRingInfo == null)
			{
				executionRingInfo = containerInfo.ContainerExecutionRings.AddNew<ContainerExecutionRingInfo>();
				executionRingInfo.RingNumber = ringNumber;

				// Example: when Address first joins ring 2, fields Home and Work of type Address
				// in other containers are placed in ring 2 of those containers.
				var valuesList = engine.InfoProvider.GetValuesOfDataType(containerInfo);
				var arrayInfo = engine.RuleAppInfo.GetArrayDataTypeByMemberType(containerInfo);
				if (arrayInfo != null)
				{
					valuesList = valuesList.Union(engine.InfoProvider.GetValuesOfDataType(arrayInfo));
				}
				if (containerInfo is ContextContainerInfo)
				{
					var contextContainerInfo = (ContextContainerInfo)containerInfo;
					EnsureFieldExecutesInRing(engine, ringNumber, contextContainerInfo.ContextOwner);
				}
				foreach (ValueInfo valueInfo in valuesList)
				{
					if (valueInfo is FieldInfo)
					{
						var fieldInfo = valueInfo as FieldInfo;
						if (fieldInfo.IsSystemField == false)
						{
							EnsureFieldExecutesInRing(engine, ringNumber, fieldInfo);
						}
					}
				}
			}
			return executionRingInfo;
		}

		/// <summary>
		/// Matches on both ring number and container.
		/// </summary>
		private static ContainerExecutionRingInfo GetContainerExecutionRingInfo(ContainerInfo containerInfo, int ringNumber)
		{
			return containerInfo.ContainerExecutionRings.FirstOrDefault(item => item.RingNumber == ringNumber && item.Container == containerInfo);
		}

		/// <summary>
		/// Calculated fields go to the execute list and all others to the walk list of their
		/// container's ring, which is created on demand.
		/// </summary>
		private static void EnsureFieldExecutesInRing(BuildEngine engine, int ringNumber, FieldInfo fieldInfo)
		{
			ContainerInfo owningContainerInfo = fieldInfo.ParentContainer;
			ContainerExecutionRingInfo ringInfo = EnsureContainerExecutesInRing(engine, owningContainerInfo, ringNumber);

			if (fieldInfo.IsCalculatedField)
			{
				ringInfo.CheckAddToExecuteList(fieldInfo);
			}
			else
			{
				ringInfo.CheckAddToWalkList(fieldInfo);
			}
		}

		/// <summary>
		/// Adds the logic to the execute list of its container's ring, creating the ring if needed.
		/// </summary>
		private static void EnsureLogicExecutesInRing(BuildEngine engine, int ringNumber, LogicInfo logicInfo)
		{
			ContainerInfo owningContainerInfo = logicInfo.ParentContainer;
			ContainerExecutionRingInfo ringInfo = EnsureContainerExecutesInRing(engine, owningContainerInfo, ringNumber);

			ringInfo.CheckAddToExecuteList(logicInfo);
		}

		/// <summary>
		/// Adds the logic to the agenda list of the given ring of its container, creating the ring
		/// if needed.
		/// </summary>
		private static void EnsureLogicAgendasInRing(BuildEngine engine, int ringNumber, LogicInfo logicInfo)
		{
			ContainerInfo owningContainerInfo = logicInfo.ParentContainer;
			ContainerExecutionRingInfo ringInfo = EnsureContainerExecutesInRing(engine, owningContainerInfo, ringNumber);

			ringInfo.CheckAddToAgendaList(logicInfo);
		}

		/// <summary>
		/// The first template whose function name matches, ignoring case, wins; library names take
		/// no part in the match.
		/// </summary>
		public bool TryResolveExpressionTemplate(EvalSchemaContext fromContext, string functionName, out ExpressionTemplateInfo expressionTemplateInfo)
		{
			// The eval expression template API implementation does not support linking to library names.. Simply try to match the UDF name
			foreach (var template in fromContext.GetResolvableExpressionTemplates(this))
			{
				// Ordinal case-insensitive comparison, so "ROUND" matches "Round".
				if (string.Compare(template.FunctionName, functionName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					expressionTemplateInfo = template;
					return true;
				}
			}
			expressionTemplateInfo = null;
			return false; 
		}

		/// <summary>
		/// Matches "library.method" against every library's UDFs, ignoring case, and returns the
		/// first with the right parameter count. Name matches with the wrong count build the reason
		/// message. Example: Math.Round called with 3 arguments, where Math has Round taking 1 and
		/// 2, gives false with expected counts "1 or 2". No name match leaves the reason null.
		/// </summary>
		public bool TryResolveToUdfInfo(string libraryName, string methodName, int argumentCount, out UdfInfo matchingUdfInfo, out BuildErrorMessage foundButFailedReason)
		{
			RuleApplicationInfo ruleAppInfo = this.RuleAppInfo;

			String udfLookupName = String.Format("{0}.{1}", libraryName, methodName);
			foundButFailedReason = null;
			matchingUdfInfo = null;
			foreach (UdfLibraryInfo udfLibraryInfo in ruleAppInfo.UdfLibraries)
			{
				string possibleArgumentCountExpression = "";
				foreach (UdfInfo udfInfo in udfLibraryInfo.Udfs)
				{
					var possibleUdfName = String.Format("{0}.{1}", udfLibraryInfo.Name, udfInfo.Name);
					if (udfLookupName.ToLowerInvariant() == possibleUdfName.ToLowerInvariant())
					{
						if (udfInfo.Parameters.Count == argumentCount)
						{
							foundButFailedReason = null;
							matchingUdfInfo = udfInfo;
							return true;
						}
						else
						{
							// The list of counts restarts for each library, so the reason reflects
							// the last library that had a name match.
							if (possibleArgumentCountExpression == "")
							{
								possibleArgumentCountExpression = udfInfo.Parameters.Count.ToString();
							}
							else
							{
								possibleArgumentCountExpression += " or " + udfInfo.Parameters.Count.ToString();
							}
							foundButFailedReason = AuthoringErrorMessages.Factory.InvalidNumberOfUdfFunctionArguments(udfLookupName, possibleArgumentCountExpression, argumentCount.ToString());
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Resolves a method on the eval's result context. When resolution returns a path eval, the
		/// method context is that path chained onto the eval; otherwise it is the eval itself.
		/// </summary>
		public bool TryResolveToExternalInstanceMethod(BuildTaskFrame taskFrame, EvalInfo localToContextEval, string methodName, int argumentCount, out EvalInfo evalToMethodContext, out List<ExternalMethodInfo> matchingMethods)
		{
			EvalInfo pathEval;
			if (EvalSchemaContext.New(localToContextEval.ResultContext).TryResolveToExternalInstanceMethod(this, taskFrame, methodName, argumentCount, true, out pathEval, out matchingMethods))
			{
				if (pathEval != null)
				{
					evalToMethodContext = BuildEvalToContextValueEvalInfo(localToContextEval, pathEval);
				}
				else
				{
					evalToMethodContext = localToContextEval;
				}
				return true;
			}
			evalToMethodContext = null;
			return false;
		}
		#region Deep Circular Reference Detection
		/// <summary>
		/// Deepest chain of calculated-field reads that the consumption walk follows.
		/// </summary>
		private static int MAX_CONSUMPTION_SOLVE_DEPTH = 2500;

		/// <summary>
		/// Performs a Depth-first recursion on all primitive calculated fields when necessary
		/// Each calculated field will contain a ConsumptionScore property which represents how
		/// many cals it depends upon.  This property is used for visualization, but also for sorting
		/// fields into inter/intra ring solve orders.
		/// </summary>		
		private static void CheckForCircularCalculations(BuildEngine engine)
		{
			// Starts the walk from each non-system calculated field of every container that is not
			// yet marked as checked. The path set and stack are shared across the starts.
			var checkedFields = new HashSet<FieldInfo>();
			var visitedHashSet = new HashSet<FieldInfo>();
			var recurseStack = new Stack<FieldInfo>();
			foreach (ContainerInfo containerInfo in engine.RuleAppInfo.Containers.ToList())
			{
				foreach (FieldInfo fieldInfo in containerInfo.Values.NonSystemFields)
				{
					if (fieldInfo.IsCalculatedField)
					{
						if (checkedFields.Contains(fieldInfo) == false)
						{
							int tmp;
							CheckForCircularCalculations_Recurse(engine, fieldInfo, recurseStack, visitedHashSet, checkedFields, out tmp);
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first walk over the calculated fields that this field's calculation reads. A field
		/// already on the current path returns false with score 0 and is marked checked, which ends
		/// cycles. Otherwise the score is 1 plus the scores of reads that returned true; a read
		/// that returned false adds nothing and makes this field return false. Example: A reads B
		/// and C, B reads C: C scores 1, B 2, A 4.
		/// </summary>
		private static bool CheckForCircularCalculations_Recurse(BuildEngine engine, FieldInfo fieldInfo, Stack<FieldInfo> stack, HashSet<FieldInfo> stackHashSet, HashSet<FieldInfo> allCheckedHashSet, out int totalConsumption)
		{
			if (stackHashSet.Add(fieldInfo) == false)
			{
				allCheckedHashSet.Add(fieldInfo);
				totalConsumption = 0;
				return false;
			}

			bool retValue = true;
			totalConsumption = 1;

			// At the depth limit the field's reads are not followed, so its score stays 1. In a
			// cycle A → B → A, B scores 1 and both return false.
			if (stack.Count < MAX_CONSUMPTION_SOLVE_DEPTH) // In case they try to attempt this on a ridiculous formula..  Limit the recursion..
			{
				stack.Push(fieldInfo);
				foreach (var readValue in fieldInfo.CalculationEvalInfo.GetValuesRead())
				{
					if (readValue.IsCalculatedField)
					{
						var innerFieldInfo = (FieldInfo)readValue;
						int innerTotalConsumption;
						if (CheckForCircularCalculations_Recurse(engine, innerFieldInfo, stack, stackHashSet, allCheckedHashSet, out innerTotalConsumption))
						{
							allCheckedHashSet.Add(innerFieldInfo);
							totalConsumption = totalConsumption + innerTotalConsumption;
						}
						else
						{
							retValue = false;
						}
					}
				}
				stack.Pop();
				stackHashSet.Remove(fieldInfo);
			}
			// The score is stored twice, as ConsumptionScore and as IntraRingSequence.
			fieldInfo.ConsumptionScore = totalConsumption;
			fieldInfo.IntraRingSequence = totalConsumption;
			return retValue;
		}

		/// <summary>
		/// Builds a "name -&gt; name" path text from the stack, which enumerates from the most
		/// recent push. Example: with A, B, C pushed and fieldInfo A, the list grows [A], [C, A],
		/// [B, C, A], [A, B, C, A], then stops, giving "A -&gt; B -&gt; C -&gt; A".
		/// </summary>
		private static string GenerateCircularCalculationMessageText(FieldInfo fieldInfo, Stack<FieldInfo> stack)
		{
			List<FieldInfo> fieldList = new List<FieldInfo>();

			fieldList.Add(fieldInfo);

			foreach (var item in stack)
			{
				fieldList.Insert(0, item);
				if (item == fieldInfo)
				{
					break;
				}
			}
			return string.Join(" -> ", fieldList.Select(item => item.Name));
		}

		#endregion
	}
}
