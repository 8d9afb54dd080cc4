/*
 * Single get-only debug string; unlike most types here it is not an IInfo.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface ILogicDebugString
    {
        string LogicDebugString { get; }
    }
}
