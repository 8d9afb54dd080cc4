
/*
 * Eval over a source collection with a member filter and per-member actions, plus string keys for
 * the source member, the source collection and existing container lookup.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IReadCollectionEvalInfo : IEvalInfo, IInfo, Info
    {
        IEvalInfo SourceCollectionEval { get; }

        IEvalInfo MemberFilter { get; }

        IReadCollectionEvalInfoPerMemberActionsCollection PerMemberActions { get; }

        bool PerMemberActions_HasMembers { get; }

        string SourceMemberStackKey { get; }

        string SourceCollectionStackKey { get; }

        string ExistingContainerLookupKey { get; }
    }
}
