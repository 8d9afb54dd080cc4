/*
 * Holds one check-in record for a rule application: its GUID, revision number, user, comment,
 * modification time and the user holding it checked out. Every member is a plain read-write
 * property with no validation. An unfilled record therefore reads Guid.Empty, revision 0 and
 * nulls.
 */
using System;
// ReSharper disable once CheckNamespace
namespace IxbeLix.Repository.Client
{
    public class CheckInHistory
    {
        private Guid _ruleappGuid;
        private Int32 _revision;
        private string _username;
        private string _comment;
        /// <summary>
        /// Nullable, so a record can carry no modification time at all.
        /// </summary>
        private DateTime? _dateModified;
        private string _checkedOutBy;

        public Guid RuleappGuid
        {
            get
            { 
                return _ruleappGuid;
            }
            set
            {
                _ruleappGuid = value;
            }
        }

        public Int32 Revision
        {
            get
            {
                return _revision;
            }
            set
            {
                _revision = value;
            }
        }

        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }

        public string CheckedOutBy
        {
            get
            {
                return _checkedOutBy;
            }
            set
            {
                _checkedOutBy = value;
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;
            }
        }
        
        public DateTime? DateModified
        {
            get
            {
                return _dateModified;
            }
            set
            {
                _dateModified = value;
            }
        }
    }
}
