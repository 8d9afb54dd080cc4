using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// A decision (row) of a decision table: the condition value it takes in each condition column
	/// and the action value it takes in each action column.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DecisionDef : RuleRepositoryDefBase
	{
		private Guid _decisionID;
		private ConditionNodeDefCollection _conditionNodes;
		private ActionNodeDefCollection _actionNodes;

		[NonSerialized]
		private DecisionDefCollection _decisionCollection;

		public DecisionDef()
		{
			ConditionNodes = new ConditionNodeDefCollection();
			ActionNodes = new ActionNodeDefCollection();
		}

		public Guid DecisionID
		{
			get
			{
				if (_decisionID == Guid.Empty)
					_decisionID = Guid.NewGuid();
				return _decisionID;
			}
			set { _decisionID = value; }
		}

		public ConditionNodeDefCollection ConditionNodes
		{
			get { return _conditionNodes; }
			set
			{
				_conditionNodes = value;
				if (_conditionNodes != null)
					_conditionNodes.Decision = this;
			}
		}

		public ActionNodeDefCollection ActionNodes
		{
			get { return _actionNodes; }
			set
			{
				_actionNodes = value;
				if (_actionNodes != null)
					_actionNodes.Decision = this;
			}
		}

		/// <summary>
		/// Gets the collection of decisions this decision belongs to.
		/// </summary>
		[XmlIgnore]
		public DecisionDefCollection DecisionCollection
		{
			get { return _decisionCollection; }
		}

		internal void SetParent(DecisionDefCollection decisionCollection)
		{
			_decisionCollection = decisionCollection;
		}

		/// <summary>
		/// Tells whether the other decision takes the same condition values in the same columns.
		/// </summary>
		public bool IsDuplicate(DecisionDef other)
		{
			if (other == null || other.ConditionNodes.Count != ConditionNodes.Count)
				return false;

			foreach (ConditionNodeDef node in ConditionNodes)
			{
				ConditionNodeDef otherNode = other.ConditionNodes.GetByDimensionId(node.SourceDimensionID);
				if (otherNode == null || otherNode.SourceValueID != node.SourceValueID)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the rule the decision stands for: a rule whose condition joins the conditions of
		/// the decision's condition values with "and" ("true" when there are none), and whose sub
		/// rules are its actions. Cells are read as the decision table loader reads them: a condition
		/// cell is a value of its column's field type, an action cell a value or an expression token.
		/// </summary>
		public RuleElementDef CreateRepositoryRule()
		{
			DecisionTableDef table = _decisionCollection?.DecisionTable;
			if (table == null)
				throw new InvalidOperationException("The decision is not part of a decision table.");

			string listSeparator = CultureUtility.GetListSeparator();
			var conditions = new List<string>();
			foreach (ConditionDimensionDef column in table.Conditions)
			{
				ConditionNodeDef node = ConditionNodes.GetByDimensionId(column.DimensionID);
				if (node == null)
					continue;

				int index = column.ConditionValues.IndexOf(node.SourceValueID);
				if (index < 0)
					continue;

				bool targetIsString = table.ThisEntity?.Fields[column.TargetExpression]?.DataType == DataType.String;
				string condition = BuildCondition(column.TargetExpression, targetIsString, column.ConditionValues[index], listSeparator);
				if (!string.IsNullOrEmpty(condition))
					conditions.Add("(" + condition + ")");
			}

			var rule = new SimpleRuleDef(conditions.Count == 0 ? "true" : string.Join(" and ", conditions));

			foreach (ActionDimensionDef column in table.Actions)
			{
				ActionNodeDef node = ActionNodes.GetByDimensionId(column.DimensionID);
				if (node == null)
					continue;

				int index = column.ActionValues.IndexOf(node.SourceValueID);
				if (index < 0)
					continue;

				RuleElementDef action = BuildAction(column, column.ActionValues[index]);
				if (action != null)
					rule.SubRules.Add(action);
			}

			return rule;
		}

		private static string BuildCondition(string target, bool targetIsString, ConditionValueDef value, string listSeparator)
		{
			string operand = DecisionTableDef.GetExpressionStringFromInvariantCulture(value.Tokens[Literals.Value]);
			Func<string, string> literal = text => DecisionTableConditionInfo.ParseLiteralExpressionForTypedComparison(targetIsString, text).BuildNodeExpression();
			switch (value.ConditionType)
			{
				case ConditionTypes.EqualTo:
					return target + " = " + literal(operand);
				case ConditionTypes.NotEqualTo:
					return target + " <> " + literal(operand);
				case ConditionTypes.GreaterThan:
					return target + " > " + literal(operand);
				case ConditionTypes.EqualToOrGreaterThan:
					return target + " >= " + literal(operand);
				case ConditionTypes.LessThan:
					return target + " < " + literal(operand);
				case ConditionTypes.EqualToOrLessThan:
					return target + " <= " + literal(operand);
				case ConditionTypes.Between:
					return "IsBetween(" + target + listSeparator
						+ literal(DecisionTableDef.GetExpressionStringFromInvariantCulture(value.Tokens[Literals.Value1])) + listSeparator
						+ literal(DecisionTableDef.GetExpressionStringFromInvariantCulture(value.Tokens[Literals.Value2])) + ")";
				case ConditionTypes.Among:
					return "IsMatch(" + target + listSeparator + string.Join(listSeparator, operand.Split(listSeparator[0]).Select(literal)) + ")";
				case ConditionTypes.Expression:
					return operand;
				default:
					return null;
			}
		}

		private static RuleElementDef BuildAction(ActionDimensionDef column, ActionValueDef value)
		{
			if (value.RuleElement != null)
				return (RuleElementDef)value.RuleElement.Copy();

			string text = DecisionTableDef.GetExpressionStringFromInvariantCulture(value.Tokens[Literals.Value]);
			switch (value.ActionType)
			{
				case ActionTypes.SetValue:
					return new SetValueActionDef(column.FieldName, null) { Value = DecisionTableActionInfo.Loader.CreateSetValueSourceValueCalcDef(text) };
				case ActionTypes.Notification:
					var notification = new FireNotificationActionDef(column.FieldName);
					notification.NotificationMessage.FormulaParseFormat = FormulaParseFormat.Token;
					notification.NotificationMessageText = text;
					return notification;
				default:
					return null;
			}
		}
	}
}
