/*
 * Function info extended with a static flag, a method alias and an external class info.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExternalMethodInfo : IFunctionInfo, IInfo, Info
    {
        bool IsStatic { get; }

        string MethodAlias { get; }

        IExternalClassInfo ExternalClassInfo { get; }
    }
}
