/*
 * Category contract: its source def, name, owning rule application, and its members, with
 * Members_HasMembers to test whether any exist.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Serialization;
using System.Reflection.Emit;

namespace IxbeLix.Repository.Infos
{
    internal interface ICategoryInfo : IInfo
    {
        ISourceDefInfo SourceDefInfo { get; }
        string CategoryName { get; }
        ICategoryInfoMembersCollection Members { get; }
        bool Members_HasMembers { get; }
        IRuleApplicationInfo RuleApplicationInfo { get; }
    }
}
