/*
 * Holds one validation constraint on a field: the rewritten source expression, the message, the
 * target field and the evaluation built from that expression. The nested loader creates the info
 * from a FieldConstraintDef and folds the allow/deny sense and the null handling into the
 * expression text. Build later compiles that text in the schema context of the target field's
 * parent container. A BuildException is recorded against the constraint instead of stopping the
 * build. For dependency reporting, the constraint invalidates its target field and consumes its
 * evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository;
using IxbeLix.Repository.Constraints;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Exceptions;
using IxbeLix.Repository.Data;
namespace IxbeLix.Repository.Infos
{
	internal class FieldConstraintInfo : IRequiresInfoProvider, IDefInfo, IInfo, Info, IFieldConstraintInfo, IBuildableInfo, IBuildErrorOwner, ILogicDebugString, IVisualDisplayInfo
	{
		protected IRuleAppInfoProvider _provider;
		protected virtual void Initialize()
		{
		}

		/// <summary>
		/// EvalInfo is null until Build succeeds, so before that the consumes usage refers to null.
		/// </summary>
		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			infoUsageTable.AddUsage(this, InfoUsageType.Invalidates, this.TargetField);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.EvalInfo);
		}
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			this.Initialize();
		}
		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}
		
		/// <summary>
		/// Returns Guid.Empty when no source def info has been attached; this value also serves as
		/// the build-error owner guid.
		/// </summary>
		public Guid SourceDefGuid
		{
			get
			{
				if (this.SourceDefInfo != null)
				{
					return this.SourceDefInfo.SourceDefGuid;
				}
				return Guid.Empty;
			}
		}

		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			this.SourceDefInfo = sourceDefInfo;
		}

		public SourceDefInfo SourceDefInfo { get; set; }
		
		public int InfoId { get; set; }
		ISourceDefInfo IFieldConstraintInfo.SourceDefInfo
		{
			get { return SourceDefInfo; }
		}

		IFieldInfo IFieldConstraintInfo.TargetField
		{
			get { return this.TargetField; }
		}
		IEvalInfo IFieldConstraintInfo.EvalInfo
		{
			get { return this.EvalInfo; }
		}

		public string SourceExpression { get; set; }

		public FieldInfo TargetField { get; set; }

		public EvalInfo EvalInfo { get; set; }

		public string Message { get; set; }

		public bool IsAllowConstraint { get; set; }

		bool IVisualDisplayInfo.SupportsTraceEvaluationDetail
		{
			get { return false; }
		}

		string IVisualDisplayInfo.TreeIconName
		{
			get { return "Constraints"; }
		}

		public static class FieldConstraintDefLoader
		{
			/// <summary>
			/// Rewrites the expression using the Allow and CheckNulls flags. For field Age and
			/// expression "Age &gt; 0": allow without CheckNulls gives "IsNull(Age) or Age &gt; 0";
			/// deny without CheckNulls gives "Not(IsNull(Age)) and Not(Age &gt; 0)"; deny with
			/// CheckNulls gives "Not(Age &gt; 0)"; allow with CheckNulls keeps "Age &gt; 0".
			/// </summary>
			public static FieldConstraintInfo LoadConstraint(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, FieldInfo fieldInfo, FieldConstraintDef fieldConstraintDef)
			{
				var result = engine.NewInfo<FieldConstraintInfo>();
				engine.CreateSourceDefInfo(fieldConstraintDef, result);
				result.IsAllowConstraint = fieldConstraintDef.Allow;
				var expression = fieldConstraintDef.GetExpression();
				if (fieldConstraintDef.Allow)
				{
					if (!fieldConstraintDef.CheckNulls)
					{
						// The field name is inserted as written in fieldConstraintDef.Field.Name,
						// and the original expression is not wrapped in parentheses here.
						expression = "IsNull(" + fieldConstraintDef.Field.Name + ") or " + expression;
					}
				}
				else
				{
					if (!fieldConstraintDef.CheckNulls)
					{
						expression = "Not(IsNull(" + fieldConstraintDef.Field.Name + ")) and Not(" + expression + ")";
					}
					else
					{
						expression = "Not(" + expression + ")";
					}
				}
				// Only the text is stored here; EvalInfo is left for Build to fill.
				result.SourceExpression = expression;
				result.Message = fieldConstraintDef.FieldValidationMessage;
				result.TargetField = fieldInfo;
				return result;
			}
		}

		/// <summary>
		/// Reads TargetField.Name, so TargetField must be set before this is read. The joined items
		/// are passed through EvalInfo.FormatExpressionForDebug.
		/// </summary>
		public string LogicDebugString
		{
			get
			{
				var contextName = "FieldConstraintInfo";
				var items = new List<LogicDebugItem>();
				items.Add(new LogicDebugItem("TargetField", this.TargetField.Name));
				items.Add(new LogicDebugItem("Message", this.Message));
				items.Add(new LogicDebugItem("IsAllowConstraint", this.IsAllowConstraint));
				items.Add(new LogicDebugItem("EvalInfo", this.EvalInfo));
				if (items.Count == 0)
				{
					return contextName + "()";
				}
				var logicString = "(" + string.Join(",", items.Select(item => item.ToString()).ToArray()) + ")";
				logicString = EvalInfo.FormatExpressionForDebug(logicString);
				return contextName + logicString;
			}
		}

		/// <summary>
		/// Compiles SourceExpression in the target field's parent container context, inside a task
		/// frame whose name includes the message.
		/// </summary>
		public void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			var context = EvalSchemaContext.New(TargetField.ParentContainer);
			using (var fieldConstraintTaskFrame = taskFrame.BeginFrame("Constraint " + this.Message))
			{
				try
				{
					// On success, EvalInfo replaces any earlier value.
					this.EvalInfo = engine.BuildEvalInfo(taskFrame, context, this.SourceExpression);
					return;
				}
				catch (BuildException be)
				{
					// The error is rewrapped with a field-constraint message naming the field's
					// full name and recorded under the frame's error owner. The task-stack
					// descriptions are reversed and joined with " -> ". The error is then
					// swallowed, so EvalInfo keeps its previous value and the build continues.
					be = new BuildException(AuthoringErrorMessages.Factory.FieldConstraintInvalid(this.TargetField.FullName, be.BaseErrorMessage));
					var buildError = engine.RecordAuthoringError(fieldConstraintTaskFrame.BuildErrorOwner, fieldConstraintTaskFrame.TaskName, be);
					var list = fieldConstraintTaskFrame.TaskStack.Select(item => item.Description).ToList();
					list.Reverse();
					buildError.SystemExceptionData = string.Join(" -> ", list);
					return;
				}
				catch (CriticalBuildException)
				{
					// Critical failures pass up unchanged; any other exception is wrapped in a
					// CriticalBuildException tied to this constraint's frame.
					throw;
				}
				catch (Exception e)
				{
					throw new CriticalBuildException(fieldConstraintTaskFrame, e);
				}
			}
		}

		protected virtual Guid GetBuildErrorOwnerDefGuid()
		{
			return this.SourceDefGuid;
		}
		Guid IBuildErrorOwner.GetBuildErrorOwnerDefGuid()
		{
			return this.GetBuildErrorOwnerDefGuid();
		}
		/// <summary>
		/// Joins the field's full name and the message; for example, "Customer.Age" and "Must be
		/// positive" give "Customer.Age.Must be positive".
		/// </summary>
		string IBuildErrorOwner.GetBuildErrorOwnerFullName()
		{
			return this.TargetField.FullName + "." + this.Message;
		}
		string IBuildErrorOwner.GetBuildErrorOwnerLocalName()
		{
			return this.Message;
		}


	}
}
