using IxbeLix.Runtime.Engine.ImplicitCasting;
using System;
using System.Linq.Expressions;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a default value for a CLR `struct` type, such as <see cref="Date"/>.
    /// </summary>
    internal class DefaultValueExpression : Expression
    {
        private readonly Type _targetType;

        public DefaultValueExpression(Type targetType)
        {
            _targetType = targetType;
        }

        /// <summary>
        /// Extension node type is required for a custom node; compiling it relies on CanReduce
        /// being true so Reduce is called.
        /// </summary>
        public override ExpressionType NodeType => ExpressionType.Extension;
        public override Type Type => _targetType;

        public override bool CanReduce => true;
        /// <summary>
        /// Reduces to the engine's minimum DateTime or Date rather than a zeroed struct, so
        /// DateTime and Date defaults match the engine's minimum date; any other type, nullable
        /// ones included, gets the plain Default value.
        /// </summary>
        public override Expression Reduce()
        {
            Expression result;

            ////Special case for DateTime to use the global min value
            if (_targetType == typeof(DateTime))
            {
                result = ImplicitCaster.Expressions.IxbeLixMinDateTime;
            }
            else if (_targetType == typeof(Date))
            {
                result = ImplicitCaster.Expressions.IxbeLixMinDate;
            }
            else
            {
                //Otherwise treat it as a struct that needs a default value (include nullable cases)
                result = Default(_targetType);
            }

            return result;
        }
    }
}
