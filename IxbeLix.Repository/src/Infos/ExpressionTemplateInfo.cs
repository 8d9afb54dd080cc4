/*
 * Models expression templates and their placeholders as info objects bound to a rule-app info
 * provider. The template creates its placeholder collection only when a provider is set through
 * IRequiresInfoProvider.SetInfoProvider, so Placeholders is null before that call. The collection
 * caches a read-only view, which the IExpressionTemplateInfo.Placeholders getter hands out. Each
 * collection change drops that cache and marks the parent's Placeholders_HasMembers flag.
 */
using System.Diagnostics;

namespace IxbeLix.Repository.Infos
{
   internal class ExpressionTemplateInfoPlaceholdersCollection : InfoCollection<ExpressionTemplatePlaceholderInfo, IExpressionTemplatePlaceholderInfo>
   {
      /// <summary>
      /// Cached read-only wrapper, null until ReadOnly is first read and again after each
      /// collection change.
      /// </summary>
      private ReadOnlyExpressionTemplateInfoPlaceholdersCollection _readOnlyCopy;

      [DebuggerStepThrough]
      public ExpressionTemplateInfoPlaceholdersCollection(ExpressionTemplateInfo parentInfo)
         : base(parentInfo.Provider, null)
      {
         ExpressionTemplateInfo = parentInfo;
      }

      public ExpressionTemplateInfo ExpressionTemplateInfo { get; private set; }

      public ReadOnlyExpressionTemplateInfoPlaceholdersCollection ReadOnly
      {
         get
         {
            // Built once from a ToReadOnlyList snapshot and reused until a change clears it.
            if (_readOnlyCopy == null)
            {
               _readOnlyCopy = new ReadOnlyExpressionTemplateInfoPlaceholdersCollection(ToReadOnlyList());
            }
            return _readOnlyCopy;
         }
      }

      protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
      {
         // Set to true on every change, removals included, and never reset here.
         ExpressionTemplateInfo.Placeholders_HasMembers = true;
         // Clearing the cache makes the next ReadOnly read rebuild from current contents, so
         // callers don't see a stale list.
         _readOnlyCopy = null;
         base._onCollectionChanged(e);
      }
   }

   internal class ExpressionTemplateInfo: IRequiresInfoProvider, IInfo, Info, IDefInfo, IExpressionTemplateInfo
   {
      protected IRuleAppInfoProvider _provider;
      private ExpressionTemplateInfoPlaceholdersCollection _placeholders;

      protected virtual void Initialize()
      {
         // Runs from SetInfoProvider after _provider is stored, which the collection constructor
         // needs; calling SetInfoProvider again replaces the collection and drops its
         // placeholders.
         _placeholders = new ExpressionTemplateInfoPlaceholdersCollection(this);
      }

      public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
      {}

      void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
      {
         _provider = provider;
         Initialize();
      }

      public IRuleAppInfoProvider Provider
      {
         [DebuggerStepThrough]
         get
         {
            return _provider;
         }
      }

      public int InfoId { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 

      public System.Guid SourceDefGuid
      {
         get
         {
            // With no SourceDefInfo attached, Guid.Empty is returned instead of failing.
            if (SourceDefInfo != null)
               return SourceDefInfo.SourceDefGuid;
            else
               return System.Guid.Empty;
         }
      }

      void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
      {
         SourceDefInfo = sourceDefInfo;
      }

      public SourceDefInfo SourceDefInfo { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
      ISourceDefInfo IExpressionTemplateInfo.SourceDefInfo
      {
         [DebuggerStepThrough]
         get
         {
            return SourceDefInfo;
         }
      }
      IExpressionTemplateInfoPlaceholdersCollection IExpressionTemplateInfo.Placeholders
      {
         [DebuggerStepThrough]
         get
         {
            // Interface callers get the cached read-only view, which requires SetInfoProvider to
            // have run first.
            return Placeholders.ReadOnly;
         }
      }
      public string FunctionName { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
      public string LanguagePrototype { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
      public string ExpressionPrototype { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
      public bool SupportsFunctionSyntax { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
      public ExpressionTemplateInfoPlaceholdersCollection Placeholders { [DebuggerStepThrough] get { return _placeholders; } }

      /// <summary>
      /// Changed by the placeholder collection on each change as well as by direct assignment.
      /// </summary>
      public bool Placeholders_HasMembers { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
      public string FullName { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
   }

   internal class ExpressionTemplatePlaceholderInfo: IInfo, Info, IExpressionTemplatePlaceholderInfo
   {
      protected virtual void Initialize()
      {
      }

      public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
      {}

      public int InfoId { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
      public string Name { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
      public int Index { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
      public string DisplayText { [DebuggerStepThrough] get; [DebuggerStepThrough] set; } 
   }
}
