/*
 * Turns an XSD into the EntityDefsInfo that an XmlSchemaDef model holds. The schema can come from
 * a file or URL, a stream, or the model's embedded schemas. The schema is run through XsdLoader
 * using the model's options, merged with the model's earlier info, and can then be stored in the
 * model along with its embedded schema copies. The constructor keeps a snapshot of the model's
 * info as it was on entry. Apply passes that snapshot to SchemaEndPointControllerCommon, which
 * uses it to carry renames forward and remove orphaned entities. The last loaded XmlSchema and
 * imported info are held in non-serialized fields.
 */
using IxbeLix.Repository.Attributes;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.SchemaOperations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Xml.Schema.Xsd;

namespace IxbeLix.Repository.ViewsAndControllers {
	[Serializable]
	public class XmlSchemaDefController : RuleDefController, ISchemaEndpointControllerInternal, ISchemaEndPointController {

		/// <summary>
		/// Any read or parse failure is wrapped in a RuleException that names the URI and keeps the
		/// original exception as its inner exception.
		/// </summary>
		internal static XmlSchema LoadSchema(string schemaUri) {
			XmlSchema schema;
			try {
				using (XmlReader reader=XmlReader.Create(schemaUri)) {
					schema=XmlSchema.Read(reader, null);
				}
			}
			catch (Exception exception) {
				throw new RuleException(string.Format("Error loading XML schema from '{0}'.", schemaUri), exception);
			}
			return schema;
		}

		private static RuleException GetDataSetXsdNotSupportedException() {
			return new RuleException("DataSet XSDs are not supported.");
		}

		/// <summary>
		/// Reads forward until it finds an xs:element whose msdata IsDataSet attribute is exactly
		/// "true", or until the document ends, so the reader is used up by the call.
		/// </summary>
		private static bool IsDataSetXsd(XmlReader reader) {
			bool foundDataSetAnnotation=false;
		
			while (reader.Read()) {
				if (reader.NodeType==XmlNodeType.Element && reader.LocalName=="element" && reader.NamespaceURI=="http://www.w3.org/2001/XMLSchema") {

					if (reader.GetAttribute("IsDataSet", "urn:schemas-microsoft-com:xml-msdata")=="true") {
						foundDataSetAnnotation=true;
						break;
					}
				}
			}

			return foundDataSetAnnotation;
		}

		/// <summary>
		/// The on-entry snapshot, unlike the two fields below, is kept when the controller is
		/// serialized.
		/// </summary>
		private EntityDefsInfo _onEntryEntityDefsInfo;

		[NonSerialized]
		private XmlSchema _xmlSchema;

		[NonSerialized]
		private EntityDefsInfo _xmlSchemaEntityDefsInfo;

		private static EntityDefsInfo ImportSchema(RuleApplicationDef ruleAppDef, XmlSchemaSet set, bool anonymousComplexTypesAsEntities, bool bindFieldsToValueLists, bool createConstraints)
		{
			List<string> errors = new List<string>();
			// Validation errors are collected while XsdLoader.Create runs, and the handler is
			// removed in finally so the schema set stops adding to this list.
			ValidationEventHandler validationHandler = (sender, e) => errors.Add(e.Message);

			set.ValidationEventHandler += validationHandler;

			XsdLoader loader;
			try
			{
				loader = XsdLoader.Create(new XsdLoaderState(),
					new XsdLoaderSettings(
						anonymousComplexTypesAsEntities,
						bindFieldsToValueLists,
						createConstraints),
					set);
			}
			catch (Exception exception)
			{
				throw new RuleException("Error importing XSD: " + exception.Message, exception);
			}
			finally
			{
				set.ValidationEventHandler -= validationHandler;
			}

			// An exception from the loader takes precedence; validation errors alone lead to one
			// XmlValidationException that carries every message.
			if (errors.Count > 0)
				throw new XmlValidationException("Error importing XSD", errors.ToArray(), string.Empty);

			return loader.GetEntityDefsInfo(ruleAppDef);
		}

		#region Constructors

