/*
 * Carries a catalog error code and the def it concerns, storing the def as XML and the code's name
 * in State so that Def and Error can rebuild both after serialization. The public constructors
 * take the message from one of two GetMessage tables. The two-argument table covers codes whose
 * text needs only the def. The three-argument table covers codes that take caller-supplied text,
 * and it falls back to the two-argument table for a blank RuleAppNotExist. Codes missing from a
 * table get "ERROR: IxbeLixCatalogError.<code>". GetFormattedErrorMessage reads the stored def
 * back to tag the message with the def's name and kind from a rule application.
 */
using System;
using System.Text;
using IxbeLix.Common.Resources;
using IxbeLix.Repository.Service.Data;
using System.ComponentModel;
using System.Reflection;

namespace IxbeLix.Repository.Service
{
	[Serializable]
	public class IxbeLixCatalogException : RepositoryServiceException
	{
		/// <summary>
		/// Stores the def's XML under "__def" and the code's name, such as "DefNotExist", under
		/// "__error"; the Error property parses that name back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IxbeLixCatalogException(Data.Def def, IxbeLixCatalogError error)
			: base(GetMessage(def, error))
		{
			State["__def"] = Def.ToXml(def);
			State["__error"] = error.ToString();
		}

		/// <summary>
		/// errorSpecificMsg fills the placeholder in the message for the few error codes that take
		/// one; other codes get the generic "ERROR: IxbeLixCatalogError.Name" text.
		/// </summary>
		public IxbeLixCatalogException(Data.Def def, IxbeLixCatalogError error, string errorSpecificMsg)
			: base(GetMessage(def, error, errorSpecificMsg))
		{
			State["__def"] = Def.ToXml(def);
			State["__error"] = error.ToString();
			// Also kept in State so the caller's text travels with the exception alongside the def
			// and the code.
			State["__errorSpecificMsg"] = errorSpecificMsg;
		}

		/// <summary>
		/// The inner exception does not change the text. The message comes from the two-argument
		/// table, so codes that need caller text get their plain or generic form.
		/// </summary>
		public IxbeLixCatalogException(Data.Def def, IxbeLixCatalogError error, Exception innerException)
			: base(GetMessage(def, error), innerException)
		{
			State["__def"] = Def.ToXml(def);
			State["__error"] = error.ToString();
		}

		#region - Properties - Public -

		public virtual Data.Def Def
		{
			// Parses the stored XML on every read instead of keeping a Def instance.
			get { return Def.FromXml(State["__def"]); }
		}

		public virtual IxbeLixCatalogError Error
		{
			// Enum.Parse throws if the stored name is missing or no longer matches a member of
			// IxbeLixCatalogError.
			get { return ((IxbeLixCatalogError)(Enum.Parse(typeof(IxbeLixCatalogError), State["__error"]))); }
		}

		#endregion

		#region - Methods - Internal -

		/// <summary>
		/// Appends the def's name and kind to the message. The schema def gives "Locked - [Ruleapp
		/// - Schema]"; an item the rule application can find gives "Locked - [Name - TypeName]".
		/// Returns the bare message when no def is attached, when the lookup finds nothing, or when
		/// anything inside throws, such as a stored def that cannot be parsed.
		/// </summary>
		[Obfuscation]
		internal static string GetFormattedErrorMessage(IxbeLixCatalogException ex, RuleApplicationDef ruleapp)
		{
			if (ex == null)
			{
				throw new ArgumentNullException(nameof(ex));
			}

			if (ruleapp == null)
			{
				throw new ArgumentNullException(nameof(ruleapp));
			}

			try
			{
				var def = ex.Def;
				// When the stored def equals Def.None there is no item to name, so the message is
				// returned unchanged.
				if (def.Equals(Def.None))
				{
					return ex.Message;
				}

				def = ex.Def;
				string defName, defDescription;
				// The schema def is matched against SchemaGuid before the item lookup and gets
				// fixed labels instead of a looked-up name.
				if (def.Guid == ruleapp.SchemaGuid)
				{
					defName = "Ruleapp";
					defDescription = "Schema";
				}
				else
				{
					var defDef = ruleapp.LookupItemReturnNull(def.Guid);
					if (defDef == null)
					{
						return ex.Message;
					}
					defName = defDef.Name;
					// The runtime class name of the found item serves as its kind.
					defDescription = defDef.GetType().Name;
				}
				return string.Format("{0} - [{1} - {2}]", ex.Message, defName, defDescription);
			}
			catch (Exception)
			{
				// Any failure, including parsing State["__def"], falls back to the plain message
				// instead of throwing from an error path.
				return ex.Message;
			}
		}

		#endregion

		#region - Constructors - Protected -

		/// <summary>
		/// Sets neither "__def" nor "__error", so Def and Error have nothing of this instance's to
		/// read unless a subclass stores them.
		/// </summary>
		protected IxbeLixCatalogException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Lets a subclass supply its own message text while still storing the def and the code;
		/// DefCheckedOutByOtherUserException uses it this way.
		/// </summary>
		protected IxbeLixCatalogException(string message, Exception innerException, Data.Def def, IxbeLixCatalogError error)
			: base(message, innerException)
		{
			State["__def"] = Def.ToXml(def);
			State["__error"] = error.ToString();
		}

