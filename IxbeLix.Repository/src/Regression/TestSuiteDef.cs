/*
 * Holds a regression test suite: its settings, a root data folder and a root tests folder, and
 * caches of folder, test and data-state defs that are fetched by Guid from a persistence provider
 * when first asked for. Removals, whether through the Delete methods or through Remove events
 * bubbled up from child collections, are recorded by Guid and applied when Save runs. Attaching a
 * rule application checks that its Guid matches the one stored in settings. When the rule
 * application's content has changed, or when validation is forced, it also checks that every
 * data-state root, test root and assertion target still resolves inside it. Element paths are
 * resolved from a root entity or rule set downward by name, following entity-typed fields into
 * their entity. Instances are built by Create or LoadFrom, and both end with EnsureSpecialFolders
 * so that the two root folders exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Regression.Exceptions;
using IxbeLix.Repository.Regression.Data;
using IxbeLix.Repository.Exceptions;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Regression
{
	/// <summary>
	/// The constructor is private, so instances come only from Create, LoadFrom or Clone.
	/// </summary>
	public sealed class TestSuiteDef :
		DynamicDefBase
	{
		/// <summary>
		/// Runs full validation against the attached rule app even when its content code has not
		/// changed since it was attached, and throws when none is attached.
		/// </summary>
		[Obfuscation]
		internal void Validate()
		{
			if (ActiveRuleApplicationDef == null)
				throw new InvalidOperationException("Cannot validate when there is no ActiveRuleApplicationDef associated with this TestSuiteDef.");

			Validate(ActiveRuleApplicationDef, ValidationBehavior.Force);
		}

		/// <summary>
		/// Forwards the pre-save hook to settings, both root folders and every loaded collection,
		/// passing the suite along. After EnsureSpecialFolders the root folders are also members of
		/// LoadedFolderDefs, so they get the hook once directly and once through that collection.
		/// </summary>
		[Obfuscation]
		internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
		{
			this.Settings.OnBeforeSave(testSuiteDef);
			this.RootDataFolder.OnBeforeSave(testSuiteDef);
			this.RootTestsFolder.OnBeforeSave(testSuiteDef);
			this.LoadedDataStateDefs.OnBeforeSave(testSuiteDef);
			this.LoadedFolderDefs.OnBeforeSave(testSuiteDef);
			this.LoadedTestDefs.OnBeforeSave(testSuiteDef);
		}

		// deleted defs
		private readonly List<Guid> _deletedDefs = new List<Guid>();

		// cached persistence provider reference
		private TestSuitePersistenceProvider _persistenceProvider;

		// TestSuite def and instance data:
		private TestSuiteSettingsDef _settings;
		/// <summary>
		/// Root folders are assigned only by EnsureSpecialFolders, because RootDataFolder and
		/// RootTestsFolder have no setters.
		/// </summary>
		private FolderDef _rootDataFolder;
		private FolderDef _rootTestsFolder;
		/// <summary>
		/// Backing fields for the Loaded collections. Their setters re-parent a new collection and
		/// move bubble-event wiring from the old collection to the new one.
		/// </summary>
		private FolderDefCollection _loadedFolderDefsField;
		private TestDefCollection _loadedTestDefsField;
		private DataStateDefCollection _loadedDataStateDefsField;
		/// <summary>
		/// Content code of the rule app attached last, or 0 when none is attached. Validate
		/// compares it with the incoming rule app so that unchanged content is not checked again.
		/// </summary>
		private int _lastRuleApplicationDefContentCode = 0;

		/// <summary>
		/// No root folders exist yet, so LoadedTestDefs and LoadedDataStateDefs get a null
		/// Container here; EnsureSpecialFolders sets it when it creates each root folder.
		/// </summary>
		private TestSuiteDef()
		{
			this.LoadedFolderDefs = new FolderDefCollection();
			this.LoadedTestDefs = new TestDefCollection();
			this.LoadedDataStateDefs = new DataStateDefCollection();
			this.Settings = new TestSuiteSettingsDef();
		}

		/// <summary>
		/// Deep-copies settings and each loaded def into fresh collections. Provider, deleted ids,
		/// active rule app and root-folder fields are not carried over, and EnsureSpecialFolders is
		/// not called, so the copy's root folder properties are null.
		/// </summary>
		internal TestSuiteDef Clone()
		{
			TestSuiteDef newObj = new TestSuiteDef();
			newObj.Settings = this.Settings.Clone();
			newObj.LoadedFolderDefs = new FolderDefCollection();
			newObj.LoadedTestDefs = new TestDefCollection();
			newObj.LoadedDataStateDefs = new DataStateDefCollection();
			foreach ( FolderDef folderDef in this.LoadedFolderDefs )
				newObj.LoadedFolderDefs.Add( folderDef.Clone() );
			foreach ( TestDef testDef in this.LoadedTestDefs )
				newObj.LoadedTestDefs.Add( testDef.Clone() );
			foreach ( DataStateDef dataStateDef in this.LoadedDataStateDefs )
				newObj.LoadedDataStateDefs.Add( dataStateDef.Clone() );
			return newObj;
		}
		
		/// <summary>
		/// Compares settings first, then folders, tests and data states, stopping at the first
		/// difference. Provider, deletions and root-folder fields are not compared, and def must
		/// not be null.
		/// </summary>
		internal bool IsEquivalentTo( TestSuiteDef def )
		{
			return
				this.Settings.IsEquivalentTo( def.Settings ) &&
				this.LoadedFolderDefs.IsEquivalentTo( def.LoadedFolderDefs ) &&
				this.LoadedTestDefs.IsEquivalentTo( def.LoadedTestDefs ) &&
				this.LoadedDataStateDefs.IsEquivalentTo( def.LoadedDataStateDefs );
		}

		/// <summary>
		/// Fills in the DataState object on each mapping that has only an id; GetDataState may load
		/// it from the provider. GetTest calls this right after loading a test.
		/// </summary>
		private void EnsureDataStateMapping(TestDef test)
		{
			foreach ( DataStateMappingDef dataStateMapping in test.DataStates )
				if ( dataStateMapping.DataState == null )
					dataStateMapping.DataState = this.GetDataState( dataStateMapping.DataStateId );
		}

		/// <summary>
		/// Loads every stored folder into the cache, skipping Guids already deleted so that a
		/// deleted folder is not brought back. The Delete methods need this so that they can scan
		/// every possible parent folder.
		/// </summary>
		private void EnsureAllFolderDefsAreLoaded()
		{
			if ( !this.HasPersistenceProvider )
				return;

			FolderDef[] allFolders = this.PersistenceProvider.GetAllFolderDefs();
			foreach ( FolderDef folder in allFolders )
				if ( !_deletedDefs.Contains( folder.Guid ) )
					this.LoadedFolderDefs.AddIfNotMember( folder );
		}

		/// <summary>
		/// DisplayName prefers Settings.Name, so a Name change in settings is re-raised as a
		/// DisplayName change.
		/// </summary>
		private void _settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if ( e.PropertyName == "Name")
				this.OnPropertyChanged("DisplayName");
		}

		/// <summary>
		/// Searches root items first and the child collections only when no root item matched. The
		/// loops do not break, so within a phase the last item with that exact name (case-sensitive
		/// ==) wins.
		/// </summary>
		private static RuleRepositoryDefBase TryGetMatchingChildByName(RuleRepositoryDefBase parent, string name)
		{
			RuleRepositoryDefBase match = null;

			foreach (RuleRepositoryDefBase item in parent.GetAllRootItems())
				if (item.Name == name)
					match = item;

			if (match == null)
				foreach (RuleRepositoryDefCollection col in parent.GetAllChildCollections())
					foreach (RuleRepositoryDefBase item in col)
						if (item.Name == name)
							match = item;

			return match;
		}

		/// <summary>
		/// Depth-first search under a folder for a test reference (findTest true) or a data-state
		/// reference (false) with this Guid, returning the referenced def. Leaves of the other kind
		/// are skipped and sub-folders are searched recursively. Example: Tests root holds folder
		/// A, which holds test T; searching for T's Guid recurses into A and returns T.
		/// </summary>
		private static IDef ReturnFolderDef(FolderDef currentFolder, Guid guid, bool findTest)
		{
			IDef found = null;
			if (currentFolder != null)
			{
				if (currentFolder.Members != null && currentFolder.Members.Count > 0)
				{
					foreach (ReferenceToDef item in currentFolder.Members)
					{
						if (item.IsDataStateDef && !findTest)
						{
							// Guids are compared through their string forms, ignoring case.
							if (StringCompare.AreEqual(item.ReferencedDefId.ToString(), guid.ToString(), true))
							{
								found = item.ReferencedDef;
								break;
							}
							continue;
						}
						if (item.IsTestDef & findTest)
						{
							if (StringCompare.AreEqual(item.ReferencedDefId.ToString(), guid.ToString(), true))
							{
								found = item.ReferencedDef;
								break;
							}
							continue;
						}

						if (item.IsFolderDef)
						{
							found = ReturnFolderDef(item.ReferencedDef as FolderDef, guid, findTest);
							if (found != null)
							{
								break;
							}
						}
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Looks for a folder reference with this Guid among the descendants of currentFolder;
		/// currentFolder itself is never compared. Each sub-folder is checked itself and then
		/// searched before the next sibling.
		/// </summary>
		private static IDef ReturnFolderDef(FolderDef currentFolder, Guid guid)
		{
			IDef found = null;
			if (currentFolder != null)
			{
				if (currentFolder.Members != null && currentFolder.Members.Count > 0)
				{
					foreach (ReferenceToDef item in currentFolder.Members)
					{
						if (item.IsFolderDef)
						{
							if (StringCompare.AreEqual(item.ReferencedDefId.ToString(), guid.ToString(), true))
							{
								found = item.ReferencedDef;
								break;
							}
							found = ReturnFolderDef(item.ReferencedDef as FolderDef, guid);
							if (found != null)
							{
								break;
							}
						}
					}
				}
			}
			return found;
		}

		/// <summary>
		/// An entity takes precedence over a rule set with the same name. A null rule app yields
		/// null.
		/// </summary>
		private static RuleRepositoryDefBase ResolveRootNameFromRuleApp(RuleApplicationDef ruleAppDef, string rootEntityorRulesetName)
		{
			if (ruleAppDef == null)
				return null;

			var entity = ruleAppDef.Entities[rootEntityorRulesetName];
			if (entity != null) return entity;

			var ruleSet = ruleAppDef.RuleSets[rootEntityorRulesetName] as RuleSetDef;
			if (ruleSet != null) return ruleSet;

			return null;
		}

		/// <summary>
		/// The path is parsed and resolved only when the root name names an entity or a rule set;
		/// otherwise the result is null.
		/// </summary>
		private static RuleRepositoryDefBase ResolveElementPathToDefFromRuleApp(RuleApplicationDef ruleAppDef, string rootEntityName, string path)
		{
			var root = ResolveRootNameFromRuleApp(ruleAppDef, rootEntityName);

			if (root is EntityDef)
				return ResolveElementPathToDef(root, ORPath.Parse(path));

			if (root is RuleSetDef)
				return ResolveElementPathToDef(root, ORPath.Parse(path));

			return null;
		}

		/// <summary>
		/// Resolves path.Parent recursively first, then finds path.Name among that def's children.
		/// For a one-segment path, a child with that name is preferred, and the root itself is
		/// returned when its own name matches. Example: with root entity Customer and segments
		/// Customer, Address, City, the first segment resolves to Customer, then Address is found
		/// under it, then City under Address.
		/// </summary>
		internal static RuleRepositoryDefBase ResolveElementPathToDef(RuleRepositoryDefBase rootDef, ORPath path)
		{
			if (path.Parent == null)
			{
				RuleRepositoryDefBase match = TryGetMatchingChildByName(rootDef, path.Name);
				if (match != null)
					return match;

				if (path.Name == rootDef.Name)
					return rootDef;

				return null;
			}

			RuleRepositoryDefBase parentDef = ResolveElementPathToDef(rootDef, path.Parent);
			if (parentDef == null)
				return null;

			RuleRepositoryDefBase childDef = TryGetMatchingChildByName(parentDef, path.Name);
			// Fallback used only when a direct child lookup fails: an entity-typed field has no
			// children of its own, so the search continues in the entity named by
			// DataTypeEntityName.
			if (childDef == null && parentDef is FieldDef)
			{
				var field = (FieldDef)parentDef;
				if (field.DataType == DataType.Entity)
				{
					EntityDef entity = field.GetRuleApp().Entities[field.DataTypeEntityName];
					if (entity != null)
						childDef = TryGetMatchingChildByName(entity, path.Name);
				}
			}

			return childDef;
		}

		/// <summary>
		/// Returns null when the test has no data states or no root context name. Otherwise the
		/// result comes from ResolveRootName, which throws when the suite has no active rule app.
		/// </summary>
		[Obfuscation]
		internal static RuleRepositoryDefBase GetRootDef(TestDef testDef, TestSuiteDef testSuiteDef)
		{
			if (testDef.DataStates.Count == 0)
				return null;

			string contextName =  testDef.RootContextName;
			string entityName = string.IsNullOrEmpty(contextName) ? string.Empty : contextName;
			if (!string.IsNullOrEmpty(entityName))
				return testSuiteDef.ResolveRootName(entityName);

			return null;
		}

		/// <summary>
		/// Walks the data folder tree recursively. As a side effect, any data state that lacks a
		/// Container or Parent gets the folder it was found in. A data state is invalid when its
		/// RootEntityName is neither an entity nor a rule set of the rule app.
		/// </summary>
		private void FindInvalidDataStates(
			RuleApplicationDef ruleAppDef,
			FolderDef folder,
			ICollection<Guid> invalidDataStateIds)
		{
			foreach (var folderItem in folder.Members)
			{
				if (folderItem.IsFolderDef)
					FindInvalidDataStates(ruleAppDef, this.GetFolder(folderItem.ReferencedDefId), invalidDataStateIds);
				else if (folderItem.IsDataStateDef)
				{
					var dataState = this.GetDataState(folderItem.ReferencedDefId);
					if (dataState.Container == null) dataState.Container = folder;
					if (dataState.Parent == null) dataState.Parent = folder;
					if (!ruleAppDef.Entities.Contains(dataState.RootEntityName)
						&& !ruleAppDef.RuleSets.Contains(dataState.RootEntityName))
						invalidDataStateIds.Add(dataState.Guid);
				}
			}
		}

		/// <summary>
		/// Same walk over the tests tree. A test is flagged when its root context is unknown, when
		/// AreDataStatesValid fails, or when an assertion target cannot be resolved. Only the
		/// assertion check tests for an existing entry before adding.
		/// </summary>
		private void FindInvalidTests(
			RuleApplicationDef ruleAppDef,
			FolderDef folder,
			ICollection<Guid> invalidTestIds)
		{
			foreach (var folderItem in folder.Members)
			{
				if (folderItem.IsFolderDef)
					FindInvalidTests(ruleAppDef, this.GetFolder(folderItem.ReferencedDefId), invalidTestIds);
				else if (folderItem.IsTestDef)
				{
					var test = this.GetTest(folderItem.ReferencedDefId);
					if (test.Container == null) test.Container = folder;
					if (test.Parent == null) test.Parent = folder;
					// Entities and rule sets are both accepted as a test root here, as for data
					// states.
					if (!ruleAppDef.Entities.Contains(test.RootContextName)
						&& !ruleAppDef.RuleSets.Contains(test.RootContextName))
						invalidTestIds.Add(test.Guid);
					if (!test.AreDataStatesValid())
						invalidTestIds.Add(test.Guid);

					// Only assertions with a target value are checked. The path is first resolved
					// from the test's root and, on failure, retried with the first dot-separated
					// segment as the root. Example: root Order with path Customer.Name fails from
					// Order and is retried from Customer; the test is flagged only if both
					// attempts fail.
					foreach (var assertion in test.Assertions)
						if (assertion.AssertionInfo.HasTargetValue)
						{
							string rootName = test.RootContextName;
							var targetElement = ResolveElementPathToDefFromRuleApp(ruleAppDef, rootName, assertion.TargetElementPath);
							if(targetElement == null)
							{
								var targetElementRootName = assertion.TargetElementPath.Contains(".") 
									? assertion.TargetElementPath.Substring(0, assertion.TargetElementPath.IndexOf('.')) 
									: assertion.TargetElementPath;
								if (ResolveElementPathToDefFromRuleApp(ruleAppDef, targetElementRootName, assertion.TargetElementPath) == null)
									if (!invalidTestIds.Contains(test.Guid)) invalidTestIds.Add(test.Guid);
							}
						}
				}
			}
		}

		/// <summary>
		/// Both out lists are always created, even when a root folder is null and its walk is
		/// skipped. The result is true only when both lists are empty.
		/// </summary>
		private bool ValidateNewRuleApp(
			RuleApplicationDef ruleAppDef,
			out List<Guid> invalidDataStateIds,
			out List<Guid> invalidTestIds)
		{
			invalidDataStateIds = new List<Guid>();
			if (this.RootDataFolder != null)
				FindInvalidDataStates(ruleAppDef, this.RootDataFolder, invalidDataStateIds);

			invalidTestIds = new List<Guid>();
			if (this.RootTestsFolder != null)
				FindInvalidTests(ruleAppDef, this.RootTestsFolder, invalidTestIds);

			return invalidDataStateIds.Count == 0 && invalidTestIds.Count == 0;
		}

		/// <summary>
		/// Makes sure every folder and test referenced anywhere under rootFolder is loaded into the
		/// suite through EnsureReferencedDef. Data-state references are left alone.
		/// </summary>
		private static void PopulateFolderHierarchy(TestSuiteDef suite, FolderDef rootFolder)
		{
			if (rootFolder == null) return;

			//iterate through all the folders and check to see if they are in our collection
			foreach (ReferenceToDef item in rootFolder.Members)
			{
				if (item.IsFolderDef)
				{
					// Casts the loaded def to FolderDef because IsFolderDef says the reference
					// points at a folder.
					PopulateFolderHierarchy(suite, (FolderDef)item.EnsureReferencedDef(suite));
				}

				if (item.IsTestDef)
				{
					item.EnsureReferencedDef(suite);
				}
			}
		}

		protected override void OnBubbledPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			base.OnBubbledPropertyChanged(sender, args);
		}

		/// <summary>
		/// For Remove events from IDef senders, resolves each removed reference's target, loading
		/// it if needed. It then records the target's Guid once in _deletedDefs and drops the
		/// target from its loaded collection.
		/// </summary>
		protected override void OnBubbledCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			base.OnBubbledCollectionChanged(sender, args);

			// Bubbled changes from senders that are not IDef are ignored.
			if (sender is IDef == false) return;

			// Check for removed data states, folders, and tests and mark them for deletion:
			if ((args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove))
			{
				// iterate thru removed defs
				foreach (DefBase def in args.OldItems)
				{
					// Only ReferenceToDef items are handled; other removed DefBase items are
					// skipped.
					if (def is ReferenceToDef) //if a def has been removed then we need to remove from the loadeddefs list as well
					{
						var reference = (ReferenceToDef)def;
						if (reference.IsTestDef)
						{
							var testDef = reference.EnsureReferencedDef(this) as TestDef;
							if (testDef != null)
							{
								if (!this._deletedDefs.Contains(testDef.Guid)) this._deletedDefs.Add(testDef.Guid);
								this.LoadedTestDefs.Remove(testDef);
							}
						}
						else if (reference.IsFolderDef)
						{
							var folderDef = reference.EnsureReferencedDef(this) as FolderDef;
							if (folderDef != null)
							{
								//delete any children references we have
								var memberRefsToRemove = new List<ReferenceToDef>();
								// Members is copied to a list first because removing items while
								// enumerating the live collection would invalidate the enumerator.
								foreach (var childRef in folderDef.Members)
									memberRefsToRemove.Add(childRef);
								foreach (var childRef in memberRefsToRemove)
									folderDef.Members.Remove(childRef);

								if (!this._deletedDefs.Contains(folderDef.Guid)) this._deletedDefs.Add(folderDef.Guid);
								this.LoadedFolderDefs.Remove(folderDef);
							}
						}
						else if (reference.IsDataStateDef)
						{
							var dataStateDef = reference.EnsureReferencedDef(this) as DataStateDef;
							if (dataStateDef != null)
							{
								if (!this._deletedDefs.Contains(dataStateDef.Guid)) this._deletedDefs.Add(dataStateDef.Guid);
								this.LoadedDataStateDefs.Remove(dataStateDef);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks the root folders out of LoadedFolderDefs; if several are flagged, the last one
		/// wins. The fields are not cleared first, so a root found earlier is kept when the new
		/// collection has none. Any missing root is created as its own Container, made the
		/// Container of its loaded collection, and added to LoadedFolderDefs.
		/// </summary>
		[Obfuscation]
		internal void EnsureSpecialFolders()
		{
			foreach ( FolderDef folderDef in LoadedFolderDefs )
			{
				// note: ReferenceRoot folder is now added on
				// the fly as loaded ref folders are added:

				if ( folderDef.IsRootDataFolder )
					_rootDataFolder = folderDef;

				if ( folderDef.IsRootTestFolder )
					_rootTestsFolder = folderDef;
			}

			if (RootDataFolder == null)
			{
				_rootDataFolder = new FolderDef();
				_rootDataFolder.FolderType = FolderDef.FolderDefType.DataFolder;
				_rootDataFolder.IsRootFolder = true;
				_rootDataFolder.DisplayName = "Data";
				_rootDataFolder.Container = _rootDataFolder;
				this.LoadedDataStateDefs.Container = _rootDataFolder;
				this.LoadedFolderDefs.Add(_rootDataFolder);
			}

			// make sure we have a Tests folder
			if ( RootTestsFolder == null )
			{
				_rootTestsFolder = new FolderDef();
				_rootTestsFolder.FolderType = FolderDef.FolderDefType.TestFolder;
				_rootTestsFolder.IsRootFolder = true;
				_rootTestsFolder.DisplayName = "Tests";
				_rootTestsFolder.Container = _rootTestsFolder;
				this.LoadedTestDefs.Container = _rootTestsFolder;
				this.LoadedFolderDefs.Add(_rootTestsFolder);
			}
		}

		#region Public static members (create, loads)

		/// <summary>
		/// Returns a suite with no provider, default settings and freshly created Data and Tests
		/// root folders.
		/// </summary>
		public static TestSuiteDef Create()
		{
			TestSuiteDef def = new TestSuiteDef();

			def.EnsureSpecialFolders();

			return def;
		}

		/// <summary>
		/// Raised by OnStatusUpdate.
		/// </summary>
		public event TestSuiteStatusUpdateEventHandler StatusUpdate;

		/// <summary>
		/// Loads a testsuite using the given persistence provider
		/// </summary>
		public static TestSuiteDef LoadFrom(TestSuitePersistenceProvider provider)
		{
			// The provider has to be set before any loading, because every load below goes through
			// PersistenceProvider.
			TestSuiteDef def = new TestSuiteDef();
			def.SetPersistenceProvider(provider);

			// Settings are first requested with argument true; any exception causes a second
			// request with false.
			try
			{
				def.Settings = def.PersistenceProvider.GetTestSuiteSettingsDef(true);
			}
			#pragma warning disable 0168
			catch (Exception x)
			{
				def.Settings = def.PersistenceProvider.GetTestSuiteSettingsDef(false);
			}
			#pragma warning restore 0168

			// Versions below 5 are rejected, and the exception carries the version found and the
			// required version 5.
			if (def.Settings.Version < 5)
				throw new TestSuiteInvalidVersionException(
					"TestSuite version " + def.Settings.Version + " detected. "
					+ "This must be upgraded manually by the TestScenario/TestSuite upgrade tool.",
					def.Settings.Version,
					5);

			//no upgrades left

			if ( def.Settings.Version < 5 )
				UpgradeTestSuite(def, def.Settings.Version);

			// Only folders are loaded up front; tests and data states are loaded later through
			// GetTest and GetDataState. EnsureSpecialFolders then finds the root folders among
			// them or creates them.
			def.LoadedFolderDefs = new FolderDefCollection(def.PersistenceProvider.GetAllFolderDefs());
			def.EnsureSpecialFolders();

			return def;
		}

		/// <summary>
		/// Raises StatusUpdate only when it has subscribers.
		/// </summary>
		internal void OnStatusUpdate(string statusUpdate)
		{
			if (this.StatusUpdate != null)
				this.StatusUpdate(this, new TestSuiteStatusUpdateEventArgs(statusUpdate));
		}

		/// <summary>
		/// Reloads folders and root folders. For version 1 or below it loads every test, then drops
		/// tests and non-root folders that cannot be reached under RootTestsFolder and records them
		/// for deletion at the next Save. The reachability search covers only the tests tree, so
		/// non-root data-side folders are dropped too. The version is set to 5 in memory only.
		/// </summary>
		internal static void UpgradeTestSuite(TestSuiteDef suite, int suiteVersion)
		{
			suite.LoadedFolderDefs = new FolderDefCollection(suite.PersistenceProvider.GetAllFolderDefs());
			suite.EnsureSpecialFolders();

			if (suiteVersion <= 1)
			{
				TestDef[] testDefs = suite.PersistenceProvider.GetAllTestDefs();
				for (int i = 0; i < testDefs.Length; i++)
					suite.LoadedTestDefs.Add(testDefs[i]);

				PopulateFolderHierarchy(suite, suite.RootTestsFolder);

				var defsToRemove = new List<TestDef>();

				foreach (TestDef testDef in suite.LoadedTestDefs)
					if (TestSuiteDef.ReturnFolderDef(suite.RootTestsFolder, testDef.Guid, true) == null)
						defsToRemove.Add(testDef);

				foreach (var defToRemove in defsToRemove)
				{
					suite.LoadedTestDefs.Remove(defToRemove);
					suite._deletedDefs.Add(defToRemove.Guid);
				}

				var foldersToRemove = new List<FolderDef>();

				foreach (var folderDef in suite.LoadedFolderDefs)
					if (!folderDef.IsRootFolder && TestSuiteDef.ReturnFolderDef(suite.RootTestsFolder, folderDef.Guid) == null)
						foldersToRemove.Add(folderDef);


				foreach (var folderToRemove in foldersToRemove)
				{
					suite.LoadedFolderDefs.Remove(folderToRemove);
					suite._deletedDefs.Add(folderToRemove.Guid);
				}
			}

			suite.Settings.Version = 5;
		}

		#endregion

		#region Public and Internal instance members
		/// <summary>
		/// Re-parents the new collection to the suite and moves bubble events from the old
		/// collection to the new one, so removals in the new one reach OnBubbledCollectionChanged.
		/// A null value is accepted.
		/// </summary>
		[Obfuscation]
		internal FolderDefCollection LoadedFolderDefs
		{
			get { return _loadedFolderDefsField; }
			set
			{
				if (value != null)
				{
					value.Parent = this;
					value.Container = this;
				}

				this.RemoveBubbleEvents(_loadedFolderDefsField);
				_loadedFolderDefsField = value;
				this.AttachBubbleEvents(_loadedFolderDefsField);

				this.OnPropertyChanged("LoadedFolderDefs");
			}
		}

		[Obfuscation]
		internal TestDefCollection LoadedTestDefs
		{
			get { return _loadedTestDefsField; }
			set
			{
				if (value != null)
				{
					value.Parent = this;
					// The Container is whatever RootTestsFolder is at assignment time, which is
					// null before EnsureSpecialFolders has run.
					value.Container = this.RootTestsFolder;
				}
				this.RemoveBubbleEvents(_loadedTestDefsField);
				_loadedTestDefsField = value;
				this.AttachBubbleEvents(_loadedTestDefsField);

				this.OnPropertyChanged("LoadedTestDefs");
			}
		}

		[Obfuscation]
		internal DataStateDefCollection LoadedDataStateDefs
		{
			get { return _loadedDataStateDefsField; }
			set
			{
				if (value != null)
				{
					value.Parent = this;
					// The Container is RootDataFolder at assignment time, which is null before
					// EnsureSpecialFolders has run.
					value.Container = this.RootDataFolder;
				}
				this.RemoveBubbleEvents(_loadedDataStateDefsField);
				_loadedDataStateDefsField = value;
				this.AttachBubbleEvents(_loadedDataStateDefsField);

				this.OnPropertyChanged("LoadedDataStateDefs");
			}
		}

		/// <summary>
		/// Stores the rule app's content code, name and Guid in settings, or 0, empty string and
		/// Guid.Empty for null, then stores the rule app itself. Settings must be non-null.
		/// </summary>
		[Obfuscation]
		internal void SetActiveRuleApplicationDefWithoutValidation(RuleApplicationDef ruleApp)
		{
			this._lastRuleApplicationDefContentCode = ruleApp == null ? 0 : ruleApp.GetContentCode();
			this.Settings.RuleAppName = ruleApp == null ? String.Empty : ruleApp.Name;
			this.Settings.RuleAppGuid = ruleApp == null ? Guid.Empty : ruleApp.Guid;
			this.SetValue("ActiveRuleApplicationDef", ruleApp);
		}

		#endregion

		#region Public instance members
		/// <summary>
		/// When Settings is null, new settings are created and validation is skipped. Otherwise
		/// Validate runs first and may throw, in which case the previous rule app stays attached
		/// because the assignment comes after it.
		/// </summary>
		public RuleApplicationDef ActiveRuleApplicationDef
		{
			get { return this.GetValue<RuleApplicationDef>("ActiveRuleApplicationDef"); }
			set
			{
				if ( Settings == null )
				{
					Settings = new TestSuiteSettingsDef();
				}
				else
				{
					// are we clearing or removing?
					this.Validate(value, ValidationBehavior.None);
				}
				this.SetActiveRuleApplicationDefWithoutValidation(value);
			}
		}

		/// <summary>
		/// None re-checks content only when the content code changed; Force always re-checks it.
		/// </summary>
		private enum ValidationBehavior
		{ None, Force }

		/// <summary>
		/// The Guid check applies only when a rule app is given and settings already hold a Guid. A
		/// first attach to a suite with Guid.Empty therefore passes, and
		/// SetActiveRuleApplicationDefWithoutValidation then records that Guid.
		/// </summary>
		private void Validate(RuleApplicationDef ruleApp, ValidationBehavior behavior)
		{
			// Handle case of attaching a different (or another) RuleApp than the one
			// we originally created against
			if ( ruleApp != null &&
				Settings.RuleAppGuid != Guid.Empty &&
				ruleApp.Guid != Settings.RuleAppGuid )
			{
				throw new MismatchedTestSuiteRuleAppGuidException(
					"Cannot assign this RuleApplication to this existing TestSuite, "
					+ "as the RuleApplication identifier the TestSuite was authored against does not match "
					+ "the identifier of this RuleApplication.", ruleApp.Guid, Settings.RuleAppGuid);
			}

			// set the container
			RootTestsFolder.OnBeforeSave(this);

			// Content checks are skipped for a null rule app, an empty tests root or
			// SuppressValidation. Data states are therefore not checked either when the tests root
			// is empty.
			if ( ruleApp != null &&
				RootTestsFolder.Members.Count > 0 &&
				this.Settings != null &&
				!this.Settings.SuppressValidation )
			{
				// Example: reattaching a rule app whose content code equals the stored one with
				// behavior None skips the check, while Validate() passes Force and checks anyway.
				if ( this._lastRuleApplicationDefContentCode != ruleApp.GetContentCode() ||
					behavior == ValidationBehavior.Force )
				{
					List<Guid> invalidDataStateIds;
					List<Guid> invalidTestIds;

					if ( !ValidateNewRuleApp(
						ruleApp,
						out invalidDataStateIds,
						out invalidTestIds) )
					{
						throw new InvalidRuleAppForTestSuiteException(invalidDataStateIds, invalidTestIds);
					}
				}
			}
		}

		/// <summary>
		/// Compares by reference, so assigning the same provider does nothing. Nothing is reloaded.
		/// DisplayName is raised as well because it can fall back to the provider's
		/// StorageLocation.
		/// </summary>
		public void SetPersistenceProvider(TestSuitePersistenceProvider provider)
		{
			if( ReferenceEquals( this._persistenceProvider, provider ) )
				return;

			this._persistenceProvider = provider;
			this.OnPropertyChanged("PersistenceProvider");
			this.OnPropertyChanged("DisplayName");
		}

		/// <summary>
		/// Requires a provider. It runs the pre-save hook, then writes settings, folders, tests and
		/// data states. Only loaded defs are written; defs never loaded stay as the provider holds
		/// them.
		/// </summary>
		public void Save()
		{
			if (!HasPersistenceProvider)
				throw new Exception("Persistence service has not been set");

			this.OnBeforeSave(this);

			this.PersistenceProvider.SaveTestSuiteSettingsDef(this.Settings);

			foreach (FolderDef folder in this.LoadedFolderDefs)
				this.PersistenceProvider.SaveFolderDef(folder);

			foreach (TestDef test in this.LoadedTestDefs)
				this.PersistenceProvider.SaveTestDef(test);

			foreach (DataStateDef dataState in this.LoadedDataStateDefs)
				this.PersistenceProvider.SaveDataStateDef(dataState);

			// Recorded deletions are sent only to an XmlTestSuitePersistenceProvider, and the list
			// is cleared in every case.
			XmlTestSuitePersistenceProvider xmlProvider = this.PersistenceProvider as XmlTestSuitePersistenceProvider;
			if (xmlProvider != null)
				foreach (Guid id in this._deletedDefs)
					xmlProvider.DeleteDef(id);
		
			this._deletedDefs.Clear();
		}

		/// <summary>
		/// Loads everything not marked deleted from the current provider so that Save writes the
		/// whole suite, then creates a new suite in the target, switches providers and saves.
		/// </summary>
		public void SaveAs(TestSuitePersistenceProvider provider)
		{
			// ensure we are fully loaded if the orig source is available
			TestSuitePersistenceProvider origProvider = null;
			if (HasPersistenceProvider)
			{
				origProvider = this._persistenceProvider;// store the current provider

				this.EnsureAllFolderDefsAreLoaded();

				// load all tests and data states
				foreach (TestDef test in origProvider.GetAllTestDefs())
					if (!_deletedDefs.Contains(test.Guid))
						this.LoadedTestDefs.AddIfNotMember(test);

				foreach (DataStateDef dataState in origProvider.GetAllDataStateDefs())
					if (!_deletedDefs.Contains(dataState.Guid))
						this.LoadedDataStateDefs.AddIfNotMember(dataState);
			}

			// create testSuite
			provider.CreateNewTestSuite();

			// swap persistenceProvider
			this.SetPersistenceProvider(provider);

			// save sanitized
			this.Save();
		}

		/// <summary>
		/// Throws without an active rule app; otherwise gathers the test contexts recursively from
		/// it.
		/// </summary>
		public TestContextDefCollection GetAvailableTestContexts()
		{
			if (this.ActiveRuleApplicationDef == null)
				throw new Common.Exceptions.RuleException("Cannot get available test contexts when there is no ActiveRuleApplicationDef associated with this TestSuiteDef.");

			TestContextDefCollection defs = new TestContextDefCollection();
			RuleApplicationDef def = this.ActiveRuleApplicationDef;
			if (def != null)
			{
				defs.AddRecurse(def);
			}
			return defs;
		}

		/// <summary>
		/// Filters all available contexts by exact, case-sensitive RootContextName.
		/// </summary>
		public TestContextDefCollection GetAvailableTestContexts(string rootContextName)
		{
			if (this.ActiveRuleApplicationDef == null)
				throw new Common.Exceptions.RuleException("Cannot get available test contexts when there is no ActiveRuleApplicationDef associated with this TestSuiteDef.");

			TestContextDefCollection returnDefs = new TestContextDefCollection();
			var allContexts = GetAvailableTestContexts();

			foreach (TestContextDef def in allContexts)
			{
				if (def.RootContextName == rootContextName)
					returnDefs.Add(def);
			}
			
			return returnDefs;
		}
		/// <summary>
		/// Dispatches on the short type name, which must be TestDef, FolderDef or DataStateDef; any
		/// other name throws.
		/// </summary>
		public IDef GetDef(string defTypeName, Guid defId)
		{
			if (defTypeName == typeof(TestDef).Name)
				return this.GetTest(defId);
			else if (defTypeName == typeof(FolderDef).Name)
				return this.GetFolder(defId);
			else if (defTypeName == typeof(DataStateDef).Name)
				return this.GetDataState(defId);
			else
				throw new Exception(String.Format("Def type '{0}' is not a valid reference type", defTypeName));
		}

		/// <summary>
		/// Cache first; on a miss with a provider, the folder is loaded and cached. On a hit, or
		/// when there is no provider, each loaded folder's descendants are searched for a folder
		/// reference with this Guid, and the def found there is returned in place of the cached
		/// one.
		/// </summary>
		public FolderDef GetFolder(Guid folderId)
		{
			FolderDef folder = this.LoadedFolderDefs.GetById(folderId);

			if (folder == null && HasPersistenceProvider)
			{
				folder = this.PersistenceProvider.GetFolderDef(folderId);
				if (folder != null)
					this.LoadedFolderDefs.Add(folder);
			}
			else
			{
				if (LoadedFolderDefs != null)
				{
					foreach (FolderDef item in LoadedFolderDefs)
					{
						IDef itemDef = ReturnFolderDef(item, folderId);
						if (itemDef != null)
						{
							if (itemDef is FolderDef)
								return itemDef as FolderDef;
						}
					}
				}
			}

			return folder;
		}

		/// <summary>
		/// Same lookup order as GetFolder, except the fallback search runs only under
		/// RootDataFolder for data-state references.
		/// </summary>
		public DataStateDef GetDataState(Guid dataStateId)
		{
			DataStateDef dataState = this.LoadedDataStateDefs.GetById(dataStateId);

			if (dataState == null && this.HasPersistenceProvider)
			{
				dataState = this.PersistenceProvider.GetDataStateDef(dataStateId);
				if (dataState != null)
					this.LoadedDataStateDefs.Add(dataState);
			}
			else
			{
				var foundDataState = ReturnFolderDef(this.RootDataFolder, dataStateId, false);
				if (foundDataState != null)
				{
					if (foundDataState is DataStateDef)
						return foundDataState as DataStateDef;
				}
			}

			return dataState;
		}

		/// <summary>
		/// Same lookup order as GetDataState, searching under RootTestsFolder. A freshly loaded
		/// test also gets its data-state mappings filled in.
		/// </summary>
		public TestDef GetTest(Guid testId)
		{
			TestDef test = this.LoadedTestDefs.GetById(testId);

			if (test == null && HasPersistenceProvider)
			{
				test = this.PersistenceProvider.GetTestDef(testId);
				if (test != null)
				{
					this.LoadedTestDefs.Add(test);
					this.EnsureDataStateMapping(test);
				}
			}
			else
			{
				var foundTest = ReturnFolderDef(RootTestsFolder, testId, true);
				if (foundTest != null)
				{
					if (foundTest is TestDef)
						return foundTest as TestDef;
				}
			}

			return test;
		}

		/// <summary>
		/// Root folders cannot be deleted. Every folder is loaded so that the parent can be found.
		/// Only the first referencing folder loses its reference, because of the break.
		/// </summary>
		public void DeleteFolder(FolderDef folderDef)
		{
			if (folderDef.IsRootFolder)
				throw new Exception("Root folders can not be deleted");

			EnsureAllFolderDefsAreLoaded();

			folderDef.IsDeleted = true;

			foreach (FolderDef containingFolder in this.LoadedFolderDefs)
			{
				int index = containingFolder.Members.IndexOfReferencedId(folderDef.Guid);
				if (index >= 0)
				{
					containingFolder.Members.RemoveAt(index);
					break;
				}
			}

			if (this.LoadedFolderDefs.Contains(folderDef))
				this.LoadedFolderDefs.Remove(folderDef);

			this._deletedDefs.Add(folderDef.Guid);
		}

		/// <summary>
		/// Removes references to the data state from every folder, not just the first, and records
		/// its Guid. The cache entry itself is not removed here.
		/// </summary>
		public void DeleteDataState(DataStateDef dataStateDef)
		{
			EnsureAllFolderDefsAreLoaded();

			foreach (FolderDef folderDef in this.LoadedFolderDefs)
			{
				folderDef.Members.RemoveByReferencedId(dataStateDef.Guid);
			}

			_deletedDefs.Add(dataStateDef.Guid);
		}

		/// <summary>
		/// Like DeleteFolder, only the first referencing folder loses its reference before the test
		/// is uncached and recorded.
		/// </summary>
		public void DeleteTest(TestDef testDef)
		{
			EnsureAllFolderDefsAreLoaded();

			foreach (FolderDef folderDef in this.LoadedFolderDefs)
			{
				int index = folderDef.Members.IndexOfReferencedId(testDef.Guid);
				if (index >= 0)
				{
					folderDef.Members.RemoveAt(index);
					break;
				}
			}

			if (this.LoadedTestDefs.Contains(testDef))
				this.LoadedTestDefs.Remove(testDef);

			this._deletedDefs.Add(testDef.Guid);
		}

		/// <summary>
		/// Throws without an active rule app; an entity name takes precedence over a rule set name.
		/// </summary>
		public RuleRepositoryDefBase ResolveRootName(string rootEntityorRulesetName)
		{
			if (ActiveRuleApplicationDef == null)
				throw new Common.Exceptions.RuleException("Cannot resolve root name when there is no ActiveRuleApplicationDef associated with this TestSuiteDef.");

			return ResolveRootNameFromRuleApp(ActiveRuleApplicationDef, rootEntityorRulesetName); }

		/// <summary>
		/// Throws without an active rule app; see ResolveElementPathToDefFromRuleApp for
		/// resolution.
		/// </summary>
		public RuleRepositoryDefBase ResolveElementPathToDef(string rootEntityName, string path)
		{
			if (ActiveRuleApplicationDef == null)
				throw new Common.Exceptions.RuleException("Cannot resolve element path to Def when there is no ActiveRuleApplicationDef associated with this TestSuiteDef.");

			return ResolveElementPathToDefFromRuleApp(ActiveRuleApplicationDef, rootEntityName, path);
		}

		/// <summary>
		/// Determines if the suite currently has a persistence provider
		/// </summary>
		public bool HasPersistenceProvider
		{
			get { return this._persistenceProvider != null; }
		}

		/// <summary>
		/// Gets the current persistence provider associated with this suite
		/// </summary>
		public TestSuitePersistenceProvider PersistenceProvider
		{
			get { return this._persistenceProvider; }
		}

		/// <summary>
		/// Gets the persistence service's display name (which may differ by persistence service type).
		/// </summary>
		public string DisplayName
		{
			// Precedence is settings name, then a fixed placeholder when there is no provider,
			// then the provider's StorageLocation.
			get
			{
				if (Settings != null && !string.IsNullOrEmpty(Settings.Name))
					return Settings.Name;

				if (!HasPersistenceProvider)
					return "<test suite>";

				return this.PersistenceProvider.StorageLocation;
			}
		}

		public TestSuiteSettingsDef Settings
		{
			get { return this._settings; }
			// Moves the PropertyChanged handler and bubble events from the old settings to the new
			// ones; null is allowed.
			set
			{
				if (this._settings != null)
					this._settings.PropertyChanged -= new PropertyChangedEventHandler(this._settings_PropertyChanged);
				this.RemoveBubbleEvents(this._settings);
				this._settings = value;
				if (this._settings != null)
				{
					this._settings.Container = this;
					this._settings.Parent = this;
					this._settings.PropertyChanged += new PropertyChangedEventHandler(this._settings_PropertyChanged);
				}
				this.AttachBubbleEvents(this._settings);
				OnPropertyChanged("Settings");
			}
		}

		public FolderDef RootDataFolder
		{
			get { return this._rootDataFolder; }
		}

		public FolderDef RootTestsFolder
		{
			get { return this._rootTestsFolder; }
		}

		#endregion
	}
}
