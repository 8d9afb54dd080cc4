/*
 * Describes a send-mail action. It holds the mail server, eval infos for the sender address and
 * name, recipient, subject and message, whether the body is HTML, and a collection of attachments.
 */
using IxbeLix.Repository.EndPoints;
using System.Net.Mail;
using IxbeLix;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISendMailActionInfo : IActionInfo
    {
      IMailServerInfo MailServerInfo { get; }
      IEvalInfo FromAddressEval { get; }
      IEvalInfo FromNameEval { get; }
      IEvalInfo ToAddressEval { get; }
      IEvalInfo SubjectEval { get; }
      bool IsHtml { get; }
      ISendMailActionInfoAttachmentsCollection Attachments { get; }
      bool Attachments_HasMembers { get; }
      IEvalInfo MessageEval { get; }

    }
}
#pragma warning restore 1591
