/*
 * Captures a RepositoryServiceException as XML-serializable data: its type name, message, source,
 * stack trace and State, plus a nested chain for inner exceptions. XmlSerialize and XmlDeserialize
 * turn the data into an XML string and back. GetException does not rebuild an exception from it.
 */
namespace IxbeLix.Repository.Service
{
    using System.IO;
    using System.Xml.Serialization;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlType(Namespace = Constants.DataContractNamespace)]
    public class ExceptionInfo
    {
        public string? StackTrace;
        public string? Message;
        public string? Source;
        public ExceptionInfo? InnerExceptionInfo;
        public string? ExceptionFullTypeName;
        public XmlSerializableStringDictionary State;


        /// <summary>
        /// Only an inner exception that is itself a RepositoryServiceException is followed, so the
        /// chain stops at the first other type. For example, a wrapped IOException leaves
        /// InnerExceptionInfo null.
        /// </summary>
        public ExceptionInfo(RepositoryServiceException ex)
        {            
            this.ExceptionFullTypeName = ex.GetType().FullName;
            this.Message = ex.Message;
            this.Source = ex.Source;
            this.StackTrace = ex.StackTrace;
            this.State = ex.State;

            if (ex.InnerException is RepositoryServiceException)
                InnerExceptionInfo = new ExceptionInfo((RepositoryServiceException)ex.InnerException);
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor, and it leaves every field null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ExceptionInfo()
        {

        }

        /// <summary>
        /// The method returns null in every case, so callers get the data but never an exception
        /// object.
        /// </summary>
        public RepositoryServiceException? GetException()
        {
            //Disabled.  if the exception is not known by a code contract before hand we have no reasonable way to create the exception
            //since exceptions have no default constructor
            return null;
        }

        /// <summary>
        /// Public fields are written as XML, with the inner chain nested inside. Because a
        /// StringWriter reports UTF-16, the XML declaration says utf-16, and the finally block
        /// closes the writer on every path.
        /// </summary>
        public string XmlSerialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ExceptionInfo));
            System.IO.StringWriter writer = new System.IO.StringWriter();
            try
            {
                serializer.Serialize(writer, this);
                writer.Flush();
                return writer.ToString();
            }
            finally
            {
                writer.Close();
            }
        }

		/// <summary>
		/// The input is expected in the shape XmlSerialize produces. Malformed XML makes
		/// XmlSerializer throw InvalidOperationException.
		/// </summary>
		public static ExceptionInfo XmlDeserialize(string s)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ExceptionInfo));
            using (StringReader reader = new StringReader(s))
            {
                return (ExceptionInfo)serializer.Deserialize(reader);
            }
        }
    }
}
