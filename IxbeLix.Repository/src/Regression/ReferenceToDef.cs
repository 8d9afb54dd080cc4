/*
 * A def that points at another def by type name and Guid, keeping cached copies of the target's
 * id, display name and type so the reference can be saved without the target and resolved later.
 * Setting ReferencedDef subscribes to the target's PropertyChanged, so later name and id changes
 * flow back into the cache. EnsureReferencedDef looks up a missing target through the ancestor
 * TestSuiteDef using the cached type and id. OnBeforeSave adds a loaded target to the suite's
 * matching loaded collection and then passes the save on to it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using IxbeLix.Repository.Serialization.XmlSerializerApi;
using System.ComponentModel.DataAnnotations;
using IxbeLix.Repository.Regression.Utility;

namespace IxbeLix.Repository.Regression
{
	[XmlTypeAttribute(Namespace = XmlNamespaceSettings.RegressionSchemaNS)]
	public sealed class ReferenceToDef : IdentifiedDefBase
	{
		/// <summary>
		/// Keeps the cached display name and id in step with the target whenever it raises a change
		/// for either property.
		/// </summary>
		private void ReferencedDef_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "DisplayName")
				DisplayName = ReferencedDef.GetPropertyByName<string>("DisplayName");
			if (e.PropertyName == "Guid")
				ReferencedDefId = ReferencedDef.GetPropertyByName<Guid>("Guid");
		}
		private void OnReferencedDefChanged()
		{
			// The Try forms leave the cache unchanged when the target lacks a property, but the
			// type name is always taken from the runtime type.
			if (ReferencedDef.TryGetPropertyByName<Guid>("Guid", out Guid result))
				ReferencedDefId = result;
			if (ReferencedDef.TryGetPropertyByName<string>("DisplayName", out string displayName))
				DisplayName = displayName;
			ReferencedDefType = ReferencedDef.GetType().Name;
		}
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
		internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
		{
			// A reference with no target in memory only has its cached values to save, so nothing
			// is registered.
			if (HasInstance == false)
				return;

			IDef localParent = ReferencedDef.Parent;

			// The checks are on the exact runtime type, so a subclass of these defs reaches the
			// throw.
			if (ReferencedDef.GetType() == typeof(FolderDef))
				testSuiteDef.LoadedFolderDefs.AddIfNotMember(ReferencedDef as FolderDef);
			else if (ReferencedDef.GetType() == typeof(TestDef))
				testSuiteDef.LoadedTestDefs.AddIfNotMember(ReferencedDef as TestDef);
			else if (ReferencedDef.GetType() == typeof(DataStateDef))
				testSuiteDef.LoadedDataStateDefs.AddIfNotMember(ReferencedDef as DataStateDef);
			else
				throw new Exception("Unhandled reference type - " + ReferencedDef.GetType().Name);

			// The parent captured before the add is put back, so the add leaves the target's
			// parent as it was.
			ReferencedDef.Parent = localParent;

			((DefBase)ReferencedDef).OnBeforeSave(testSuiteDef);
		}

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceToDef"/> class.
		/// </summary>
		public ReferenceToDef() { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceToDef"/> class.
		/// </summary>
		/// <param name="referencedDef">The referenced def.</param>
		/// <exception cref="ArgumentNullException">If referencedDef is null.</exception>
		public ReferenceToDef(IDef referencedDef)
		{
			if (referencedDef == null)
				throw new ArgumentNullException(nameof(referencedDef));
			// A reference to a reference is rejected so that resolving always ends at a real def
			// in one step.
			if (referencedDef is ReferenceToDef)
				throw new Exception("Reference def can not refer to another reference def");
			ReferencedDef = referencedDef;
		}
		#endregion

		#region Methods
		public IDef EnsureReferencedDef()
		{
			if (ReferencedDef == null)
			{
				// Without an ancestor suite the target cannot be looked up, and null is returned.
				TestSuiteDef def = GetAncestor<TestSuiteDef>();
				if (def != null)
					return EnsureReferencedDef(def);
			}
			return ReferencedDef;
		}
		public IDef EnsureReferencedDef(TestSuiteDef testSuiteDef)
		{
			if (ReferencedDef != null)
				return ReferencedDef;
			// Looks up the target by the cached type name and Guid; a null suite with no target
			// throws instead of returning null.
			if (testSuiteDef != null)
				ReferencedDef = testSuiteDef.GetDef(ReferencedDefType, ReferencedDefId);
			else
				throw new Exception("Ensure referenced def failed");
			return ReferencedDef;
		}
		#endregion
		#region Properties
		/// <summary>
		/// Represents the referenced def.
		/// </summary>
		[XmlIgnore]
		public IDef ReferencedDef
		{
			get { return GetValue<IDef>(nameof(ReferencedDef)); }
			set
			{
				IDef previousReferencedDef = ReferencedDef;
				// Does nothing more when SetValue reports no change, so assigning the same target
				// twice does not subscribe twice.
				if (SetValue(nameof(ReferencedDef), value) == false) { return; }
				// The new target is subscribed before the old one is released; a null value only
				// releases the old one and keeps the cached id, name and type.
				if (value != null)
					value.PropertyChanged += ReferencedDef_PropertyChanged;
				if (previousReferencedDef != null)
					previousReferencedDef.PropertyChanged -= ReferencedDef_PropertyChanged;
				if (value != null)
					OnReferencedDefChanged();
			}
		}
		/// <summary>
		/// These compare against the cached type name, so they work even before the target is
		/// resolved.
		/// </summary>
		public Boolean IsFolderDef => ReferencedDefType == typeof(FolderDef).Name;
		public Boolean IsTestDef => ReferencedDefType == typeof(TestDef).Name;
		public Boolean IsDataStateDef => ReferencedDefType == typeof(DataStateDef).Name;
		public String DisplayName
		{
			get { return GetValue<String>(nameof(DisplayName)); }
			set { SetValue(nameof(DisplayName), value); }
		}

		/// <summary>
		/// Represents if Referenced Instance Exist.
		/// </summary>
		public Boolean HasInstance => ReferencedDef != null;

		/// <summary>
		/// Represents the referenced def id.
		/// </summary>
		public Guid ReferencedDefId
		{
			get { return GetValue<Guid>(nameof(ReferencedDefId)); }
			set { SetValue(nameof(ReferencedDefId), value); } 
		}

		/// <summary>
		/// Represents the referenced def type.
		/// </summary>
		public String ReferencedDefType
		{
			get { return GetValue<String>(nameof(ReferencedDefType)); }
			set { SetValue(nameof(ReferencedDefType), value); }
		}
		#endregion
		/// <summary>
		/// The copy has only the display name and type; its id and target are left unset.
		/// </summary>
		internal ReferenceToDef Clone()
		{
			return new ReferenceToDef()
			{
				DisplayName = DisplayName,
				ReferencedDefType = ReferencedDefType,
			};
		}

		/// <summary>
		/// Compares only display name and type, so two references to different defs with the same
		/// name and type count as equivalent.
		/// </summary>
		internal Boolean IsEquivalentTo(ReferenceToDef def)
		{
			String thisDefType = ReferencedDefType;
			String otherDefType = def.ReferencedDefType;

			Boolean isDefTypeEqual = thisDefType == otherDefType;
			Boolean isDisplayNameEqual = DisplayName == def.DisplayName;

			return isDisplayNameEqual &&
				   isDefTypeEqual;
		}
		

	}
}
