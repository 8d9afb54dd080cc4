/*
 * Names expression node kinds. The obsolete members are kept, and StatementList has an explicit
 * value, so each member's number stays fixed. Attribute and ContextField are marked obsolete with
 * warnings, not errors, so old references still compile.
 */
using System;
using System.ComponentModel;
using IxbeLix.Repository.Infos;
using System.Security.Cryptography.X509Certificates;
using IxbeLix.Repository.Exceptions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;

namespace IxbeLix.Repository.Expressions
{
    public enum ExpressionNodeType
    {
        ArgumentList,
        /// <summary>
        /// Removing an obsolete member would renumber every implicitly numbered member after it;
        /// for example, dropping Attribute would move Field from 4 to 3.
        /// </summary>
        [ObsoleteAttribute(@"No longer used")]
        [EditorBrowsable( EditorBrowsableState.Never )]
        Attribute,
        [ObsoleteAttribute( "Context is handled implicitly by FunctionNode and FieldNode", false )]
        ContextField,
        Empty,
        Field,
        Function,
        LiteralBoolean,
        LiteralDateTime,
        LiteralDecimal,
        LiteralInteger,
        LiteralNull,
        LiteralString,
        [ObsoleteAttribute( @"No longer used" )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        OperationFragment,
        [ObsoleteAttribute( @"No longer used" )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        OperationGroup,
        Operator,
        Token,
        UnaryOperator,
        /// <summary>
        /// The explicit 21 leaves 17 to 20 unused after UnaryOperator at 16; the following members
        /// take 22, 23 and 24.
        /// </summary>
        StatementList = 21,
        PropertyValueStatement,
        StructureDeclarationStatement,
        LiteralDate
    }
}
