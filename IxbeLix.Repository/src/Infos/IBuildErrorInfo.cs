/*
 * Describes one build error. It carries a user message, the source def by Guid, aspect and path, a
 * row and column, the authoring element type name, exception data as text, an AuthoringErrorCode
 * and an unsupported feature flag. ToCompileError converts it into a CompileError.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Serialization;
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using System.Web.Services;
using System.Web.Services.Description;
using System.Xml.Schema;
using thisType = IxbeLix.Repository.Infos.AuthoringErrorEvalInfo;

namespace IxbeLix.Repository.Infos
{
    internal interface IBuildErrorInfo : IInfo
    {
        string UserMessage { get; }
        Guid SourceDefGuid { get; }
        string SourceDefAspect { get; }
        string SourceDefPath { get; }
        int SourceRow { get; }
        int SourceColumn { get; }
        string AuthoringElementTypeName { get; }
        string SystemExceptionData { get; }
        AuthoringErrorCode AuthoringErrorCode { get; }
        CompileError ToCompileError();
        bool IsUnsupportedFeatureError { get; }
    }
}
