/*
 * Wraps one DataType value as an impersonation definition and uses it for validation, equality,
 * change detection and rule-function type mapping. The constructor and the DataType setter run the
 * same support check, so an unsupported value is never stored. None passes that check but is
 * reported later by CheckForValidationErrors. As a result, the parameterless constructor gives an
 * object that is invalid until DataType is set. FindModifiedDifferences compares the value against
 * an edited copy, and RuleFunctionDataType is derived from whatever value is currently held.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Common;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Differences;
using System.Diagnostics.CodeAnalysis;
using IxbeLix.Repository.Lexicon;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class DataTypeImpersonationDef : ImpersonationDef
    {
        /// <summary>
        /// Only ever holds a value that ThrowIfUnsupportedDataType accepted.
        /// </summary>
        private DataType _dataType;

        public DataTypeImpersonationDef()
            : this(DataType.None)
        {
        }

        public DataTypeImpersonationDef(DataType dataType)
        {
            // Throws RuleException before assignment, so a rejected value never reaches the field.
            ThrowIfUnsupportedDataType(dataType);
            _dataType = dataType;
        }

        public override bool Equals(object obj)
        {
            // Two instances are equal when their data types match; any other object falls through
            // to the base comparison.
            DataTypeImpersonationDef def = obj as DataTypeImpersonationDef;
            if (def != null)
            {
                return def._dataType == _dataType;
            }
            return base.Equals(obj);
        }

        public DataType DataType
        {
            get { return _dataType; }
            set
            {
                ThrowIfUnsupportedDataType(value);

                // Assigning the current value again raises no PropertyChanged notification.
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

            // None gets past the constructor and setter checks, so an unset data type is caught
            // here instead.
            if (DataType == DataType.None)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "DataType is required and may not be " + DataType.None.ToString() + "."));
            }
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var result = false;
            // Direct cast: a def of another type makes this throw InvalidCastException rather than
            // report a difference.
            DataTypeImpersonationDef editedDefAsConcreteType = (DataTypeImpersonationDef)editedDef;

            if (DataType != editedDefAsConcreteType.DataType)
            {
                result = true;
                AddStandardChangeMessage(messages, "data type", DataType.ToString(), editedDefAsConcreteType.DataType.ToString());
            }

            return result;
        }

		/// <summary>
		/// Accepts Boolean, Date, DateTime, Integer, Number, String and None; any other DataType
		/// value, such as List, throws RuleException.
		/// </summary>
		private static void ThrowIfUnsupportedDataType(DataType dataType)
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
                    throw new RuleException("Data type " + dataType.ToString() + " is not supported by " + typeof(PlaceholderValueDef).Name);
            }
        }

        public override ImpersonationDefType ImpersonationDefType { get { return ImpersonationDefType.DataType; } }

        #region IEquatable<DataTypeImpersonationDef> Members

        public bool Equals(DataTypeImpersonationDef other)
        {
            if (other == null)
                return false;

            // Reference check first; for distinct non-null objects the result depends only on the
            // two data types.
            if (this == other)
                return true;

            return Object.Equals(other._dataType, this._dataType);
        }

        public override int GetHashCode()
        {
            // Hashing the data type alone keeps instances that Equals treats as equal on the same
            // hash code.
            return _dataType.GetHashCode();
        }

        #endregion

        internal override RuleFunctionDataType RuleFunctionDataType
        {
            // Mapping is delegated to an extension on DataType, so it follows the value held at
            // the time of the call.
            get { return _dataType.GetRuleFunctionDataType(); }
        }
    }
}
