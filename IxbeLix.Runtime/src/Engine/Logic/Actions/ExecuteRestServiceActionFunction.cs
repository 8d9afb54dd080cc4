/*
 * Compiles a REST service action into an expression block that, when run, collects named string
 * tokens from the action's inputs, calls the configured REST operation, rethrows any exception
 * carried by the response and can store the response content in a primitive target element. The
 * compiled block reaches the static helpers through MethodInfos held by the nested Expressions
 * class, calling CreateTokenList, AddRestServiceToken, InvokeRestService and AssignResult in that
 * order. InvokeRestService either calls straight through or goes through the session's data query
 * cache, keyed on the settings and token values that shape the request. InvokeNonCachedRestService
 * substitutes $name$ tokens into the URI template, body and headers, maps the verb, body format
 * and authentication type, then sends the request synchronously and wraps failures that are not
 * engine exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Data.Rest;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.Actions.Http;
using IxbeLix.Runtime.Engine.Logic.Actions.Http.AuthenticationProviders;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    /// <summary>
    /// Action function whose compiled expression performs one REST call and evaluates to
    /// TrueExpression.
    /// </summary>
    internal sealed class ExecuteRestServiceActionFunction : Function
    {
        public override Guid Id => FunctionIds.ExecuteRestServiceActionFunction;

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            // The cast throws InvalidCastException if the compiler passes any other info type for
            // this function id.
            var callInfo = (IExecuteRestServiceActionInfo) targetInfo;

            var blockExprs = new List<Expression>();
            var vars = new List<ParameterExpression>();

            // Both variables are scoped to the returned block, so each execution of the compiled
            // action gets its own response and token list.
            var varExpr_result = Expression.Variable(typeof(HttpServiceResponse));
            var varExpr_tokenValues = Expression.Variable(typeof(List<RestServiceToken>));

            vars.Add(varExpr_tokenValues);
            vars.Add(varExpr_result);

            // The list is created when the block runs, not at compile time, so tokens added by one
            // execution never accumulate into the next one's request or cache key.
            blockExprs.Add(Expression.Assign(varExpr_tokenValues, Expressions.CallCreateTokenList()));

            //generate expression to integrating any values passed in to the action
            foreach (var inputValueInfo in callInfo.InputValues)
            {
                // The input name is a compile-time constant; it is only routed through
                // instrumentation so traces record which token is being filled.
                var tokenNameExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, inputValueInfo, 
                    LogicInfoArgument.RestOperationInput_InputName, Expression.Constant(inputValueInfo.InputName));

                // Values are converted to string because AddRestServiceToken takes string
                // parameters and Expression.Call rejects argument expressions whose types do not
                // match.
                var tokenValueExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, inputValueInfo.InputValueSourceEvalInfo,
                    LogicInfoArgument.RestOperationInput_InputValue).EnsureCastToString();
                
                // Tokens are added in InputValues order, which is the order used for substitution
                // and for the comma-joined values in the cache key.
                blockExprs.Add(Expressions.CallAddRestServiceToken(varExpr_tokenValues, tokenNameExpr, tokenValueExpr));
            }

            var restOperationInfo = callInfo.RestOperation;
            var restServiceInfo = restOperationInfo.RestService;

            var restServiceSettingsExpr = RuleSessionDataProvider.Expressions.GetRestServiceSettings(compileContext, restServiceInfo);
            var restOperationSettingsExpr = RuleSessionDataProvider.Expressions.GetRestOperationSettings(compileContext, restOperationInfo);

            // WaitForResponse is fixed as a constant when the rule is compiled rather than read
            // from the runtime operation settings.
            var waitForResponseExpression = Expression.Constant(restOperationInfo.WaitForResponse, typeof(bool));

            var callExpr = Expressions.CallInvokeRestService(restServiceSettingsExpr, restOperationSettingsExpr, varExpr_tokenValues,
                waitForResponseExpression, compileContext.DataProviderExpr);

            blockExprs.Add(Expression.Assign(varExpr_result, ExpressionBuilder.InstrumentExternalCall(compileContext, callInfo.RestOperation, callExpr)));

            // Tracing is decided at compile time, and its reads of the response and of
            // response.Request come after the call but before the exception check, so a response
            // carrying an exception is still traced before it is rethrown.
            if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument)
            {
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_RequestUrl,
                    HttpServiceRequest.Expressions.Uri(HttpServiceResponse.Expressions.Request(varExpr_result))));
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_RequestMethod,
                    Expression.Constant(callInfo.RestOperation.Verb.ToString())));                
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_AuthenticationType,
                    Expression.Constant(callInfo.RestOperation.RestService.RestServiceAuthenticationType.ToString())));
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_ResponseStatusCode,
                    HttpServiceResponse.Expressions.StatusCode(varExpr_result)));
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_ResponseReasonPhrase,
                    HttpServiceResponse.Expressions.ReasonPhrase(varExpr_result)));
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_ResponseRetryAttempts,
                    HttpServiceResponse.Expressions.RetryAttempts(varExpr_result)));
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_ResponseBodyContentType,
                    HttpServiceResponse.Expressions.ContentType(varExpr_result)));
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_RequestHeaders,
                    HttpServiceRequest.Expressions.Headers(HttpServiceResponse.Expressions.Request(varExpr_result))));
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_ResponseHeaders,
                    HttpServiceResponse.Expressions.Headers(varExpr_result)));
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_RequestBody,
                    HttpServiceRequest.Expressions.Body(HttpServiceResponse.Expressions.Request(varExpr_result))));                
                blockExprs.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, callInfo.RestOperation, LogicInfoArgument.RestOperation_ResponseBody,
                    HttpServiceResponse.Expressions.Body(varExpr_result)));                
            }

            // exception check expression
            var resultExceptionExpr = HttpServiceResponse.Expressions.Exception(varExpr_result);

            // A response that carries an exception is rethrown here, after tracing and before any
            // assignment, so a failed call never writes into the target element.
            var resultExceptionCheckExpr = Expression.Condition(Expression.NotEqual(resultExceptionExpr, Expression.Constant(null, resultExceptionExpr.Type)),
                Expression.Throw(resultExceptionExpr), Expression.Empty());

            blockExprs.Add(resultExceptionCheckExpr);

            // Without a return-value target the response is still fetched and checked but its
            // content is discarded.
            if (callInfo.AssignReturnValueTargetEval != null)
            {
                var targetElementExpr = ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(
                    compileContext, callInfo.AssignReturnValueTargetEval, 0);
                
                blockExprs.Add(Expressions.CallAssignResult(varExpr_result, targetElementExpr, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr));
            }

            // A block's value is its last expression, so the compiled action evaluates to
            // TrueExpression whenever no exception was thrown.
            blockExprs.Add(TrueExpression);

            return Expression.Block(vars, blockExprs);
        }

        public static List<RestServiceToken> CreateTokenList()
        {
            return new List<RestServiceToken>();
        }

        /// <summary>
        /// Names are not checked for duplicates; with two tokens named "a" holding "x" and "y", the
        /// first substitution replaces every $a$ with "x" and the second finds nothing left to
        /// replace, though both values still enter the cache key.
        /// </summary>
        public static void AddRestServiceToken(List<RestServiceToken> list, string name, string value)
        {
            list.Add(new RestServiceToken(name, value));
        }

        /// <summary>
        /// Applies the return result of the execute service action to the supplied element.
        /// </summary>
        /// <param name="result">The service execution result which typically comes in the form of a json or xml string, but could also be an error.</param>
        /// <param name="targetElement">The target element to which to apply the string result.</param>
        /// <param name="scope">The current execution scope object.</param>
        /// <param name="frameId">The current frame ID tracking current change operations.</param>
        /// <param name="stack">The value stack to manipulate while performing the assignment.</param>
        public static void AssignResult(HttpServiceResponse result, IStateElement targetElement, DependencyScope scope, long frameId, IValueStack stack)
        {
            // Only primitive targets are accepted; the response's Content is written as is, and
            // any other data type raises CannotAssignReturnValueToNonPrimitive.
            if (targetElement.ElementInfo.DataType.IsPrimitive)
            {
                targetElement.SetValue(result.Content, scope, frameId, stack);
                return;
            }

            throw EngineExceptionFactory.CannotAssignReturnValueToNonPrimitive();
        }

        /// <summary>
        /// Every setting that can change the request or its response goes into the key, so two
        /// calls share a cached entry only when all these fields and the token values match. The
        /// password enters as its hash code in eight hex digits, and a null password leaves that
        /// field empty. Token values are joined in list order without their names.
        /// </summary>
        private static String CreateCacheKey(RestServiceSettings restServiceSettings, RestOperationSettings restOperationSettings, List<RestServiceToken> tokenValues)
        {
            return $"RS:{restServiceSettings.RootUrl}:{restOperationSettings.UriTemplate}:{restOperationSettings.CacheDuration.TotalSeconds}:" +
                $"{restServiceSettings.RestServiceAuthenticationType}:{restServiceSettings.UserName}:{restServiceSettings.Password?.GetHashCode().ToString("X8") ?? ""}:" +
                $"{restServiceSettings.Domain}:{restServiceSettings.X509CertificatePath}:{restServiceSettings.AllowUntrustedCertificates}:{String.Join(",", tokenValues.Select(token => token.Value))}:" +
                $"{restOperationSettings.Verb}:{restOperationSettings.BodyFormat}:{restOperationSettings.Body}:{String.Join(",", restOperationSettings.Headers.Select(h => h.HeaderName + "=" + h.HeaderValue))}";
        }

        public static HttpServiceResponse InvokeRestService(RestServiceSettings restServiceSettings, RestOperationSettings restOperationSettings, List<RestServiceToken> tokenValues,
            bool waitForResponse, RuleSessionDataProvider dataProvider)
        {
            // Only an exact zero duration bypasses the cache; any other duration goes through
            // GetOrAdd with the computed key.
            if (restOperationSettings.CacheDuration == TimeSpan.Zero)
            {
                return InvokeNonCachedRestService(restServiceSettings, restOperationSettings, tokenValues, waitForResponse, dataProvider);
            }
            else
            {
                var cacheKey = CreateCacheKey(restServiceSettings, restOperationSettings, tokenValues);
                
                // The factory captures all arguments for the real call, and the final predicate is
                // true only when the response carries no exception.
                return dataProvider.DataQueryCache.GetOrAdd(cacheKey, () => InvokeNonCachedRestService(restServiceSettings, restOperationSettings, tokenValues, waitForResponse, dataProvider),
                    restOperationSettings.CacheDuration, response => response.Exception == null);
            }
        }

        /// <summary>
        /// Immutable name/value pair with value equality, used to carry one substitution from the
        /// rule into the request.
        /// </summary>
        public sealed class RestServiceToken : IEquatable<RestServiceToken>
        {
            public RestServiceToken(String name, String value)
            {
                Name = name;
                Value = value;
            }

            public String Name { get;  }
            public String Value { get; }

            public bool Equals(RestServiceToken other)
            {
                if (other == null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // String == compares ordinally and treats two nulls as equal, matching
                // GetHashCode, which maps a null field to 0.
                return Name == other.Name && Value == other.Value;
            }

            public override bool Equals(Object obj) => ReferenceEquals(this, obj) || (obj is RestServiceToken other) && Equals(other);

            public override int GetHashCode()
            {
                unchecked
                {
                    // unchecked lets the multiply by 397 wrap on overflow instead of throwing when
                    // the enclosing project enables overflow checking.
                    return ((Name != null ? Name.GetHashCode() : 0)*397) ^ (Value != null ? Value.GetHashCode() : 0);
                }
            }

        }

        /// <summary>
        /// Builds an HttpServiceRequest from the settings and tokens, sends it and returns the
        /// response; every failure surfaces as an EngineException.
        /// </summary>
        public static HttpServiceResponse InvokeNonCachedRestService(RestServiceSettings restServiceSettings, RestOperationSettings restOperationSettings, List<RestServiceToken> tokenValues, 
            bool waitForResponse, RuleSessionDataProvider dataProvider)
        {
            try
            {
                // A null body is parsed as an empty string; the parsed outputs are the texts that
                // token substitution works on.
                PlaceholderTokenString.ParsePlaceholderTokenString(restOperationSettings.Body ?? "", out var body);
                PlaceholderTokenString.ParsePlaceholderTokenString(restOperationSettings.UriTemplate, out var uriTemplate);

                var requestBodySB = new StringBuilder(body);
                var relativeUriSB = new StringBuilder(uriTemplate);
                // The headers are copied into a new array and changed entries are replaced with
                // new HttpHeader instances, so substitution never alters the array held by the
                // operation settings.
                var headers = new HttpHeader[restOperationSettings.Headers.Length];
                restOperationSettings.Headers.CopyTo(headers, 0);

                foreach (var item in tokenValues)
                {
                    // Placeholders take the form $name$, so a token named id replaces every $id$
                    // occurrence. A null value makes Uri.EscapeDataString throw
                    // ArgumentNullException, which the general catch below wraps.
                    var token = "$" + item.Name + "$";
                    var value = item.Value;
                    // A value in the URI is escaped as data, e.g. a space as %20 and '/' as %2F.
                    relativeUriSB = relativeUriSB.Replace(token, Uri.EscapeDataString(value));
                    // Body values are escaped for form content only; escaping for JSON or XML is
                    // left to whatever built the value.
                    requestBodySB = requestBodySB.Replace(token, restOperationSettings.BodyFormat == RestOperationBodyFormat.FormEncoded ? Uri.EscapeDataString(value) : value);
                    // Header substitution inserts the value without any escaping.
                    for (int i = 0; i < headers.Length; i++)
                    {
                        var header = headers[i];
                        // Headers without a '$' are skipped; a header that has one but no matching
                        // token is rebuilt with the same text.
                        if (header.HeaderValue.IndexOf('$') >= 0)
                        {
                            headers[i] = new HttpHeader(header.HeaderName, header.HeaderValue.Replace(token, value));;
                        }
                    }
                }
                
                HttpMethod method;
                // Only GET, POST, PUT and DELETE are mapped; any other verb throws, and the catch
                // below wraps that as a web service exception.
                switch (restOperationSettings.Verb)
                {
                    case RestOperationVerb.Get:
                        method = HttpMethod.Get;
                        break;

                    case RestOperationVerb.Post:
                        method = HttpMethod.Post;
                        break;

                    case RestOperationVerb.Put:
                        method = HttpMethod.Put;
                        break;

                    case RestOperationVerb.Delete:
                        method = HttpMethod.Delete;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException($"REST verb '{restOperationSettings.Verb}' not supported.");
                }

                BodyFormat messageFormat;
                switch (restOperationSettings.BodyFormat)
                {
                    case RestOperationBodyFormat.Xml:
                        messageFormat = BodyFormat.Xml;
                        break;

                    case RestOperationBodyFormat.Json:
                        messageFormat = BodyFormat.Json;
                        break;

                    case RestOperationBodyFormat.FormEncoded:
                        messageFormat = BodyFormat.Form;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException($"REST body format '{restOperationSettings.BodyFormat}' not supported.");
                }

                IAuthenticationProvider authProvider;
                // NTLM and Kerberos share the network-credential provider, which also receives the
                // domain; Basic uses only user name and password.
                switch (restServiceSettings.RestServiceAuthenticationType)
                {
                    case RestServiceAuthenticationType.None:
                    // Custom requests go out with no credentials here; any token has to come from
                    // headers or token values.
                    case RestServiceAuthenticationType.Custom:
                        authProvider = new AnonymousAuthenticationProvider();
                        break;

                    case RestServiceAuthenticationType.Basic:
                        authProvider = new BasicAuthenticationProvider(restServiceSettings.UserName, restServiceSettings.Password);
                        break;

                    case RestServiceAuthenticationType.NTLM:
                    case RestServiceAuthenticationType.Kerberos:
                        authProvider = new NetworkCredentialAuthenticationProvider(restServiceSettings.UserName, restServiceSettings.Password, restServiceSettings.Domain);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException($"REST authentication type '{restServiceSettings.RestServiceAuthenticationType}' not supported.");
                }
                
                var bUri = restServiceSettings.RootUrl.TrimStart();
                if (!bUri.EndsWith("/")) { bUri += "/"; }
                var baseUri = new Uri(bUri);
                while (relativeUriSB.Length > 0 && relativeUriSB[0] == '/') { relativeUriSB.Remove(0, 1); }

                // A body is attached only for POST and PUT, so any body text configured for GET or
                // DELETE is dropped. The timeout is truncated to whole seconds, so 2.9 seconds
                // becomes 2.
                var request = new HttpServiceRequest
                {
                    BaseUri = baseUri,
                    RelativeUri = relativeUriSB.ToString(),
                    Method = method,
                    Body = (method == HttpMethod.Post || method == HttpMethod.Put) ? requestBodySB.ToString() : null,
                    Format = messageFormat,
                    AuthenticationProvider = authProvider,
                    Headers = headers,
                    ServiceSettings = restServiceSettings,
                    Timeout = (int) restOperationSettings.Timeout.TotalSeconds,
                    NumberOfRetries = restOperationSettings.NumberOfRetries,
                    WaitForResponse = waitForResponse,
                    HaltRuleExecutionBasedOnResponseCode = restOperationSettings.HaltRuleExecutionBasedOnResponseCode,
                    HttpStatusCodesIndicatingSuccess = restOperationSettings.HttpStatusCodesIndicatingSuccess
                };

                // A configured but missing certificate file fails the call before any request is
                // sent, rather than sending it without a client certificate.
                if (!String.IsNullOrEmpty(restServiceSettings.X509CertificatePath))
                {
                    if (!System.IO.File.Exists(restServiceSettings.X509CertificatePath))
                    {
                        throw new System.IO.FileNotFoundException("Unable to locate certificate file \"" + restServiceSettings.X509CertificatePath + "\"");
                    }
                    //X509KeyStorageFlags.DefaultKeySet will cause a WebException on Azure. The flag is used on other environments to prevent security alerts from the network.
                    request.Certificate = new X509Certificate2(restServiceSettings.X509CertificatePath, restServiceSettings.X509CertificatePassword, X509KeyStorageFlags.MachineKeySet);
                }

                // Send runs on a thread-pool thread while this method blocks on its result,
                // keeping the call synchronous for the compiled expression; GetResult rethrows the
                // original exception rather than an AggregateException.
                return Task.Run(() => HttpServiceClient.Send(request)).GetAwaiter().GetResult();
            }
            catch (EngineException)
            {
                // Engine exceptions keep their own type instead of being wrapped again as a web
                // service error.
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure, including format, certificate and mapping errors above, is
                // wrapped with the service name and the original exception as inner exception.
                throw EngineExceptionFactory.WebServiceException(restServiceSettings.Name, ex.Message, ex);
            }
        }

        /// <summary>
        /// Holds MethodInfos for the static helpers and builds the Expression.Call nodes that the
        /// compiled rule uses to invoke them.
        /// </summary>
        public static class Expressions
        {
            static Expressions()
            {
                // Taking each MethodInfo from a typed delegate binds the exact overload at compile
                // time, so a changed signature breaks the build instead of failing at run time.
                InvokeRestService = new Func<RestServiceSettings, RestOperationSettings, List<RestServiceToken>, bool, RuleSessionDataProvider, HttpServiceResponse>(
                    ExecuteRestServiceActionFunction.InvokeRestService).Method;

                AddRestServiceToken = new Action<List<RestServiceToken>, string, string>(ExecuteRestServiceActionFunction.AddRestServiceToken).Method;

                CreateTokenList = new Func<List<RestServiceToken>>(ExecuteRestServiceActionFunction.CreateTokenList).Method;

                AssignResult = new Action<HttpServiceResponse, IStateElement, DependencyScope, long, IValueStack>(
                    ExecuteRestServiceActionFunction.AssignResult).Method;
            }
            private static readonly System.Reflection.MethodInfo AddRestServiceToken;
            private static readonly System.Reflection.MethodInfo InvokeRestService;
            private static readonly System.Reflection.MethodInfo CreateTokenList;
            private static readonly System.Reflection.MethodInfo AssignResult;

            public static Expression CallAssignResult(Expression resultExpr, Expression elementExpr, Expression scopeExpr, Expression frameExpr, Expression valueStackExpr)
            {
                return Expression.Call(AssignResult, resultExpr, elementExpr, scopeExpr, frameExpr, valueStackExpr);
            }

            /// <summary>
            /// Expression.Call throws ArgumentException when an argument expression's type does not
            /// match the parameter, which is why callers convert token values to string first.
            /// </summary>
            public static Expression CallAddRestServiceToken(Expression listExpr, Expression nameExpr, Expression valueExpr)
            {
                return Expression.Call(AddRestServiceToken, listExpr, nameExpr, valueExpr);
            }

            public static Expression CallInvokeRestService(Expression restServiceSettingExpression, Expression restResourceInfoExpression, Expression tokenValuesExpression,
                Expression waitForResponseExpression, Expression dataCacheExpression)
            {
                return Expression.Call(InvokeRestService, restServiceSettingExpression, restResourceInfoExpression, tokenValuesExpression, waitForResponseExpression, dataCacheExpression);
            }

            /// <summary>
            /// Creates a list of tokens to use for passing information from the rule
            /// to the rest service actions for dynamic URI creation and payload replacement
            /// </summary>
            public static Expression CallCreateTokenList()
            {
                return Expression.Call(CreateTokenList);
            }
        }
    }
}
