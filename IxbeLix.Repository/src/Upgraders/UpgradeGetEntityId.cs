using System.Collections.Generic;
using System.Text;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Upgraders
{
    /// <summary>
    /// Pre-73 step. The XML step before deserialization turns GetAttribute("entityid") calls into
    /// GetEntityId in formula text only. This pass covers every expression of the loaded rule
    /// application: GetAttribute("EntityId") becomes GetEntityId() and GetAttribute("EntityId", x)
    /// becomes GetEntityId(x). Each rewrite is recorded in the upgrader message list.
    /// </summary>
    internal static class UpgradeGetEntityId
    {
        private const string GetAttributeFunctionName = "GetAttribute";
        private const string GetEntityIdFunctionName = "GetEntityId";
        private const string EntityIdKey = "entityid";

        public static void Upgrade(RuleApplicationDef ruleApp, List<string> upgraderMessageList)
        {
            ruleApp.HandleRuleRefactor(new UpgraderRefactorEventArgs(delegate(RuleRepositoryDefBase refactorPoint, Expression expression, ref bool changedExpression, ref CultureState cultureState)
            {
                var functionNodes = new List<FunctionNode>();
                ExpressionNode.CollectNodes(expression.RootNode, functionNodes);

                foreach (FunctionNode node in functionNodes)
                {
                    if (!StringCompare.AreEqual(node.Name, GetAttributeFunctionName, true) || node.Arguments.Count == 0)
                        continue;

                    // The key is compared without its quotes and ignoring case, so "EntityId"
                    // and "entityid" both match.
                    var keySb = new StringBuilder(100);
                    node.Arguments[0].BuildCleanedNodeExpression(keySb, cultureState);
                    if (!StringCompare.AreEqual(keySb.ToString().Trim('\"'), EntityIdKey, true))
                        continue;

                    var oldSb = new StringBuilder(100);
                    node.BuildNodeExpression(ref oldSb, ref cultureState);

                    // The key argument goes; an optional context argument stays as the only one.
                    node.Arguments.RemoveAt(0);
                    node.Name = GetEntityIdFunctionName;

                    var newSb = new StringBuilder(100);
                    node.BuildNodeExpression(ref newSb, ref cultureState);
                    upgraderMessageList.Add("Attribute expression : " + oldSb + " is replaced with expression : " + newSb);
                    changedExpression = true;
                }
            }));
        }
    }
}
