/*
 * Provider properties that carry only a Name, which is the single data member serialized in
 * Constants.DataContractNamespace. The field defaults to an empty string when the parameterless
 * constructor is used. EditorBrowsable(Never) hides the type from editor member lists.
 */
namespace IxbeLix.Repository.Service
{
    using System.ComponentModel;
    using System.Runtime.Serialization;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [DataContract(Namespace=Constants.DataContractNamespace)]
    public class RepositoryProviderProperties : IProviderProperties
    {
        private string _name = "";

        public RepositoryProviderProperties()
            : base()
        {

        }

        /// <summary>
        /// The name is stored as given, with no check, so null is accepted.
        /// </summary>
        public RepositoryProviderProperties(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Provider Name
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


    }
}