		public XmlSchemaDefController(XmlSchemaDef model) :
			this(model, null) {
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public XmlSchemaDefController(XmlSchemaDef model, IXmlSchemaDefView view)
			: base(model, view) {
			// The copy is stored as the on-entry state that the shared Apply logic compares
			// against.
			EntityDefsInfo clone = XmlSerializationUtility.Copy<EntityDefsInfo>(model.EntityDefsInfo);
			((ISchemaEndpointControllerInternal) this).OnEntryEntityDefsInfo = clone;
		}

		#endregion

		#region Properties

		#region Model and View Delegation Properties

		public new XmlSchemaDef Model {
			get {
				return (XmlSchemaDef) base.Model;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private new IXmlSchemaDefView View {
			get {
				return (IXmlSchemaDefView) base.View;
			}
		}

		#endregion

		EntityDefsInfo ISchemaEndpointControllerInternal.OnEntryEntityDefsInfo {
			get { return this._onEntryEntityDefsInfo; }
			set { _onEntryEntityDefsInfo = value; }
		}
		#endregion

		#region Public Methods
		public virtual string[] Apply(ISchemaEndPointImportedItems items) {
			// The cast throws unless the imported items object is an EntityDefsInfo.
			Model.EntityDefsInfo=(EntityDefsInfo)items;
			return Apply();
		}

		public virtual string[] Apply() {
			// Clearing the flag lets the shared Apply save any pending view edits once more.
			this.IsAlreadySavedState=false;
			string[] messages = SchemaEndPointControllerCommon.Apply(this.Model, this).ToArray();
			EntityDefInfoCollection goodEntityDefInfos=new EntityDefInfoCollection();
			foreach (EntityDefInfo entityDefInfo in Model.EntityDefsInfo.EntityDefInfos)
			{
				// Keeps entries that are selected or flagged as DataSet, detaching each one from
				// its parent and giving it new guids.
				if (entityDefInfo.IsSelected || entityDefInfo.IsDataSet) {
					entityDefInfo.SetParent(null);
					entityDefInfo.ReGuid();
					goodEntityDefInfos.Add(entityDefInfo);
				}
			}
			if (this.View!=null) {
				// The view receives the model's info object before its entity list is replaced
				// below.
				View.EntityDefsInfo=Model.EntityDefsInfo;
			}
			// If no entry qualifies, the list is left as it was. For example, three unselected
			// entries stay as three entries instead of becoming none.
			if (goodEntityDefInfos.Count>0) {
				Model.EntityDefsInfo.EntityDefInfos=goodEntityDefInfos;
			}
			return messages;
		}
		public void CheckAllSelectedDependentEntities(EntityDefInfo aJustSelectedEntity)
		{
			SchemaEndPointControllerCommon.CheckAllSelectedDependentEntities(Model, aJustSelectedEntity);
		}
		internal XmlSchema XmlSchema
		{
			get { return _xmlSchema; }
		}

		internal EntityDefsInfo XmlSchemaEntityDefsInfo
		{
			get { return _xmlSchemaEntityDefsInfo; }
		}

		#endregion

		public XmlSchemaDef Import(string xmlSchemaFileOrUrlPath, bool updateModel)
		{
			// Always asks for an isolated domain and reads the remaining options from the model.
			return Import(xmlSchemaFileOrUrlPath, updateModel, true, Model.UseEmbeddedXsd, Model.IgnoreReadonlySettings, Model.CreateChildFields);
		}

		internal XmlSchemaDef Import(string xsdPath, bool updateModel, bool useIsolatedAppDomain, bool embedSchema, bool ignoreReadonlySettings, bool createChildFields)
		{
			XmlSchema origSchema=LoadSchema(xsdPath);
			this._xmlSchema = origSchema;
			// The URL resolver lets includes and imports that the schema references be loaded.
			XmlSchemaSet set = new XmlSchemaSet {XmlResolver = new XmlUrlResolver()};
			set.Add(origSchema);

			EntityDefsInfo imported = ImportSchema(Model.GetRuleApp(), set, Model.CreateEntitiesForAnonymousComplexTypes, Model.BindEnumerationFieldsToValueLists, Model.CreateConstraintsForEnumerationFields);

			if (Model != null)
			{
				// Merges the model's earlier entity info into the newly imported info, so earlier
				// state carries into the fresh import.
				imported = SchemaUtils.MergePriorEntityWithNew(Model.EntityDefsInfo, imported, true);
			}

			this._xmlSchemaEntityDefsInfo = imported;

			XmlSchemaDef importResult;

			if (updateModel)
			{
				if (Model == null) throw new RuleException("Model must be non-null when updateModel=true");

				// The model's cached controller is cleared before its info changes, then points at
				// this controller once the update is done.
				Model.ClearLatestCachedXmlSchemaDefController();
				Model.EntityDefsInfo = imported;
				Model.LastImportedFileName = xsdPath;
				Model.SetCachedLatestXmlSchemaDefController(this);
				importResult = Model;
			}
			else
			{
				// Without updateModel the model is left untouched and a new, detached XmlSchemaDef
				// carries the result.
				importResult = new XmlSchemaDef();
				importResult.EntityDefsInfo = imported;
			}
			if (!importResult.IsInternal)
			{
				// Embedded copies of the schema and the schemas it includes are built only for
				// definitions that are not internal.
				EmbeddedXmlSchema[] schemas = EmbeddedXmlSchema.GetEmbeddedXmlSchemaList(origSchema, xsdPath, new List<XmlSchema>());
				importResult.EmbeddedSchemas = schemas;
			}
			return importResult;
		}

		public XmlSchemaDef Import(string xmlSchemaFileOrUrlPath)
		{
			return Import(xmlSchemaFileOrUrlPath, true);
		}

		public XmlSchemaDef Import(Stream xmlSchemaFile, bool updateModel) {
			// The stream must support seeking; it is rewound so the whole content is copied to a
			// temporary file for the path-based Import.
			xmlSchemaFile.Position=0;

			StreamReader reader=new StreamReader(xmlSchemaFile);

			try {
				string tempFileName=TempStore.GetTempFileName(TempStore.TempFileCategory.Temporary);
				try {
					StreamWriter writer=new StreamWriter(File.Open(tempFileName, FileMode.OpenOrCreate));
					try {
						writer.Write(reader.ReadToEnd());
						writer.Flush();
					}
					finally {
						writer.Close();
					}
					return Import(tempFileName, updateModel);
				}
				finally {
					// The temporary file is deleted whether the import succeeds or throws.
					File.Delete(tempFileName);
				}
			}
			catch (RuleException) {
				// RuleExceptions pass through unchanged, while any other failure is reported as a
				// RuleException that includes its type name.
				throw;
			}
			catch (Exception exception) {
				throw new RuleException("Could not import file '" + xmlSchemaFile + "': " + exception.Message + " (" + exception.GetType().Name + ")");
			}
			finally {
				reader.Close();
			}
		}
		public XmlSchemaDef Import(Stream xmlSchemaFile) {
			return Import(xmlSchemaFile, true);
		}

		internal void LoadEmbeddedSchema(XmlSchemaDef schemaDefWithEmbeddedXmlSchema)
		{
			// Does nothing when the definition has no embedded XSD.
			if (!schemaDefWithEmbeddedXmlSchema.HasEmbeddedXsd)
				return;
			_xmlSchema = EmbeddedXmlSchema.AssignXmlSchemaIncludesFromEmbeddedXmlSchemaList(schemaDefWithEmbeddedXmlSchema.EmbeddedSchemas);
		}

		/// <summary>
		/// Rebuilds the schema from the model's embedded copies and imports it again. The model is
		/// updated the same way as Import with updateModel, except that LastImportedFileName and
		/// EmbeddedSchemas are left unchanged.
		/// </summary>
		internal void ReImportEmbeddedSchemas()
		{
			if (!Model.HasEmbeddedXsd)
				throw new RuleException("No embedded schemas exist to reload.");
			
			_xmlSchema = EmbeddedXmlSchema.AssignXmlSchemaIncludesFromEmbeddedXmlSchemaList(Model.EmbeddedSchemas);

			XmlSchemaSet set = new XmlSchemaSet();
			set.Add(_xmlSchema);

			using (MemoryStream stream = new MemoryStream())
			{
				_xmlSchema.Write(stream);
				// The stream is rewound after Write so that the DataSet check reads the schema
				// from its start.
				stream.Position = 0;
				using (XmlReader reader = XmlReader.Create(stream))
				{
					if (IsDataSetXsd(reader))
						throw GetDataSetXsdNotSupportedException();
				}
			}
			EntityDefsInfo imported = ImportSchema(Model.GetRuleApp(), set, Model.CreateEntitiesForAnonymousComplexTypes, Model.BindEnumerationFieldsToValueLists, Model.CreateConstraintsForEnumerationFields);
			imported = SchemaUtils.MergePriorEntityWithNew(Model.EntityDefsInfo, imported, true);
			_xmlSchemaEntityDefsInfo = imported;
			Model.ClearLatestCachedXmlSchemaDefController();
			Model.EntityDefsInfo = imported;
			Model.SetCachedLatestXmlSchemaDefController(this);
		}
	}
}
