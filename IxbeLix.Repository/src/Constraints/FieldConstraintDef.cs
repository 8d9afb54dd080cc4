/*
 * Base for a constraint attached to a field. Subclasses supply a base expression and display text.
 * This class adds the Not wrapper, the Allow or Deny validation message, equality by expression,
 * cloning under the invariant culture and the platform check. The owning FieldDef is taken from
 * Parent, so a constraint must sit under a field before its expression or message is built.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public abstract class FieldConstraintDef : RuleRepositoryDefBase, IPlatformSupport
    {
        public string GetExpression()
        {
            string expression = GetBaseExpression();

            if (Not)
            {
                // With Not set, Length(Name) >= 5 becomes Not(Length(Name) >= 5).
                expression = string.Format("Not({0})", expression);
            }

            return expression;
        }

        protected abstract string GetBaseExpression();

        public FieldDef Field
        {
            get
            {
                // Cast of Parent: a parent of another type throws InvalidCastException, and a null
                // parent makes subclasses fail when they read Field.Name.
                return (FieldDef)Parent;
            }
        }

        public string FieldValidationMessage
        {
            get
            {
                // Null or empty custom text falls back to the generated message.
                return !string.IsNullOrEmpty(this._fieldValidationMessage) ? this._fieldValidationMessage : this.GetDefaultValidationMessage();
            }
            set
            {
                this._fieldValidationMessage = value;
            }
        }

        private string GetDefaultValidationMessage()
        {
            var builder = new StringBuilder();

            if (Allow)
            {
                builder.Append("Allow ");
            }
            else
            {
                // Deny is combined with GetNotMessage: Allow false and Not false give Deny values
                // that are not between 18 and 65.
                builder.Append("Deny ");
            }

            builder.Append(this.DefaultDisplayText);

            return builder.ToString();
        }

        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool FieldValidationMessageSpecified
        {
            get
            {
                // XmlSerializer writes FieldValidationMessage only when this is true, so a message
                // equal to the generated text is not stored; the empty setter lets deserialization
                // assign it without effect.
                return this.FieldValidationMessage != GetDefaultValidationMessage();
            }
            set { }
        }

        public bool Allow
        {
            get
            {
                return this._allow;
            }
            set
            {
                this._allow = value;
            }
        }

        public bool Not
        {
            get
            {
                return this._not;
            }
            set
            {
                this._not = value;
            }
        }

        protected abstract string DefaultDisplayText { get; }

        private string _fieldValidationMessage;
        private bool _allow;
        private bool _not;

        [XmlIgnore()]
        public override bool IsTestableNode
        {
            get { return false; }
        }

        public bool TypeAndExpressionAreEqual(FieldConstraintDef def)
        {
            // Allow and the validation message are not compared, only the runtime type and the
            // expression.
            return this.GetType() == def.GetType() && this.GetExpression() == def.GetExpression();
        }

        internal FieldConstraintDef Clone()
        {
            // The copy by XmlSerializationUtility.CopyObjectEx runs while the thread culture is
            // switched to invariant, so culture-dependent formatting in it does not follow the
            // caller's culture.
            using (CultureUtility.SwitchThreadCultureToInvariant())
            {
                return (FieldConstraintDef)XmlSerializationUtility.CopyObjectEx(this);
            }
        }
        [XmlIgnore]
        public virtual bool CheckNulls
        {
            get { return false; }
        }

        protected static string EmptyReportString = "(empty)";
        protected static string GetDisplayMessage(object value)
        {
            if (value != null)
            {
                return value.ToString();
            }

            return EmptyReportString;
        }

        protected string GetNotMessage()
        {
            // Returns values that are not whenever Allow equals Not; Allow true with Not false
            // gives values that are.
            if ((Allow && Not) || (!Allow && !Not))
            {
                return "values that are not";
            }
            return "values that are";
        }

        bool IPlatformSupport.SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
        {
            // Only the IxbeLix platform, or no platform, is supported; every other platform gets
            // the same error.
            if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None)
            {
                error = null;
                return true;
            }
            else
            {
                error = AuthoringErrorMessages.Factory.PlatformNotSupportedConstraint(PlatformValidation.JavaScript.ToString());
                return false;
            }            
        }
    }
}
