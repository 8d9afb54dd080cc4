/*
 * Describes one mapping between an external value name and an internal expression, with optional
 * nested child mappings, and compiles it during a build. Build compiles InternalValueExpression
 * and then picks a path by result type. Primitive targets are checked for read access and, when
 * updating, for assignment. Container and collection targets build each child mapping in a context
 * for the container or member type. Errors are either recorded on the task frame as authoring
 * errors or thrown as BuildException, and SetInfoProvider must run first because it creates the
 * child mapping collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class ValueMappingInfo : IRequiresInfoProvider, IValueMappingInfo, ILogicDebugString
    {
        #region Data Members

        protected IRuleAppInfoProvider _provider;
        private ValueMappingInfoChildMappingsCollection _childMappings;
        
        #endregion

        protected virtual void Initialize()
        {
            _childMappings = new ValueMappingInfoChildMappingsCollection(this);
        }

        #region Append Info Usage
        /// <summary>
        /// Reports the compiled InternalValueEval and every child mapping as consumed.
        /// InternalValueEval is only assigned by Build.
        /// </summary>
        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, InternalValueEval);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ChildMappings.Cast<IInfo>());
        }
        #endregion

        #region IRequiresInfoProvider Members

        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            // The provider must be stored before Initialize, because the child mapping
            // collection's constructor reads Provider from this object.
            _provider = provider;
            Initialize();
        }
        
        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }
        #endregion

        #region Info Members

        public int InfoId
        {
            get;
            set;
        }

        #endregion

        #region IValueMappingInfo Members

        IEvalInfo IValueMappingInfo.InternalValueEval
        {
            get { return InternalValueEval; }
        }

        IValueMappingInfoChildMappingsCollection IValueMappingInfo.ChildMappings
        {
            // Callers using the interface get the cached read-only view, not the editable
            // collection.
            get { return ChildMappings.ReadOnly; }
        }

        #endregion

        public string ExternalValueName
        {
            get;
            set;
        }

        public EvalInfo InternalValueEval
        {
            get;
            set;
        }

        public string InternalValueExpression
        {
            get;
            set;
        }

        public ValueMappingInfoChildMappingsCollection ChildMappings
        {
            get { return _childMappings; }
        }

        public bool ChildMappings_HasMembers
        {
            get;
            set;
        }

        public bool AppendToExistingCollection
        {
            get;
            set;
        }

        public bool AutoMap
        {
            get;
            set;
        }

        public bool IgnoreChildMappings
        {
            get;
            set;
        }

        public DataType DataType
        {
            get;
            set;
        }

        public bool IsCollection
        {
            get;
            set;
        }

        /// <summary>
        /// Tests the result type in a fixed order: primitive, then container, then collection. Any
        /// other type throws, with an update-specific message when forUpdate is true. A container
        /// result that is a value info is wrapped by BuildEvalToGetOrCreateContainer before the
        /// child context is made from its result context.
        /// </summary>
        internal void Build(BuildEngine engine, BuildTaskFrame taskFrame, ISchemaContext callingContext, EvalSchemaContext evalSchemaContext, bool forUpdate)
        {
            InternalValueEval = engine.BuildEvalInfo(taskFrame, evalSchemaContext, InternalValueExpression);
            if(InternalValueEval.ResultDataType.IsPrimitive)
            {
                Build_ForPrimitiveTarget(engine, taskFrame, callingContext, evalSchemaContext, forUpdate);
            }
            else if (InternalValueEval.ResultDataType.IsContainer)
            {
                if (InternalValueEval.ResultContext.IsValueInfo)
                {
                    InternalValueEval = engine.BuildEvalToGetOrCreateContainer(InternalValueEval);
                }
                EvalSchemaContext evalContext = EvalSchemaContext.New(InternalValueEval.ResultContext);
                Build_ChildMappings(engine, taskFrame, callingContext, evalContext, forUpdate);
            }
            else if(InternalValueEval.ResultDataType.IsCollection)
            {
                // Child mappings of a collection target apply to its members, so the member type
                // must be a container. Otherwise an authoring error is recorded and no child
                // mappings are built.
                DataTypeInfo memberDataType = InternalValueEval.ResultDataType.ToCollectionInfo().MemberDataType;
                if (!memberDataType.IsContainer)
                {
                    taskFrame.RecordAuthoringError(AuthoringErrorMessages.Factory.TargetCollectionDoesNotSupportMemberValueAssignments(InternalValueExpression));
                    return;
                }
                EvalSchemaContext evalContext = EvalSchemaContext.New(memberDataType.ToContainerInfo());
                Build_ChildMappings(engine, taskFrame, callingContext, evalContext, forUpdate);
            }
            else
            {
                if(forUpdate)
                {
                    throw new BuildException(AuthoringErrorMessages.Factory.AssignmentTargetIsNotAValidQueryAssignmentTarget(InternalValueExpression));
                }
                else
                {
                    throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Invalid value mapping source '" + InternalValueExpression + "'"));
                }
            }

        }

        /// <summary>
        /// With no child mappings the mapping switches to AutoMap. Each child is built inside its
        /// own "Child Mappings" frame, and its exceptions go to that frame's ProcessException.
        /// Because each child calls Build in turn, nesting recurses to any depth.
        /// </summary>
        private void Build_ChildMappings(BuildEngine engine, BuildTaskFrame taskFrame, ISchemaContext callingContext, EvalSchemaContext childEvalContext, bool forUpdate)
        {
            if(ChildMappings.Count == 0)
            {
                AutoMap = true;
                return;
            }
            foreach (ValueMappingInfo childValueMapping in ChildMappings)
            {
                using (BuildTaskFrame taskFrame2 = taskFrame.BeginFrame("Child Mappings"))
                {
                    try
                    {
                        childValueMapping.Build(engine, taskFrame, callingContext, childEvalContext, forUpdate);
                    }
                    catch (Exception ex)
                    {
                        taskFrame2.ProcessException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// For a value-info target, the calling context must allow authored reads, and for an
        /// update also authored assignment. A failed check records the returned message and stops.
        /// A target that is not a value info can be read but never updated; an update is reported
        /// as a missing target field, named by ExternalValueName.
        /// </summary>
        private void Build_ForPrimitiveTarget(BuildEngine engine, BuildTaskFrame taskFrame, ISchemaContext callingContext, EvalSchemaContext schemaContext, bool forUpdate)
        {
            if (InternalValueEval.ResultContext.IsValueInfo)
            {
                BuildErrorMessage message;
                if (!InternalValueEval.ResultContext.ToValueInfo().SupportsAuthoredValueAccess(callingContext, out message))
                {
                    taskFrame.RecordAuthoringError(message);
                    return;
                }
                else
                {
                    if (forUpdate && InternalValueEval.ResultDataType.IsPrimitive && !InternalValueEval.ResultContext.ToValueInfo().SupportsAuthoredValueAssignment(callingContext, out message))
                    {
                        taskFrame.RecordAuthoringError(message);
                        return;
                    }
                }
            }
            else
            {
                if (forUpdate)
                {
                    taskFrame.RecordAuthoringError(AuthoringErrorMessages.Factory.MissingTargetFieldForSourceColumn(ExternalValueName));
                    return;
                }
            }
            // If the mapping has child mappings but no external name, it takes the first child's
            // name and marks the children to be ignored. For example, children named "Amount" and
            // "Tax" give the name "Amount".
            if (ChildMappings.Any() && string.IsNullOrWhiteSpace(ExternalValueName))
            {
                ExternalValueName = this.ChildMappings.First().ExternalValueName;
                this.IgnoreChildMappings = true;
            }
        }

        #region Logic Debug Strings

        string ILogicDebugString.LogicDebugString
        {
            get { return GenerateLogicDebugString(); }
        }

        /// <summary>
        /// Produces Map(Internal(...), External(...), ...), listing only the flags that are true.
        /// Child mappings appear only when there are some and IgnoreChildMappings is false.
        /// </summary>
        private string GenerateLogicDebugString()
        {
            List<string> output = new List<string>();

            output.Add(FunctionEvalInfo.RenderToFunctionString("Internal", InternalValueExpression));
            output.Add(FunctionEvalInfo.RenderToFunctionString("External", ExternalValueName));
            if (AutoMap)
            {
                output.Add("AutoMap=true");
            }
            if (AppendToExistingCollection)
            {
                output.Add("AppendToExistingCollection=true");
            }
            if (IgnoreChildMappings)
            {
                output.Add("IgnoreChildMappings=true");
            }
            else if (ChildMappings.Any())
            {
                LogicDebugItem childMappingsDebug = new LogicDebugItem("ChildMappings", ChildMappings);
                output.Add(childMappingsDebug.ToString());
            }
            return FunctionEvalInfo.RenderToFunctionString("Map", output);

        }

        #endregion

    }

}
