/*
 * Defines an internal contract for expression nodes whose only shared member is a read-only name.
 */
using System.Reflection.Emit;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Common;
using IxbeLix.Repository.Infos;
using Microsoft.Win32;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Expressions
{
    /// <summary>
    /// Expression node exposing a name.
    /// </summary>
    internal interface INameNode
    {
        /// <summary>
        /// Only a getter is required, so callers cannot rename a node through this interface.
        /// </summary>
        string Name { get; }
    }
}
