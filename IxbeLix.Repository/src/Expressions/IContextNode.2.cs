/*
 * Internal contract for an expression node that exposes another ExpressionNode as its context
 * through a read-only property. Only code inside this assembly can see it.
 */
using Irony.Ast;
using Irony.Compiler;
using System.Reflection.Emit;
using IxbeLix.Repository;
using IxbeLix.Repository.Utility;
using Irony.Interpreter.Ast;
using IxbeLix.Repository.Paths;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Common;
using IxbeLix.Repository.Infos;
using Microsoft.Win32;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Expressions
{
    internal interface IContextNode
    {
        ExpressionNode Context { get; }
    }
}
