/*
 * Records the path a def usage walk took, as an immutable chain of nodes that each point to their
 * parent. A walk starts with New on its root info, and each Push method returns a new node on top
 * of the current one without changing it, so sibling branches of a walk share the same prefix.
 * There are three node kinds: the root, a step along an InfoUsage, and a named relationship
 * between two infos, such as a class containing a method or hidden logic belonging to its
 * container. Count and Root follow parent links down to the root node, and UsageList renders the
 * whole chain as text.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
    // This "stack" represents a sequential chain of relatable entities.
    // Currently, this is built "tail recursively" starting from neighbor to neighbor.
    // Each component is either a usage or a visible entity to hidden child logic entity relationship.
    //
    //      Rule Action -usage- Rule -conatinment- Ruleset -conatinment- Rule Application
    //     (usage)                                (child logic)
    internal abstract class InfoUsageTraceStack {
        /// <summary>
        /// Null only in the root node, whose overrides of Count and Root stop the recursion that
        /// would otherwise dereference it.
        /// </summary>
        InfoUsageTraceStack _parent;

        public static InfoUsageTraceStack New(IInfo root)
        {
            return new InfoUsageTraceStack_Root(root);
        }

        public InfoUsageTraceStack(InfoUsageTraceStack parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Counts nodes by recursing to the root, which returns 1; a root with two pushes on top of
        /// it has a Count of 3.
        /// </summary>
        public virtual int Count { get { return _parent.Count + 1; } }
        public virtual IInfo Root { get { return _parent.Root; } }

        public InfoUsageTraceStack Push_InfoUsage(InfoUsage usage)
        {
            return new InfoUsageTraceStack_InfoUsage(this, usage);
        }

        public string UsageList
        {
            get
            {
                List<string> names = new List<string>();
                // Collects text from the newest node back to the root and then reverses it, so the
                // result reads root first with one node per line.
                for (InfoUsageTraceStack check = this; check != null; check = check._parent)
                    names.Add(check.ToString());
                names.Reverse();

                return string.Join(System.Environment.NewLine, names.ToArray());
            }
        }

        internal InfoUsageTraceStack Push_AssemblyContainsClassRelationship(ExternalAssemblyInfo exAss, ExternalClassInfo externalClassInfo)
        {
            return new InfoUsageTraceStack_Relationship(this, exAss, "Contains Class", externalClassInfo);
        }

        internal InfoUsageTraceStack Push_ClassContainsMethodRelationship(ExternalClassInfo externalClassInfo, ExternalMethodInfo externalMethod)
        {
            return new InfoUsageTraceStack_Relationship(this, externalClassInfo, "Contains Method", externalMethod);
        }

        /// <summary>
        /// parentLogic may be null, as in the uphill walk over hidden logic, and the relationship's
        /// ToInfo is then null.
        /// </summary>
        internal InfoUsageTraceStack Push_HiddenChildLogic(LogicInfo logicInfo, IInfo parentLogic)
        {
            return new InfoUsageTraceStack_Relationship(this, logicInfo, "Hidden Child Of", parentLogic);
        }
    }

    internal class InfoUsageTraceStack_InfoUsage : InfoUsageTraceStack
    {
        internal InfoUsageTraceStack_InfoUsage(InfoUsageTraceStack parent, InfoUsage infoUsage) : base(parent) {
            InfoUsage = infoUsage;
        }

        public InfoUsage InfoUsage { get; private set; }

        public override string ToString()
        {
            return "Usage: " + InfoUsage.ToString();
        }

    }

    internal class InfoUsageTraceStack_Relationship : InfoUsageTraceStack 
    {
        internal InfoUsageTraceStack_Relationship(InfoUsageTraceStack parent, Info fromInfo, string relationshipName, Info toInfo) : base(parent)
        {
            FromInfo = fromInfo;
            ToInfo = toInfo;
            Relationship = relationshipName;
        }

        public Info FromInfo { get; private set; }
        public Info ToInfo { get; private set; }
        public string Relationship { get; private set; }
        public InfoUsage InfoUsage { get; private set; }
        public override string ToString()
        {
            return string.Format("Relate: {0} {1} {2}", FromInfo, Relationship, ToInfo);
        }
    }

    internal class InfoUsageTraceStack_Root : InfoUsageTraceStack {
        IInfo _root;

        public InfoUsageTraceStack_Root(IInfo root)
            : base(null) {
            _root = root;
        }

        /// <summary>
        /// Ends the recursion of Count and Root that the other node kinds start.
        /// </summary>
        public override int Count { get { return 1; } }
        public override IInfo Root { get { return _root; } }

        public override string ToString()
        {
            return "Root: " + Root.ToString();
        }
    }
}
