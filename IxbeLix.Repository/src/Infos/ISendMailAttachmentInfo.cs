/*
 * One mail attachment, tied to its source definition, whose file name comes from an eval info.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISendMailAttachmentInfo : IInfo
    {
      ISourceDefInfo SourceDefInfo { get; }
      IEvalInfo FileNameEval { get; }

    }
}
#pragma warning restore 1591