		#endregion

		#region - Methods - Private -

		/// <summary>
		/// Table for codes whose resource text takes caller text. The text fills the single
		/// placeholder, except for DefNameIsNotUnique, where the def type's name comes first and
		/// the text second.
		/// </summary>
		private static string GetMessage(Data.Def def, IxbeLixCatalogError error, string errorSpecificMsg)
		{
			string message = string.Empty;
			switch (error)
			{
				case IxbeLixCatalogError.DefNameIsNotUnique:
					message = string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefinitionNameNotUnique), def.DefType.Name, errorSpecificMsg);
					break;
				case IxbeLixCatalogError.DefIsBoundToRuleApp:
					message = string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefIsBoundToRuleApp), errorSpecificMsg);
					break;
				case IxbeLixCatalogError.DefCheckedOutByOtherUser:
					message = string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefCheckedOutByOtherUser), errorSpecificMsg);
					break;
				case IxbeLixCatalogError.AttemptedToCheckinNonExisitingSharedRevision:
					message = string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_CheckInNonExistingSharedRevision), errorSpecificMsg);
					break;
				case IxbeLixCatalogError.RuleAppNotExist:
					// Blank or whitespace text such as "  " falls back to the two-argument table.
					// That table fills in the def's guid instead, or uses the plain text when the
					// guid is empty.
					message = string.IsNullOrWhiteSpace(errorSpecificMsg) ? GetMessage(def, error) : string.Format(ResourceLoader.GetString(ResourceStrings.IDS_RuleAppNotExistSpecificMsg), errorSpecificMsg);
					break;
				default:
					// Codes outside these five are not looked up in the two-argument table; they
					// get the generic text directly, such as "ERROR:
					// IxbeLixCatalogError.DefNotExist".
					message = "ERROR: " + (typeof(IxbeLixCatalogError)).Name + "." + error.ToString();
					break;
			}
			return message;
		}

		/// <summary>
		/// Message table for codes without extra text. Codes not listed fall to the generic "ERROR:
		/// IxbeLixCatalogError.&lt;code&gt;" text.
		/// </summary>
		private static string GetMessage(Data.Def def, IxbeLixCatalogError error)
		{
			string message = string.Empty;
			switch (error)
			{
				case IxbeLixCatalogError.RuleAppCheckedOutByOtherUser:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppCheckedOutByOtherUser);
					break;
				// Returned as loaded, with no user name substituted; the three-argument table and
				// DefCheckedOutByOtherUserException format it with the name.
				case IxbeLixCatalogError.DefCheckedOutByOtherUser:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefCheckedOutByOtherUser);
					break;
				case IxbeLixCatalogError.DefCheckedOutInOtherRuleApp:
					// The def's guid fills the placeholder in its default hyphenated form.
					message = string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefCheckedOutInOtherRuleApp), def.Guid);
					break;
				case IxbeLixCatalogError.ExpectedCheckoutRecordMissing:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_ExpectedCheckoutRecordMissing);
					break;
				case IxbeLixCatalogError.DefNotLatestRevision:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_NotLatestRevision);
					break;
				case IxbeLixCatalogError.PublicRevisionNotExist:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_PublicRevisionNotExist);
					break;
				// An empty guid selects the parameterless text. Any other guid is written in "D"
				// form and upper-cased: 32 hex digits in 8-4-4-4-12 groups.
				case IxbeLixCatalogError.RuleAppNotExist:
					//The message has an optional parameter, if def is NoValue do not pass the parameter
					message = def.Guid == Guid.Empty ? ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppNotExist) : string.Format(ResourceLoader.GetString(ResourceStrings.IDS_RuleAppNotExistSpecificMsg), def.Guid.ToString("D").ToUpperInvariant());
					break;
				case IxbeLixCatalogError.DefNotExist:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefNotExist);
					break;
				case IxbeLixCatalogError.DefNotCheckedOut:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefNotCheckedOut);
					break;
				case IxbeLixCatalogError.MustCheckoutDefInMasterRuleApp:
					message = string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_MustCheckoutDefInMasterRuleApp), def.Guid);
					break;
				case IxbeLixCatalogError.RuleAppNotCheckedOut:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppNotCheckedOut);
					break;
				case IxbeLixCatalogError.CannotCheckoutRuleAppIfAnyDefsCheckedOut:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_CannotCheckoutRuleAppIfAnyDefsCheckedOut);
					break;
				case IxbeLixCatalogError.CannotLabelCheckedOutDef:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_CannotLabelCheckedOutDef);
					break;
				case IxbeLixCatalogError.LabelNotAppliedToDef:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_LabelNotAppliedToDef);
					break;
				case IxbeLixCatalogError.DefNotShareable:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefNotShareable);
					break;
				case IxbeLixCatalogError.DefIsDeprecated:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefIsDeprecated);
					break;
				case IxbeLixCatalogError.DefNotPartOfRuleApp:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefNotPartOfRuleApp);
					break;
				case IxbeLixCatalogError.DefNameIsNotUnique:
					// Rule applications get their own text. Other def types get their type name
					// with an empty second argument, where the three-argument table would put
					// caller text.
					message = def.DefType.Equals(typeof(RuleApplicationDef)) ? ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefinitionNameNotUniqueRuleApp) : string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefinitionNameNotUnique), def.DefType.Name, string.Empty);
					break;
				case IxbeLixCatalogError.DuplicateDefGuid:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DuplicateDefGuid);
					break;
				case IxbeLixCatalogError.CannotShareCheckedOutDef:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_CannotShareCheckedOutDef);
					break;
				case IxbeLixCatalogError.SharingDefTypeNotMatchSharedDefType:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_SharingDefTypeNotMatchSharedDefType);
					break;
				case IxbeLixCatalogError.CannotRefreshRevisionOfCheckedoutDef:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_CannotRefreshRevisionOfCheckedoutDef);
					break;
				case IxbeLixCatalogError.RuleAppNotVisibleToUser:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppNotVisibleToUser);
					break;
				case IxbeLixCatalogError.RuleAppHasCorrelatedStaleDefs:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppHasCorrelatedStaleDefs);
					break;
				case IxbeLixCatalogError.RuleAppSchemaCheckoutRequiresRuleAppCheckout:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppSchemaCheckoutRequiresRuleAppCheckout);
					break;
				case IxbeLixCatalogError.LabelDoesNotExist:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_LabelDoesNotExist);
					break;
				case IxbeLixCatalogError.LabelAlreadyExists:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_LabelAlreadyExists);
					break;
				case IxbeLixCatalogError.SchemaChildDefCannotLiveOutsideSchema:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_SchemaChildDefCannotLiveOutsideSchema);
					break;
				case IxbeLixCatalogError.NonSchemaChildDefCannotLiveInsideSchema:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_NonSchemaChildDefCannotLiveInsideSchema);
					break;
				case IxbeLixCatalogError.EntityRulesetCannotBeSharedIndependently:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_EntityRulesetCannotBeSharedIndependently);
					break;
				case IxbeLixCatalogError.IndependentRulesetCannotBeSharedAsEntityRuleset:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_IndependentRulesetCannotBeSharedAsEntityRuleset);
					break;
				case IxbeLixCatalogError.StaleDefsWereAlreadyUpdatedByAnotherUser:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_StaleDefsWereAlreadyUpdatedByAnotherUser);
					break;
				case IxbeLixCatalogError.RuleAppRevisionNotExist:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppRevisionNotExist);
					break;
				case IxbeLixCatalogError.RuleAppHasNoCheckouts:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppHasNoCheckouts);
					break;
				case IxbeLixCatalogError.RuleAppCheckedOut:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppCheckedOut);
					break;
				case IxbeLixCatalogError.CannotAddAutoGeneratedAssemblyDefsToExistingSchema:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_CannotAddAutoGeneratedAssemblyDefsToExistingSchema);
					break;
				case IxbeLixCatalogError.RuleAppNotActive:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppNotActive);
					break;
				case IxbeLixCatalogError.DefIsNotShareable:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefIsNotShareable);
					break;
				case IxbeLixCatalogError.MasterRuleAppHasChildDefs:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_MasterRuleAppHasChildDefs);
					break;
				case IxbeLixCatalogError.CannotModifyPriorDefRevision:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_CannotModifyPriorDefRevision);
					break;
				case IxbeLixCatalogError.RuleAppNotLatestRevision:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_RuleAppNotLatestRevision);
					break;
				case IxbeLixCatalogError.CannotDeleteLastRuleAppRevision:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_CannotDeleteLastRuleAppRevision);
					break;
				case IxbeLixCatalogError.SharedDefIsDeprecated:
					message = string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_SharedDefIsDeprecated), def.Guid);
					break;
				case IxbeLixCatalogError.SavedWorkspaceVersionIsNotLatest:
					// Formatting with an empty argument array still runs the resource text through
					// string.Format, so doubled braces in it collapse to single ones, unlike the
					// cases returned as loaded.
					message = string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_SavedWorkspaceVersionIsNotLatest), new object[0]);
					break;
				case IxbeLixCatalogError.WriteLockAcquisitionTimeout:
					message = ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_WriteLockAcquisitionTimeout);
					break;
				default:
					// Codes without a case here, such as DefIsBoundToRuleApp, get "ERROR:
					// IxbeLixCatalogError.DefIsBoundToRuleApp"; this is the text the
					// inner-exception constructor gives them.
					message = "ERROR: " + (typeof(IxbeLixCatalogError)).Name + "." + error.ToString();
					break;
			}
			return message;
		}
		#endregion

	}
}
