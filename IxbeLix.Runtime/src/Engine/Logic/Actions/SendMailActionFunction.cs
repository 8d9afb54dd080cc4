/*
 * Compiles a send-mail action into an expression tree that calls MailServerConnection's SendMail
 * on a connection obtained from the rule session data provider. Sender address and name,
 * recipient, subject, body and each attachment file name are built from their eval infos and cast
 * to string, while the HTML flag and server address are fixed as constants at compile time.
 * Instrumentation of the server address is folded into the from-address argument, and the finished
 * call is wrapped as an external call against the mail server info.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;

    using Repository;
    using Repository.Infos;

    using Engine.Compiler;
    using Data;
    using ImplicitCasting;

    internal class SendMailActionFunction : Function
    {
        static readonly Guid FunctionId = FunctionIds.SendMailActionFunction;
        public override Guid Id { get { return FunctionId; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var actionInfo = (ISendMailActionInfo) targetInfo;

            var mailServerExpr = ExpressionBuilder.InstrumentFunctionArgument(
                compileContext,
                actionInfo.MailServerInfo,
                LogicInfoArgument.ServerName,
                Expression.Constant(actionInfo.MailServerInfo.ServerAddress));

            // The block runs the server-address instrumentation for its side effect and then
            // yields the from-address string as its value. Arguments evaluate left to right, so
            // the instrumentation runs after the connection lookup and before the remaining
            // arguments.
            var fromAddressExpr = Expression.Block(
                mailServerExpr,
                ExpressionBuilder.BuildFunctionArgument(
                    compileContext,
                    actionInfo.FromAddressEval,
                    LogicInfoArgument.FromAddress)
                    .EnsureCastTo(typeof (string)));

            var toAddressExpr = ExpressionBuilder.BuildFunctionArgument(
                compileContext,
                actionInfo.ToAddressEval,
                LogicInfoArgument.ToAddress)
                .EnsureCastTo(typeof (string));

            var subjectAddressExpr = ExpressionBuilder.BuildFunctionArgument(
                compileContext,
                actionInfo.SubjectEval,
                LogicInfoArgument.Subject)
                .EnsureCastTo(typeof (string));

            var fromNameExpr = ExpressionBuilder.BuildFunctionArgument(
                compileContext,
                actionInfo.FromNameEval,
                LogicInfoArgument.FromName)
                .EnsureCastTo(typeof(string));

            // IsHtml is read once while compiling, so it is a constant of the compiled tree rather
            // than a value evaluated on each run.
            var isHtmlExpr = Expression.Constant(actionInfo.IsHtml);

            var messageAddressExpr = ExpressionBuilder.BuildFunctionArgument(
                compileContext,
                actionInfo.MessageEval,
                LogicInfoArgument.Message)
                .EnsureCastTo(typeof (string));

            // Each attachment yields one string expression. The lazy Select is enumerated by
            // NewArrayInit right away, so an action with no attachments produces an empty string
            // array, not null.
            var attachmentFileNameExprs = actionInfo.Attachments
                .AsEnumerable()
                .Select(argInfo => ExpressionBuilder.BuildFunctionArgument(
                    compileContext, argInfo.FileNameEval, LogicInfoArgument.FileName)
                    .EnsureCastTo(typeof (string)));

            var attachmentFileNames = Expression.NewArrayInit(
                typeof (string),
                attachmentFileNameExprs);

            var mailServerConnExpr = RuleSessionDataProvider.Expressions.GetMailServerConnection(
                compileContext, actionInfo.MailServerInfo);

            // The argument order here must match SendMail's parameters: the from address comes
            // before the from name, and the HTML flag comes before the subject and message.
            var exprSendMail = MailServerConnection.Expressions.SendMail(
                            mailServerConnExpr,
                            fromAddressExpr,
                            fromNameExpr,
                            toAddressExpr,
                            isHtmlExpr,
                            subjectAddressExpr,
                            messageAddressExpr,
                            attachmentFileNames);

            // The send call itself is passed through InstrumentExternalCall, tied to the mail
            // server info, and the value of that wrapped expression is what the action produces.
            return ExpressionBuilder.InstrumentExternalCall(
                compileContext, 
                actionInfo.MailServerInfo,
                exprSendMail);

        }   
    }

}
