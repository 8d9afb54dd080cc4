/*
 * Selects a catalog rule application revision by number, by label, or, when neither is set, as the
 * latest one. Each constructor sets at most one property and the setters are private, so an
 * instance holds a single mode. FromXml and ToXml map that mode to a type attribute, and equality
 * and hashing ignore the case of labels.
 */
using System;
using System.Xml;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Runtime
{
	[Serializable]
	public sealed class CatalogRuleApplicationVersion : IEquatable<CatalogRuleApplicationVersion>
	{
		public int? Revision { get; private set; }
		public string Label { get; private set; }

		public CatalogRuleApplicationVersion()
		{
		}

		public CatalogRuleApplicationVersion(string label)
		{
			Label = label;
		}

		public CatalogRuleApplicationVersion(int revision)
		{
			Revision = revision;
		}

		internal bool IsLatestRevision
		{
			get { return !Revision.HasValue && Label == null; }
		}

		internal void Validate()
		{
			// Only revision numbers are checked: 0 or a negative number throws, while labels and
			// latest always pass.
			if(Revision.HasValue && Revision.Value < 1)
			{
				throw new RuleException(string.Format("RuleApplication revision '{0}' is invalid. Must be 1 or greater.", Revision.Value));
			}
		}

		internal static CatalogRuleApplicationVersion FromXml(XmlReader reader)
		{
			reader.MoveToContent();
			var type = reader.GetAttribute("type");
			// Any other or missing type, including "latest", yields the latest mode. Non-integer
			// revision content makes ReadElementContentAsInt throw.
			if(type == "revision")
			{
				return new CatalogRuleApplicationVersion(reader.ReadElementContentAsInt());
			}
			if(type == "label")
			{
				return new CatalogRuleApplicationVersion(reader.ReadElementContentAsString());
			}
			return new CatalogRuleApplicationVersion();
		}

		internal void ToXml(XmlWriter writer)
		{
			// The attribute is written first, so the caller must have opened the element and not
			// yet written content into it.
			if(IsLatestRevision)
			{
				writer.WriteAttributeString("type", "latest");
				//Nothing needs to be written for the revision element as its contents should just be ignored for a special case like this.
				return;
			}
			if(Revision.HasValue)
			{
				writer.WriteAttributeString("type", "revision");
				writer.WriteString(Revision.Value.ToString());
				return;
			}
			writer.WriteAttributeString("type", "label");
			writer.WriteString(Label);
		}

		public override string ToString()
		{
			if(Revision.HasValue)
			{
				return "Revision=" + Revision;
			}
			if(!string.IsNullOrEmpty(Label))
			{
				return "Label=" + Label;
			}
			return "Revision=LATEST";
		}

		public bool Equals(CatalogRuleApplicationVersion other)
		{
			// Versions that differ in whether a revision is set are never equal. When neither has
			// one, labels are compared case-insensitively, so two latest versions with null labels
			// are equal.
			if(other == null || Revision.HasValue != other.Revision.HasValue)
			{
				return false;
			}

			if(!Revision.HasValue || !other.Revision.HasValue)
			{
				return string.Compare(Label, other.Label, StringComparison.CurrentCultureIgnoreCase) == 0;
			}

			return Revision == other.Revision;
		}

		public override bool Equals(object obj)
		{
			if(!(obj is CatalogRuleApplicationVersion))
			{
				return false;
			}

			return Equals((CatalogRuleApplicationVersion)obj);
		}

		public override int GetHashCode()
		{
			if(Revision.HasValue)
			{
				return Revision.Value.GetHashCode();
			}

			return !string.IsNullOrEmpty(Label) ? Label.ToUpper().GetHashCode() : 0;
		}
	}
}
