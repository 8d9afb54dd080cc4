/*
 * Validates a REST operation definition and, only if every check passes, turns it into a data info
 * bound to its REST service. The loader runs all checks in sequence and folds each failure into
 * one flag, so every authoring error in the definition is recorded in one pass. It then adds the
 * info, copies the settings, and fills the header and input collections. The service is resolved
 * by name among the rule application's data infos, and the info later reports it as a consumed
 * dependency through AppendInfoUsages. Interface callers see the collections only through their
 * read-only views.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository;
using System.Text.RegularExpressions;

namespace IxbeLix.Repository.Infos
{
	internal class RestOperationInfo : DataInfo, IRestOperationInfo
	{
		private RestOperationInfoHeadersCollection _headers;
		private RestOperationInfoInputsCollection _inputs;

		protected override void Initialize ()
		{
			base.Initialize();

			// The collections are created here, so Headers and Inputs return null until Initialize
			// has run; each collection is given this info as its parent.
			this._headers = new RestOperationInfoHeadersCollection(this);
			this._inputs = new RestOperationInfoInputsCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// Records that this operation consumes its REST service, so the service appears as a
			// dependency of the operation.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.RestService);
		}

		IRestServiceInfo IRestOperationInfo.RestService
		{
			get { return this.RestService; }
		}

		/// <summary>
		/// Interface callers get the read-only view, not the mutable collection the loader fills.
		/// </summary>
		IRestOperationInfoHeadersCollection IRestOperationInfo.Headers
		{
			get { return this.Headers.ReadOnly; }
		}

		IRestOperationInfoInputsCollection IRestOperationInfo.Inputs
		{
			get { return this.Inputs.ReadOnly; }
		}

		public RestServiceInfo RestService { get; set; }
		public RestOperationVerb Verb { get; set; }
		public RestOperationBodyFormat BodyFormat { get; set; }
		public string UriPrototype { get; set; }
		public string BodyPrototype { get; set; }
		public int NumberOfRetries { get; set; }
		public int Timeout { get; set; }
		public bool HaltRuleExecutionBasedOnResponseCode { get; set; }
		public string HttpStatusCodesIndicatingSuccess { get; set; }
		public bool WaitForResponse { get; set; }
		public TimeSpan CacheDuration { get; set; }

		public RestOperationInfoHeadersCollection Headers
		{
			get { return this._headers; }
		}

		public bool Headers_HasMembers { get; set; }

		public RestOperationInfoInputsCollection Inputs
		{
			get { return this._inputs; }
		}

		public bool Inputs_HasMembers { get; set; }

		protected override string GetIconName()
		{
			return "WebService";
		}

		public override bool RequiresVersionDatesToResolve
		{
			get { return false; }
		}

		public class RestOperationDefLoader
		{
			/// <summary>
			/// The checks do not short-circuit: a failure only sets hasAuthoringError and the next
			/// check still runs, so a definition with a bad timeout and an unknown service reports
			/// both errors. The resolver assigns restServiceInfo on every path, null on failure,
			/// and it is used only after the early return.
			/// </summary>
			public static void LoadRestResourceDef(InfoLoadEngine engine, RestOperationDef restOperationDef)
			{
				bool hasAuthoringError = false;
				if (!engine.AuthoringErrorCheckers.Ensure_IsValidElementName(restOperationDef.Name, false, restOperationDef, "RestResource", null))
					hasAuthoringError = true;
				RestServiceInfo restServiceInfo;
				if (!Ensure_NameResolvesToRestServiceInfo(engine, restOperationDef, "RestService",
					restOperationDef.RestService, out restServiceInfo))
					hasAuthoringError = true;
				if (!Ensure_ValidNumberOfRetries(engine, restOperationDef))
					hasAuthoringError = true;
				if (!Ensure_ValidTimeoutValue(engine, restOperationDef))
					hasAuthoringError = true;
				if (!Ensure_ValidCacheDuration(engine, restOperationDef))
					hasAuthoringError = true;			
				if (!Ensure_StatusCodeSpecifiedWhenHaltRuleExecutionSpecified(engine, restOperationDef))
					hasAuthoringError = true;
				if (!Ensure_HttpStatusCodesAreValid(engine, restOperationDef))
					hasAuthoringError = true;
				if (!engine.AuthoringErrorCheckers.Ensure_NonIsNullOrWhitespaceProperty(restOperationDef, "UriPrototype", restOperationDef.UriPrototype))
					hasAuthoringError = true;
				if (!TokensAreValid(engine, restOperationDef, restOperationDef.UriPrototype, "UriPrototype"))
					hasAuthoringError = true;

				// A body is checked only for POST and PUT, and only when it is not empty; for any
				// other verb the body prototype is ignored.
				if (restOperationDef.Verb == RestOperationVerb.Post || restOperationDef.Verb == RestOperationVerb.Put)
				{
					if (!string.IsNullOrEmpty(restOperationDef.BodyPrototype) &&
						   !TokensAreValid(engine, restOperationDef, restOperationDef.BodyPrototype, "BodyPrototype"))
						hasAuthoringError = true;
				}
				if (!Ensure_HeaderNamesAreValid(engine, restOperationDef))
					hasAuthoringError = true;
				if (!Ensure_InputNamesAreValid(engine, restOperationDef))
					hasAuthoringError = true;
				if (!Ensure_InputTypesAreValid(engine, restOperationDef))
					hasAuthoringError = true;
				// If any check failed, nothing is added to the data infos, so an invalid
				// definition leaves no partial info behind.
				if (hasAuthoringError)
					return;

				var newInfo = engine.RuleAppInfo.DataInfos.AddNew<RestOperationInfo>();
				engine.CreateSourceDefInfo(restOperationDef, newInfo);

				newInfo.Name = restOperationDef.Name;
				newInfo.RestService = restServiceInfo;
				newInfo.Verb = restOperationDef.Verb;
				newInfo.BodyFormat = restOperationDef.BodyFormat;
				newInfo.NumberOfRetries = restOperationDef.NumberOfRetries;
				newInfo.Timeout = restOperationDef.Timeout;
				newInfo.HaltRuleExecutionBasedOnResponseCode = restOperationDef.HaltRuleExecutionBasedOnResponseCode;
				newInfo.HttpStatusCodesIndicatingSuccess = restOperationDef.HttpStatusCodesIndicatingSuccess;
				newInfo.UriPrototype = restOperationDef.UriPrototype;
				newInfo.WaitForResponse = restOperationDef.WaitForResponse;
				// The definition's CacheDuration counts seconds, so 90 becomes a TimeSpan of 1
				// minute 30 seconds; negative values were already rejected.
				newInfo.CacheDuration = TimeSpan.FromSeconds(restOperationDef.CacheDuration);

				// BodyPrototype is copied under the same verb and non-empty conditions as its
				// validation; otherwise it stays unset.
				if (restOperationDef.Verb == RestOperationVerb.Post || restOperationDef.Verb == RestOperationVerb.Put)
				{
					if (!string.IsNullOrEmpty(restOperationDef.BodyPrototype))
					{
						newInfo.BodyPrototype = restOperationDef.BodyPrototype;
					}
				}
				foreach (var header in restOperationDef.Headers)
				{
					var headerInfo = newInfo.Headers.AddNew();
					headerInfo.Name = header.Name;
					headerInfo.Value = header.Value;
				}
				foreach (var input in restOperationDef.Inputs)
				{
					var inputInfo = newInfo.Inputs.AddNew();
					inputInfo.Name = input.Name;
					// Ensure_InputTypesAreValid has already confirmed that each input's type
					// resolves as a primitive, and this step relies on that.
					inputInfo.DataType = engine.DataTypes.ResolveToPrimitiveDataType(input.DataType);
				}
			}
			/// <summary>
			/// Fails when halting on the response code is requested but the success codes are null
			/// or empty.
			/// </summary>
			private static bool Ensure_StatusCodeSpecifiedWhenHaltRuleExecutionSpecified(InfoLoadEngine engine, RestOperationDef restTemplateDef)
			{
				if (restTemplateDef.HaltRuleExecutionBasedOnResponseCode && string.IsNullOrEmpty(restTemplateDef.HttpStatusCodesIndicatingSuccess))
				{
					engine.RecordAuthoringError(restTemplateDef,
					AuthoringErrorMessages.Factory.ExpectedParameterWasNotSpecified("HttpStatusCodesIndicatingSuccess"));
					return false;
				}
				return true;
			}
			/// <summary>
			/// Applies only when halting is on and a code string exists. The pattern needs two
			/// three-digit codes starting with 1 to 5, joined by a hyphen: '200-299' passes, while
			/// '200' and '600-699' fail. The match is not anchored, so the range may sit anywhere
			/// in the string.
			/// </summary>
			private static bool Ensure_HttpStatusCodesAreValid(InfoLoadEngine engine, RestOperationDef restTemplateDef)
			{
				if (!restTemplateDef.HaltRuleExecutionBasedOnResponseCode || restTemplateDef.HttpStatusCodesIndicatingSuccess == null)
					return true;
				if (!Regex.Match(restTemplateDef.HttpStatusCodesIndicatingSuccess, @"[1-5]\d{2}-[1-5]\d{2}").Success)
				{
					engine.RecordAuthoringError(restTemplateDef, "HttpStatusCodesIndicatingSuccess",
						AuthoringErrorMessages.Factory.HttpStatusCodesInvalidFormat());
					return false;
				}
				return true;
			}
			/// <summary>
			/// Timeout must be strictly positive, so zero is rejected as well as negative values.
			/// </summary>
			private static bool Ensure_ValidTimeoutValue(InfoLoadEngine engine, RestOperationDef restTemplateDef)
			{
				if (restTemplateDef.Timeout <= 0)
				{
					engine.RecordAuthoringError(restTemplateDef, "Timeout", AuthoringErrorMessages.Factory.TimeoutMustBeGreaterThanZero());
					return false;
				}
				return true;
			}
			/// <summary>
			/// Zero is allowed; only a negative cache duration is an error.
			/// </summary>
			private static bool Ensure_ValidCacheDuration(InfoLoadEngine engine, RestOperationDef restOperationDef)
			{
				if (restOperationDef.CacheDuration < 0)
				{
					engine.RecordAuthoringError(restOperationDef, "CacheDuration", AuthoringErrorMessages.Factory.CacheDurationIsInvalid());
					return false;
				}
				return true;
			}
			/// <summary>
			/// Only 0 or 1 retries are accepted, so a value of 2 or -1 records an error.
			/// </summary>
			private static bool Ensure_ValidNumberOfRetries (InfoLoadEngine engine, RestOperationDef restTemplateDef)
			{
				if (restTemplateDef.NumberOfRetries != 0 && restTemplateDef.NumberOfRetries != 1)
				{
					engine.RecordAuthoringError(restTemplateDef, AuthoringErrorMessages.Factory.InvalidNumberOfRetriesSpecified());
					return false;
				}
				return true;
			}
			/// <summary>
			/// Every placeholder token in the prototype must name a declared input. All '$'
			/// characters are removed from a token before comparing, so '$id$' is looked up as
			/// 'id', and the match against input names is exact and case-sensitive. Each unmatched
			/// token records its own error, so all of them are reported.
			/// </summary>
			private static bool TokensAreValid(InfoLoadEngine engine, RestOperationDef restTemplateDef, string prototypeString, string sourceDefAspect)
			{
				var hasErrors = false;
				var placeholderPrototype = new PlaceholderTokenString(prototypeString);
				foreach (var token in placeholderPrototype.Tokens)
				{
					var parameterName = (token.Replace("$", ""));
					if (restTemplateDef.Inputs.FirstOrDefault(x => x.Name == parameterName) == null)
					{
						engine.RecordAuthoringError(restTemplateDef, sourceDefAspect, AuthoringErrorMessages.Factory.UnmatchedParameterName(parameterName));
						hasErrors = true;
					}
				}
				return !hasErrors;
			}
			private static bool Ensure_HeaderNamesAreValid(InfoLoadEngine engine, RestOperationDef restTemplateDef)
			{
				var hasErrors = false;
				// Positions are made one-based for the message, so the first header is reported as
				// 1.
				var headerNamesWithIndex = restTemplateDef.Headers.Select((header, index) => new { Name = header.Name, Index = index + 1 });
				// The set uses the default string comparer, so 'Accept' and 'accept' count as
				// different names. The first occurrence of a name is kept and each later repeat is
				// reported.
				var headerNamesInSameNamingContext = new HashSet<string>();
				foreach (var headerNameWithIndex in headerNamesWithIndex)
				{
					// A blank name is reported by its position and is not added to the set, so
					// several blank headers each give their own error rather than a duplicate
					// error.
					if (String.IsNullOrEmpty(headerNameWithIndex.Name))
					{
						engine.RecordAuthoringError(restTemplateDef, "Headers", AuthoringErrorMessages.Factory.RESTHeaderNameIsRequired(headerNameWithIndex.Index.ToString()));
						hasErrors = true;
					}
					else if (!headerNamesInSameNamingContext.Add(headerNameWithIndex.Name))
					{
						engine.RecordAuthoringError(restTemplateDef, "Headers",
							AuthoringErrorMessages.Factory.DuplicateNameInSameContext(headerNameWithIndex.Name, "Headers"));
						hasErrors = true;
					}
				}
				return !hasErrors;
			}

			private static bool Ensure_InputNamesAreValid(InfoLoadEngine engine, RestOperationDef restOperationDef)
			{
				var hasErrors = false;
				var inputNamesInSameNamingContext = new HashSet<string>();
				var inputNames = restOperationDef.Inputs.Select(input => input.Name);
				foreach (var inputName in inputNames)
				{
					BuildErrorMessage errorMessage;
					// An invalid name is not added to the duplicate set, so it produces only its
					// own error.
					if (!RepositoryValidation.IsValidElementName(inputName, true, true, out errorMessage))
					{
						engine.RecordAuthoringError(restOperationDef, "Inputs", errorMessage);
						hasErrors = true;
					}
					else if (!inputNamesInSameNamingContext.Add(inputName))
					{
						engine.RecordAuthoringError(restOperationDef, "Inputs", AuthoringErrorMessages.Factory.DuplicateNameInSameContext(inputName, "Inputs"));
						hasErrors = true;
					}
				}
				return !hasErrors;
			}

			private static bool Ensure_InputTypesAreValid(InfoLoadEngine engine, RestOperationDef restOperationDef)
			{
				var hasErrors = false;
				// Each input whose type does not resolve as a primitive gets its own error, which
				// names the input and its type.
				foreach (var input in restOperationDef.Inputs)
				{
					DataTypeInfo inputTypeInfo;
					if (!engine.DataTypes.TryResolveDataTypeAsPrimitive(input.DataType, out inputTypeInfo))
					{
						engine.RecordAuthoringError(restOperationDef, "Inputs", AuthoringErrorMessages.Factory.AdhocErrorMessage(
							string.Format("Datatype '{0}' on Input argument '{1}' is not a supported datatype for REST service parameters.  " +
							"REST service parameters must be a simple datatype such as string or number",
							input.Name, input.DataType)));
						hasErrors = true;
					}
				}
				return !hasErrors;
			}
			/// <summary>
			/// Shared resolver for REST service names. A blank name is reported as a blank
			/// property. A name whose lookup gives anything other than a RestServiceInfo, including
			/// nothing, is reported as unresolvable. The out value is null on every failure path.
			/// </summary>
			internal static bool Ensure_NameResolvesToRestServiceInfo(InfoLoadEngine engine, RuleRepositoryDefBase defErrorOwner, string sourceAspect, string endpointNameToResolve, out RestServiceInfo restServiceInfo)
			{
				if (string.IsNullOrEmpty(endpointNameToResolve))
				{
					engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
					restServiceInfo = null;
					return false;
				}

				var endpointInfo = engine.RuleAppInfo.DataInfos[endpointNameToResolve];
				if (endpointInfo is RestServiceInfo)
				{
					restServiceInfo = (RestServiceInfo)endpointInfo;
					return true;
				}
				engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.UnableToResolveExpressionToRestService(endpointNameToResolve));
				restServiceInfo = null;
				return false;
			}
		}
	}
}
