// ReSharper disable once CheckNamespace
namespace IxbeLix.Repository.Client
{
    /// <summary>
    /// Mutable holder that pairs a message with an optional rule application def and repository def
    /// base. Each member is a plain read-write property over its backing field, and the
    /// message-only constructor leaves both def references null.
    /// </summary>
    public class CallMetaData
    {
        private string _message;
        private RuleApplicationDef _ruleApplicationDef;
        private RuleRepositoryDefBase _ruleRepositoryDefBase;
        /// <summary>
        /// Starts as true on both constructors, so a caller that wants it off must set Output to
        /// false explicitly.
        /// </summary>
        private bool _output = true;

        public CallMetaData()
        {

        }
        public CallMetaData(string message)
        {
            _message = message;

        }
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        public RuleApplicationDef RuleApplicationDef
        {
            get
            {
                return _ruleApplicationDef;
            }
            set
            {
                _ruleApplicationDef = value;
            }
        }

        public RuleRepositoryDefBase RuleRepositoryDefBase
        {
            get
            {
                return _ruleRepositoryDefBase;
            }
            set
            {
                _ruleRepositoryDefBase = value;
            }
        }

        public bool Output
        {
            get
            {
                return _output;
            }
            set
            {
                _output = value;
            }
        }
    }
}
