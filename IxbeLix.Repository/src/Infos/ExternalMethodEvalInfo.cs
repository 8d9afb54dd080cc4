/*
 * Represents a call to an external method, either on the result of another expression
 * (MethodContainerEval) or statically through the external class name. The argument and
 * value-refresh collections are created in Initialize, so they stay null until the provider is set
 * through SetInfoProvider. The syntax renders as container-or-class, method alias and
 * comma-separated arguments. Usage tracking records the method, the container, the arguments and
 * the value-refresh evals as consumed.
 */
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
    internal class ExternalMethodEvalInfo : EvalInfo, IExternalMethodEvalInfo
    {
        #region Members

        // Local members for interface impl
        IExternalMethodInfo IExternalMethodEvalInfo.ExternalMethodInfo
        {
            get { return this.ExternalMethodInfo; }
        }
        IEvalInfo IExternalMethodEvalInfo.MethodContainerEval
        {
            get
            {
                return this.MethodContainerEval;
            }
        }
        IExternalMethodEvalInfoArgumentsCollection IExternalMethodEvalInfo.Arguments
        {
            // The read-only view is cached by the collection and rebuilt after the collection
            // changes.
            get { return this.Arguments.ReadOnly; }
        }
        IExternalMethodEvalInfoValueRefreshEvalInfosCollection IExternalMethodEvalInfo.ValueRefreshEvalInfos
        {
            get { return this.ValueRefreshEvalInfos.ReadOnly; }
        }

        #endregion
		#region Initialize

		ExternalMethodEvalInfoArgumentsCollection _arguments;
		ExternalMethodEvalInfoValueRefreshEvalInfosCollection _valueRefreshEvalInfos;

		protected override void Initialize()
		{
			base.Initialize();
			// Built here rather than in a constructor because both collection constructors read
			// parentInfo.Provider, which is assigned just before Initialize runs.
			_arguments = new ExternalMethodEvalInfoArgumentsCollection(this);
			_valueRefreshEvalInfos = new ExternalMethodEvalInfoValueRefreshEvalInfosCollection(this);
		}
		
		#endregion
		
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);

            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ExternalMethodInfo);

            // For a static call MethodContainerEval is null, and it is passed to AddUsage
            // unchanged.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, MethodContainerEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Arguments.Cast<IInfo>());
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ValueRefreshEvalInfos.Cast<IInfo>());
        }

		public override string ExpressionSyntax
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				// An instance call uses the container's ToString, which is its ExpressionSyntax.
				// For example, container Input(x).Lastname and alias FORMAT with no arguments give
				// "Input(x).Lastname.FORMAT()".
				var methodAccessStr = this.MethodContainerEval != null ? $"{this.MethodContainerEval}.{this.ExternalMethodInfo.MethodAlias}" : $"{this.ExternalMethodInfo.ExternalClassInfo.Name}.{this.ExternalMethodInfo.MethodAlias}";
				sb.Append(methodAccessStr);
				sb.Append("(");
				var args = Arguments.ToList();
				for (int i = 0; i < args.Count; i++)
				{
					// Arguments are joined with a bare comma, without a space.
					if (i > 0)
						sb.Append(",");
					sb.Append(args[i].ExpressionSyntax);
				}

				sb.Append(")");

				return sb.ToString();
			}
		}

		public ExternalMethodInfo ExternalMethodInfo { get; set; }

		/// <summary>
		/// Could be Input(...).Lastname.FORMAT()
		/// Could be null if it's a static call to an external method.
		/// </summary>
		public EvalInfo MethodContainerEval { get; set; }

		/// <summary>
		/// The arguments list
		/// </summary>
		public ExternalMethodEvalInfoArgumentsCollection Arguments { get { return _arguments; } }
		/// <summary>
		/// The arguments collection sets this to true on any collection change.
		/// </summary>
		public bool Arguments_HasMembers { get; set; }

		public ExternalMethodEvalInfoValueRefreshEvalInfosCollection ValueRefreshEvalInfos { get { return _valueRefreshEvalInfos; } }
		public bool ValueRefreshEvalInfos_HasMembers { get; set; }

		public override string ToString()
		{
			return ExpressionSyntax;
		}
	}
}
