/*
 * Carries the check-in record of one revision as plain get/set properties over private fields:
 * DefId, Revision, CheckedInDate, CheckedInUserId and Comments. XmlType places it in
 * Constants.DataContractNamespace, and the public parameterless constructor lets XmlSerializer
 * create it. No property is validated, so an unset instance holds zeros, DateTime.MinValue and
 * nulls.
 */
namespace IxbeLix.Repository.Service
{
    using System;
    using IxbeLix.Repository;
	using IxbeLix.Security;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType(Namespace = Constants.DataContractNamespace)]
    public class DefRevisionInfo
    {
        private int _defId;
        private int revision;
        private DateTime _checkedInDate;
        private Identifier? _checkedInUserId;
        private string? _comments;

        public DefRevisionInfo()
        {
        }

        public int DefId
        {
            get { return _defId; }
            set { _defId = value; }
        }

        public int Revision
        {
            get { return revision; }
            set { revision = value; }
        }
        public DateTime CheckedInDate
        {
            get { return _checkedInDate; }
            set { _checkedInDate = value; }
        }
        public Identifier? CheckedInUserId
        {
            get { return _checkedInUserId; }
            set { _checkedInUserId = value; }
        }
        public string? Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }
    }
}
