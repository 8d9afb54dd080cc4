/*
 * Loads and saves regression test suite defs as XML items addressed by relative paths, while
 * subclasses supply the storage through the abstract read, write and delete members. Each def kind
 * has its own directory, and every item path is built from that directory and the def's Guid.
 * Every load hands ReadItem or ReadFolderContents a delegate that validates the XML against the
 * embedded regression schema and then deserializes it. The schema is built on first use and cached
 * per provider instance. Load failures are wrapped in RuleException with the path and the inner
 * message, and a failed settings load first checks the stored version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Regression.Exceptions;
using IxbeLix.Repository.Serialization.XmlSerializerApi;
using System.Globalization;
using System.Threading;
using System.Diagnostics.CodeAnalysis;

namespace IxbeLix.Repository.Regression
{
	public abstract class XmlTestSuitePersistenceProvider : TestSuitePersistenceProvider
	{
		/// <summary>
		/// Stays null until RegressionXmlSchema first builds it; after that every load through this
		/// provider instance reuses it.
		/// </summary>
		private XmlSchema _schema;

		/// <summary>
		/// Returns the raw document at the path without deserializing it; the settings loader uses
		/// it to read the stored version after a schema failure.
		/// </summary>
		internal abstract XmlDocument ReadItem(String itemPath);
		/// <summary>
		/// The delegate gets a TextReader over the item and returns the def; each Get method passes
		/// a lambda that validates and deserializes the matching type.
		/// </summary>
		internal abstract DefBase ReadItem(String itemPath, DefBase.DepersistDelegate depersistor);
		/// <summary>
		/// Applies the delegate to every item in the folder; the GetAll methods drop null entries
		/// from the returned array.
		/// </summary>
		internal abstract DefBase[] ReadFolderContents(String folderPath, DefBase.DepersistDelegate depersistor);
		internal abstract void WriteItem(String itemPath, DefBase item);
		internal abstract void DeleteItem(String itemPath);

		/// <summary>
		/// Defs are stored by Guid, so the def's file is removed from whichever kind holds it.
		/// </summary>
		internal void DeleteDef(Guid id)
		{
			DeleteItem(GetFolderDefPath(id));
			DeleteItem(GetDataStateDefPath(id));
			DeleteItem(GetTestDefPath(id));
		}

		/// <summary>
		/// The schema is read once from resources and then reused for later loads.
		/// </summary>
		private XmlSchema RegressionXmlSchema
		{
			get
			{
				if (_schema == null)
					_schema = GetRegressionTestingSchema();
				return _schema;
			}
		}

		/// <summary>
		/// The path carries no Guid, so a suite has a single settings item, which each save
		/// overwrites.
		/// </summary>
		protected static String GetSettingsDefPath() => String.Format("{0}.xml", PersistenceLiterals.Settings);
		/// <summary>
		/// Files are named by the def's Guid, so saving a def again overwrites its earlier file.
		/// </summary>
		protected static String GetFolderDefPath(Guid id) => String.Format("{0}/{1}.xml", PersistenceLiterals.FoldersDirectory, id);
		/// <summary>
		/// The Guid is formatted in its default form, hyphenated and without braces, between the
		/// directory name and the .xml extension.
		/// </summary>
		protected static String GetDataStateDefPath(Guid id) => String.Format("{0}/{1}.xml", PersistenceLiterals.DataStatesDirectory, id);
		protected static String GetTestDefPath(Guid id) => String.Format("{0}/{1}.xml", PersistenceLiterals.TestsDirectory, id);

		[Obfuscation(Exclude = true)]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		internal static XmlSchema GetRegressionTestingSchema()
		{
			// Both schemas are embedded resources found by name; XmlSchema.Read with a null
			// handler throws on a malformed schema instead of reporting it.
			XmlSchema schema = XmlSchema.Read(IxbeLix.Common.Utilities.Utility.GetResourceStreamByName("Resources.RegressionDefs.xsd"), null);
			// The Guid type schema is attached under this namespace so that types the main schema
			// takes from it can resolve.
			XmlSchemaImport import = new XmlSchemaImport
			{
				Namespace = "http://microsoft.com/wsdl/types/",
				Schema = XmlSchema.Read(IxbeLix.Common.Utilities.Utility.GetResourceStreamByName("Resources.GuidSimpleType.xsd"), null)
			};
			// The first include of the embedded schema is replaced by an import of the Guid type
			// schema, so the embedded schema must declare at least one include.
			schema.Includes[0] = import;
			return schema;
		}

		[Obfuscation(Exclude = true)]
		internal static DefBase ValidateAndDeserializeItem<T>(TextReader source, String itemPath, XmlSchema regressionSchema, Boolean enableValidation)
		{
			// A fresh set is built around the shared schema on every call, but it is used only
			// when validation is enabled.
			XmlSchemaSet validationSchemas = new XmlSchemaSet();
			validationSchemas.Add(regressionSchema);

			try
			{
				// Passing null schemas turns validation off, while deserialization still runs.
				return (DefBase)DepersistObjectFromXml(typeof(T), source, true, enableValidation ? validationSchemas : null);
			}
			catch (XmlValidationException x)
			{
				// The error is rebuilt with the item path in its message, keeping the collected
				// errors and XML, so callers see which file failed.
				throw new XmlValidationException("Load: XML file at '" + itemPath + "' does not match schema: " + x.Message, x.XsdValidationErrors, x.Xml);
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[Obfuscation(Exclude = true)]
		private static Object DepersistObjectFromXml(Type type, TextReader source, Boolean useInvariantCulture, XmlSchemaSet validationSchemas)
		{
			XmlSerializer serializer = new XmlSerializer(type);
			// The caller's culture is saved first, so the finally block can restore it however
			// deserialization ends.
			CultureInfo currentCulture = CultureInfo.CurrentCulture;
			try
			{
				if (useInvariantCulture)
					Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // Without schemas these settings keep their default of no validation, so the
                // reader only checks that the XML is well formed.
                XmlReaderSettings settings = new XmlReaderSettings();
				List<String> validationErrors = new List<String>();
                if (validationSchemas != null)
				{
					settings.Schemas = validationSchemas;
					settings.ValidationType = ValidationType.Schema;
					// Validation errors are collected instead of thrown, so every problem in the
					// file is reported together after deserialization.
					settings.ValidationEventHandler += (sender, e) => validationErrors.Add(e.Message);
                }
                XmlReader reader = XmlReader.Create(source, settings);
                Object deserializedObject = serializer.Deserialize(reader);
                // Errors are checked only after Deserialize returns; if Deserialize throws first,
                // the collected messages are dropped and the general catch below wraps that
                // exception instead.
                if (validationErrors.Count > 0)
                    throw new XmlValidationException(String.Format("XML for '{0}' does not validate against the schema provided.", type.Name), validationErrors.ToArray(), String.Empty);
                return deserializedObject;
			}
			catch (XmlValidationException)
			{
				// Rethrown unchanged so that ValidateAndDeserializeItem can add the item path;
				// otherwise the broader catch below would wrap it.
				throw;
			}
			catch (Exception ex)
			{
				// Every other failure is rethrown as a
				// wrapped exception here.
				throw XmlSerializationUtility.Get2TopExMessages(String.Format("Error deserializing type '{0}': {1}"
                    , type.Name
					, ex.Message), ex);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = currentCulture;
			}
		}

		public override void SaveTestSuiteSettingsDef(TestSuiteSettingsDef settingsDef) 
			=> WriteItem(GetSettingsDefPath(), settingsDef);
		public override TestSuiteSettingsDef GetTestSuiteSettingsDef(Boolean enableValidation)
		{
			try
			{
				// Validation is optional here, unlike the folder, data state and test loaders,
				// which always pass true.
				return (TestSuiteSettingsDef)ReadItem(GetSettingsDefPath(),
					source => ValidateAndDeserializeItem<TestSuiteSettingsDef>(source, GetSettingsDefPath(), RegressionXmlSchema, enableValidation));
			}
			catch (XmlValidationException vex)
			{
				// On a schema failure the file is read again without validation to find its stored
				// version, so a file from another version gets a version exception instead of a
				// schema error.
				XmlDocument doc = ReadItem(GetSettingsDefPath());
				// XPath needs a prefix to match elements in a namespace, so reg is bound to the
				// regression namespace.
				XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
				manager.AddNamespace("reg", XmlNamespaceSettings.RegressionSchemaNS);
				XPathNavigator navigator = doc.CreateNavigator().SelectSingleNode("/reg:TestSuiteSettingsDef/reg:Version", manager);
				// Exceptions raised in this catch block, including the version exception and any
				// conversion failure, are not caught by the catch below and reach the caller
				// unwrapped.
				if (navigator != null)
				{
					int loadedVersion = Convert.ToInt32(navigator.Value);
					// 5 is the only settings version this loader accepts.
					if (loadedVersion != 5)
						throw new TestSuiteInvalidVersionException(String.Format("This TestSuite has a different version."), loadedVersion, 5);
				}
				// Reached when the Version node is missing or holds 5, so the schema error itself
				// is reported.
				throw new RuleException(String.Format("Error loading Test Suite Settings '{0}': {1}", GetSettingsDefPath(), vex.Message + (vex.InnerException == null ? String.Empty : " - " + vex.InnerException.Message)), vex);
			}
			catch (Exception ex)
			{
				// The message adds one level of inner message, and the whole exception is kept as
				// the inner exception.
				throw new RuleException(String.Format("Error loading Test Suite Settings '{0}': {1}", GetSettingsDefPath(), ex.Message + (ex.InnerException == null ? String.Empty : " - " + ex.InnerException.Message)), ex);
			}
		}

		public override void SaveFolderDef(FolderDef folderDef) 
			=> WriteItem(GetFolderDefPath(folderDef.Guid), folderDef);
		public override FolderDef GetFolderDef(Guid id)
		{
			try
			{
				return (FolderDef)ReadItem(GetFolderDefPath(id),
					source => ValidateAndDeserializeItem<FolderDef>(source, GetFolderDefPath(id), RegressionXmlSchema, true));
			}
			catch (Exception ex)
			{
				// Same wrapping as the settings loader, but a schema failure here gets no version
				// check.
				throw new RuleException(String.Format("Error loading Folder '{0}': {1}", GetFolderDefPath(id), ex.Message + (ex.InnerException == null ? String.Empty : " - " + ex.InnerException.Message)), ex);
			}
		}

		public override FolderDef[] GetAllFolderDefs()
		{
			List<FolderDef> folderDefs = new List<FolderDef>();
			DefBase[] testDefItems;
			// The directory name, not the file path, is used in error messages, and the first bad
			// file stops the whole load.
			try { testDefItems = ReadFolderContents(PersistenceLiterals.FoldersDirectory, source => ValidateAndDeserializeItem<FolderDef>(source, PersistenceLiterals.FoldersDirectory, RegressionXmlSchema, true)); }
			catch (Exception ex)
			{
				// A single RuleException covers the whole directory, so no partial list of folders
				// is returned.
				throw new RuleException(String.Format("Error loading Folders: {0}", ex.Message + (ex.InnerException == null ? String.Empty : " - " + ex.InnerException.Message)), ex);
			}
			// Null entries are skipped, so a file that disappears during the read is ignored.
			foreach (DefBase item in testDefItems)
				if (item != null)
					folderDefs.Add((FolderDef)item);

			return folderDefs.ToArray();
		}

		public override void SaveDataStateDef(DataStateDef dataStateDef) 
			=> WriteItem(GetDataStateDefPath(dataStateDef.Guid), dataStateDef);
		public override DataStateDef GetDataStateDef(Guid id)
		{
			try
			{
				return (DataStateDef)ReadItem(GetDataStateDefPath(id),
					source => ValidateAndDeserializeItem<DataStateDef>(source, GetDataStateDefPath(id), RegressionXmlSchema, true));
			}
			catch (Exception ex)
			{
				throw new RuleException(String.Format("Error loading Data State '{0}': {1}", GetDataStateDefPath(id), ex.Message + (ex.InnerException == null ? String.Empty : " - " + ex.InnerException.Message)), ex);
			}
		}

		public override DataStateDef[] GetAllDataStateDefs()
		{
			List<DataStateDef> dataStateDefs = new List<DataStateDef>();
			DefBase[] testDefItems;
			// Mirrors GetAllFolderDefs for the data states directory, with the directory name
			// again standing in for the item path in schema errors.
			try { testDefItems = ReadFolderContents(PersistenceLiterals.DataStatesDirectory, source => ValidateAndDeserializeItem<DataStateDef>(source, PersistenceLiterals.DataStatesDirectory, RegressionXmlSchema, true)); }
			catch (Exception ex)
			{
				throw new RuleException(String.Format("Error loading Data State: {0}", ex.Message + (ex.InnerException == null ? String.Empty : " - " + ex.InnerException.Message)), ex);
			}
			foreach (DefBase item in testDefItems)
				if (item != null)
					dataStateDefs.Add((DataStateDef)item);
			
			return dataStateDefs.ToArray();
		}

		public override void SaveTestDef(TestDef testDef) 
			=> WriteItem(GetTestDefPath(testDef.Guid), testDef);
		public override TestDef GetTestDef(Guid id)
		{
			try
			{
				return (TestDef)ReadItem(GetTestDefPath(id),
					source => ValidateAndDeserializeItem<TestDef>(source, GetTestDefPath(id), RegressionXmlSchema, true));
			}
			catch (Exception ex)
			{
				throw new RuleException(String.Format("Error loading Test '{0}': {1}", GetTestDefPath(id), ex.Message + (ex.InnerException == null ? String.Empty : " - " + ex.InnerException.Message)), ex);
			}
		}

		/// <summary>
		/// Result order is whatever ReadFolderContents yields, minus null entries.
		/// </summary>
		public override TestDef[] GetAllTestDefs()
		{
			List<TestDef> testDefs = new List<TestDef>();
			DefBase[] testDefItems;
			try { testDefItems = ReadFolderContents(PersistenceLiterals.TestsDirectory, source => ValidateAndDeserializeItem<TestDef>(source, PersistenceLiterals.TestsDirectory, RegressionXmlSchema, true)); }
			catch (Exception ex)
			{
				throw new RuleException(String.Format("Error loading Tests: {0}", ex.Message + (ex.InnerException == null ? String.Empty : " - " + ex.InnerException.Message)), ex);
			}
			foreach (DefBase item in testDefItems)
				if (item != null)
					testDefs.Add((TestDef)item);
			
			return testDefs.ToArray();
		}
	}
}
