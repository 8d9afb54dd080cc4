/*
 * Defines the schema context that expression building queries for names, templates, method
 * containers, version selection formulas and the path to the authored entity, along with two
 * implementations built on a single ValueInfo. SourceCallingContext answers most queries from the
 * value's parent container, while ValueInfoResultContext answers them from the value itself and
 * treats a container-typed value as its own current container. Both build evaluations back to the
 * value or its logical parent through the BuildEngine.
 */
using System.Collections.Generic;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Infos
{
	abstract internal class SchemaContext
	{
		public abstract VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine);

		public abstract ContainerInfo ExpectedCurrentContainerInfo { get; }

		public abstract IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName);

		public abstract IEnumerable<ExpressionTemplateInfo> GetResolvableExpressionTemplates(InfoHashSet checkList);

		public abstract IEnumerable<ResolvableNamePath> GetResolvableInstanceMethodContainers(InfoHashSet checkList, bool localOnly);

		public abstract bool TryGetPathToAuthoredEntity(InfoHashSet checkList, out ResolvableNamePath path);

		public abstract string FullName { get; }

		/// <summary>
		/// Starts each search with an empty InfoHashSet checklist and turns the found path into an
		/// EvalInfo through the given task frame; with no path the out value is null.
		/// </summary>
		public bool TryBuildEvalToAuthoredEntity(BuildEngine engine, BuildTaskFrame taskFrame, out EvalInfo evalInfo)
		{
			ResolvableNamePath authoredEntityPath;
			if (TryGetPathToAuthoredEntity(new InfoHashSet(), out authoredEntityPath))
			{
				evalInfo = authoredEntityPath.GetEvalInfo(engine, taskFrame);
				return true;
			}
			else
			{
				evalInfo = null;
				return false;
			}
		}

		public abstract bool TryBuildEvalToLogicalParent(BuildEngine engine, out EvalInfo evalInfo);
		
		public abstract EvalInfo BuildEvalToActiveContextAsMetaDataSource(BuildEngine engine);
	}

	/// <summary>
	/// Context for code running from a value's source: name lookups use the logical parent
	/// container, while entity paths and method containers use ParentContainer.
	/// </summary>
	internal class SourceCallingContext : SchemaContext
	{
		private readonly ValueInfo _valueInfo;
		public SourceCallingContext(ValueInfo valueInfo)
		{
			_valueInfo = valueInfo;
		}

		public override string FullName
		{
			get { return _valueInfo.FullName; }
		}

		public ValueInfo ValueInfo
		{
			get { return _valueInfo; }
		}

		public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
		{
			return ValueInfo.GetVersionSelectionFormulas(engine);
		}

		public override ContainerInfo ExpectedCurrentContainerInfo
		{
			get { return ValueInfo.ParentContainer; }
		}

		public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			return ValueInfo.LogicalParentContainer.GetResolvableNames(checkList, localOnly, matchingName);
		}

		public override bool TryGetPathToAuthoredEntity(InfoHashSet checkList, out ResolvableNamePath path)
		{
			return ValueInfo.ParentContainer.TryGetPathToAuthoredEntity(checkList, out path);
		}

		public override IEnumerable<ResolvableNamePath> GetResolvableInstanceMethodContainers(InfoHashSet checkList, bool localOnly)
		{
			return ValueInfo.ParentContainer.GetResolvableInstanceMethodContainers(checkList, localOnly);
		}

		public override IEnumerable<ExpressionTemplateInfo> GetResolvableExpressionTemplates(InfoHashSet checkList)
		{
			return ValueInfo.GetResolvableExpressionTemplates(checkList);
		}

		public override bool TryBuildEvalToLogicalParent(BuildEngine engine, out EvalInfo evalInfo)
		{
			// A container logical parent leads to an evaluation of ParentContainer, a value
			// logical parent to an evaluation of that value; any other parent gives false and
			// null.
			var infoAsContainer = ValueInfo.LogicalParentContainer as ContainerInfo;
			if (infoAsContainer != null)
			{
				evalInfo = engine.BuildEvalToCurrentContainer(ValueInfo.ParentContainer);
				return true;
			}
			var infoAsField = ValueInfo.LogicalParentContainer as ValueInfo;
			if (infoAsField != null)
			{
				evalInfo = engine.BuildEvalToValueInfo(infoAsField);
				return true;
			}

			evalInfo = null;
			return false;
		}

		public override string ToString()
		{
			return ValueInfo.FullName;
		}

		public override EvalInfo BuildEvalToActiveContextAsMetaDataSource(BuildEngine engine)
		{
			return engine.BuildEvalToValueInfo(ValueInfo);
		}
	}

	internal class ValueInfoResultContext : ResultContext
	{
		private readonly ValueInfo _valueInfo;
		public ValueInfoResultContext(ValueInfo valueInfo)
		{
			_valueInfo = valueInfo;
		}

		public override string FullName
		{
			get { return ValueInfo.FullName; }
		}

		public override DataTypeInfo DataTypeInfo
		{
			get { return _valueInfo.DataType; }
		}

		public ValueInfo ValueInfo
		{
			get { return _valueInfo; }
		}
		protected override IInfo InnerSchemaObject
		{
			get { return _valueInfo; }
		}

		/// <summary>
		/// Only a collection-typed FieldInfo has a member context; other values, including
		/// collection values that are not fields, return null.
		/// </summary>
		public override ResultContext GetMemberContext()
		{
			if (_valueInfo.DataType.IsCollection && ValueInfo is FieldInfo)
			{
				return new MemberResultContext((FieldInfo)ValueInfo);
			}
			return null;
		}

		/// <summary>
		/// A container-typed value is its own current container; other values fall back to the
		/// container that holds them.
		/// </summary>
		public override ContainerInfo ExpectedCurrentContainerInfo
		{
			get
			{
				if(ValueInfo.DataType.IsContainer)
					return ValueInfo.DataType.ToContainerInfo();

				return ValueInfo.ParentContainer;
			}
		}

		/// <summary>
		/// Unlike SourceCallingContext, names are resolved from the value itself rather than from
		/// its logical parent.
		/// </summary>
		public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			return ValueInfo.GetResolvableNames(checkList, localOnly, matchingName);
		}

		public override bool TryGetPathToAuthoredEntity(InfoHashSet checkList, out ResolvableNamePath path)
		{
			return ValueInfo.ParentContainer.TryGetPathToAuthoredEntity(checkList, out path);
		}

		public override IEnumerable<ExpressionTemplateInfo> GetResolvableExpressionTemplates(InfoHashSet checkList)
		{
			return ValueInfo.GetResolvableExpressionTemplates(checkList);
		}

		public override IEnumerable<ResolvableNamePath> GetResolvableInstanceMethodContainers(InfoHashSet checkList, bool localOnly)
		{
			return ValueInfo.GetResolvableInstanceMethodContainers(checkList, localOnly);
		}

		public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
		{
			return _valueInfo.GetVersionSelectionFormulas(engine);
		}

		/// <summary>
		/// Cases are tried in order: a value logical parent is evaluated directly, a primitive
		/// value evaluates its ParentContainer, and a container value defers to its container
		/// type's own logical parent. Anything else gives false with a null eval.
		/// </summary>
		public override bool TryBuildEvalToLogicalParent(BuildEngine engine, out EvalInfo evalInfo)
		{
			var cast = ValueInfo.LogicalParentContainer as ValueInfo;
			if (cast != null)
			{
				evalInfo = engine.BuildEvalToValueInfo(cast);
				return true;
			}
			if (ValueInfo.DataType.IsPrimitive)
			{
				evalInfo = engine.BuildEvalToCurrentContainer(ValueInfo.ParentContainer);
				return true;
			}
			if (ValueInfo.DataType.IsContainer)
			{
				return ValueInfo.DataType.ToContainerInfo().TryBuildEvalToLogicalParent(engine, out evalInfo);
			}
			evalInfo = null;
			return false;
		}

		public override EvalInfo BuildEvalToActiveContextAsMetaDataSource(BuildEngine engine)
		{
			// The value itself serves as the metadata source, as in SourceCallingContext.
			return engine.BuildEvalToValueInfo(ValueInfo);
		}
	}
}
