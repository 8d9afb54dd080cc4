/*
 * Read-only view of a CLR type named by assembly and full type name; CLRTypeInfo implements it
 * with public setters.
 */
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos.Builders;
using System.Reflection.Emit;

namespace IxbeLix.Repository.Infos
{
    internal interface ICLRTypeInfo : IInfo
    {
        string AssemblyName { get; }
        string FullTypeName { get; }
    }
}
