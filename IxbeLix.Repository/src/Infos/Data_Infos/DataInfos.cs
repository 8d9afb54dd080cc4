/*
 * Defines the info for a Salesforce schema and the loader step run for its definition. The info
 * adds nothing to its base except an empty icon name and reporting that no version dates are
 * needed to resolve it. The loader passes the definition and its sibling end points to the
 * engine's authoring-error checker.
 */
using IxbeLix.Repository.Extensions.Salesforce.EndPoints;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Infos.Data_Infos
{
    internal interface ISalesforceSchemaInfo : IDataInfo
    {

    }

    internal class SalesforceSchemaInfo : DataInfo, ISalesforceSchemaInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        protected override string GetIconName()
        {
            return "";
        }

        public override bool RequiresVersionDatesToResolve
        {
            get { return false; }
        }

        public class SalesforceSchemaDefLoader
        {
            public static void LoadSalesforceSchemaDef(InfoLoadEngine engine, SalesforceSchemaDef salesforceSchemaDef)
            {
                // The cast requires the definition's parent to be a SchemasRootDef; any other
                // parent type throws InvalidCastException.
                EndPointDefCollection sourceEndPoints = ((SchemasRootDef)salesforceSchemaDef.Parent).EndPoints;

                // Ensure only 1 Salesforce EndPoint exists
                engine.AuthoringErrorCheckers.Ensure_OneOrFewerSalesforceSchemaDefs(salesforceSchemaDef, sourceEndPoints);
            }
        }
    }
}
