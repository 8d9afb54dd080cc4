/*
 * Declares the storage contract for a test suite: derived providers create a new store, report
 * where it lives, and save or load the settings def and the folder, data state and test defs,
 * either one at a time by Guid or all together.
 */
using System;
using IxbeLix.Repository;

namespace IxbeLix.Repository.Regression
{
	public abstract class TestSuitePersistenceProvider
	{
		#region Nested Types

		/// <summary>
		/// Names for the settings item and for the directory of each def kind, shared by derived
		/// providers.
		/// </summary>
		protected static class PersistenceLiterals
		{
			public const string Settings = "TestSuiteSettings";
			public const string DataStatesDirectory = "DataStateDefs";
			public const string TestsDirectory = "TestDefs";
			public const string FoldersDirectory = "FolderDefs";
		}
		#endregion

		#region Public Methods

		public abstract void CreateNewTestSuite();
		#endregion

		#region Properties
		public abstract String StorageLocation { get; }

		#endregion

		#region Virtual and Abstract Operations
		public abstract void SaveTestSuiteSettingsDef(TestSuiteSettingsDef settingsDef);
		public abstract TestSuiteSettingsDef GetTestSuiteSettingsDef(bool enableValidation);
		public abstract void SaveFolderDef(FolderDef folderDef);
		public abstract FolderDef GetFolderDef(Guid id);
		public abstract FolderDef[] GetAllFolderDefs();
		public abstract void SaveDataStateDef(DataStateDef dataStateDef);
		public abstract DataStateDef GetDataStateDef(Guid id);
		public abstract DataStateDef[] GetAllDataStateDefs();
		public abstract void SaveTestDef(TestDef testDef);
		public abstract TestDef GetTestDef(Guid id);
		public abstract TestDef[] GetAllTestDefs();
		#endregion
	}
}
