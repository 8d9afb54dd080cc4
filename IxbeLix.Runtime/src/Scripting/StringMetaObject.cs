/*
 * Supplies the dynamic binding rules for string values in scripts. Member calls handle Split with
 * one string argument, reading Class yields a fixed text, every member set binds to a throw, and
 * binary operations cover concatenation, numeric addition and ordering against strings or numbers,
 * with Equal passed to MetaObjectBase.BindBinary. The Make methods throw a plain Exception for any
 * other right-hand type, and BindBinaryOperation catches it to fall back to the base class. The
 * nested Expressions class holds cached MethodInfo objects for the static helpers and builds the
 * call expressions the rules return, casting each operand to string first.
 */
namespace IxbeLix.Runtime.Scripting
{
    using Engine.ImplicitCasting;
    using System;
    using System.Dynamic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    [Obfuscation]
    internal class StringMetaObject : EnumerableMetaObject
    {
        public StringMetaObject(Expression expr, string value) : base(expr, value) { }

        public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
        {
            // Only a single argument whose runtime type is exactly string takes this path; other
            // Split calls and all other members fall through to the base binder.
            if (binder.Name == "Split" && args.Count() == 1 && args[0].LimitType == typeof(string))
            {
                var expr = StringMetaObject.Expressions.SplitExpression(
                    BindingUtils.GetLimitExpression(this),
                    args[0].Expression.EnsureCastToString());
                // The rule carries only this object's restrictions.
                return new DynamicMetaObject(expr, Restrictions);
            }

            return base.BindInvokeMember(binder, args);
        }

        public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
        {
            Expression expr;
            // Reading Class on any string yields the constant "Text"; every other member goes to
            // the base binder.
            if (binder.Name == "Class")
            {
                expr = Expression.Constant("Text");
            }
            else
            {
                return base.BindGetMember(binder);
            }

            return new DynamicMetaObject(expr, Restrictions);
        }

        public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
        {
            // The exception object is created once during binding and embedded as a constant, so
            // each run of this rule throws that same instance.
            return new DynamicMetaObject(BindingUtils.EnsureObjectResult(
               Expression.Throw(
               Expression.Constant(EngineExceptionFactory.ValuesMemberIsNotASettablePropertyOnTextObjects(binder.Name)))),
               Restrictions);
        }

        public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
        {
            // Each Make method throws for a right-hand type it cannot handle, and the catch turns
            // that into the base class's binding instead of an error.
            try
            {
                switch (binder.Operation)
                {
                    case ExpressionType.Add:
                        return MakeAdd(arg);

                    case ExpressionType.GreaterThan:
                        return MakeGreater(arg);

                    case ExpressionType.GreaterThanOrEqual:
                        return MakeGreaterOrEqual(arg);

                    case ExpressionType.LessThan:
                        return MakeLess(arg);

                    case ExpressionType.LessThanOrEqual:
                        return MakeLessOrEqual(arg);

                    case ExpressionType.Equal:
                        // Equality is not special-cased for strings; it goes through the shared
                        // binary binder.
                        return MetaObjectBase.BindBinary(binder, this, arg);
                }
            }
            catch (Exception)
            {
                return base.BindBinaryOperation(binder, arg);
            }

            // Operations outside the switch, such as subtraction, also use the base binding.
            return base.BindBinaryOperation(binder, arg);
        }

        private DynamicMetaObject MakeLessOrEqual(DynamicMetaObject rhs)
        {
            if (rhs.LimitType == typeof(string))
            {
                // Besides both sides' restrictions, a type restriction on the right operand keeps
                // this rule from being reused when the right value later has another type.
                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                // Two strings compare as text through LessOrEqual, so "abc" <= "abd" is true.
                var expr = StringMetaObject.Expressions.LessOrEqualExpression(
                    BindingUtils.GetLimitExpression(this), 
                    BindingUtils.GetLimitExpression(rhs));
                return new DynamicMetaObject(expr, r1);
            }
            else if (TypeUtils.IsNumeric(rhs.LimitType))
            {
                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                // A numeric right side sends both operands through CastImplicitlyToNumeric, which
                // casts to decimal here, so the comparison is numeric rather than text ordering,
                // under which "10" sorts before "9".
                var expr = Expression.LessThanOrEqual(
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(rhs)));
                return new DynamicMetaObject(expr, r1);
            }
            throw new Exception();
        }

