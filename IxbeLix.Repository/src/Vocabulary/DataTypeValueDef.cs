/*
 * A placeholder choice limited to one scalar data type. The constructor and the setter both throw
 * for any type other than Boolean, Date, DateTime, Integer, Number, String or None. None is
 * allowed on construction but is reported by validation. The display name and the rule function
 * data type are both derived on each read from the stored type. Compared with an edited copy, it
 * adds one change message if the types differ.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Common;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Differences;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using IxbeLix.Repository.Lexicon;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class DataTypeValueDef : PlaceholderValueDef
    {
        private DataType _dataType;

        /// <summary>
        /// Starts at None for the serializer; validation reports it until a real type is chosen.
        /// </summary>
        public DataTypeValueDef()
            : this(DataType.None)
        {
        }

        /// <summary>
        /// Checks before storing, so an unsupported type throws from the constructor and no
        /// instance is returned.
        /// </summary>
        public DataTypeValueDef(DataType dataType)
        {
            ThrowIfUnsupportedDataType(dataType);
            _dataType = dataType;
        }

        /// <summary>
        /// Computed on each read from the stored type, so it always tracks DataType; only
        /// "DataType" is raised as a change, never "DisplayName".
        /// </summary>
        public override string DisplayName { get { return _dataType.GetDisplayText(); } }

        public DataType DataType
        {
            get { return _dataType; }
            set
            {
                // An unsupported type throws before the change test, even if it equals the current
                // value.
                ThrowIfUnsupportedDataType(value);

                if (_dataType != value)
                {
                    _dataType = value;
                    OnPropertyChanged("DataType");
                }
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);

            // None passes construction but is rejected here.
            if (DataType == DataType.None)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "DataType is required and may not be " + DataType.None.ToString() + "."));
            }
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var result = false;
            DataTypeValueDef editedDefAsConcreteType = (DataTypeValueDef)editedDef;

            if (DataType != editedDefAsConcreteType.DataType)
            {
                result = true;
                // The message uses the enum names from ToString, for example Integer and Number,
                // not the display text.
                AddStandardChangeMessage(messages, "data type", DataType.ToString(), editedDefAsConcreteType.DataType.ToString());
            }

            return result;
        }

        /// <summary>
        /// Same allowed set as DataTypeImpersonationDef, but failures come from ExceptionFactory
        /// rather than a RuleException.
        /// </summary>
        static void ThrowIfUnsupportedDataType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Boolean:
                case DataType.Date:
                case DataType.DateTime:
                case DataType.Integer:
                case DataType.Number:
                case DataType.String:
                case DataType.None:
                    break;
                default:
                    // Any DataType member not listed above lands here and throws.
                    throw ExceptionFactory.UnexpectedEnumValue(dataType);
            }
        }

        public override PlaceholderValueDefType PlaceholderValueDefType { get { return PlaceholderValueDefType.DataType; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RuleFunctionDataType RuleFunctionDataType
        {
            // Follows the stored type through its extension helper, so setting DataType also
            // changes the function data type, with None included.
            get { return _dataType.GetRuleFunctionDataType(); }
        }
    }
}
