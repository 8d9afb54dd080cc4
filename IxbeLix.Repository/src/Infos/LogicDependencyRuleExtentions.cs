/*
 * Answers two questions for each LogicDependencyRole: whether child logic may own dependencies and
 * whether children may run in parallel. Only OptimizedOwner answers true to either, the other
 * three listed roles answer false, and any other value throws.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    internal static class LogicDependencyRuleExtentions
    {
        /// <summary>
        /// An unlisted value, such as a number cast to the enum, ends in a plain Exception rather
        /// than false.
        /// </summary>
        public static bool GetChildrenCanOwnDependencies(this LogicDependencyRole logicDependencyRole)
        {
            switch (logicDependencyRole)
            {
                case LogicDependencyRole.OptimizedOwner:
                    return true;
                case LogicDependencyRole.SequenceOwner:
                    return false;
                case LogicDependencyRole.SequenceChild:
                    return false;
                case LogicDependencyRole.None:
                    return false;
                default:
                    throw new Exception("Invalid logic dependency role");
            }
        }
        public static bool GetChildrenCanRunInParallel(this LogicDependencyRole logicDependencyRole)
        {
            switch (logicDependencyRole)
            {
                case LogicDependencyRole.OptimizedOwner:
                    return true;
                case LogicDependencyRole.SequenceOwner:
                    return false;
                case LogicDependencyRole.SequenceChild:
                    return false;
                case LogicDependencyRole.None:
                    return false;
                default:
                    throw new Exception("Invalid logic dependency role");
            }
        }
    }
}