        /// <summary>
        /// Same shape as MakeLessOrEqual, differing only in the string helper and the expression
        /// node; MakeGreaterOrEqual and MakeGreater below follow it too.
        /// </summary>
        private DynamicMetaObject MakeLess(DynamicMetaObject rhs)
        {
            if (rhs.LimitType == typeof(string))
            {
                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                var expr = StringMetaObject.Expressions.LessExpression(
                    BindingUtils.GetLimitExpression(this),
                    BindingUtils.GetLimitExpression(rhs));
                return new DynamicMetaObject(expr, r1);
            }
            else if (TypeUtils.IsNumeric(rhs.LimitType))
            {
                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                var expr = Expression.LessThan(
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(rhs)));
                return new DynamicMetaObject(expr, r1);
            }
            throw new Exception();
        }

        private DynamicMetaObject MakeGreaterOrEqual(DynamicMetaObject rhs)
        {
            if (rhs.LimitType == typeof(string))
            {
                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                var expr = StringMetaObject.Expressions.GreaterOrEqualExpression(
                    BindingUtils.GetLimitExpression(this),
                    BindingUtils.GetLimitExpression(rhs));
                return new DynamicMetaObject(expr, r1);
            }
            else if (TypeUtils.IsNumeric(rhs.LimitType))
            {
                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                var expr = Expression.GreaterThanOrEqual(
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(rhs)));
                return new DynamicMetaObject(expr, r1);
            }
            throw new Exception();
        }

        private DynamicMetaObject MakeGreater(DynamicMetaObject rhs)
        {
            if (rhs.LimitType == typeof(string))
            {
                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                var expr = StringMetaObject.Expressions.GreaterExpression(
                    BindingUtils.GetLimitExpression(this),
                    BindingUtils.GetLimitExpression(rhs));
                return new DynamicMetaObject(expr, r1);
            }
            else if (TypeUtils.IsNumeric(rhs.LimitType))
            {
                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                var expr = Expression.GreaterThan(
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(rhs)));
                return new DynamicMetaObject(expr, r1);
            }
            throw new Exception();
        }

        private DynamicMetaObject MakeAdd(DynamicMetaObject rhs)
        {
            if (rhs.LimitType == typeof(string))
            {
                // A string right side concatenates, so "ab" + "cd" gives "abcd".
                var expr = StringMetaObject.Expressions.ConcatExpression(
                    BindingUtils.GetLimitExpression(this),
                    Expressions.ToStringExpression(rhs.Expression));

                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                
                return new DynamicMetaObject(expr, r1);
            }
            else if (TypeUtils.IsNumeric(rhs.LimitType))
            {
                var r1 = Restrictions.Merge(rhs.Restrictions).Merge(BindingUtils.GetTypeRestriction(rhs));
                // With a numeric right side + is decimal addition, not concatenation, so the
                // string operand does not stay text.
                var expr = Expression.Add(
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)),
                    this.CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(rhs)));
                return new DynamicMetaObject(expr, r1);
            }
            // Any right-hand type that is neither string nor numeric ends here and is caught in
            // BindBinaryOperation.
            throw new Exception();
        }

        public static bool Greater(string lhs, string rhs)
        {
            // string.CompareTo compares using the current culture; a null rhs counts as smaller
            // than any string, and a null lhs throws NullReferenceException.
            return lhs.CompareTo(rhs) > 0;
        }

        public static bool GreaterOrEqual(string lhs, string rhs)
        {
            return lhs.CompareTo(rhs) >= 0;
        }

        public static bool Less(string lhs, string rhs)
        {
            return lhs.CompareTo(rhs) < 0;
        }

        public static bool LessOrEqual(string lhs, string rhs)
        {
            return lhs.CompareTo(rhs) <= 0;
        }

        public static string[] Split(string value, string separator)
        {
            // The separator is matched as a whole string and empty entries are kept: splitting
            // "a,,b" on "," gives "a", "", "b".
            return value.Split(new[] { separator }, StringSplitOptions.None);
        }

        protected override Expression CastImplicitlyToNumeric(Expression operand)
        {
            // Strings used in a numeric context are converted to decimal, not to an integer or
            // floating type.
            return operand.EnsureCastToDecimal();
        }

        public static class Expressions
        {
            /// <summary>
            /// Each MethodInfo is taken from a delegate conversion, so the compiler picks the exact
            /// overload, here the parameterless instance string.ToString, and the lookup happens
            /// once when the class is initialized.
            /// </summary>
            private static readonly MethodInfo _toStringMethodInfo = new Func<string>(String.Empty.ToString).Method;
            /// <summary>
            /// Selects the String.Concat overload that takes two strings.
            /// </summary>
            private static readonly MethodInfo _concatMethodInfo = new Func<string, string, string>(String.Concat).Method;
            private static readonly MethodInfo _splitMethodInfo = new Func<string, string, string[]>(Split).Method;
            private static readonly MethodInfo _greaterMethodInfo = new Func<string, string, bool>(Greater).Method;
            private static readonly MethodInfo _greaterOrEqualMethodInfo = new Func<string, string, bool>(GreaterOrEqual).Method;
            private static readonly MethodInfo _lessMethodInfo = new Func<string, string, bool>(Less).Method;
            private static readonly MethodInfo _lessOrEqualMethodInfo = new Func<string, string, bool>(LessOrEqual).Method;
            
            public static Expression ToStringExpression(Expression value)
            {
                // The value is first cast to string, so the ToString call runs on a string
                // instance.
                return Engine.Compiler.ExpressionFactory.Call(value.EnsureCastToString(), _toStringMethodInfo);
            }

            public static Expression ConcatExpression(Expression arg0, Expression arg1)
            {
                // Both arguments are cast to string to fit the (string, string) parameters of the
                // cached method; the builders below follow the same pattern.
                return Engine.Compiler.ExpressionFactory.Call(_concatMethodInfo, arg0.EnsureCastToString(), arg1.EnsureCastToString());
            }

            public static Expression SplitExpression(Expression value, Expression separator)
            {
                return Engine.Compiler.ExpressionFactory.Call(_splitMethodInfo, value.EnsureCastToString(), separator.EnsureCastToString());
            }

            public static Expression GreaterExpression(Expression lhs, Expression rhs)
            {
                return Engine.Compiler.ExpressionFactory.Call(_greaterMethodInfo, lhs.EnsureCastToString(), rhs.EnsureCastToString());
            }

            public static Expression GreaterOrEqualExpression(Expression lhs, Expression rhs)
            {
                return Engine.Compiler.ExpressionFactory.Call(_greaterOrEqualMethodInfo, lhs.EnsureCastToString(), rhs.EnsureCastToString());
            }

            public static Expression LessExpression(Expression lhs, Expression rhs)
            {
                return Engine.Compiler.ExpressionFactory.Call(_lessMethodInfo, lhs.EnsureCastToString(), rhs.EnsureCastToString());
            }

            public static Expression LessOrEqualExpression(Expression lhs, Expression rhs)
            {
                return Engine.Compiler.ExpressionFactory.Call(_lessOrEqualMethodInfo, lhs.EnsureCastToString(), rhs.EnsureCastToString());
            }                        
        }
    }
}
