/*
 * Settings for mapping data from a source field to a target field, with switches to ignore data
 * shape errors and casting errors.
 */
namespace IxbeLix.Repository.RuleElements
{
	public interface IMapDataActionDef
	{
		SourceDocumentDataType SourceDocumentDataType { get; set; }
		CalcDef SourceField { get; set; }
		CalcDef TargetField { get; set; }
		bool IgnoreDataShapeErrors { get; set; }
		bool IgnoreCastingErrors { get; set; }
	}
}
