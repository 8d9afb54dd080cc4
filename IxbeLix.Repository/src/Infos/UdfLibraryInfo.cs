/*
 * Models a library of user-defined functions and loads it from its definition. The library
 * receives its provider through SetInfoProvider, which then calls Initialize to create the Udfs
 * collection, so Udfs is null until that call. The collection sets Udfs_HasMembers and clears its
 * cached read-only view on each change, and the interface Udfs property returns that view.
 * UdfLibraryDefLoader validates the definition, adds the library to the rule app and then loads
 * each active function through UdfInfo.UdfDefLoader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyUdfLibraryInfoUdfsCollection : ReadOnlyInfoCollection<IUdfInfo>, IUdfLibraryInfoUdfsCollection
	{
		internal ReadOnlyUdfLibraryInfoUdfsCollection(List<IUdfInfo> inner)
			: base(inner)
		{
		}
	}

	internal class UdfLibraryInfoUdfsCollection :
		InfoCollection<UdfInfo, IUdfInfo>
	{
		private ReadOnlyUdfLibraryInfoUdfsCollection _readOnlyCopy;
		public UdfLibraryInfo UdfLibraryInfo { get; private set; }
		/// <summary>
		/// Reads the parent's Provider, which is why the parent builds this collection only after
		/// its provider is set.
		/// </summary>
		public UdfLibraryInfoUdfsCollection(UdfLibraryInfo parentInfo) : base(parentInfo.Provider, null)
		{
			this.UdfLibraryInfo = parentInfo;
		}

		public ReadOnlyUdfLibraryInfoUdfsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyUdfLibraryInfoUdfsCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			this.UdfLibraryInfo.Udfs_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class UdfLibraryInfo :
		IRequiresInfoProvider,
		IInfo,
		IUdfLibraryInfo,
		IDefInfo,
		IVisualDisplayInfo
	{
		/// <summary>
		/// The provider for this rule app (needed to set on new collections)
		/// </summary>
		protected IRuleAppInfoProvider _provider;

		#region IRuleAppInfoBaseImplementation
		private UdfLibraryInfoUdfsCollection _udfs;
		protected virtual void Initialize()
		{
			_udfs = new UdfLibraryInfoUdfsCollection(this);
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			// Order matters: the provider must be stored first, because the Udfs collection
			// constructor takes it from this instance.
			Initialize();
		}

		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		public int InfoId { get; set; }
		#endregion

		IUdfLibraryInfoUdfsCollection IUdfLibraryInfo.Udfs
		{
			get { return Udfs.ReadOnly; }
		}

		#region IDefInfo Implementation

		ISourceDefInfo IUdfLibraryInfo.SourceDefInfo
		{
			get { return this.SourceDefInfo; }
		}

		#endregion

		public string Name { get; set; }

		public UdfLibraryInfoUdfsCollection Udfs
		{
			get { return _udfs; }
		}

		public bool Udfs_HasMembers { get; set; }

		public Guid SourceDefGuid
		{
			get
			{
				// Falls back to an empty guid when no source definition has been attached.
				if (this.SourceDefInfo != null)
				{
					return this.SourceDefInfo.SourceDefGuid;
				}

				return Guid.Empty;
			}
		}

		#region IDefInfo Implementation

		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			this.SourceDefInfo = sourceDefInfo;
		}

		public SourceDefInfo SourceDefInfo { get; set; }

		#endregion

		#region IVisualDisplayInfo Implementation

		bool IVisualDisplayInfo.SupportsTraceEvaluationDetail
		{
			get { return false; }
		}

		string IVisualDisplayInfo.TreeIconName
		{
			get { return "UserDefinedFunctionLibrary"; }
		}

		#endregion

		internal class UdfLibraryDefLoader
		{
			internal static void LoadUdfLibraryDef(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, UDFs.UdfLibraryDef libraryDef)
			{
				// Stops without adding a library when the name is invalid or the children are
				// invalid or duplicated, so no partial library is created.
				if(!engine.AuthoringErrorCheckers.Ensure_IsValidElementName(libraryDef.Name, false, libraryDef, "UserFunctionLibrary"))
				{
					return;
				}

				if(!engine.AuthoringErrorCheckers.Ensure_UdfLibraryForForInvalidAndDuplicateChildren(libraryDef))
				{
					return;
				}

				var libraryInfo = engine.RuleAppInfo.UdfLibraries.AddNew<UdfLibraryInfo>();
				libraryInfo.Name = libraryDef.Name;

				engine.CreateSourceDefInfo(libraryDef, libraryInfo);

				// Only the UDFs that GetActiveUDFs returns for this engine are loaded, each in its
				// own child frame tagged with its definition.
				foreach (var udfDef in libraryDef.UserDefinedFunctions.GetActiveUDFs(engine))
				{
					using (BuildTaskFrame childFrame = currentTaskFrame.BeginFrame("Load", udfDef))
					{
						childFrame.InvokeWithErrorCheck<BuildTaskFrame, InfoLoadEngine, UdfLibraryInfo, UDFs.UdfDef>(UdfInfo.UdfDefLoader.LoadUdf, childFrame, engine, libraryInfo, udfDef);
					}
				}
			}
		}
	}
}
