/*
 * Wraps a rule application definition held in memory. It copies the definition on construction and
 * again on every GetRuleApplicationDef call, so callers never share the held instance. Its
 * identity is the definition name plus its content code, and it never reports source changes.
 */
using System;
using IxbeLix.Repository;

namespace IxbeLix.Runtime
{
    public sealed class InMemoryRuleApplicationReference : RuleApplicationReference
    {
        private readonly RuleApplicationDef _ruleApplicationDef;
        /// <summary>
        /// Built on first use as name, colon, and content code in eight uppercase hex digits; a
        /// definition named Sales with content code 255 gives "Sales:000000FF".
        /// </summary>
        private readonly Lazy<string> _trackingKey;

        public InMemoryRuleApplicationReference(RuleApplicationDef ruleApplicationDef)
        {
            _ruleApplicationDef = (RuleApplicationDef)(ruleApplicationDef ?? throw new ArgumentNullException("ruleApplicationDef")).Copy();

            // Use a lazy
            _trackingKey = new Lazy<string>(() => String.Format("{0}:{1:X8}", _ruleApplicationDef.Name, _ruleApplicationDef.GetContentCode()));
        }

        public override bool Equals(RuleApplicationReference other)
        {
            // Ordinal, case-sensitive Id match, unlike the file-based reference.
            return other != null && other.Id == _trackingKey.Value;
        }

        public override int GetHashCode()
        {
            return _trackingKey.Value.GetHashCode();
        }

        internal override bool IsExternalType
        {
            get { return false; }
        }

        protected override bool SourceHasChanges()
        {
            return false;
        }

        protected override bool CanCheckSourceHasChanged
        {
            get { return true; }
        }

        public override RuleApplicationDef GetRuleApplicationDef()
        {
            // Each call returns a new copy, so changes a caller makes never reach the stored
            // definition or later callers.
            return (RuleApplicationDef)_ruleApplicationDef.Copy();
        }

        public override string Id
        {
            get { return _trackingKey.Value; }
        }
    }
}
