/*
 * Expression template made of a function name, language and expression prototypes, a
 * function-syntax flag, and placeholders with a has-members flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExpressionTemplateInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }

        string FunctionName { get; }

        string LanguagePrototype { get; }

        string ExpressionPrototype { get; }

        bool SupportsFunctionSyntax { get; }

        IExpressionTemplateInfoPlaceholdersCollection Placeholders { get; }

        bool Placeholders_HasMembers { get; }
    }
}
