/*
 * Holds the settings of a web service call template and turns them into an
 * ExecuteWebServiceOperationActionDef for each template value. The settings are an endpoint name,
 * an operation name, four type mapping collections, a retry count and a timeout. WebServices and
 * Operations are excluded from XML. Validation runs on two paths. GetInvalidMessagesListInternal
 * requires both names beyond the base checks. CheckForValidationErrors also looks the operation up
 * on the endpoint in the rule application and checks that array types agree in the mappings.
 * Refactoring follows renames of web service endpoints.
 */
using IxbeLix.Repository.RuleElements;
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Templates;
using System.Xml.Serialization;
using IxbeLix.Repository.Expressions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Vocabulary.DefTemplates
{
    [Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ExecuteWebServiceTemplateDef : DefTemplateBaseDef, IExecuteWebServiceOperationActionDef
    {
        private string _webServiceEndPointName = null;
        private string _operationName = null;
        private IEnumerable<WebServiceDef> _webServices = null;
        private IEnumerable<ExecuteWebServiceOperationActionDef> _operations;
        private int _retry;
        private int _timeoutMs;


        [XmlIgnore]
        public IEnumerable<WebServiceDef> WebServices
        {
            get { return _webServices; }
            set
            {
                // Change is detected by reference, so assigning a different list with equal
                // contents still raises WebServices.
                if (!ReferenceEquals(_webServices, value))
                {
                    _webServices = value;
                    OnPropertyChanged("WebServices");
                }
            }
        }

        [XmlIgnore]
        public IEnumerable<ExecuteWebServiceOperationActionDef> Operations
        {
            get { return _operations; }
            set
            {
                if (!ReferenceEquals(_operations, value))
                {
                    _operations = value;
                }
            }
        }

        [ModelProperty]
        public string WebServiceEndPointName
        {
            get { return _webServiceEndPointName; }
            set
            {
                if (_webServiceEndPointName != value)
                {
                    _webServiceEndPointName = value;
                    OnPropertyChanged("WebServiceEndPointName");
                }
            }
        }

        [ModelProperty]
        public string OperationName
        {
            get { return _operationName; }
            set
            {
                if (_operationName != value)
                {
                    _operationName = value;
                    OnPropertyChanged("OperationName");
                }
            }
        }

        /// <summary>
        /// Each mapping collection starts out empty, so reads return a non-null collection until a
        /// setter assigns null. The setter makes this template the parent of any collection it is
        /// given.
        /// </summary>
        private TypeMappingCollection _inputs = new TypeMappingCollection();
        public TypeMappingCollection Inputs {
            get { return _inputs; }
            set {
                _inputs = value;
                if (_inputs != null) { _inputs._itemParent = this; }
                OnPropertyChanged("Inputs");
            }
        }

        private TypeMappingCollection _requestHeaders = new TypeMappingCollection();
        public TypeMappingCollection RequestHeaders {
            get { return _requestHeaders; }
            set {
                _requestHeaders = value;
                if (_requestHeaders != null) { _requestHeaders._itemParent = this; }
                OnPropertyChanged("RequestHeaders");
            }
        }

        private TypeMappingCollection _outputs = new TypeMappingCollection();
        public TypeMappingCollection Outputs {
            get { return _outputs; }
            set {
                _outputs = value;
                if (_outputs != null) { _outputs._itemParent = this; }
                OnPropertyChanged("Outputs");
            }
        }

        private TypeMappingCollection _responseHeaders = new TypeMappingCollection();
        public TypeMappingCollection ResponseHeaders {
            get { return _responseHeaders; }
            set {
                _responseHeaders = value;
                if (_responseHeaders != null) { _responseHeaders._itemParent = this; }
                OnPropertyChanged("ResponseHeaders");
            }
        }

        public int Retry {
            get { return _retry; }
            set {
                _retry = value;
                OnPropertyChanged("Retry");
            }
        }

        public int TimeoutMs {
            get { return _timeoutMs; }
            set {
                _timeoutMs = value;
                OnPropertyChanged("TimeoutMs");
            }
        }

        public override TemplateType TemplateType
        {
            get { return TemplateType.ExecuteWebService; }
        }

        /// <summary>
        /// Name and Guid come from the template value. The endpoint, operation, mappings, timeout
        /// and retry are taken from the template with no placeholder filling, so every value built
        /// from this template calls the same operation with the same settings.
        /// </summary>
        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            return new ExecuteWebServiceOperationActionDef
            {
                Name = valueDef.Name,
                Guid = valueDef.Guid,
                OperationName = OperationName,
                WebServiceEndPointName = WebServiceEndPointName,
                Inputs = Inputs,
                Outputs = Outputs,
                RequestHeaders = RequestHeaders,
                ResponseHeaders = ResponseHeaders,
                TimeoutMs = TimeoutMs,
                Retry = Retry
            };
        }

        /// <summary>
        /// Beyond the base, only the endpoint and operation names are compared. The cast requires
        /// editedDef to be this type.
        /// </summary>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages) {
            bool differencesFound = base.FindModifiedDifferences(editedDef, messages);
            var edited = (ExecuteWebServiceTemplateDef)editedDef;
            if (WebServiceEndPointName != edited.WebServiceEndPointName)
            {
                differencesFound = true;
                AddStandardChangeMessage(messages, "Web Service EndPoint Name", WebServiceEndPointName,
                    edited.WebServiceEndPointName);
            }

            if (OperationName != edited.OperationName) {
                differencesFound = true;
                AddStandardChangeMessage(messages, "Operation Name", OperationName, edited.OperationName);
            }


            return differencesFound;
        }

        protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors) {
            base.GetInvalidMessagesListInternal(ruleAppValidation, errors);

            if (String.IsNullOrEmpty(WebServiceEndPointName)) {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Web Service name is required."));
            }

            if (String.IsNullOrEmpty(OperationName)) {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Operation is required."));
            }
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e) {
            base.HandleRuleRefactor(e);
            if (e.RefactorType == RuleRefactorType.DefRenaming) {
                var de = (DefNameRefactorEventArgs)e;
                // The endpoint name follows a rename only when the renamed def is a WebServiceDef,
                // so another kind of def sharing the old name leaves it unchanged.
                if (WebServiceEndPointName == de.OldName && de.Def is WebServiceDef) {
                    WebServiceEndPointName = de.NewName;
                }
            }
        }

        /// <summary>
        /// Runs the array check on all four mapping collections and tags each error with its
        /// mapping kind.
        /// </summary>
        private void CheckForValidTypeMappingType(List<CompileError> errors) {
            CheckForValidTypeMappingType(Inputs, ExecuteWebServiceOperationActionDef.TypeMappingType.Input, errors);
            CheckForValidTypeMappingType(Outputs, ExecuteWebServiceOperationActionDef.TypeMappingType.Output, errors);
            CheckForValidTypeMappingType(RequestHeaders, ExecuteWebServiceOperationActionDef.TypeMappingType.RequestHeader, errors);
            CheckForValidTypeMappingType(ResponseHeaders, ExecuteWebServiceOperationActionDef.TypeMappingType.ResponseHeader, errors);
        }

        /// <summary>
        /// For each mapping with at least one field mapping, if the mapping's type or its first
        /// field mapping's type ends in "[]", the two types must match exactly. For example,
        /// "Order[]" with a first field of "Order" adds an error, while "Order[]" with "Order[]"
        /// passes. "string" with "int" is not checked because neither is an array. A null
        /// collection is skipped, and the list that was passed in is returned.
        /// </summary>
        private List<CompileError> CheckForValidTypeMappingType(TypeMappingCollection typeMappings, ExecuteWebServiceOperationActionDef.TypeMappingType type , List<CompileError> errors) {
            if (typeMappings != null) {
                foreach (var mapping in typeMappings) {
                    if (mapping.FieldMappings.Any()) {
                        if (mapping.FieldMappings.First().DataType.EndsWith("[]") || mapping.DataType.EndsWith("[]")) {
                            if (mapping.DataType != mapping.FieldMappings.First().DataType) {
                                errors.Add(RepositoryValidationErrors.ExecuteWebServiceMappingDatatypeInvalid(this, mapping.DataType, mapping.Name, mapping.FieldMappings.First().DataType, type.ToString()));
                            }
                        }
                    }
                }
            }

            return errors;
        }

        /// <summary>
        /// A missing endpoint name returns early, so the operation and mapping checks only run when
        /// a name is present. A missing operation name still lets the mapping check run.
        /// </summary>
        internal override void CheckForValidationErrors(List<CompileError> errors) {
            base.CheckForValidationErrors(errors);
            RepositoryValidation.CheckFor_BlankOrInvalidName(this, Name, false, errors);

            if (String.IsNullOrEmpty(WebServiceEndPointName)) {
                errors.Add(RepositoryValidationErrors.WebServiceEndpointNameIsRequired(this));
                return;
            }
            if (String.IsNullOrEmpty(OperationName)) {
                errors.Add(RepositoryValidationErrors.OperationNameIsRequired(this));
            }
            else {
                CheckForValidOperationName(errors);
            }
            CheckForValidTypeMappingType(errors);
        }

        private void CheckForValidOperationName(List<CompileError> errors) {
            // An unknown or non-web-service endpoint name gives null and no operation
            // error.
            var endpoint = ThisRuleApp.EndPoints[WebServiceEndPointName] as WebServiceDef;
            if (endpoint != null) {
                // The operation is looked up by name on the endpoint's Operations, and a null
                // result means the endpoint has no such operation.
                if (endpoint.Operations[OperationName] == null) {
                    errors.Add(RepositoryValidationErrors.ExecuteWebServiceOperationNameInvalid(this, OperationName, Name, this.WebServiceEndPointName));
                }
            }
        }
    }
}
