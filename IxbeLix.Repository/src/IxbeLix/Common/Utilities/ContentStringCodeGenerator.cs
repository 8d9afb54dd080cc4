using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Computes a persistable hash code of a def's XML content, used to tell whether a def's
	/// content changed. Bookkeeping that changes without a content change (identity, revisions,
	/// the writing assembly's version, the last validation) is left out. For security
	/// comparisons the authoring-only parts (comments, notes, tree display state) are left out
	/// too, since they do not change what a def does.
	/// </summary>
	public class ContentStringCodeGenerator
	{
		private static readonly string[] IgnoredAttributes = { "Guid", "Revision", "PublicRevision", "RepositoryAssemblyFileVersion", "LastValidateContentCode", "LastValidateDateTimeUtc" };
		private static readonly string[] AuthoringOnlyAttributes = { "AuthoringIsExpanded", "AuthoringUseNameForElementTreeName", "IncludeInBusinessLanguage" };
		private static readonly string[] AuthoringOnlyElements = { "Comments", "Notes", "DefNote" };

		private readonly bool _forSecurity;

		public ContentStringCodeGenerator(bool forSecurity)
		{
			_forSecurity = forSecurity;
		}

		/// <summary>
		/// The code of the XML in the file, for a def of the given type and name.
		/// </summary>
		public int GetContentStringCodeFromFile(string path, string typeName, string name)
		{
			XDocument document;
			using (var stream = File.OpenRead(path))
			{
				document = XDocument.Load(stream);
			}
			int code = GetContentCode(document, typeName);
			return HashCodeUtility.CombinePersistableHashCode(code, name);
		}

		/// <summary>
		/// The code of the XML text, for a def of the given type.
		/// </summary>
		public int GetContentStringCodeFromXml(string xml, string typeName)
		{
			if (string.IsNullOrEmpty(xml))
				return HashCodeUtility.GetPersistableHashCode(typeName);
			return GetContentCode(XDocument.Parse(xml), typeName);
		}

		private int GetContentCode(XDocument document, string typeName)
		{
			foreach (XElement element in document.Descendants().ToList())
			{
				if (_forSecurity && AuthoringOnlyElements.Contains(element.Name.LocalName))
				{
					element.Remove();
					continue;
				}

				foreach (XAttribute attribute in element.Attributes().ToList())
				{
					string attributeName = attribute.Name.LocalName;
					if (IgnoredAttributes.Contains(attributeName) || (_forSecurity && AuthoringOnlyAttributes.Contains(attributeName)))
						attribute.Remove();
				}
			}

			string content = document.Root == null ? string.Empty : document.Root.ToString(SaveOptions.DisableFormatting);
			return HashCodeUtility.CombinePersistableHashCode(HashCodeUtility.GetPersistableHashCode(content), typeName);
		}
	}
}
