
/*
 * Eval over a source object with separate action collections for null and not-null, each with a
 * has-members flag, plus a context stack key.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IReadObjectEvalInfo : IEvalInfo, IInfo, Info
    {
        IEvalInfo SourceObjectEval { get; }

        IReadObjectEvalInfoNotNullActionsCollection NotNullActions { get; }

        bool NotNullActions_HasMembers { get; }

        IReadObjectEvalInfoNullActionsCollection NullActions { get; }

        bool NullActions_HasMembers { get; }

        string ContextStackKey { get; }
    }
}
