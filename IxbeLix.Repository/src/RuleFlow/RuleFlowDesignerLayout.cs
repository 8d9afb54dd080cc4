using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Repository.Designer;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// Layout of a rule flow diagram. Besides holding the saved shapes and connections, it can lay
	/// out a flow from top to bottom in one pass: StartLayout, then one call per element in flow
	/// order, then EndLayout. The true branch of a condition goes down and to the left, the false
	/// branch down and to the right, and each shape is connected to the shapes whose outgoing port
	/// is still open.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleFlowDesignerLayout : DesignerLayout
	{
		/// <summary>Distance of the start shape from the left edge.</summary>
		public const double LeftMargin = 40d;
		/// <summary>Distance of the start shape from the top edge.</summary>
		public const double TopMargin = 40d;
		/// <summary>Vertical distance between consecutive shapes.</summary>
		public const double VerticalSpacing = 100d;
		/// <summary>Horizontal distance of a branch from its condition.</summary>
		public const double BranchSpacing = 160d;

		/// <summary>Port of a condition that leads into its true branch (and of every other shape's exit).</summary>
		public const int TruePort = 0;
		/// <summary>Port of a condition that leads into its false branch.</summary>
		public const int FalsePort = 1;

		private double _zoomLevel = ZoomFactor.None;

		[NonSerialized]
		private List<OpenPort> _openPorts;
		[NonSerialized]
		private Stack<ConditionFrame> _conditions;

		public RuleFlowDesignerLayout()
		{
		}

		/// <summary>
		/// Gets or sets the zoom factor the diagram was last shown with.
		/// </summary>
		public double ZoomLevel
		{
			get { return _zoomLevel; }
			set { _zoomLevel = value; }
		}

		#region Layout

		/// <summary>
		/// Left position for the start shape of a flow made from the rule set: far enough right
		/// that the true branches, which step left, stay at or right of the margin.
		/// </summary>
		public static double CalculateStartLeft(RuleSetDef ruleSetDef)
		{
			if (ruleSetDef == null)
				throw new ArgumentNullException(nameof(ruleSetDef));
			return LeftMargin + MaxLeftSteps(ruleSetDef.Rules) * BranchSpacing;
		}

		/// <summary>
		/// Top position for the start shape of a flow made from the rule set; the flow grows
		/// downward from the top margin.
		/// </summary>
		public static double CalculateStartTop(RuleSetDef ruleSetDef)
		{
			if (ruleSetDef == null)
				throw new ArgumentNullException(nameof(ruleSetDef));
			return TopMargin;
		}

		/// <summary>
		/// The largest number of steps to the left that any path through the elements takes (a
		/// true branch is one step left, a false branch one step right).
		/// </summary>
		private static int MaxLeftSteps(IEnumerable<RuleElementDef> elements)
		{
			int max = 0;
			if (elements == null)
				return max;
			foreach (RuleElementDef element in elements)
			{
				IRuleFlowCondition condition = element as IRuleFlowCondition;
				if (condition == null)
					continue;
				max = Math.Max(max, 1 + MaxLeftSteps(condition.TrueRules));
				if (condition.FalseRules != null)
					max = Math.Max(max, MaxLeftSteps(condition.FalseRules) - 1);
			}
			return max;
		}

		public override void StartLayout()
		{
			StartLayout(LeftMargin, TopMargin);
		}

		/// <summary>
		/// Clears the layout and places the start shape at the given position.
		/// </summary>
		public void StartLayout(double left, double top)
		{
			base.StartLayout();
			_openPorts = new List<OpenPort>();
			_conditions = new Stack<ConditionFrame>();
			_layoutCursor.X = left;
			_layoutCursor.Y = top;

			_openPorts.Add(new OpenPort(PlaceShape(RuleFlowShapeType.Start, RuleFlowDef.StartShapeID).ID, TruePort));
		}

		/// <summary>
		/// Places the shape of an action (rule set, rule flow, workflow, member rule set or halt)
		/// below the open ports and connects it to them. A halt ends its path.
		/// </summary>
		public void LayoutAction(RuleFlowShapeType shapeType, Guid contentKey)
		{
			RuleFlowDesignerItemLayout item = PlaceShape(shapeType, contentKey);
			if (shapeType == RuleFlowShapeType.Halt)
				_openPorts.Clear();
			else
				_openPorts.Add(new OpenPort(item.ID, TruePort));
		}

		/// <summary>
		/// Places the shape of a condition and starts laying out its true branch.
		/// </summary>
		public void LayoutConditionBranchTrue(Guid conditionKey)
		{
			double conditionX = _layoutCursor.X;
			RuleFlowDesignerItemLayout item = PlaceShape(RuleFlowShapeType.Condition, conditionKey);

			_conditions.Push(new ConditionFrame(item.ID, conditionX, _layoutCursor.Y));
			_openPorts.Add(new OpenPort(item.ID, TruePort));
			_layoutCursor.X = conditionX - BranchSpacing;
		}

		/// <summary>
		/// Ends the true branch of the current condition and starts its false branch.
		/// </summary>
		public void LayoutConditionBranchFalse()
		{
			ConditionFrame frame = CurrentCondition();
			frame.TrueBranchPorts = new List<OpenPort>(_openPorts);
			frame.TrueBranchBottom = _layoutCursor.Y;
			frame.HasFalseBranch = true;

			_openPorts.Clear();
			_openPorts.Add(new OpenPort(frame.ConditionItemID, FalsePort));
			_layoutCursor.X = frame.Left + BranchSpacing;
			_layoutCursor.Y = frame.BranchTop;
		}

		/// <summary>
		/// Ends the current condition: the open ports of both branches (or of the true branch and
		/// the condition's false port, when there is no false branch) stay open for the next shape,
		/// which goes below the longer branch.
		/// </summary>
		public void EndLayoutCondition()
		{
			ConditionFrame frame = CurrentCondition();
			_conditions.Pop();

			if (frame.HasFalseBranch)
			{
				List<OpenPort> falseBranchPorts = new List<OpenPort>(_openPorts);
				_openPorts.Clear();
				_openPorts.AddRange(frame.TrueBranchPorts);
				_openPorts.AddRange(falseBranchPorts);
				_layoutCursor.Y = Math.Max(frame.TrueBranchBottom, _layoutCursor.Y);
			}
			else
			{
				_openPorts.Add(new OpenPort(frame.ConditionItemID, FalsePort));
			}
			_layoutCursor.X = frame.Left;
		}

		/// <summary>
		/// Places a convergence shape that joins the branches of a condition.
		/// </summary>
		public void LayoutConvergence(Guid contentKey, Guid conditionKey)
		{
			RuleFlowDesignerItemLayout item = PlaceShape(RuleFlowShapeType.Convergence, contentKey);
			item.ConvergenceKey = conditionKey;
			_openPorts.Add(new OpenPort(item.ID, TruePort));
		}

		/// <summary>
		/// Places the end shape, connected to every open port, and finishes the layout pass.
		/// </summary>
		public override void EndLayout()
		{
			if (_conditions == null)
				throw new InvalidOperationException("EndLayout was called without StartLayout.");
			if (_conditions.Count > 0)
				throw new InvalidOperationException(_conditions.Count + " condition(s) were not ended before EndLayout.");

			PlaceShape(RuleFlowShapeType.End, RuleFlowDef.EndShapeID);
			_openPorts = null;
			_conditions = null;
			base.EndLayout();
		}

		/// <summary>
		/// Adds a shape at the cursor, connects the open ports to it (which closes them) and moves
		/// the cursor down.
		/// </summary>
		private RuleFlowDesignerItemLayout PlaceShape(RuleFlowShapeType shapeType, Guid contentKey)
		{
			if (_openPorts == null)
				throw new InvalidOperationException("StartLayout must be called before shapes are laid out.");

			RuleFlowDesignerItemLayout item = new RuleFlowDesignerItemLayout(shapeType, contentKey);
			item.Left = _layoutCursor.X;
			item.Top = _layoutCursor.Y;
			item.ZIndex = _layoutCursor.Z++;
			Add(item);

			foreach (OpenPort port in _openPorts)
			{
				ConnectionLayout connection = CreateConnectionLayout();
				connection.SourceID = port.ItemID;
				connection.SourcePort = port.Port;
				connection.SinkID = item.ID;
				connection.SinkPort = 0;
				connection.ConnectionType = ConnectionType.Implicit;
				connection.ZIndex = _layoutCursor.Z++;
				Add(connection);
			}
			_openPorts.Clear();

			_layoutCursor.Y += VerticalSpacing;
			return item;
		}

		private ConditionFrame CurrentCondition()
		{
			if (_conditions == null || _conditions.Count == 0)
				throw new InvalidOperationException("No condition is being laid out.");
			return _conditions.Peek();
		}

		private struct OpenPort
		{
			public readonly Guid ItemID;
			public readonly int Port;

			public OpenPort(Guid itemID, int port)
			{
				ItemID = itemID;
				Port = port;
			}
		}

		private class ConditionFrame
		{
			public readonly Guid ConditionItemID;
			public readonly double Left;
			public readonly double BranchTop;
			public bool HasFalseBranch;
			public List<OpenPort> TrueBranchPorts;
			public double TrueBranchBottom;

			public ConditionFrame(Guid conditionItemID, double left, double branchTop)
			{
				ConditionItemID = conditionItemID;
				Left = left;
				BranchTop = branchTop;
			}
		}

		#endregion Layout

		/// <summary>
		/// Checks every shape (see <see cref="RuleFlowDesignerItemLayout.Validate"/>) and that every
		/// connection joins two shapes of the layout; returns true when nothing was found.
		/// </summary>
		public bool Validate(out string[] messages)
		{
			List<string> messageList = new List<string>();
			HashSet<Guid> itemIDs = new HashSet<Guid>();

			foreach (DesignerItemLayout item in ItemLayouts)
			{
				RuleFlowDesignerItemLayout flowItem = item as RuleFlowDesignerItemLayout;
				if (flowItem == null)
				{
					messageList.Add("Unexpected item layout type '" + (item == null ? "null" : item.GetType().Name) + "' in a " + GetType().Name);
					continue;
				}
				itemIDs.Add(flowItem.ID);

				string[] itemMessages;
				if (!flowItem.Validate(out itemMessages))
					messageList.AddRange(itemMessages);
			}

			foreach (ConnectionLayout connection in ConnectionLayouts)
			{
				if (!itemIDs.Contains(connection.SourceID) || !itemIDs.Contains(connection.SinkID))
					messageList.Add("Connection " + connection.ID + " does not join two shapes of the layout.");
			}

			messages = messageList.ToArray();
			return messages.Length == 0;
		}
	}
}
