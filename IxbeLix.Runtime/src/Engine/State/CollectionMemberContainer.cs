/*
 * Pairs a collection member with its one-based index in a read-only holder. It also supplies
 * expression-tree builders that read those two fields. The FieldInfo objects are found once for
 * each TMember, in a static constructor, by taking apart lambda bodies.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.State
{
    internal sealed class CollectionMemberContainer<TMember>
    {
        public readonly int OneBasedMemberIndex;
        public readonly TMember MemberValue;

        public CollectionMemberContainer(int oneBasedMemberIndex, TMember memberValue)
        {
            OneBasedMemberIndex = oneBasedMemberIndex;
            MemberValue = memberValue;
        }

        public static class Expressions
        {
            static readonly FieldInfo _memberValueFieldInfo;
            static readonly FieldInfo _oneBasedMemberIndexFieldInfo;

            static Expressions()
            {
                Expression<Func<CollectionMemberContainer<TMember>, TMember>> memberValue = member => member.MemberValue;
                Expression<Func<CollectionMemberContainer<TMember>, int>> oneBasedMemberIndex = member => member.OneBasedMemberIndex;

                // The body goes through TypeUtils.UnwrapConversionExpression before the cast to
                // MemberExpression; the cast throws if the result is not a member access.
                _memberValueFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(memberValue.Body)).Member;
                _oneBasedMemberIndexFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(oneBasedMemberIndex.Body)).Member;
            }

            /// <summary>
            /// Expression.Field throws if the given expression's type is not
            /// CollectionMemberContainer&lt;TMember&gt;, the type that declares the field.
            /// </summary>
            public static Expression MemberValue(Expression memberContainer)
            {
                return Expression.Field(memberContainer, _memberValueFieldInfo);
            }

            public static Expression OneBasedMemberIndex(Expression memberContainer)
            {
                return Expression.Field(memberContainer, _oneBasedMemberIndexFieldInfo);
            } 
        }
    }
}
