/*
 * Describes one function parameter by adding an alias and a CLR type to the inherited parameter
 * data. FunctionInfo matches lookups and refresh paths against the alias and prints the CLR type
 * in its signature.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class FunctionParameterInfo : ParameterInfo, IFunctionParameterInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        ICLRTypeInfo IFunctionParameterInfo.ParameterCLRType
        {
            get { return ParameterCLRType; }
        }

        public string ParameterAlias
        {
            get;
            set;
        }

        public CLRTypeInfo ParameterCLRType
        {
            get;
            set;
        }
    }
}
