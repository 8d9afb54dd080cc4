using System;
using IxbeLix.Common.Exceptions;
using System.Xml.Serialization;
using IxbeLix.Shared;
using System.ComponentModel;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Base settings for XML document.
	/// </summary>
	/// <include file='RepositoryCommentsShared.xml' path='comments/class/*'/>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class XmlDocumentSettings : RuleExceptionValue
	{
		/// <summary>
		/// XmlDocumentSettings must have parameterless constructor for xml repository serialization. 
		/// </summary>
		/// <include file='RepositoryCommentsShared.xml' path='comments/ctor/*'/>        
		public XmlDocumentSettings()
		{
		}

		//
		// local members
        //
        private XmlDocumentSourceType _sourceType;

        /// <summary>
        /// Defaults match the field initializers. The matching Specified properties decide whether
        /// XmlSerializer writes each value.
        /// </summary>
        private const bool PreLoadXmlDocumentDefault = false;
        private bool _preLoadXmlDocument;

        private const bool CacheXmlDocumentDefault = true;
        private bool _cacheXmlDocument = true;

        private const bool CacheLookupResultsDefault = true;
        private bool _cacheLookupResults = true;

        private string _sourceLocationEndPoint = "";
        private string _inlineXml = "";

		/// <summary>
		/// Creates a new <see cref="XmlDocumentSettings"/> instance with a source type and end point name or XML text.
		/// </summary>
		/// <param name="xmlDocumentSourceType">Source type: linked or inline.</param>
		/// <param name="endpointNameOrInlineXml">Name of an XmlDocumentPathDef or the XML text</param>
		public XmlDocumentSettings(XmlDocumentSourceType xmlDocumentSourceType, string endpointNameOrInlineXml)
		{
			// The source type is set first. Only the member matching it receives the text, and the
			// other member keeps its empty default.
			SourceType = xmlDocumentSourceType;
			switch (xmlDocumentSourceType)
			{
				case XmlDocumentSourceType.Linked:
					SourceLocationXmlDocumentPathEndpoint = endpointNameOrInlineXml;
					break;
				case XmlDocumentSourceType.Inline:
					InlineXml = endpointNameOrInlineXml;
					break;
				default:
					// Throws for values outside the two known source types.
					throw new RuleException("Unsupported XmlDocumentSourceType: " + xmlDocumentSourceType);
			}
		}

        /// <summary>
		/// Indicates whether XmlDocumentDef should be preloaded when rule app is executed.
		/// </summary>        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool PreLoadXmlDocument
        {
            get { return _preLoadXmlDocument; }
            set 
            {
                _preLoadXmlDocument = value;
            }
        }

		/// <summary>
		/// Indicates whether <see cref="PreLoadXmlDocument"/> has
		/// been set to some value other than the default.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool PreLoadXmlDocumentSpecified
		{
			// Written only when true, since false is the default.
			get { return PreLoadXmlDocument; }
			// ReSharper disable once ValueParameterNotUsed
			set { }
		}
        
        /// <summary>
        /// Indicates whether XML document should be cached.
        /// </summary>        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool CacheXmlDocument
        {
            get { return _cacheXmlDocument; }
            set
            {
                _cacheXmlDocument = value;
            }
        }

		/// <summary>
		/// Indicates whether <see cref="CacheXmlDocument"/> has
		/// been set to some value other than the default.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CacheXmlDocumentSpecified
		{
			// Written only when false, since true is the default.
			get { return !CacheXmlDocument; }
			// ReSharper disable once ValueParameterNotUsed
			set { }
		}

        /// <summary>
        /// Indicates whether lookup results from the xpath query should be cache.
        /// </summary>        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool CacheLookupResults
        {
            get { return _cacheLookupResults; }
            set
            {
                _cacheLookupResults = value;
            }
        }

		/// <summary>
		/// Indicates whether <see cref="CacheLookupResults"/> has
		/// been set to some value other than the default.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CacheLookupResultsSpecified
		{
			// Written only when false, since true is the default.
			get { return !CacheLookupResults; }
			// ReSharper disable once ValueParameterNotUsed
			set { }
		}

		/// <summary>
		/// Name of an <see cref="XmlDocumentPathDef"/> instance containing the location of the XML file.
		/// </summary>
        public string SourceLocationXmlDocumentPathEndpoint
		{
			get
			{
                // A null left by deserialization or the setter is read back as an empty string, so
                // Trim and comparisons never see null.
                if (_sourceLocationEndPoint == null)
				{
                    _sourceLocationEndPoint = string.Empty;
				}
                return _sourceLocationEndPoint;
            }
			set
			{
                _sourceLocationEndPoint = value;
            }
        }

		/// <summary>
		/// Indicates whether <see cref="SourceLocationXmlDocumentPathEndpoint"/> has
		/// been set to some value other than the default.
		/// </summary>
		/// <remarks>
		/// This property wraps the <see cref="XmlDocumentSettings.SourceType"/> and compares it to <see cref="XmlDocumentSourceType.Linked"/>.
		/// </remarks>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
        public bool SourceLocationXmlDocumentPathEndpointSpecified
		{
			// The end point is serialized only for linked sources, so a value left over from
			// switching to Inline is dropped on save.
			get { return SourceType == XmlDocumentSourceType.Linked; }
			// ReSharper disable once ValueParameterNotUsed
			set { }
        }

		/// <summary>
		/// Specifies whether this instance's source is inline or linked.
		/// </summary>
        public XmlDocumentSourceType SourceType
		{
            get { return _sourceType; }
            set { _sourceType = value; }
        }

        /// <summary>
		/// Inline XML text.
		/// </summary>        
        public string InlineXml
		{
			get
			{
                if (_inlineXml == null)
				{
                    _inlineXml = string.Empty;
				}
                return _inlineXml;
            }
			set
			{
                _inlineXml = value;
            }
        }

        /// <summary>
        /// Indicates whether <see cref="InlineXml"/> has been set.
        /// </summary>
        /// <remarks>
        /// This property wraps the <see cref="XmlDocumentSettings.SourceType"/> and compares if it is <see cref="XmlDocumentSourceType.Inline"/>.
        /// </remarks>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool InlineXmlSpecified
        {
            // The inline text is serialized only for inline sources, so a value left over from
            // switching to Linked is dropped on save.
            get { return SourceType == XmlDocumentSourceType.Inline; }
            // ReSharper disable once ValueParameterNotUsed
            set { }
        }
	}
}
