/*
 * Defines a node that looks up an entry of a collection by key, plus two child collections holding
 * the key member expressions and the value expressions. Each child collection keeps a back
 * reference to the accessor. On any change it sets the accessor's matching _HasMembers flag and
 * drops its cached read-only view, which the next ReadOnly access rebuilds. The accessor's
 * interface properties hand out those views rather than the mutable collections. ExpressionSyntax
 * pairs the two lists by index into key=value text, and ToString reuses it. Both collection fields
 * stay null until Initialize runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the key member expressions, exposed through the interface.
    /// </summary>
    internal class ReadOnlyDictionaryCollectionAccessorEvalInfoMemberEvalsCollection : ReadOnlyInfoCollection<IEvalInfo>, IDictionaryCollectionAccessorEvalInfoMemberEvalsCollection
    {
        /// <summary>
        /// Receives the list built by ToReadOnlyList on the owning mutable collection.
        /// </summary>
        internal ReadOnlyDictionaryCollectionAccessorEvalInfoMemberEvalsCollection(List<IEvalInfo> inner) : base(inner)
        {
        }
    }

    /// <summary>
    /// Mutable list of key member expressions; the entry at index i names the member compared with
    /// the value expression at the same index in the value collection.
    /// </summary>
    internal class DictionaryCollectionAccessorEvalInfoMemberEvalsCollection : InfoCollection<EvalInfo, IEvalInfo>
    {
        /// <summary>
        /// Null means the view must be rebuilt; ReadOnly fills it and _onCollectionChanged clears
        /// it.
        /// </summary>
        private ReadOnlyDictionaryCollectionAccessorEvalInfoMemberEvalsCollection _readOnlyCopy;

        public DictionaryCollectionAccessorEvalInfo DictionaryCollectionAccessorEvalInfo { get; private set; }

        /// <summary>
        /// parentInfo must be non-null, because its Provider is read for the base constructor
        /// before the back reference is stored.
        /// </summary>
        public DictionaryCollectionAccessorEvalInfoMemberEvalsCollection(DictionaryCollectionAccessorEvalInfo parentInfo)
                    : base(parentInfo.Provider)
        {
            this.DictionaryCollectionAccessorEvalInfo = parentInfo;
        }

        /// <summary>
        /// Cached until the next collection change.
        /// </summary>
        public ReadOnlyDictionaryCollectionAccessorEvalInfoMemberEvalsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyDictionaryCollectionAccessorEvalInfoMemberEvalsCollection(this.ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Any change marks the collection as having members and invalidates the cached view.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Set on removals as well as additions, and never cleared here, so it means the
            // collection was changed at some point, not that it holds entries now.
            this.DictionaryCollectionAccessorEvalInfo.MemberEvals_HasMembers = true;
            // Cleared before the base handler runs, so anything reached through that call which
            // reads ReadOnly gets a rebuilt view instead of the stale one.
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

    }
    /// <summary>
    /// Read-only view of the value expressions, returned through the interface's ValueEvals.
    /// </summary>
    internal class ReadOnlyDictionaryCollectionAccessorEvalInfoValueEvalsCollection : ReadOnlyInfoCollection<IEvalInfo>, IDictionaryCollectionAccessorEvalInfoValueEvalsCollection
    {
        internal ReadOnlyDictionaryCollectionAccessorEvalInfoValueEvalsCollection(List<IEvalInfo> inner) : base(inner)
        {
        }
    }

    /// <summary>
    /// Read-only view counterpart for the value expressions; it follows the same caching rules as
    /// the member collection.
    /// </summary>
    internal class DictionaryCollectionAccessorEvalInfoValueEvalsCollection : InfoCollection<EvalInfo, IEvalInfo>
    {
        private ReadOnlyDictionaryCollectionAccessorEvalInfoValueEvalsCollection _readOnlyCopy;

        public DictionaryCollectionAccessorEvalInfo DictionaryCollectionAccessorEvalInfo { get; private set; }

        public DictionaryCollectionAccessorEvalInfoValueEvalsCollection(DictionaryCollectionAccessorEvalInfo parentInfo)
                    : base(parentInfo.Provider)
        {
            this.DictionaryCollectionAccessorEvalInfo = parentInfo;
        }

        public ReadOnlyDictionaryCollectionAccessorEvalInfoValueEvalsCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyDictionaryCollectionAccessorEvalInfoValueEvalsCollection(this.ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            this.DictionaryCollectionAccessorEvalInfo.ValueEvals_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

    }
    /// <summary>
    /// Finds a collection entry by key, given as matching member/value pairs, optionally creating
    /// the entry when no match exists.
    /// </summary>
    [DebuggerDisplay("{ToDebuggerDisplay()}")]
    internal class DictionaryCollectionAccessorEvalInfo : EvalInfo, IDictionaryCollectionAccessorEvalInfo
    {
        /// <summary>
        /// Assigned only in Initialize; properties below return these fields directly.
        /// </summary>
        private DictionaryCollectionAccessorEvalInfoMemberEvalsCollection _memberEvals;
        private DictionaryCollectionAccessorEvalInfoValueEvalsCollection _valueEvals;

        protected override void Initialize()
        {
            base.Initialize();
            // Both collections are created here because their change handlers write flags on this
            // instance.
            _memberEvals = new DictionaryCollectionAccessorEvalInfoMemberEvalsCollection(this);
            _valueEvals = new DictionaryCollectionAccessorEvalInfoValueEvalsCollection(this);
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.TargetCollectionEvalInfo);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.MemberEvals.Cast<IInfo>());
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ValueEvals.Cast<IInfo>());
        }


        #region Interface Properites

        IEvalInfo IDictionaryCollectionAccessorEvalInfo.TargetCollectionEvalInfo
        {
            get { return this.TargetCollectionEvalInfo; }
        }

        IDictionaryCollectionAccessorEvalInfoMemberEvalsCollection IDictionaryCollectionAccessorEvalInfo.MemberEvals
        {
            // Returns the cached view, so repeated reads between changes yield the same object.
            get { return this.MemberEvals.ReadOnly; }
        }

        IDictionaryCollectionAccessorEvalInfoValueEvalsCollection IDictionaryCollectionAccessorEvalInfo.ValueEvals
        {
            get { return this.ValueEvals.ReadOnly; }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Evaluates to the collection being searched; its syntax forms the prefix before the
        /// parenthesized key pairs.
        /// </summary>
        public EvalInfo TargetCollectionEvalInfo { get; set; }

        public bool CreateIfNotFound { get; set; }

        [EditorVisible(EditorVisibleType.Hidden)]
        public DictionaryCollectionAccessorEvalInfoMemberEvalsCollection MemberEvals { get { return _memberEvals; } }

        /// <summary>
        /// Set by the member collection on its first change; this class never clears it.
        /// </summary>
        public bool MemberEvals_HasMembers { get; set; }

        [EditorVisible(EditorVisibleType.Hidden)]
        public DictionaryCollectionAccessorEvalInfoValueEvalsCollection ValueEvals { get { return _valueEvals; } }

        public bool ValueEvals_HasMembers { get; set; }

        #endregion Propertes

        /// <summary>
        /// MemberEvals and ValueEvals are paired by index, so ValueEvals must hold at least as many
        /// entries as MemberEvals; extra value entries are ignored. Example: members [Code, Year]
        /// and values ["A", 2020] on Rates render as
        /// "Rates(Code=\"A\",Year=2020,CreateIfNotFound=False)".
        /// </summary>
        public override string ExpressionSyntax
        {
            get
            {
                // Entries are cast to EvalInfo below, which holds because both collections store
                // EvalInfo items exposed as IEvalInfo.
                var memberEvals = this.MemberEvals.ToReadOnlyList();
                var valueEvals = this.ValueEvals.ToReadOnlyList();

                var evalPairs = new List<string>();
                // With no members, evalPairs stays empty and String.Join yields an empty string,
                // so the text starts with a comma, e.g. "Rates(,CreateIfNotFound=False)".
                for (var i = 0; i < memberEvals.Count; i++)
                {
                    var memberEval = (EvalInfo)memberEvals[i];
                    var valueEval = (EvalInfo)valueEvals[i];
                    evalPairs.Add($"{memberEval.ExpressionSyntax}={valueEval.ExpressionSyntax}");
                }

                // TargetCollectionEvalInfo must be set; the flag is rendered with bool formatting,
                // as True or False.
                return $"{this.TargetCollectionEvalInfo.ExpressionSyntax}({String.Join(",", evalPairs.ToArray())},CreateIfNotFound={CreateIfNotFound})";
            }
        }

        /// <summary>
        /// Same text as ExpressionSyntax, so it has the same requirements on
        /// TargetCollectionEvalInfo and on the lengths of the paired lists.
        /// </summary>
        public override string ToString()
        {
            return this.ExpressionSyntax;
        }
    }
}
