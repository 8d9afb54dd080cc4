namespace IxbeLix.Repository.Expressions {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Reflection;
    using IxbeLix.Common.Exceptions;
    using IxbeLix.Common.Utilities;
    using IxbeLix.Common.Rule;
    using IxbeLix.Common.Rule.ValueTypes;
    
    
    [Obfuscation]
    internal class ExpressionNodeTreeNodeFactory : GenericTreeNodeFactory<ExpressionNode> {
        
        public override string Name {
            get {
                return "Expression AST";
            }
        }
        
        /// <summary>
        /// Content is an image name, then an optional text label. ArgumentList and Empty nodes get
        /// only an icon, so they show with no label.
        /// </summary>
        public override TreeNodeContentList GetContent(ExpressionNode node) {
            List<TreeNodeContent> contentList = new List<TreeNodeContent>();
            switch (node.NodeType) {
                case ExpressionNodeType.Function:
                    // The casts depend on NodeType matching the concrete class. If a node reports
                    // a type whose class does not match, the cast throws InvalidCastException
                    // before any content is built.
                    FunctionNode node1 = (FunctionNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Function16.png"));
                    contentList.Add(new TreeNodeText(node1.Name));
                    break;
                case ExpressionNodeType.ArgumentList:
                    ArgumentListNode node2 = (ArgumentListNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/BulletList16.png"));
                    break;
                case ExpressionNodeType.Operator:
                    OperatorNode node3 = (OperatorNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Formula16.png"));
                    contentList.Add(new TreeNodeText(node3.Syntax));
                    break;
                case ExpressionNodeType.UnaryOperator:
                    UnaryOperatorNode node4 = (UnaryOperatorNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Formula16.png"));
                    contentList.Add(new TreeNodeText(node4.Syntax));
                    break;
                case ExpressionNodeType.Field:
                    FieldNode node5 = (FieldNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Field16.png"));
                    contentList.Add(new TreeNodeText(node5.Name));
                    break;
                // All seven literal kinds share one icon and show LiteralStringValue as their
                // label, so the display does not tell them apart beyond that text.
                case ExpressionNodeType.LiteralBoolean:
                case ExpressionNodeType.LiteralDateTime:
                case ExpressionNodeType.LiteralDecimal:
                case ExpressionNodeType.LiteralInteger:
                case ExpressionNodeType.LiteralNull:
                case ExpressionNodeType.LiteralString:
                case ExpressionNodeType.LiteralDate:
                    LiteralNode node6 = (LiteralNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Edit16.png"));
                    contentList.Add(new TreeNodeText(node6.LiteralStringValue));
                    break;
                case ExpressionNodeType.Empty:
                    EmptyNode node7 = (EmptyNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/ErrorListItem16.png"));
                    break;
                case ExpressionNodeType.Token:
                    TokenNode node8 = (TokenNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Calculation16.png"));
                    contentList.Add(new TreeNodeText(node8.Name));
                    break;
                case ExpressionNodeType.Attribute:
                    DeprecatedAttributeNode node9 = (DeprecatedAttributeNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Attributes16.png"));
                    // The "@" prefix appears only in the displayed label. AttributeName itself is
                    // left as it is.
                    contentList.Add(new TreeNodeText(("@" + node9.AttributeName)));
                    break;
                case ExpressionNodeType.OperationFragment:
                    OperationFragmentNode node10 = (OperationFragmentNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/IfThen16.png"));
                    contentList.Add(new TreeNodeText(node10.Name));
                    break;
                case ExpressionNodeType.OperationGroup:
                    OperationGroupNode node11 = (OperationGroupNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/IfThenElse16.png"));
                    contentList.Add(new TreeNodeText(node11.OperationType));
                    break;
                default:
                    // Any node type not listed here fails loudly instead of producing a node with
                    // no content.
                    throw ExceptionFactory.UnexpectedEnumValue(node.NodeType);
            }
            return new TreeNodeContentList(contentList);
        }
        
        /// <summary>
        /// Children are shown in the order they are added. A null optional child is skipped, so a
        /// node with no context or operands shows as a leaf and never as a null entry.
        /// </summary>
        public override IEnumerable<TreeNodeItem> GetChildren(ExpressionNode node) {
            List<ExpressionNode> childList = new List<ExpressionNode>();
            switch (node.NodeType) {
                case ExpressionNodeType.Function:
                    FunctionNode node1 = (FunctionNode)(node);
                    // For a Function, the context is placed ahead of the argument list, so it
                    // appears as the first child.
                    if ((node1.Context != null)) {
                        childList.Add(node1.Context);
                    }
                    if ((node1.Arguments != null)) {
                        childList.Add(node1.Arguments);
                    }
                    break;
                case ExpressionNodeType.ArgumentList:
                    ArgumentListNode node2 = (ArgumentListNode)(node);
                    // The arguments are read by index so the children keep the order of the
                    // argument list. A list with zero arguments yields an ArgumentList node with
                    // no children.
                    for (int i = 0; (i < node2.Count); i = (i + 1)) {
                        childList.Add(node2[i]);
                    }
                    break;
                case ExpressionNodeType.Operator:
                    OperatorNode node3 = (OperatorNode)(node);
                    if ((node3.LeftNode != null)) {
                        childList.Add(node3.LeftNode);
                    }
                    if ((node3.RightNode != null)) {
                        childList.Add(node3.RightNode);
                    }
                    break;
                case ExpressionNodeType.UnaryOperator:
                    UnaryOperatorNode node4 = (UnaryOperatorNode)(node);
                    if ((node4.Node != null)) {
                        childList.Add(node4.Node);
                    }
                    break;
                case ExpressionNodeType.Field:
                    FieldNode node5 = (FieldNode)(node);
                    if ((node5.Context != null)) {
                        childList.Add(node5.Context);
                    }
                    break;
                case ExpressionNodeType.LiteralBoolean:
                case ExpressionNodeType.LiteralDateTime:
                case ExpressionNodeType.LiteralDecimal:
                case ExpressionNodeType.LiteralInteger:
                case ExpressionNodeType.LiteralNull:
                case ExpressionNodeType.LiteralString:
                case ExpressionNodeType.LiteralDate:
                    // These kinds never have children. The cast is still performed, so a node
                    // whose class does not match its NodeType throws here too.
                    LiteralNode node6 = (LiteralNode)(node);
                    break;
                case ExpressionNodeType.Empty:
                    EmptyNode node7 = (EmptyNode)(node);
                    break;
                case ExpressionNodeType.Token:
                    TokenNode node8 = (TokenNode)(node);
                    break;
                case ExpressionNodeType.Attribute:
                    DeprecatedAttributeNode node9 = (DeprecatedAttributeNode)(node);
                    if ((node9.Context != null)) {
                        childList.Add(node9.Context);
                    }
                    break;
                case ExpressionNodeType.OperationFragment:
                    OperationFragmentNode node10 = (OperationFragmentNode)(node);
                    if ((node10.ExpressionNode != null)) {
                        childList.Add(node10.ExpressionNode);
                    }
                    break;
                case ExpressionNodeType.OperationGroup:
                    OperationGroupNode node11 = (OperationGroupNode)(node);
                    // The leading node, when present, comes before every fragment. Fragments are
                    // added without a null check, and a null Fragments collection would throw when
                    // the loop starts.
                    if ((node11.LeadingNode != null)) {
                        childList.Add(node11.LeadingNode);
                    }
                    foreach (ExpressionNode fragment in node11.Fragments) {
                        childList.Add(fragment);
                    }
                    break;
                default:
                    throw ExceptionFactory.UnexpectedEnumValue(node.NodeType);
            }
            // The child items are tied back to this factory, so each child is rendered by these
            // same methods.
            return TreeNodeItem.CreateEnumerable(this, childList);
        }
        
        /// <summary>
        /// The node object itself is returned as the property source, so the properties that are
        /// shown are those of the node.
        /// </summary>
        public override object GetPropertySource(ExpressionNode node) {
            return node;
        }
    }
}
