/*
 * Operation on a REST service: verb, body format, URI and body prototypes, retries, timeout,
 * success codes, wait and cache settings, and headers and inputs with has-members flags.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    internal interface IRestOperationInfo : IDataInfo, IInfo, Info
    {
        IRestServiceInfo RestService { get; }

        RestOperationVerb Verb { get; }

        RestOperationBodyFormat BodyFormat { get; }

        string UriPrototype { get; }

        string BodyPrototype { get; }

        int NumberOfRetries { get; }

        int Timeout { get; }

        bool HaltRuleExecutionBasedOnResponseCode { get; }

        /// <summary>
        /// Success codes are held as one string rather than a list, so any splitting falls to the
        /// consumer.
        /// </summary>
        string HttpStatusCodesIndicatingSuccess { get; }

        bool WaitForResponse { get; }

        TimeSpan CacheDuration { get; }

        IRestOperationInfoHeadersCollection Headers { get; }

        bool Headers_HasMembers { get; }

        IRestOperationInfoInputsCollection Inputs { get; }

        bool Inputs_HasMembers { get; }
    }
}
