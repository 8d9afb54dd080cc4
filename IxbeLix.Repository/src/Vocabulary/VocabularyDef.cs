/*
 * Holds a vocabulary: a collection of templates and a collection of template availability
 * settings, each parented to this def. It answers child-collection requests by member type and
 * passes refactor events and text searches to its children. It takes its catalog states from its
 * parent when it has one. Its XML is read and written through RuleXmlReader and RuleXmlWriter,
 * with the schema loaded from embedded resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Serialization;
using IxbeLix.Shared;
using IxbeLix.Common.Exceptions;
namespace IxbeLix.Repository.Vocabulary
{
    [Serializable, XmlSchemaProvider("GetXmlSchema")]
    public class VocabularyDef : RuleRepositoryDefBase, IXmlSerializable
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public VocabularyDef()
        {
            // A new def with an empty Name is named after DefaultBaseName plus "1", so a base name
            // "X" gives "X1". An empty base name leaves the name empty.
            if (Name == String.Empty)
            {
                string baseName = DefaultBaseName;
                if (baseName != string.Empty)
                    Name = baseName + "1";
            }

            _templates = new TemplateDefCollection(this);
            _templateAvailabilitySettings = new TemplateAvailabilitySettingCollection(this);
        }

        /// <summary>
        /// Directly under a rule application the tree name is that parent's Name; anywhere else it
        /// is the parent's authoring path. In both cases a parent is required.
        /// </summary>
        public override string AuthoringElementTreeName => Parent is RuleApplicationDef ? Parent.Name : Parent.AuthoringElementPath;

        private TemplateDefCollection _templates;
        public TemplateDefCollection Templates
        {
            get => _templates;
            // The collection's _itemParent is set on every assignment, even when the same
            // collection is assigned again; a change notification is raised only when the value
            // differs.
            set
            {
                if (_templates != value)
                {
                    _templates = value;
                    OnPropertyChanged("Templates");
                }

                if (_templates != null)
                    _templates._itemParent = this;
            }
        }

        private TemplateAvailabilitySettingCollection _templateAvailabilitySettings;
        public TemplateAvailabilitySettingCollection TemplateAvailabilitySettings
        {
            get => _templateAvailabilitySettings;
            // The same as Templates: the parent is re-attached on every set, and a notification is
            // raised only when the value changes.
            set
            {
                if (_templateAvailabilitySettings != value)
                {
                    _templateAvailabilitySettings = value;
                    OnPropertyChanged("TemplateAvailabilitySettings");
                }

                if (_templateAvailabilitySettings != null)
                    _templateAvailabilitySettings._itemParent = this;
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);
            if (string.IsNullOrEmpty(Name))
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Name is required."));
        }

        /// <summary>
        /// GetAllChildCollections returns the two collections separately; GetAllChildren combines
        /// them into one collection.
        /// </summary>
        public override RuleRepositoryDefCollection[] GetAllChildCollections() => new RuleRepositoryDefCollection[] { Templates, TemplateAvailabilitySettings };
        internal RuleRepositoryDefCollection GetAllChildren() => new RuleRepositoryDefCollection(Templates, TemplateAvailabilitySettings, false);

        /// <summary>
        /// Templates are checked first, then availability settings. Any other member type throws
        /// RuleException and does not return null.
        /// </summary>
        public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
        {
            if (ReflectionUtils.IsOrIsSubclassOf(typeof(TemplateDef), collectionMemberType))
                return Templates;
            if (ReflectionUtils.IsOrIsSubclassOf(typeof(TemplateAvailabilitySetting), collectionMemberType))
                return TemplateAvailabilitySettings;
            throw new RuleException("Unsupported type: " + collectionMemberType.Name);
        }

        /// <summary>
        /// Forwards the event only to its children, skipping a null collection; nothing is called
        /// on the base.
        /// </summary>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            if (_templates != null)
            {
                foreach (TemplateDef templateDef in _templates)
                {
                    templateDef.HandleRuleRefactor(e);
                }
            }

            if (_templateAvailabilitySettings != null)
            {
                foreach (TemplateAvailabilitySetting setting in _templateAvailabilitySettings)
                {
                    setting.HandleRuleRefactor(e);
                }
            }
        }

        /// <summary>
        /// True when each collection is either null or has no items.
        /// </summary>
        public virtual bool IsEmpty
        {
            get
            {
                bool templatesEmpty = _templates == null || _templates.Count == 0;
                bool availabilitySettingsEmpty = _templateAvailabilitySettings == null || _templateAvailabilitySettings.Count == 0;
                return templatesEmpty && availabilitySettingsEmpty;
            }
        }

        /// <summary>
        /// Only templates are searched; availability settings are not. Each match flag is OR-ed
        /// into the result.
        /// </summary>
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);

            if (recurseIntoChildren)
            {
                foreach (TemplateDef templateDef in _templates)
                {
                    result = result | templateDef.ContainsText(searchMode, searchText, true);
                }
            }

            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Never), XmlIgnore]
        public override CatalogState CatalogState
        {
            // The state follows the parent and falls back to the base value when there is no
            // parent. Assignments are discarded, so the value cannot be set here.
            get => Parent?.CatalogState ?? base.CatalogState;
            set { /* Setting ignored */ }
        }

        [EditorBrowsable(EditorBrowsableState.Never), XmlIgnore]
        public override CatalogSharingState CatalogSharingState
        {
            get => Parent?.CatalogSharingState ?? base.CatalogSharingState;
            set { /* Setting ignored */ }
        }

        /// <summary>
        /// Lazily yields each TemplateType that is valid in this vocabulary, in the order
        /// Enum.GetValues returns them.
        /// </summary>
        internal IEnumerable<TemplateType> GetValidTemplateTypes()
        {
            foreach (TemplateType templateType in Enum.GetValues(typeof(TemplateType)))
                if (templateType.IsValidInContext(this))
                    yield return templateType;
        }

        #region IXmlSchemaProvider Members

        /// <summary>
        /// Each call adds both embedded schemas to the set passed in and names the VocabularyDef
        /// type in the repository namespace.
        /// </summary>
        public static XmlQualifiedName GetXmlSchema(XmlSchemaSet xs)
        {
            xs.Add(XmlSchema.Read(Utility.GetResourceStreamByName("Resources.GuidSimpleType.xsd"), null));
            xs.Add(XmlSchema.Read(Utility.GetResourceStreamByName("Resources.RuleApplicationDef.xsd"), null));

            return new XmlQualifiedName("VocabularyDef", RuleRepositorySchemaDef.Namespace);
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Returns null because the XmlSchemaProvider attribute on the class supplies the schema.
        /// </summary>
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reading and writing are delegated to the repository's rule XML reader and writer, which
        /// wrap the framework reader and writer.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            RuleXmlReader xmlReader = new RuleXmlReader(reader);
            xmlReader.Read_VocabularyDefContents(this);
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            RuleXmlWriter xmlWriter = new RuleXmlWriter(writer);
            xmlWriter.Write_VocabularyDefContents(this);
        }

        #endregion
    }
}
