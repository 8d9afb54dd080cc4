
/*
 * A field that classifies another info, named by ClassificationName. The owner is stored only as
 * an InfoId and is resolved through the provider when asked for. Its usages add a Classifies link
 * to that owner on top of the ordinary field usages.
 */
namespace IxbeLix.Repository.Infos
{
	internal class ClassificationInfo : FieldInfo, IClassificationInfo
	{
		#region Protected Methods

		protected override void Initialize()
		{
			base.Initialize();
		}

		#endregion // Protected Methods

		#region Public Methods

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// The owner may be null when ClassificationOwnerInfoId is 0.
			infoUsageTable.AddUsage(this, InfoUsageType.Classifies, ClassificationOwner);
		}

		#endregion // Public Methods


		#region XMLInitialized Fields and Properties

		public int ClassificationOwnerInfoId { get; set; }

		public string ClassificationName { get; set; }
		#endregion

		protected override string GetIconName()
		{
			return "Classification";
		}

		public override bool IsClassification => true;

		/// <summary>
		/// Authored value access is granted from any calling context, with no reason given.
		/// </summary>
		public override bool SupportsAuthoredValueAccess(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
		{
			reasonForNotSupporting = null;
			return true;
		}

		/// <summary>
		/// An id of 0 means no owner and yields null. Any other id is looked up through the
		/// provider.
		/// </summary>
		public IInfo ClassificationOwner => ClassificationOwnerInfoId != 0 ? _provider.GetInfo<IInfo>(ClassificationOwnerInfoId) : null;
	}
}
