/*
 * Holds one decision field name and its value expression text, with change notifications on both
 * properties and a text summary. It also handles refactors that rename a decision field or alter
 * the value expression.
 */
using System;
using IxbeLix.Repository.Decisions;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ExecuteDecisionFieldValueTemplateDef : RuleRepositoryDefBase
    {
        string _fieldName;
        string _value;

        public ExecuteDecisionFieldValueTemplateDef() { }

        public ExecuteDecisionFieldValueTemplateDef(string name, string value)
        {
            _fieldName = name;
            _value = value;
        }

        public string FieldName
        {
            get { return _fieldName; }
            set
            {
                if (_fieldName != value)
                {
                    _fieldName = value;
                    OnPropertyChanged("FieldName");
                }
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // On a rename of a DecisionFieldDef whose old name equals FieldName exactly, the
            // setter renames it and raises FieldName's change notification. The cast assumes
            // DefRenaming events carry DefNameRefactorEventArgs.
            if (e.RefactorType == RuleRefactorType.DefRenaming)
            {
                DefNameRefactorEventArgs defArgs = (DefNameRefactorEventArgs)e;
                if (defArgs.Def is DecisionFieldDef && FieldName == defArgs.OldName)
                    FieldName = defArgs.NewName;
            }
            // Runs for every refactor type, rewriting the value field in place.
            ChangePrototypeAsNeeded(ref _value, e);   
        }
        
        internal string ToText()
        {
            return "Name: " + FieldName + ", Expression: " + Value;
        }
    }
}
