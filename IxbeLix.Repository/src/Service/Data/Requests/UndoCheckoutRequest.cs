/*
 * Asks the service to undo a checkout in one of three scopes built by the factory methods: the
 * whole rule app, a list of defs, or one checkout ID. No field records the scope directly.
 * Instead, CheckoutType infers it from which fields were set, testing CheckoutId first and then
 * Defs, with Int64.MinValue in CheckoutId marking an unset ID.
 */
using System;
using System.Collections.Generic;

namespace IxbeLix.Repository.Service.Data.Requests
{
    // ReSharper disable PartialTypeWithSinglePart
    // ReSharper disable RedundantNameQualifier
    // ReSharper disable RedundantInternalModifier
    // ReSharper disable UnusedMember.Global
    // ReSharper disable RedundantDefaultMemberInitializer

    [System.Xml.Serialization.XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    [System.ServiceModel.MessageContractAttribute(WrapperNamespace="http://www.ixbelix.com/XmlSchema/Schema", IsWrapped=true)]
    public class UndoCheckoutRequest : IxbeLix.Repository.Service.Requests.RepositoryWebRequest {

        [System.ServiceModel.MessageBodyMemberAttribute]
        public RuleAppMetadata Metadata;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public List<Def> Defs;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public bool AllowAnyUser;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public Def AppDef = Def.None;

        /// <summary>
        /// Int64.MinValue is the unset marker that CheckoutType tests, so a real checkout ID with
        /// that value would read as unset.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute]
        public long CheckoutId = Int64.MinValue;

        public UndoCheckoutRequest()
        {

        }

        /// <summary>
        /// Leaves Metadata and Defs null and CheckoutId at its marker, so CheckoutType reports
        /// ForRuleApp.
        /// </summary>
        public static UndoCheckoutRequest CreateForRuleApp(Def app, bool allowAnyUser)
        {
            UndoCheckoutRequest request = new UndoCheckoutRequest();
            request.AppDef = app;
            request.AllowAnyUser = allowAnyUser;
            return request;
        }

        /// <summary>
        /// Any non-null list, even an empty one, makes CheckoutType read ForDefs, while a null list
        /// makes it read ForRuleApp.
        /// </summary>
        public static UndoCheckoutRequest CreateForDefs(Def app, RuleAppMetadata metadata, List<Def> defs, bool allowAnyUser)
        {
            UndoCheckoutRequest request = new UndoCheckoutRequest();
            request.AppDef = app;
            request.Metadata = metadata;
            request.Defs = defs;
            request.AllowAnyUser = allowAnyUser;
            return request;
        }

        /// <summary>
        /// Any ID other than Int64.MinValue makes CheckoutType read ForCheckoutId regardless of
        /// Defs.
        /// </summary>
        public static UndoCheckoutRequest CreateForCheckoutId(Def app, RuleAppMetadata metadata, long checkoutId, bool allowAnyUser)
        {
            UndoCheckoutRequest request = new UndoCheckoutRequest();
            request.AppDef = app;
            request.Metadata = metadata;
            request.CheckoutId = checkoutId;
            request.AllowAnyUser = allowAnyUser;

            return request;

        }

        public enum UndoCheckoutType
        {
            ForRuleApp = 1,
            ForDefs = 2,
            ForCheckoutId = 3
        }

        public UndoCheckoutType CheckoutType
        {
            get
            {
                // For example, a request with CheckoutId 42 and a non-null Defs still reads
                // ForCheckoutId, while one with neither set reads ForRuleApp.
                if (CheckoutId != long.MinValue)
                    return UndoCheckoutType.ForCheckoutId;
                else if (Defs != null)
                    return UndoCheckoutType.ForDefs;
                else
                    return UndoCheckoutType.ForRuleApp;
            }
        }
    }
}
