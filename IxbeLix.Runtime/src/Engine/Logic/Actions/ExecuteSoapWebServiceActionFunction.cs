/*
 * Compiles a call to a SOAP operation through a generated WCF proxy. At compile time a proxy
 * instance is obtained so that its type can be reflected for the operation method and for the
 * request and response message contract types. The generated lambda builds the request, calls the
 * method and maps the response. At run time a proxy is fetched again and passed with that lambda
 * to InvokeWebService, which retries on timeouts and then either closes or aborts the channel.
 * Service and operation names are instrumented before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.ServiceModel;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal class ExecuteSoapWebServiceActionFunction : Function
	{
		private static readonly Guid FunctionId = FunctionIds.ExecuteWebServiceActionFunction;
		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
		{
			var actionInfo = (IExecuteWebServiceActionInfo)info;

			// acquire proxy object
			var proxy = compileContext.RuleEngineArgs.DataProvider.GetSoapProxy(actionInfo.WebServiceEndPoint).GetInnerProxyForOperation(actionInfo.OperationName);
			var soapOperationNameExpr = Expression.Constant(actionInfo.OperationName);
			{
				// The operation must be a public method with the operation name and exactly one
				// parameter, the input message contract. No match throws the engine error, and
				// more than one match makes SingleOrDefault throw.
				var opMethod = proxy.GetType().GetMethods().SingleOrDefault(m => m.Name == actionInfo.OperationName && m.GetParameters().Length == 1);
				if(opMethod == null)
				{
					throw EngineExceptionFactory.UnableToResolveWebServiceOperation(actionInfo.OperationName, actionInfo.WebServiceEndPoint.Name);
				}

				var statements = new List<Expression>();
				var inputContractType = opMethod.GetParameters()[0].ParameterType;

				// create expression to map all ruleapp vals into messagecontract message
				var inputParam = Expression.Variable(inputContractType, "messageContractInput");
				statements.Add(Expression.Assign(inputParam, Expression.New(inputParam.Type)));
				Expression assignableMessageObj = inputParam;
				// The contract may have a field named Body whose type name equals the operation
				// name plus RequestBody, ignoring case (GetQuote gives GetQuoteRequestBody). If
				// so, that body object is created and the arguments map onto it; otherwise they
				// map onto the contract itself.
				var messageBodyField = inputContractType.GetFields().SingleOrDefault(f => f.Name == "Body" && f.FieldType.Name.ToLowerInvariant() == (actionInfo.OperationName + "RequestBody").ToLowerInvariant());
				if(messageBodyField != null)
				{
					assignableMessageObj = Expression.Field(inputParam, messageBodyField);
					statements.Add(Expression.Assign(assignableMessageObj, Expression.New(messageBodyField.FieldType)));
				}
				statements.Add(ValueMappingHelpers.MapOutbound(compileContext, assignableMessageObj, actionInfo.Arguments));
				// Headers map onto the message contract itself, not onto the body.
				statements.Add(ValueMappingHelpers.MapOutbound(compileContext, inputParam, actionInfo.SoapInputHeaders));

				// The lambda receives the proxy as ICommunicationObject and casts it back to the
				// reflected proxy type before calling the operation.
				var serviceObj = Expression.Parameter(typeof(ICommunicationObject));
				Expression invokeWebSvcExpr = ExpressionFactory.Call(Expression.Convert(serviceObj, proxy.GetType()), opMethod, inputParam);
				var outputParam = Expression.Variable(opMethod.ReturnType, "messageContractOutput");
				Expression assignResultMessageObj = outputParam;
				// The response uses the same Body lookup with the ResponseBody suffix: results map
				// from the body when it is present, while headers always map from the whole output
				// contract.
				messageBodyField = outputParam.Type.GetFields().SingleOrDefault(f => f.Name == "Body" && f.FieldType.Name.ToLowerInvariant() == (actionInfo.OperationName + "ResponseBody").ToLowerInvariant());
				if(messageBodyField != null)
				{
					assignResultMessageObj = Expression.Field(outputParam, messageBodyField);
				}
				statements.Add(Expression.Assign(outputParam, invokeWebSvcExpr));

				statements.Add(ValueMappingHelpers.MapInbound(compileContext, assignResultMessageObj, actionInfo.ResultMappings));
				statements.Add(ValueMappingHelpers.MapInbound(compileContext, outputParam, actionInfo.SoapOutputHeaders));

				Expression<Action<ICommunicationObject>> invokeExpr = Expression.Lambda<Action<ICommunicationObject>>(Expression.Block(new[] { inputParam, outputParam }, statements), serviceObj);

				// invoke the web service
				Expression bodyExpr = Expressions.Invoke(compileContext, actionInfo.WebServiceEndPoint,
					SoapProxy.Expressions.GetInnerProxyForOperation(RuleSessionDataProvider.Expressions.GetSoapProxy(compileContext, actionInfo.WebServiceEndPoint), soapOperationNameExpr),
					actionInfo.WebServiceEndPoint.RetryCount, invokeExpr);

				return Expression.Block(
					ExpressionBuilder.InstrumentFunctionArgument(compileContext, actionInfo, LogicInfoArgument.ServiceName, Expression.Constant(actionInfo.WebServiceEndPoint.ServiceName)),
					ExpressionBuilder.InstrumentFunctionArgument(compileContext, actionInfo, LogicInfoArgument.SoapOperationName, soapOperationNameExpr),
					ExpressionBuilder.InstrumentExternalCall(compileContext, actionInfo.WebServiceEndPoint, bodyExpr),
					TrueExpression);
			}
		}

		public static void InvokeWebService(IWebServiceInfo info, ICommunicationObject proxy, Action<ICommunicationObject> invokeService)
		{
			// A negative RetryCount counts as zero, so the call is attempted RetryCount + 1 times.
			// For RetryCount 2, timeouts on attempts 0 and 1 retry, and a timeout on attempt 2
			// aborts the proxy and throws the timeout error.
			var maxRetries = info.RetryCount < 0 ? 0 : info.RetryCount;
			var attempt = 0;
			try
			{
				for (; attempt <= maxRetries; attempt++)
				{
					try
					{
						invokeService(proxy);
						// The proxy is closed only after a successful call; every failure path
						// that leaves the loop aborts it instead.
						proxy.Close();
						return;
					}
					catch (TimeoutException ex)
					{
						if (attempt >= maxRetries)
						{
							proxy.Abort();
							throw EngineExceptionFactory.WebServiceTimeoutException(info.Name, info.TimeoutInMs.ToString(), info.RetryCount.ToString(), ex);
						}
					}
					catch (CommunicationException ex)
					{
						proxy.Abort();
						throw EngineExceptionFactory.WebServiceCommunicationException(info.Name, ex);
					}
					catch (Exception ex)
					{
						proxy.Abort();
						throw EngineExceptionFactory.WebServiceException(info.Name, ex.Message, ex);
					}
				}
			}
			catch (EngineException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw EngineExceptionFactory.WebServiceException(info.Name, ex.Message, ex);
			}
		}

		public static class Expressions
		{
			private static readonly MethodInfo _invokeWebServiceMethodInfo;

			static Expressions()
			{
				Action<IWebServiceInfo, ICommunicationObject, Action<ICommunicationObject>> invokeWebServiceAction = InvokeWebService;
				_invokeWebServiceMethodInfo = invokeWebServiceAction.Method;
			}

			public static Expression Invoke(FunctionCompileContext compileContext, IWebServiceInfo info, Expression proxy, int retryCount, Expression invokeService)
			{
				// The service info is passed as a registered constant, so InvokeWebService reads
				// RetryCount, Name and TimeoutInMs from it at run time.
				return ExpressionFactory.Call(_invokeWebServiceMethodInfo, compileContext.RegisterConstant(info), proxy, invokeService);
			}
		}
	}
}
