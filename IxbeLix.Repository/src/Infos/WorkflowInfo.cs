/*
 * Holds a workflow data info and loads it from a workflow def. The nested loader adds a new
 * WorkflowInfo to the rule app's data infos and ties it to its source def. It then copies the
 * name, the context property and the joined assembly paths before choosing the workflow source. A
 * compiled source fills only CompiledWorkflowType and a file-based XOML source fills only
 * LinkedWorkflowUrl, with the other field set to an empty string; any other source records an
 * authoring error.
 */
using System;
using System.Linq;

using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class WorkflowInfo : DataInfo, IWorkflowInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }
        public string CompiledWorkflowType { get; set; }
        public string LinkedWorkflowUrl { get; set; }
        public string ContextPropertyName { get; set; }
        public string AssemblyReferences { get; set; }

        protected override string GetIconName()
        {
            return "Workflow";
        }

        public override bool RequiresVersionDatesToResolve
        {
            get { return false; }
        }

        public class WorkflowDefLoader
        {
            public static void LoadWorkflowDef(InfoLoadEngine engine, WorkflowDef def)
            {
                var info = engine.RuleAppInfo.DataInfos.AddNew<WorkflowInfo>();
                engine.CreateSourceDefInfo(def, info);

                info.Name = def.Name;

                info.ContextPropertyName = def.ContextEntityPropertyName;
                // Example: the referenced paths a.dll and b.dll become the single string
                // a.dll;b.dll.
                info.AssemblyReferences = String.Join(";", def.ReferencedAssemblyPaths);

                if (def.WorkflowSource is WorkflowDef.CompiledWorkflowSourceDef)
                {
                    info.CompiledWorkflowType = ((WorkflowDef.CompiledWorkflowSourceDef)def.WorkflowSource).WorkflowTypeFullName;
                    info.LinkedWorkflowUrl = string.Empty;
                }
                else if (def.WorkflowSource is WorkflowDef.FileBasedXomlWorkflowSourceDef)
                {
                    info.CompiledWorkflowType = string.Empty;
                    info.LinkedWorkflowUrl = ((WorkflowDef.FileBasedXomlWorkflowSourceDef)def.WorkflowSource).XomlFilePath;
                }
                else
                {
                    // The info was already added above, so it stays in DataInfos with neither
                    // workflow field set, and only the recorded authoring error reflects the
                    // unsupported source.
                    engine.RecordAuthoringError(def, AuthoringErrorMessages.Factory.InlineXomlWorkflowsAreNoLongerSupported());
                }
            }
        }
    }

}
