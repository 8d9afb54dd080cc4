/*
 * Holds one rule application load: the wrapped rule app def, the build engine and the rule
 * inactivation flag. Loaders use it to create infos, to record authoring errors and warnings
 * through the build engine, and to link defs to SourceDefInfo and categories. It also builds
 * classification fields, collection types and versioned formulas. Load opens a "Load Rule
 * Application" frame and runs RuleAppDefLoader.Load under error check, so BuildExceptions are
 * recorded rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class InfoLoadEngine
	{
		private readonly WrappedSourceRuleApp _ruleAppDef;
		private readonly BuildEngine _buildEngine;
		private readonly bool _allowRuleInactivation;

		public InfoLoadEngine(BuildEngine buildEngine, RuleApplicationDef ruleAppDef)
		{
			this._ruleAppDef = new WrappedSourceRuleApp(ruleAppDef, this);
			_buildEngine = buildEngine;
			_allowRuleInactivation = ruleAppDef.AllowRuleInactivation;
		}

		public bool AllowRuleInactivation
		{
			get { return _allowRuleInactivation; }
		}

		public BuildEngine BuildEngine => _buildEngine;

		public WrappedSourceRuleApp RuleAppDef
		{
			get { return this._ruleAppDef; }
		}

		public IRuleAppInfoProvider InfoProvider => _buildEngine.InfoProvider;

		public RuleApplicationInfo RuleAppInfo => _buildEngine.RuleAppInfo;

		public T NewInfo<T>() where T : class, IInfo
		{
			return _buildEngine.InfoProvider.NewInfo<T>();
		}

		/// <summary>
		/// LoadSequence takes the Containers count as read after the new info is added to
		/// DataTypes.
		/// </summary>
		public T AddNewContainer<T>() where T : ContainerInfo
		{
			T info = RuleAppInfo.DataTypes.AddNew<T>();
			info.LoadSequence = RuleAppInfo.Containers.Count;
			return info;
		}

		public void Load(BuildTaskFrame parentTaskFrame)
		{
			using (BuildTaskFrame taskFrame = parentTaskFrame.BeginFrame("Load Rule Application", this.RuleAppDef.InnerRuleAppDef))
			{
				taskFrame.InvokeWithErrorCheck(Loaders.RuleAppDefLoader.Load, taskFrame, this);
			}

		}
		
		public DataTypesAccessor DataTypes => _buildEngine.DataTypes;

		/// <summary>
		/// The SourceDefInfo is found by Guid or created. Linking and category membership happen
		/// only if the info has no SourceDefInfo yet, so a second call adds nothing. Blank category
		/// names are skipped, and unknown ones are recorded as errors while the loop continues.
		/// Every exception, a BuildException included, is wrapped in a plain Exception, which
		/// ProcessException would then escalate as critical.
		/// </summary>
		public SourceDefInfo CreateSourceDefInfo(RuleRepositoryDefBase def, IDefInfo info)
		{
			try
			{
				InfoLoadEngine engine = this;
				SourceDefInfo sourceInfo = engine.EnsureSourceDefInfo(def);
				if (info.SourceDefInfo == null)
				{
					info.SetSourceDefInfo(sourceInfo);
					sourceInfo.LinkedInfos.Add(info);

					foreach (string categoryName in def.AssignedCategories)
					{
						if (!string.IsNullOrWhiteSpace(categoryName))
						{
							CategoryInfo categoryInfo = engine.RuleAppInfo.GetCategory(categoryName);
							if (categoryInfo == null)
							{
								BuildErrorMessage errorMessage = AuthoringErrorMessages.Factory.CategoryNameNotFoundInCategoryList(categoryName);
								engine.RecordAuthoringError(def, errorMessage);
							}
							else
							{
								categoryInfo.EnsureMember(info);
							}
						}
					}
				}

				return sourceInfo;
			}
			catch (Exception ex)
			{
				throw new Exception("Failed to load source def information", ex);
			}
		}

		/// <summary>
		/// Reuses the SourceDefInfo already registered for the def's Guid, else has the loader
		/// create one.
		/// </summary>
		private SourceDefInfo EnsureSourceDefInfo(RuleRepositoryDefBase def)
		{
			return this.RuleAppInfo.GetSourceDefInfo(def.Guid) ?? SourceDefInfo.SourceDefLoader.CreateSourceDefInfo(this, def);
		}

		/// <summary>
		/// If any active classification name is invalid or duplicated, none are created. The empty
		/// dictionary means no names from outside this collection are checked. A def not supported
		/// on the platform gets an error and is skipped. The others become boolean system fields
		/// calculated from their expression; owner "Claim" with def "Large" gives
		/// "_class_Claim_is_Large".
		/// </summary>
		public void Load_Classifications(ContainerInfo parentContainer, IInfo classificationOwner, string ownerName, RuleRepositoryDefBase parentDef,
			ClassificationDefCollection classificationDefCollection)
		{
			IEnumerable<RuleRepositoryDefBase> activeClassifications =
				DefLoadingExtensions.ToDefList<ClassificationDef>(classificationDefCollection.GetActiveClassifications(this));
			List<string> activeNames = activeClassifications.Select(def => def.Name).ToList();

			if (!AuthoringErrorCheckers.Ensure_NoInvalidOrDuplicateNames(activeClassifications,
				new Dictionary<string, RuleRepositoryDefBase>(), "Classification", activeNames))
				return;

			// Only the active defs checked above are walked here.
			foreach (ClassificationDef def in activeClassifications)
			{
				BuildErrorMessage errorMessage;
				if (!def.SupportsPlatform(_buildEngine.Platform, out errorMessage))
				{
					RecordAuthoringError(def, errorMessage);
				}
				else
				{
					string classificationInfoName = "_class_" + ownerName + "_is_" + def.Name;

					ClassificationInfo classInfo = parentContainer.Values.AddNew<ClassificationInfo>();
					CreateSourceDefInfo(def, classInfo);

					classInfo.SystemFieldType = SystemFieldType.ClassificationField;
					classInfo.IsSystemField = true;
					classInfo.Name = classificationInfoName;
					classInfo.DataType = DataTypes.Boolean;
					classInfo.ClassificationOwnerInfoId = classificationOwner.InfoId;
					classInfo.ClassificationName = def.Name;
					classInfo.DisplayName = def.DisplayName;
					classInfo.ActivationSetting = ActivationSetting.ActiveByDefault;
					classInfo.IsCalculatedField = true;
					classInfo.CalculationSourceExpression = def.Expression;
					classInfo.ExecutionModel = ExecutionModel.Infinite;
				}
			}
		}

		/// <summary>
		/// Names come in order: entities, rulesets, data elements, end points, UDF libraries;
		/// duplicates are kept.
		/// </summary>
		public IEnumerable<string> GetAllActiveRootNames()
		{
			var names = this.RuleAppDef.ActiveEntities.Select(def => def.Name).ToList();
			names.AddRange(this.RuleAppDef.ActiveRulesets.Select(def => def.Name));
			names.AddRange(this.RuleAppDef.ActiveDataElements.Select(def => def.Name));
			names.AddRange(this.RuleAppDef.ActiveEndPoints.Select(def => def.Name));
			names.AddRange(this.RuleAppDef.ActiveUdfLibraries.Select(def => def.Name));
			return names;
		}

		/// <summary>
		/// Works on the engine passed in, not on this one; it returns null when the server name is
		/// blank or does not resolve.
		/// </summary>
		public MailServerInfo ResolveToMailServerEndPoint(InfoLoadEngine engine, SendMailActionDef SendMailServer)
		{
			if (!engine.AuthoringErrorCheckers.Ensure_NonIsNullOrWhitespaceProperty(SendMailServer, "MailServer", SendMailServer.SendMailServer))
				return null;

			MailServerInfo endPoint;

			if (!engine.AuthoringErrorCheckers.Ensure_ResolveMailServerEndpointConnection(SendMailServer, "MailServer",
				SendMailServer.SendMailServer, out endPoint))
				return null;

			return endPoint;
		}

		/// <summary>
		/// One collection type per member type: it is reused if found, or else created with the
		/// name member name plus ".Collection", for example "Address.Collection".
		/// </summary>
		public CollectionInfo EnsureArrayDataTypeFor(DataTypeInfo memberInfo)
		{
			CollectionInfo arrayInfo = RuleAppInfo.GetArrayDataTypeByMemberType(memberInfo);
			if (arrayInfo == null)
			{
				arrayInfo = RuleAppInfo.DataTypes.AddNew<CollectionInfo>();
				arrayInfo.Name = memberInfo.Name + ".Collection";
				arrayInfo.ValueClass = ValueClass.Collection;
				arrayInfo.MemberDataType = memberInfo;
			}
			return arrayInfo;
		}

		public InfoLoadErrorChecker AuthoringErrorCheckers
		{
			// Each access builds a new checker bound to this engine.
			get { return new InfoLoadErrorChecker(this); }
		}

		/// <summary>
		/// Any exception thrown while parsing counts as not XML.
		/// </summary>
		public static bool CanParseToXml(string text)
		{
			try
			{
				XDocument xdoc = XDocument.Parse(text);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// On failure the exception message becomes the reason; on success the reason is null.
		/// </summary>
		public static bool IsParseableExpression(string expression, out string reason)
		{
			try
			{
				BuildEngine.ParseRawExpression(expression);
				reason = null;
				return true;
			}
			catch (Exception ex)
			{
				reason = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// The aspect may be null, as the overload below passes.
		/// </summary>
		public void RecordAuthoringError(RuleRepositoryDefBase sourceDef, string sourceDefAspect, BuildErrorMessage errorMessage)
		{
			BuildEngine.RecordAuthoringError(sourceDef, sourceDefAspect, errorMessage.AuthoringErrorCode, errorMessage.ErrorMessage);
		}

		public void RecordAuthoringError(RuleRepositoryDefBase sourceDef, BuildErrorMessage errorMessage)
		{
			RecordAuthoringError(sourceDef, null, errorMessage);
		}

		public void RecordAuthoringWarning(RuleRepositoryDefBase sourceDef, string sourceDefAspect, BuildErrorMessage errorMessage)
		{
			// Warnings are keyed by the def's Guid and take the whole message, not its code and
			// text.
			BuildEngine.RecordAuthoringWarning(sourceDef.Guid, sourceDefAspect, errorMessage);
		}

		/// <summary>
		/// Without versions, or with selection mode None, the plain formula is returned. Otherwise
		/// only versions whose exception value is a CalcDef count, and their formulas follow the
		/// base one in the same order as AppendVersion; two such versions give
		/// "_getVersionedValue(builder,f0,f1,f2)".
		/// </summary>
		public string BuildFormattedExpression(CalcDef calc)
		{
			if (calc.Versions == null || calc.Versions.Count == 0 || RuleAppInfo.VersionSelectionFormulas.VersionSelectionMode == VersionSelectionMode.None)
				return calc.BuildFormattedRuleFormula();

			var builder = new GetVersionBuilder(RuleAppInfo.VersionSelectionFormulas.VersionSelectionMode);
			List<string> formulaArgs = new List<string>() {calc.BuildFormattedRuleFormula()};

			var versionalizedCalcs = calc.Versions.Where(ver => ver.ExceptionValue is CalcDef);
			foreach (var versionCalc in versionalizedCalcs)
			{
				builder.AppendVersion(versionCalc.Name, versionCalc.EffectiveDate, versionCalc.CreatedAsOfDate);
				formulaArgs.Add(((CalcDef) versionCalc.ExceptionValue).BuildFormattedRuleFormula());
			}
			return string.Format("_getVersionedValue({0},{1})", builder, string.Join(",", formulaArgs));
		}
		
		/// <summary>
		/// Keeps one LogicTemplateInfo per template's SourceDefInfo, created and linked only when
		/// missing; no categories are applied here, unlike CreateSourceDefInfo.
		/// </summary>
		public LogicTemplateInfo EnsureSourceLogicTemplateInfo(TemplateDef templateDef)
		{
			SourceDefInfo sourceInfo = EnsureSourceDefInfo(templateDef);
			var info = sourceInfo.GetLinkedInfo<LogicTemplateInfo>();
			if (info == null)
			{
				info = InfoProvider.NewInfo<LogicTemplateInfo>();
				info.TemplateName = templateDef.Name;
				info.TemplateFullName = templateDef.GetFullName();
				((IDefInfo)info).SetSourceDefInfo(sourceInfo);
				sourceInfo.LinkedInfos.Add(info);
			}
			return info;
		}
	}
}
