/*
 * Turns an authored web-service operation definition into an action info, then builds its request
 * and response mappings for evaluation. The nested loader runs first: it resolves the endpoint and
 * converts input, output and SOAP header type mappings into trees of ValueMappingInfo, held in
 * four collections that Initialize creates. Build then compiles each mapping's internal
 * expression. Request sides are checked against the proxy's data and collection shape, while
 * result and output-header sides must be valid assignment targets. Trace and debug members
 * describe the call by endpoint URI, operation name, arguments and result mappings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Extensions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Utilities;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	internal class ExecuteWebServiceActionInfo : ActionInfo, IExecuteWebServiceActionInfo
	{
		public string OperationName { get; set; }
		public WebServiceInfo WebServiceEndPoint { get; set; }
		private ExecuteWebServiceActionInfoArgumentsCollection _arguments;
		/// <summary>
		/// Backed by a field that Initialize assigns, so this and the other three collection
		/// properties are null until Initialize has run.
		/// </summary>
		public ExecuteWebServiceActionInfoArgumentsCollection Arguments => _arguments;
		public bool Arguments_HasMembers { get; set; }
		private ExecuteWebServiceActionInfoResultMappingsCollection _resultMappings;
		public ExecuteWebServiceActionInfoResultMappingsCollection ResultMappings => _resultMappings;
		public bool ResultMappings_HasMembers { get; set; }
		private ExecuteWebServiceActionInfoSoapInputHeadersCollection _soapInputHeaders;
		public ExecuteWebServiceActionInfoSoapInputHeadersCollection SoapInputHeaders => _soapInputHeaders;
		public bool SoapInputHeaders_HasMembers { get; set; }
		private ExecuteWebServiceActionInfoSoapOutputHeadersCollection _soapOutputHeaders;
		public ExecuteWebServiceActionInfoSoapOutputHeadersCollection SoapOutputHeaders => _soapOutputHeaders;
		public bool SoapOutputHeaders_HasMembers { get; set; }

		IWebServiceInfo IExecuteWebServiceActionInfo.WebServiceEndPoint => this.WebServiceEndPoint;
		/// <summary>
		/// Callers using the interface get the ReadOnly view of each collection rather than the
		/// mutable one used while loading.
		/// </summary>
		IExecuteWebServiceActionInfoArgumentsCollection IExecuteWebServiceActionInfo.Arguments => this.Arguments.ReadOnly;
		IExecuteWebServiceActionInfoResultMappingsCollection IExecuteWebServiceActionInfo.ResultMappings => this.ResultMappings.ReadOnly;
		IExecuteWebServiceActionInfoSoapInputHeadersCollection IExecuteWebServiceActionInfo.SoapInputHeaders => this.SoapInputHeaders.ReadOnly;
		IExecuteWebServiceActionInfoSoapOutputHeadersCollection IExecuteWebServiceActionInfo.SoapOutputHeaders => this.SoapOutputHeaders.ReadOnly;

		internal class ExecuteWebServiceOperationActionDefLoader
		{
			/// <summary>
			/// Fills a new action info from the definition. An under-optimized action returns
			/// before any info is created. An unresolvable endpoint returns after the info is
			/// added, leaving WebServiceEndPoint null and all four collections empty.
			/// </summary>
			public static void LoadExecuteWebServiceActionDef(LogicDefLoadContext loadContext, ExecuteWebServiceOperationActionDef actionDef)
			{
				InfoLoadEngine engine = loadContext.InfoLoadEngine;
				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
					return;

				var wsActionInfo = loadContext.AddChildInfo<ExecuteWebServiceActionInfo>(actionDef);
				wsActionInfo.OperationName = actionDef.OperationName;
				// A blank operation name only records an authoring error; loading goes on with
				// that name.
				loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_NonIsNullOrWhitespaceProperty(actionDef, nameof(ExecuteWebServiceOperationActionDef.OperationName), actionDef.OperationName);

				WebServiceInfo endPoint;
				// On failure the checker is expected to report the error itself, so this method
				// just stops here.
				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ResolveToWebServiceEndpoint(actionDef, nameof(ExecuteWebServiceOperationActionDef.WebServiceEndPointName), actionDef.WebServiceEndPointName, out endPoint))
					return;

				wsActionInfo.WebServiceEndPoint = endPoint;

				// build arguments
				var inputMappings = actionDef.Inputs;
				if (inputMappings != null)
				{
					foreach (TypeMapping mapping in inputMappings)
					{
						// Each type mapping must wrap exactly one root field mapping. Zero is
						// skipped silently, and more than one records an error and skips only that
						// mapping.
						if (mapping.FieldMappings.Count == 1)
						{
							FieldMapping fieldMappingDef = mapping.FieldMappings [0];
							if (ExecuteWebServiceActionInfo.TryLoadPropInfoFromFieldMapping(engine, fieldMappingDef, out var propInfo))
							{
								wsActionInfo.Arguments.Add(propInfo);

								// Adds a child for every field of the mapped data type that the
								// author did not map explicitly, so a partly mapped object still
								// sends all its fields.
								var objArgs = LoadPropInfoFromObjectInitializer(engine, mapping);
								foreach (var argument in objArgs)
								{
									// Matching is by ExternalValueName. An explicitly loaded child
									// with the same external name wins, and the
									// initializer-derived one is dropped.
									var match = propInfo.ChildMappings.FirstOrDefault(propInfo1 => propInfo1.ExternalValueName.Equals(argument.ExternalValueName));
									if (match == null)
										propInfo.ChildMappings.Add(argument);
								}
							}
						}
						else if (mapping.FieldMappings.Count > 1)
						{
							engine.RecordAuthoringError(actionDef, "InputMappings", AuthoringErrorMessages.Factory.InvalidWebServiceFieldMapping());
						}
					}
				}

				// build return
				var resultMappings = actionDef.Outputs;
				if (resultMappings != null)
				{
					foreach (TypeMapping mapping in resultMappings)
					{
						if (mapping.FieldMappings.Count == 1)
						{
							FieldMapping fieldMappingDef = mapping.FieldMappings [0];
							if (ExecuteWebServiceActionInfo.TryLoadPropInfoFromFieldMapping(engine, fieldMappingDef, out var propInfo))
							{
								// A "[return]" mapping is renamed to the operation's result
								// element, e.g. operation "GetQuote" gives "GetQuoteResult". Build
								// depends on that suffix to pick its single-result path.
								if (fieldMappingDef.MappedName == "[return]")
								{
									propInfo.ExternalValueName = actionDef.OperationName + "Result";
								}
								wsActionInfo.ResultMappings.Add(propInfo);
							}
						}
						else if (mapping.FieldMappings.Count > 1)
						{
							engine.RecordAuthoringError(actionDef, "OutputMappings", AuthoringErrorMessages.Factory.InvalidWebServiceFieldMapping());
						}
					}
				}

				// SOAP request and response headers follow the same single-root rule, but unlike
				// arguments they get no fields added from an object initializer.
				var requestHeaderMappings = actionDef.RequestHeaders;
				if (requestHeaderMappings != null)
				{
					foreach (TypeMapping mapping in requestHeaderMappings)
					{
						if (mapping.FieldMappings.Count == 1)
						{
							FieldMapping fieldMappingDef = mapping.FieldMappings [0];
							if (ExecuteWebServiceActionInfo.TryLoadPropInfoFromFieldMapping(engine, fieldMappingDef, out var propInfo))
							{
								wsActionInfo.SoapInputHeaders.Add(propInfo);
							}
						}
						else if (mapping.FieldMappings.Count > 1)
						{
							engine.RecordAuthoringError(actionDef, "RequestHeaders", AuthoringErrorMessages.Factory.InvalidWebServiceFieldMapping());
						}
					}
				}

				var responseHeaderMappings = actionDef.ResponseHeaders;
				if (responseHeaderMappings != null)
				{
					foreach (TypeMapping mapping in responseHeaderMappings)
					{
						if (mapping.FieldMappings.Count == 1)
						{
							FieldMapping fieldMappingDef = mapping.FieldMappings [0];
							if (ExecuteWebServiceActionInfo.TryLoadPropInfoFromFieldMapping(engine, fieldMappingDef, out var propInfo))
							{
								wsActionInfo.SoapOutputHeaders.Add(propInfo);
							}
						}
						else if (mapping.FieldMappings.Count > 1)
						{
							engine.RecordAuthoringError(actionDef, "ResponseHeaders", AuthoringErrorMessages.Factory.InvalidWebServiceFieldMapping());
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds one mapping node and, recursively, its children. A blank FieldPath returns false,
		/// so the node and its whole subtree are dropped. An empty MappedPath throws a
		/// BuildException straight out of the loader.
		/// </summary>
		private static bool TryLoadPropInfoFromFieldMapping(InfoLoadEngine engine, FieldMapping fieldMappingDef, out ValueMappingInfo valueMappingInfo)
		{
			string internalPath = fieldMappingDef.FieldPath;
			if (string.IsNullOrWhiteSpace(internalPath))
			{
				valueMappingInfo = null;
				return false;
			}

			string psuedoExternalPath = fieldMappingDef.MappedPath;
			if (string.IsNullOrEmpty(psuedoExternalPath))
			{
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Proxy field value mapping was not specified"));
			}
			// Only the last dotted segment names the external value, e.g. "Response.Order.Total"
			// gives "Total". Empty segments from doubled dots are removed first.
			string[] pathParts = psuedoExternalPath.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			string externalValueName = pathParts [pathParts.Length - 1];

			valueMappingInfo = engine.NewInfo<ValueMappingInfo>();
			valueMappingInfo.InternalValueExpression = internalPath;
			valueMappingInfo.ExternalValueName = externalValueName;
			valueMappingInfo.DataType = ReflectionMappingUtility.GetFieldMappingDataType(fieldMappingDef.DataType);
			valueMappingInfo.IsCollection = fieldMappingDef.IsCollection;

			if (fieldMappingDef.FieldMappings != null && fieldMappingDef.FieldMappings.Count > 0)
			{
				foreach (FieldMapping childMappingDef in fieldMappingDef.FieldMappings)
				{
					// Children with blank field paths are skipped one by one, and the parent is
					// still returned as loaded.
					if (TryLoadPropInfoFromFieldMapping(engine, childMappingDef, out var childValueMappingInfo))
					{
						valueMappingInfo.ChildMappings.Add(childValueMappingInfo);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Lazy iterator that yields nothing unless the mapping's CLR type resolves to a container
		/// type. It produces one mapping per non-system field except "ExtensionData". It is called
		/// only when FieldMappings has exactly one entry, so index 0 is safe here.
		/// </summary>
		private static IEnumerable<ValueMappingInfo> LoadPropInfoFromObjectInitializer(InfoLoadEngine engine, TypeMapping typeMapping)
		{
			DataTypeInfo dataObjectInitTypeInfo = engine.DataTypes.ResolveCLRTypeToInfoDataType(engine, typeMapping.DataType, null, false, null, false);
			if (dataObjectInitTypeInfo != null && dataObjectInitTypeInfo.IsContainer)
			{
				var objMapping = typeMapping.FieldMappings[0];
				foreach (FieldInfo fieldDef in dataObjectInitTypeInfo.ToContainerInfo().Values.NonSystemFields)
				{
					if (fieldDef.Name == "ExtensionData")
						continue;

					var internalPath = fieldDef.Name;
					// An explicit child mapping for the field supplies the external path and data
					// type. Without one, the field name is used for both the internal and external
					// name, and DataType and IsCollection stay at their defaults.
					var fieldMappingDef = objMapping.FieldMappings.FirstOrDefault(mapping => mapping.FieldPath == fieldDef.Name);
					string psuedoExternalPath = fieldMappingDef?.MappedPath ?? fieldDef.Name;
					if (string.IsNullOrEmpty(psuedoExternalPath))
					{
						throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Proxy field value mapping was not specified"));
					}

					string [] pathParts = psuedoExternalPath.Split(new char [] { '.' }, StringSplitOptions.RemoveEmptyEntries);
					string externalValueName = pathParts [pathParts.Length - 1];

					ValueMappingInfo valueMappingInfo = engine.NewInfo<ValueMappingInfo>();
					valueMappingInfo.InternalValueExpression = internalPath;
					valueMappingInfo.ExternalValueName = externalValueName;
					if (fieldMappingDef != null)
					{
						valueMappingInfo.DataType = ReflectionMappingUtility.GetFieldMappingDataType(fieldMappingDef.DataType);
						valueMappingInfo.IsCollection = fieldMappingDef.IsCollection;
					}

					yield return valueMappingInfo;
				}
			}
		}

		protected override void Initialize()
		{
			base.Initialize();
			// Each collection is given this info as its owner; the loader adds into them right
			// after the info is created.
			_arguments = new ExecuteWebServiceActionInfoArgumentsCollection(this);
			_resultMappings = new ExecuteWebServiceActionInfoResultMappingsCollection(this);
			_soapInputHeaders = new ExecuteWebServiceActionInfoSoapInputHeadersCollection(this);
			_soapOutputHeaders = new ExecuteWebServiceActionInfoSoapOutputHeadersCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			// Arguments and input headers are read by the call, while result mappings and output
			// headers are written with the response. Hence the Consumes and Updates split.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.WebServiceEndPoint);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.Arguments.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.SoapInputHeaders.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, this.SoapOutputHeaders.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, this.ResultMappings.Cast<IInfo>());
		}

		/// <summary>
		/// Compiles the internal expression of each request mapping in the given context, then
		/// checks that its shape matches the proxy value. Mappings with an empty expression are
		/// skipped along with their children. Each check throws a BuildException, which Build
		/// catches through BuildAspectWithErrorCheck or its own catch.
		/// </summary>
		private static void BuildRequestEvalInfos(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext currentContext, IEnumerable<ValueMappingInfo> propInfos)
		{
			foreach (ValueMappingInfo propInfo in propInfos)
			{
				if (!string.IsNullOrEmpty(propInfo.InternalValueExpression))
				{
					propInfo.InternalValueEval = engine.BuildEvalInfo(taskFrame, currentContext, propInfo.InternalValueExpression);

					var resultDataType = propInfo.InternalValueEval.ResultDataType;
					// The service-side value counts as complex when the expression yields an
					// entity, complex value, or a collection of either; the proxy side only when
					// its declared DataType is Entity.
					var isComplexServiceValue = resultDataType.IsEntity || resultDataType.IsEntityCollection || resultDataType.IsComplex || resultDataType.IsComplexCollection;
					var isComplexProxyObject = propInfo.DataType == IxbeLix.Repository.DataType.Entity;

					// Collection-ness is checked before complexity, so a mapping wrong on both
					// reports the collection mismatch.
					if (propInfo.InternalValueEval.ResultDataType.IsCollection && !propInfo.IsCollection)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.WebServiceFieldMappingTargetNotCollection(propInfo.ExternalValueName, propInfo.InternalValueEval.ExpressionSyntax));
					}
					else if (!propInfo.InternalValueEval.ResultDataType.IsCollection && propInfo.IsCollection)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.WebServiceFieldMappingTargetIsCollection(propInfo.ExternalValueName, propInfo.InternalValueEval.ExpressionSyntax));
					}
					else if (isComplexProxyObject && !isComplexServiceValue )
					{
						throw new BuildException(AuthoringErrorMessages.Factory.WebServiceFieldMappingTargetIsEntity(propInfo.ExternalValueName, propInfo.InternalValueEval.ExpressionSyntax));
					}
					else if(!isComplexProxyObject && isComplexServiceValue)
					{
						// One case is allowed: a collection mapping whose item container has
						// exactly one non-system field and a field named "Value". A list of such
						// wrappers then maps to a plain proxy collection; any other complex value
						// under a non-entity proxy throws.
						var acceptContainerBecauseItIsAViewableValue = true;
						if (propInfo.IsCollection)
						{
							var cisType = (ContainerInfo)resultDataType.ToCollectionInfo().MemberDataType;
							var valueFieldInfo = cisType.GetField("Value");
							if (cisType.Values.NonSystemFields.Count() == 1 && valueFieldInfo != null)
								acceptContainerBecauseItIsAViewableValue = false;
						}
						if(acceptContainerBecauseItIsAViewableValue)
							throw new BuildException(AuthoringErrorMessages.Factory.WebServiceFieldMappingTargetNotEntity(propInfo.ExternalValueName, propInfo.InternalValueEval.ExpressionSyntax));
					}

					var resultContext = propInfo.InternalValueEval.ResultContext;
					// Children are compiled relative to the parent's result. For a collection they
					// use the item context, for a container the container itself. A scalar with
					// children throws.
					if (propInfo.InternalValueEval.ResultDataType.IsCollection)
					{
						ResultContext contextOfCollectionItems = resultContext.GetMemberContext();
						BuildRequestEvalInfos(engine, taskFrame, EvalSchemaContext.New(contextOfCollectionItems), propInfo.ChildMappings);
					}
					else
						if (propInfo.InternalValueEval.ResultDataType.IsContainer)
					{
						BuildRequestEvalInfos(engine, taskFrame, EvalSchemaContext.New(resultContext), propInfo.ChildMappings);
					}
					else if (propInfo.ChildMappings.Count > 0)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.InvalidServiceFieldMappingChildFieldsUnderFieldWithNoChildren());
					}
				}
			}
		}

		/// <summary>
		/// Every build step runs inside one try, so the first BuildException not handled deeper
		/// stops the remaining steps and is recorded once against this info with no property name.
		/// </summary>
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			try
			{
				base.Build(engine, taskFrame);
				// The action is typed as a boolean function call whatever the operation returns.
				this.DataType = engine.DataTypes.Boolean;
				this.FunctionId = FunctionIds.ExecuteWebServiceActionFunction;

				var operationContext = EvalSchemaContext.NewFromSource(this);


				BuildAspectWithErrorCheck(engine, nameof(Arguments), delegate 
				{
					BuildRequestEvalInfos(engine, taskFrame, operationContext, this.Arguments);
				});

				BuildAspectWithErrorCheck(engine, nameof(SoapInputHeaders), delegate 
				{
					BuildRequestEvalInfos(engine, taskFrame, operationContext, this.SoapInputHeaders);
				});


				// A lone result mapping whose name ends with "Result", as the "[return]" rename
				// produces, is handled as the single return value. Anything else is handled
				// mapping by mapping.
				bool isSimpleReturnPattern = this.ResultMappings.Count == 1 && this.ResultMappings.First().ExternalValueName.EndsWith("Result");
				using (taskFrame.BeginFrame("Process Result"))
				{
					if (this.ResultMappings.Count > 0)
					{
						if (isSimpleReturnPattern)
						{
							BuildResultHandlingLogic(engine, taskFrame, operationContext, this.ResultMappings.First());
						}
						else
						{
							BuildResultHandlingLogic(engine, taskFrame, operationContext, this.ResultMappings);
						}
					}
				}

				using (taskFrame.BeginFrame(nameof(SoapOutputHeaders)))
				{
					if (this.SoapOutputHeaders.Count > 0)
					{
						// Output headers get their own fresh source context rather than sharing
						// operationContext.
						BuildResultHandlingLogic(engine, taskFrame, EvalSchemaContext.NewFromSource(this), this.SoapOutputHeaders);
					}
				}
			}
			catch (BuildException ex)
			{
				engine.RecordAuthoringError(this, null, ex);
			}
		}

		protected void BuildResultHandlingLogic(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext targetSchemaContext, IEnumerable<ValueMappingInfo> valueMappings)
		{
			foreach (ValueMappingInfo propertyInfo in valueMappings)
			{
				BuildResultHandlingLogic(engine, taskFrame, targetSchemaContext, propertyInfo);
			}
		}
		/// <summary>
		/// Compiles one result mapping as an assignment target and recurses into its children. An
		/// empty expression skips the mapping and its whole subtree.
		/// </summary>
		protected void BuildResultHandlingLogic(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext targetSchemaContext, ValueMappingInfo propertyInfo)
		{
			if(string.IsNullOrEmpty(propertyInfo.InternalValueExpression))
			{
				return;
			}

			propertyInfo.InternalValueEval = engine.BuildEvalInfo(taskFrame, targetSchemaContext, propertyInfo.InternalValueExpression);

			ResultContext resultContext = propertyInfo.InternalValueEval.ResultContext;
			DataTypeInfo resultDataType = resultContext.DataTypeInfo;
			if (resultDataType.IsPrimitive)
			{
				BuildErrorMessage message;
				// A primitive target is checked only when it resolves to a value info; that value
				// info decides whether this action may assign it.
				if (resultContext.IsValueInfo && !resultContext.ToValueInfo().SupportsAuthoredValueAssignment(this, out message))
					throw new BuildException(message);
			}
			else if (resultDataType.IsCollection)
			{
				DataTypeInfo resultElementDataType = resultDataType.ToCollectionInfo().MemberDataType;
				// Response items can only be written field by field, so the collection's member
				// type must be a container.
				if (!resultElementDataType.IsContainer)
				{
					throw new BuildException(AuthoringErrorMessages.Factory.TargetCollectionDoesNotSupportMemberValueAssignments(propertyInfo.InternalValueExpression));
				}

				foreach (ValueMappingInfo childMapping in propertyInfo.ChildMappings)
				{
					// Children are compiled against the member container type, not the collection,
					// since each response item is written as one element.
					EvalSchemaContext elementContext = EvalSchemaContext.New(resultElementDataType.ToContainerInfo());
					BuildResultHandlingLogic(engine, taskFrame, elementContext, childMapping);
				}
			}
			else if (resultDataType.IsContainer)
			{
				if (resultContext.IsValueInfo)
					propertyInfo.InternalValueEval = engine.BuildEvalToGetOrCreateContainer(propertyInfo.InternalValueEval);
				foreach (ValueMappingInfo childMapping in propertyInfo.ChildMappings)
				{
					BuildResultHandlingLogic(engine, taskFrame, EvalSchemaContext.New(resultDataType.ToContainerInfo()), childMapping);
				}
			}
			else
			{
				throw new BuildException(AuthoringErrorMessages.Factory.ExpressionIsNotAValidAssignmentTarget(propertyInfo.InternalValueExpression));
			}
		}

		protected override string GetIconName()
		{
			return "ExecuteWebService";
		}

		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			yield return new LogicDebugItem("ActionDebugString", ActionDebugString);
		}

		public string ActionDebugString
		{
			get
			{
				// Without a resolved endpoint, as after a failed lookup in the loader, the debug
				// text is "#Error#" rather than a partial rendering.
				if (WebServiceEndPoint == null)
					return "#Error#";
				string argsFuncStr = FunctionEvalInfo.RenderToFunctionString("Arguments", this.Arguments);
				string uri = this.WebServiceEndPoint.WsdlUri;
				string opName = this.OperationName;
				string outputsFuncStr = FunctionEvalInfo.RenderToFunctionString("ResultMappings", this.ResultMappings);
				// Renders as ExecuteWebService(uri, operation, Arguments(...),
				// ResultMappings(...)). SOAP headers are not part of the debug text.
				string asString = FunctionEvalInfo.RenderToFunctionString("ExecuteWebService", uri, opName, argsFuncStr, outputsFuncStr);
				return EvalInfo.FormatExpressionForDebug(asString);
			}
		}

		protected TraceActivityType TraceEventActivityType => TraceActivityType.ExecuteWebServiceAction;

		static class TraceLiterals
		{
			public const string WebService = "Web Service";
			public const string Uri = "Uri";
			public const string OperationName = "Operation Name";
		}

		/// <summary>
		/// Tells the shared trace generator which logic arguments to show as attributes and under
		/// which labels. The web-service entry also copies the service frame's result onto the
		/// parent event, and the result action is shown as a composed action.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = new[]
		{	new EvaluationDetailConfig(LogicInfoArgument.WebService, EvaluationDetailType.Attribute, TraceLiterals.WebService, (parentTraceEvent, wsFrame) =>
				{
					parentTraceEvent.Result = wsFrame.Result;
				}),
			new EvaluationDetailConfig(LogicInfoArgument.ToAddress, EvaluationDetailType.Attribute, TraceLiterals.Uri),
			new EvaluationDetailConfig(LogicInfoArgument.MethodName, EvaluationDetailType.Attribute, TraceLiterals.OperationName),
			new EvaluationDetailConfig(LogicInfoArgument.ResultAction, EvaluationDetailType.ComposedAction)
		};

		/// <summary>
		/// Creates this action's trace event from the frame's value with the web-service activity
		/// type, then lets the shared helper add evaluation details using the configs above.
		/// </summary>
		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(
				infoResolver.CreateTraceEvent(
					parentEventId,
					frame,
					TraceEventActivityType,
					null,
					frame.Value,
					false,
					languageRuleDefId,
					legacyDecisionTableDefId),
				frame,
				infoResolver,
				languageRuleDefId,
				true, 
				true, 
				EvaluationDetailConfigs);
		}
	}

}
