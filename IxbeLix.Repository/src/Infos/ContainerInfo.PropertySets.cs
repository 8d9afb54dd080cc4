/*
 * Holds the serialization-facing state of a container: three child collections created in
 * Initialize, flags and references filled in from outside, an ordinal-indexed list of child values
 * and the usage links the container reports. The nested debug helper reads that state and renders
 * text tables and strings. These cover ring transitions, members, child logic, ring-by-ring
 * execution order and execution trees. The nested tree follows fields into their container or
 * collection types and follows execute-ruleset actions to their target rulesets. A per-ring
 * HashSet stops a container from being expanded twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxbeLix.Internal;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Repository.Configuration;
using IxbeLix.Runtime;

using System.Diagnostics;
namespace IxbeLix.Repository.Infos
{
  internal partial class ContainerInfo
  {
    #region Serialization Property Sets


    #region Key Fields and Construction

    /// <summary>
    /// Each collection is created in Initialize with this container as its owner and is only
    /// exposed through a getter, so callers never replace it.
    /// </summary>
    private ContainerInfoAnchoredParentFieldsCollection _anchoredParentFields;
    private ContainerInfoContainerExecutionRingsCollection _containerExecutionRings;
    private ContainerInfoValuesCollection _values;

    /// <summary>
    /// Base initialization runs first, then each child collection is constructed around this
    /// instance.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();
      _anchoredParentFields = new ContainerInfoAnchoredParentFieldsCollection(this);
      _containerExecutionRings = new ContainerInfoContainerExecutionRingsCollection(this);
      _values = new ContainerInfoValuesCollection(this);
    }
    #endregion

    #region Child Property Sets (Serialization)


    public ActivationSetting ActivationSetting { get; set; }

    public bool IsAuthoredEntity { get; set; }

    public bool IsReferencedByOtherEntities { get; set; }

    public Guid FunctionId { get; set; }


    public FieldInfo ParentContainerFieldInfo { get; set; }

    public FieldInfo AnchoredParentCollectionField { get; set; }

    public ContainerInfoAnchoredParentFieldsCollection AnchoredParentFields
    {
      get { return _anchoredParentFields; }
    }
    /// <summary>
    /// The _HasMembers flags are plain settable values, not computed from the collections, so they
    /// can disagree with the actual counts.
    /// </summary>
    public bool AnchoredParentFields_HasMembers { get; set; }


    public ContainerInfoContainerExecutionRingsCollection ContainerExecutionRings
    {
      get { return _containerExecutionRings; }
    }
    public bool ContainerExecutionRings_HasMembers { get; set; }


    public ContainerInfoValuesCollection Values
    {
      get { return _values; }
    }
    public bool Values_HasMembers { get; set; }


    public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }


    public ExternalClassInfo BoundClassInfo { get; set; }


    public SchemaEndPointXmlInfo SchemaEndPointXmlInfo { get; set; }


    public VocabularyInfo Vocabulary { get; set; }

    public FieldInfo IsInvalidFieldInfo { get; set; }
    /// <summary>
    /// Set separately from IsInvalidFieldInfo; nothing here keeps the two in step.
    /// </summary>
    public bool HasIsInvalidFieldInfo { get; set; }



    public String XmlName { get; set; }


    public String XmlNamespace { get; set; }


    public bool IsMappedPrimitiveCollectionMember { get; set; }


    /// <summary>
    /// Shown in the Load column of the nested execution tree; Build_Children copies each child
    /// value's LoadSequence into its IntraRingSequence.
    /// </summary>
    public int LoadSequence { get; set; }


    /// <summary>
    /// Assigned at the end of Build from HasRecursiveReferenceTo.
    /// </summary>
    public bool CanHaveCircularReference { get; set; }


    public String DisplayName { get; set; }


    public bool ContainsMetricValues { get; set; }

    public Boolean ContainsChildMetrics { get; set; }





    #endregion

    #endregion

    /// <summary>
    /// Sparse list indexed by each child's ElementOrdinal; positions with no assigned child stay
    /// null.
    /// </summary>
    public List<IValueInfo> OrdinalValues { get; } = new List<IValueInfo>();
    /// <summary>
    /// Pads with nulls until the ordinal is a valid index, then stores the child there. For
    /// example, with Count 2 and ordinal 4, it adds nulls at 2, 3 and 4, then fills slot 4; a
    /// second child with the same ordinal overwrites the first.
    /// </summary>
    public void AssignOrdinalValueInfo(ValueInfo child)
    {
      while (this.OrdinalValues.Count <= child.ElementOrdinal)
        this.OrdinalValues.Add(null);
      this.OrdinalValues[child.ElementOrdinal] = child;
    }

    /// <summary>
    /// Counts the Values collection, not OrdinalValues, so null padding in OrdinalValues does not
    /// affect it.
    /// </summary>
    public int ValuesCount
    {
      get { return this._values.Count; }
    }

    #region Adhoc Properties

    /// <summary>
    /// Falls back to Guid.Empty when no SourceDefInfo is set; the build-error owner interface
    /// returns this value.
    /// </summary>
    public Guid SourceDefGuid
    {
      get { return (SourceDefInfo != null ? SourceDefInfo.SourceDefGuid : Guid.Empty); }
    }

    #endregion

    public bool IsIndependentRuleSet => ValueClass == ValueClass.IndependentRuleset;

    #region IDefInfo Interface

    /// <summary>
    /// Explicit interface member that writes the same property as the public setter.
    /// </summary>
    void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
    {
      SourceDefInfo = sourceDefInfo;
    }

    public SourceDefInfo SourceDefInfo { get; set; }
    #endregion

    /// <summary>
    /// After the base usages, records this container as bound to its schema endpoint, as a child of
    /// its parent container field and as executing each auto-fire ruleset.
    /// </summary>
    public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
    {
      base.AppendInfoUsages(infoUsageTable);
      infoUsageTable.AddUsage(this, InfoUsageType.BoundTo, this.SchemaEndPointXmlInfo);
      infoUsageTable.AddUsage(this, InfoUsageType.ChildOf, this.ParentContainerFieldInfo);
      infoUsageTable.AddUsage(this, InfoUsageType.Executes, this.AutoFireRuleSets.Cast<IInfo>());
    }


    #region Debugging

    /// <summary>
    /// Returns a new helper on every access; it keeps only a reference, so every table reflects the
    /// container's current state.
    /// </summary>
    public ContainerInfoDebug Debug
    {
      get { return new ContainerInfoDebug(this); }
    }

    internal class ContainerInfoDebug
    {
      private ContainerInfo _containerInfo;

      public ContainerInfoDebug(ContainerInfo containerInfo)
      {
        _containerInfo = containerInfo;
      }

      public void DumpMembersToDebug()
      {
      }

      public void DumpActiveRingsTableToDebug()
      {
      }

      public string ActiveRingsTable
      {
        get
        {
          // One row per entry of a freshly generated ring lookup table; this does not use the
          // table cached for GetNextRingNumber.
          FormattedTextTable table = new FormattedTextTable("-> Active Rings for " + _containerInfo.FullName + " <-");

          foreach (KeyValuePair<int, int> item in _containerInfo.ContainerExecutionRings.GenerateFromRingToRingLookupTable())
          {
            table.AddRow();
            table.AddCell("From Ring", item.Key);
            table.AddCell("Next Ring", item.Value);
          }

          table.SetColumnAlign("From Ring", FormattedTextTable.ColumnAlign.Center);
          table.SetColumnAlign("Next Ring", FormattedTextTable.ColumnAlign.Center);
          table.ShowRowNumbers = false;

          return table.ToString();
        }
      }

      public string MembersTable
      {
        get
        {
          FormattedTextTable table = new FormattedTextTable(this._containerInfo.FullName + " - Container Members");
          // The GroupKey cell is added only for LogicInfo members; the Ring cell reads
          // "ring/intra", e.g. "3/7".
          foreach (ValueInfo value in _containerInfo.Values)
          {
            table.AddRow();
            table.AddCell("InfoType", value.GetType().Name);
            table.AddCell("Name", value.Name);
            if (value is LogicInfo)
            {
              LogicInfo li = (LogicInfo)value;
              table.AddCell("GroupKey", li.LogicalGroupKey);
            }

            table.AddCell("FullName", value.FullName);
            table.AddCell("DataType", value.DataType.ToString());
            table.AddCell("Ring", "{0}/{1}", value.RingNumber, value.IntraRingSequence);
            table.AddCell("ExecutionModel", value.ExecutionModel);
            table.AddCell("RightHandElementId", value.RightHandElementId);

            table.AddCell("ToString()", value.ToString());

            table.AddCell("InfoId", value.InfoId);
          }
          return table.ToString();

        }
      }

      public string LogicDebugString
      {
        get
        {
          string output = String.Format("Logic For Container -> {0}", _containerInfo.Name);
          // Takes all child logic (a null group key), drops null entries, casts to LogicInfo and
          // joins each debug string inside one pair of parentheses before formatting.
          List<string> logic = _containerInfo.Values.GetChildLogicFor(_containerInfo, null).Where(v => v != null).Cast<LogicInfo>().Select(i => i.LogicDebugString).ToList();
          string logicBlock = "(" + string.Join(",", logic.Select(item => item.ToString())) + ")";
          logicBlock = EvalInfo.FormatExpressionForDebug(logicBlock);
          return output + Environment.NewLine + logicBlock;
        }
      }

      public string ExecutionRingDebug
      {
        get
        {
          StringBuilder output = new StringBuilder();
          output.AppendLine(new string('-', 50));
          output.AppendLine(_containerInfo.Name);
          // Lists only rings whose Container is this container, in ascending ring number, with
          // walk items before execute items as GetItemsToExecute yields them; the closing dash
          // line appears only when rings exist.
          if (_containerInfo.ContainerExecutionRings.Count > 0)
          {
            foreach (ContainerExecutionRingInfo ringInfo in _containerInfo.ContainerExecutionRings.Where(r => r.Container == _containerInfo).OrderBy(a => a.RingNumber))
            {
              IEnumerable<IValueInfo> logicElements = _containerInfo.GetItemsToExecute(ringInfo.RingNumber);
              output.AppendLine(new string('-', 20));
              output.AppendLine(String.Format("Ring {0} ({1} Members)", ringInfo.RingNumber, logicElements.Count()));
              foreach (IValueInfo logicElement in logicElements)
              {
                output.AppendLine(String.Format("  #{0} {1}", logicElement.IntraRingSequence, logicElement));

              }
            }
            output.AppendLine(new string('-', 50));
          }
          return output.ToString();
        }
      }

      public string ExecutionTreeDebug
      {
        get
        {
          FormattedTextTable table = new FormattedTextTable("-> " + _containerInfo.FullName + " - Execution Tree <-");
          table.ShowRowNumbers = false;

          table.AddRow();
          table.AddCell("Container", _containerInfo.Name);
          table.AddCell("Ring", "-----------");
          table.AddCell("Intra", "-----");
          table.AddCell("Name", "");
          table.AddCell("Load", "");

          // Starting from -1, each call looks up the ring that follows the previous one. For a
          // table {-1→0, 0→2}, it visits ring 0, then ring 2, and stops because 2 has no entry.
          int ringNumber = -1;
          while (_containerInfo.GetNextRingNumber(ringNumber, out ringNumber))
          {
            IEnumerable<IValueInfo> itemsToDo = _containerInfo.GetItemsToExecute(ringNumber);
            table.AddRow();
            table.AddCell("Ring", ringNumber);
            table.AddCell("Intra", "-----");

            foreach (ValueInfo item in itemsToDo)
            {
              // Each item gets a fresh checklist, and schema containers are not followed, so this
              // flat tree shows only logic nesting.
              AppendExecutionTreeDebug(new HashSet<IInfo>(), table, ringNumber, item, 0, false);
            }
          }

          return table.ToString();

        }
      }

      public string ExecutionTreeDebugNested
      {
        get
        {
          FormattedTextTable table = new FormattedTextTable("-> " + _containerInfo.FullName + " - Nested Execution Tree <-");
          table.ShowRowNumbers = false;

          table.AddRow();
          table.AddCell("Container", _containerInfo.Name);
          table.AddCell("Ring", "-----------");
          table.AddCell("Intra", "-----");
          table.AddCell("Name", "");
          table.AddCell("Load", _containerInfo.LoadSequence);

          int ringNumber = -1;
          // One checklist per ring is shared by the whole recursion for that ring, so a container
          // referenced again in the same ring is shown as recursive.
          while (_containerInfo.GetNextRingNumber(ringNumber, out ringNumber))
          {
            const int indent = 0;
            AppendContainerRingItemsRecurse(new HashSet<IInfo>(), _containerInfo, table, ringNumber, indent);
          }

          return table.ToString();
        }
      }

      /// <summary>
      /// Writes the execute section and then the agenda section of one container for one ring. The
      /// ring label appears only at indent 0, and items are expanded with schema-container
      /// recursion on. Count() enumerates each iterator once before the foreach enumerates it
      /// again.
      /// </summary>
      private static void AppendContainerRingItemsRecurse(HashSet<IInfo> checkList, ContainerInfo containerInfo, FormattedTextTable table, int currentRing, int indent)
      {
        IEnumerable<IValueInfo> executeItems = containerInfo.GetItemsToExecute(currentRing);
        if (executeItems.Count() > 0)
        {
          table.AddRow();
          if (indent == 0)
          {
            table.AddCell("Ring", currentRing + "-Execute");
            table.AddCell("Intra", "-----");
          }
          table.AddCell("Name", GetIndentSpace(indent) + "--- Execute ---");
          foreach (IValueInfo item in executeItems)
          {
            AppendExecutionTreeDebug(checkList, table, currentRing, (ValueInfo)item, indent + 1, true);
          }

        }

        IEnumerable<IValueInfo> agendaItems = containerInfo.GetItemsToAgenda(currentRing);
        if (agendaItems.Count() > 0)
        {
          table.AddRow();
          if (indent == 0)
          {
            table.AddCell("Ring", currentRing + "-Agenda");
            table.AddCell("Intra", "-----");
          }
          table.AddCell("Name", GetIndentSpace(indent) + "--- Agenda ---");
          foreach (IValueInfo item in agendaItems)
          {
            AppendExecutionTreeDebug(checkList, table, currentRing, (ValueInfo)item, indent + 1, true);
          }

        }

      }


      public void DumpExecutionTreeToDebug()
      {
      }

      /// <summary>
      /// Writes one row for the member, then recurses into its children. A logical container
      /// reached with ring -1, or any ruleset, expands its child logic. Otherwise the children are
      /// values whose logical parent is this member. Finally it follows fields and
      /// ruleset-execution targets when recurseSchemaContainers is set.
      /// </summary>
      private static void AppendExecutionTreeDebug(HashSet<IInfo> checkList, FormattedTextTable table, int ringNumber, ValueInfo member, int indent, bool recurseSchemaContainers)
      {
        string prefix = new string(' ', indent * 3);

        table.AddRow();
        table.AddCell("Ring", "");
        table.AddCell("Intra", member.IntraRingSequence);
        table.AddCell("Name", prefix + member.Name);
        table.AddCell("Load", member.LoadSequence);
        if (member is FieldInfo && ((FieldInfo)member).IsCalculatedField)
          table.AddCell("Con", ((FieldInfo)member).ConsumptionScore);
        else
          table.AddCell("Con", "");
        table.AddCell("Type", member.GetType().Name);
        table.AddCell("Dep Owner", member.DependencyOwner.ToString());
        table.AddCell("Dep Publish", member.DependencyPublisher.ToString());
        table.AddCell("Dirty Behavior", member.MarkDirtyBehavior.ToString());
        if (member is ILogicalContainerInfo)
        {
          ILogicalContainerInfo logicalContainer = (ILogicalContainerInfo)member;
          table.AddCell("Kids Can Own", logicalContainer.ChildrenCanOwnDependencies.ToString());
        }
        object outputText = TruncateDescIfNecessary(member.ToString());
        table.AddCell("Desc", outputText); //This column MUST be last c-ause of possibility that value contains tabs for plaintext format to allow the value string itself to show proper text layout.

        IEnumerable<ValueInfo> items;
        // Ring -1 is what the ruleset-target branches below pass in, so their target's child logic
        // is listed regardless of ring.
        if (ringNumber == -1 && member is ILogicalContainerInfo)
        {
          ILogicalContainerInfo logicalContainer = (ILogicalContainerInfo)member;
          items = member.ParentContainer.Values.GetChildLogicFor(logicalContainer, null).Cast<ValueInfo>();
        }
        else if (member is RuleSetInfo)
        {
          ILogicalContainerInfo ruleSet = (ILogicalContainerInfo)member;
          items = member.ParentContainer.Values.GetChildLogicFor(ruleSet, null).Cast<ValueInfo>();
        }
        else
        {
          // The ring test checks member, not a, so either all logical children are listed or none,
          // depending on whether the member sits in this ring.
          items = member.ParentContainer.Values.Where(a => a.LogicalParentContainerInfoId == member.InfoId && member.RingNumber == ringNumber).OrderBy(a => a.IntraRingSequence);
        }

        foreach (ValueInfo item in items)
        {
          AppendExecutionTreeDebug(checkList, table, ringNumber, item, indent + 1, recurseSchemaContainers);
        }

        if (recurseSchemaContainers)
        {
          if (member is FieldInfo)
          {
            FieldInfo fi = (FieldInfo)member;
            // A field can expand both its context container and its own container or collection
            // type.
            if (fi.ContextContainerInfo != null)
              AppendExecutionTreeDebugForContainerRecurse(checkList, table, ringNumber, fi.ContextContainerInfo, indent + 1);
            if (fi.DataType.IsContainer)
              AppendExecutionTreeDebugForContainerRecurse(checkList, table, ringNumber, fi.DataType.ToContainerInfo(), indent + 1);
            else if (fi.DataType.IsCollection)
              AppendExecutionTreeDebugForCollectionRecurse(checkList, table, ringNumber, fi.DataType.ToCollectionInfo(), indent + 1);
          }

          if (member is ExecuteRuleSetActionInfo)
          {
            ExecuteRuleSetActionInfo ra = (ExecuteRuleSetActionInfo)member;
            if (ra.TargetRuleSetInfo != null)
            {
              // Passes ring -1 so the target ruleset's children come from the logical-container
              // branch above.
              AppendExecutionTreeDebug(checkList, table, -1, ra.TargetRuleSetInfo, indent + 1, recurseSchemaContainers);
            }
          }

          if (member is ExecuteMemberRuleSetActionInfo)
          {
            ExecuteMemberRuleSetActionInfo dra = (ExecuteMemberRuleSetActionInfo)member;
            if (dra.TargetRuleSetInfo != null)
            {
              AppendExecutionTreeDebug(checkList, table, -1, dra.TargetRuleSetInfo, indent + 1, recurseSchemaContainers);
            }
          }
        }
      }

      /// <summary>
      /// Cuts text to 200 characters, then replaces each newline, tab and carriage return with a
      /// space, which keeps the length unchanged. A 250-character string becomes 200 characters on
      /// one line; null is returned unchanged.
      /// </summary>
      private static object TruncateDescIfNecessary(string outputText)
      {
        if (outputText == null)
          return outputText;
        const int maxLengthOfEvalInfoToShow = 200;
        if (outputText.Length > maxLengthOfEvalInfoToShow)
        {
          outputText = outputText.Substring(0, maxLengthOfEvalInfoToShow);
        }
        outputText = outputText.Replace("\n", " ");
        outputText = outputText.Replace("\t", " ");
        outputText = outputText.Replace("\r", " ");
        return outputText;
      }

      /// <summary>
      /// checkList.Add returns false for a container already expanded in this ring, which yields a
      /// "Recursive" row instead of another expansion. Otherwise, the container's ring items are
      /// appended at the same indent.
      /// </summary>
      private static void AppendExecutionTreeDebugForContainerRecurse(HashSet<IInfo> checkList, FormattedTextTable table, int ringNumber, ContainerInfo containerInfo, int indent)
      {
        string prefix = GetIndentSpace(indent);

        table.AddRow();
        table.AddCell("Name", prefix + "(" + containerInfo.Name + ")");
        table.AddCell("Load", containerInfo.LoadSequence);
        table.AddCell("Type", containerInfo.GetType().Name);

        if (!checkList.Add(containerInfo))
        {
          table.AddCell("Desc", "--- Recursive --- Container Reference");
        }
        else
        {
          table.AddCell("Desc", "Execute Container for Ring " + ringNumber);

          AppendContainerRingItemsRecurse(checkList, containerInfo, table, ringNumber, indent);
        }
      }

      private static string GetIndentSpace(int indent)
      {
        return new string(' ', indent * 3);
      }

      /// <summary>
      /// Only collections whose members are containers are expanded further, one indent deeper.
      /// </summary>
      private static void AppendExecutionTreeDebugForCollectionRecurse(HashSet<IInfo> checkList, FormattedTextTable table, int ringNumber, CollectionInfo collectionInfo, int indent)
      {
        string prefix = new string(' ', indent * 3);

        table.AddRow();
        table.AddCell("Name", prefix + "(" + collectionInfo.Name + ")");
        table.AddCell("Type", collectionInfo.GetType().Name);
        table.AddCell("Desc", "Execute Collection - Ring " + ringNumber);

        if (collectionInfo.MemberDataType.IsContainer)
        {
          ContainerInfo containerInfo = collectionInfo.MemberDataType.ToContainerInfo();
          AppendExecutionTreeDebugForContainerRecurse(checkList, table, ringNumber, containerInfo, indent + 1);
        }
      }
    }

    #endregion

  }
}
