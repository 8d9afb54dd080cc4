/*
 * Turns a parsed expression tree into what a generic tree view displays. GetContent gives each
 * node an icon path and, for most node kinds, a text label. GetChildren lists a node's children in
 * a fixed order and wraps them with this same factory, so every level below is rendered by the
 * same rules. GetPropertySource supplies the object for property display. Both switches dispatch
 * on NodeType and then cast to the matching node class, so a node's NodeType and its runtime class
 * must agree. An unrecognised NodeType throws the exception built by
 * ExceptionFactory.UnexpectedEnumValue.
 */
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
    
    
    /// <summary>
    /// Holds no fields and keeps no state between calls, so one instance can serve any number of
    /// trees and any number of calls.
    /// </summary>
    [Obfuscation]
    internal class ExpressionNodeTreeNodeFactory : GenericTreeNodeFactory<ExpressionNode> {
        
        /// <summary>
        /// Fixed display name for this kind of tree; it does not depend on any node or tree being
        /// shown.
        /// </summary>
        public override string Name {
            get {
                return "Expression AST";
            }
        }
        
        public override TreeNodeContentList GetContent(ExpressionNode node) {
            List<TreeNodeContent> contentList = new List<TreeNodeContent>();
            // Any new ExpressionNodeType value needs a case here and a matching case in
            // GetChildren; otherwise it falls to the default branch and throws when the node is
            // displayed.
            switch (node.NodeType) {
                case ExpressionNodeType.Function:
                    FunctionNode functionNode = (FunctionNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Function16.png"));
                    contentList.Add(new TreeNodeText(functionNode.Name));
                    break;
                case ExpressionNodeType.ArgumentList:
                    ArgumentListNode argumentListNode = (ArgumentListNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/BulletList16.png"));
                    break;
                case ExpressionNodeType.Operator:
                    OperatorNode operatorNode = (OperatorNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Formula16.png"));
                    contentList.Add(new TreeNodeText(operatorNode.Syntax));
                    break;
                case ExpressionNodeType.UnaryOperator:
                    UnaryOperatorNode unaryOperatorNode = (UnaryOperatorNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Formula16.png"));
                    contentList.Add(new TreeNodeText(unaryOperatorNode.Syntax));
                    break;
                case ExpressionNodeType.Field:
                    FieldNode fieldNode = (FieldNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Field16.png"));
                    contentList.Add(new TreeNodeText(fieldNode.Name));
                    break;
                // All seven literal kinds share one cast to LiteralNode, one image and the
                // LiteralStringValue text, so in the tree they differ only by the value shown.
                case ExpressionNodeType.LiteralBoolean:
                case ExpressionNodeType.LiteralDateTime:
                case ExpressionNodeType.LiteralDecimal:
                case ExpressionNodeType.LiteralInteger:
                case ExpressionNodeType.LiteralNull:
                case ExpressionNodeType.LiteralString:
                case ExpressionNodeType.LiteralDate:
                    LiteralNode literalNode = (LiteralNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Edit16.png"));
                    contentList.Add(new TreeNodeText(literalNode.LiteralStringValue));
                    break;
                case ExpressionNodeType.Empty:
                    EmptyNode emptyNode = (EmptyNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/ErrorListItem16.png"));
                    break;
                case ExpressionNodeType.Token:
                    TokenNode tokenNode = (TokenNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Calculation16.png"));
                    contentList.Add(new TreeNodeText(tokenNode.Name));
                    break;
                case ExpressionNodeType.Attribute:
                    DeprecatedAttributeNode attributeNode = (DeprecatedAttributeNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/Attributes16.png"));
                    contentList.Add(new TreeNodeText(("@" + attributeNode.AttributeName)));
                    break;
                case ExpressionNodeType.OperationFragment:
                    OperationFragmentNode fragmentNode = (OperationFragmentNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/IfThen16.png"));
                    contentList.Add(new TreeNodeText(fragmentNode.Name));
                    break;
                // A group is labelled by its OperationType value rather than a name, while each
                // fragment inside it is labelled by its own Name.
                case ExpressionNodeType.OperationGroup:
                    OperationGroupNode groupNode = (OperationGroupNode)(node);
                    contentList.Add(new TreeNodeImageName("Images/IfThenElse16.png"));
                    contentList.Add(new TreeNodeText(groupNode.OperationType));
                    break;
                default:
                    throw ExceptionFactory.UnexpectedEnumValue(node.NodeType);
            }
            return new TreeNodeContentList(contentList);
        }
        
        /// <summary>
        /// Child references that are null are skipped rather than added, so the tree never receives
        /// a null item. Literal, Empty and Token nodes are leaves and come back with an empty list.
        /// The order of the Add calls is the display order: a Function shows Context before
        /// Arguments, and an Operator shows LeftNode before RightNode.
        /// </summary>
        public override IEnumerable<TreeNodeItem> GetChildren(ExpressionNode node) {
            List<ExpressionNode> childList = new List<ExpressionNode>();
            switch (node.NodeType) {
                case ExpressionNodeType.Function:
                    FunctionNode functionNode = (FunctionNode)(node);
                    if ((functionNode.Context != null)) {
                        childList.Add(functionNode.Context);
                    }
                    if ((functionNode.Arguments != null)) {
                        childList.Add(functionNode.Arguments);
                    }
                    break;
                case ExpressionNodeType.ArgumentList:
                    ArgumentListNode argumentListNode = (ArgumentListNode)(node);
                    // Walks indexes 0 through Count minus 1, so arguments keep their source order.
                    // A Count of zero gives an ArgumentList with no children.
                    for (int i = 0; (i < argumentListNode.Count); i = (i + 1)) {
                        childList.Add(argumentListNode[i]);
                    }
                    break;
                case ExpressionNodeType.Operator:
                    OperatorNode operatorNode = (OperatorNode)(node);
                    if ((operatorNode.LeftNode != null)) {
                        childList.Add(operatorNode.LeftNode);
                    }
                    if ((operatorNode.RightNode != null)) {
                        childList.Add(operatorNode.RightNode);
                    }
                    break;
                case ExpressionNodeType.UnaryOperator:
                    UnaryOperatorNode unaryOperatorNode = (UnaryOperatorNode)(node);
                    if ((unaryOperatorNode.Node != null)) {
                        childList.Add(unaryOperatorNode.Node);
                    }
                    break;
                case ExpressionNodeType.Field:
                    FieldNode fieldNode = (FieldNode)(node);
                    if ((fieldNode.Context != null)) {
                        childList.Add(fieldNode.Context);
                    }
                    break;
                case ExpressionNodeType.LiteralBoolean:
                case ExpressionNodeType.LiteralDateTime:
                case ExpressionNodeType.LiteralDecimal:
                case ExpressionNodeType.LiteralInteger:
                case ExpressionNodeType.LiteralNull:
                case ExpressionNodeType.LiteralString:
                case ExpressionNodeType.LiteralDate:
                    LiteralNode literalNode = (LiteralNode)(node);
                    break;
                case ExpressionNodeType.Empty:
                    EmptyNode emptyNode = (EmptyNode)(node);
                    break;
                case ExpressionNodeType.Token:
                    TokenNode tokenNode = (TokenNode)(node);
                    break;
                // An attribute shows at most one child, its Context, and shows nothing below it
                // when Context is null.
                case ExpressionNodeType.Attribute:
                    DeprecatedAttributeNode attributeNode = (DeprecatedAttributeNode)(node);
                    if ((attributeNode.Context != null)) {
                        childList.Add(attributeNode.Context);
                    }
                    break;
                case ExpressionNodeType.OperationFragment:
                    OperationFragmentNode fragmentNode = (OperationFragmentNode)(node);
                    if ((fragmentNode.ExpressionNode != null)) {
                        childList.Add(fragmentNode.ExpressionNode);
                    }
                    break;
                case ExpressionNodeType.OperationGroup:
                    OperationGroupNode groupNode = (OperationGroupNode)(node);
                    // A non-null LeadingNode is placed first, followed by every entry of Fragments
                    // in enumeration order. Fragments itself must not be null, because the foreach
                    // over it would throw.
                    if ((groupNode.LeadingNode != null)) {
                        childList.Add(groupNode.LeadingNode);
                    }
                    foreach (ExpressionNode fragment in groupNode.Fragments) {
                        childList.Add(fragment);
                    }
                    break;
                default:
                    throw ExceptionFactory.UnexpectedEnumValue(node.NodeType);
            }
            // Passing this factory along means each child is later asked for its own content and
            // children through the same two switches.
            return TreeNodeItem.CreateEnumerable(this, childList);
        }
        
        /// <summary>
        /// Returns the expression node itself rather than a wrapper, so whatever reads properties
        /// from this source sees the node object held in the tree.
        /// </summary>
        public override object GetPropertySource(ExpressionNode node) {
            return node;
        }
    }
}
