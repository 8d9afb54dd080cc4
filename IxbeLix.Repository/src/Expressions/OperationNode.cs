/*
 * Represents a chain of binary operations as a leading operand followed by fragments, each holding
 * one operator's source text and the operand after it. OperationGroupNode owns the fragment list
 * and the leading node. The constructors and ReplaceChild set the Parent of nodes they take in,
 * and ReplaceChild clears it on nodes it removes. Raw rendering replays the stored operator spans
 * and each operand's own text, keeping the original spacing, while cleaned rendering writes bare
 * symbols separated by single spaces and wraps complex operands in parentheses.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Common.Utilities;
using System.Text;
using System.ComponentModel;

namespace IxbeLix.Repository.Expressions
{
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class OperationFragmentNode : CompositeNode
	{
		/// <summary>
		/// Holds the operator text with its leading and trailing text. Raw rendering replays it as
		/// is, while Syntax and the cleaned comparisons use its cleaned value.
		/// </summary>
		private readonly CleanedSpan _opSource;
		private ExpressionNode _expressionNode;

		/// <summary>
		/// The operand is dereferenced to set its Parent, so it must not be null; the operator type
		/// returned by the lookup is not kept.
		/// </summary>
		internal OperationFragmentNode(CleanedSpan opSource, ExpressionNode expressionNode)
		{
			_opSource = opSource;

			string operatorSymbol = opSource.CleanedValue;
			OperatorType opType;
			Name = ExpressionParser.GetOperatorNameFromSymbol(operatorSymbol, out opType);
			Syntax = operatorSymbol;
			_expressionNode = expressionNode;
			_expressionNode.Parent = this;
		}

		[System.Reflection.Obfuscation]
		[System.Xml.Serialization.XmlAttribute]
		public string Syntax { get; }

		[System.Reflection.Obfuscation]
		public string Name { get; }

		[System.Reflection.Obfuscation]
		public ExpressionNode ExpressionNode
		{
			get { return _expressionNode; }
		}

		[System.Reflection.Obfuscation]
		public override string BuildNodeExpression()
		{
			return BuildNodeExpression(System.Globalization.CultureInfo.CurrentCulture);
		}

		[System.Reflection.Obfuscation]
		public override string BuildNodeExpression(System.Globalization.CultureInfo cultureInfo)
		{
			StringBuilder builder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
			CultureState cultureState = new CultureState(cultureInfo);
			BuildNodeExpression(ref builder, ref cultureState);
			return builder.ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState)
		{
			// Writes the operator span first, then the operand's raw text, so the fragment
			// reproduces the original spacing around the operator.
			_opSource.AppendValue(builder);
			_expressionNode.BuildNodeExpression(ref builder, ref cultureState);
		}

		internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
		{
			// With syntax * and a group operand whose cleaned form is b + c, this writes * (b +
			// c); a simple operand gets no parentheses.
			builder.Append(Syntax);
			builder.Append(' ');

			if (_expressionNode.IsComplex)
			{
				builder.Append('(');
				_expressionNode.BuildCleanedNodeExpression(builder, cultureState);
				builder.Append(')');
			}
			else
				_expressionNode.BuildCleanedNodeExpression(builder, cultureState);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string SimpleMatchKey
		{
			get { return Syntax; }
		}

		[System.Reflection.Obfuscation]
		public override ExpressionNodeType NodeType
		{
			get { return ExpressionNodeType.OperationFragment; }
		}

		[System.Reflection.Obfuscation]
		public override int CompareTo(object obj)
		{
			if (obj == null) return 1;
			if (!(obj is OperationFragmentNode)) return string.CompareOrdinal(GetType().Name, obj.GetType().Name);

			OperationFragmentNode objNode = (OperationFragmentNode) obj;
			int res;
			// Orders by operator symbol first, ordinally; only equal symbols go on to compare
			// operands.
			res = string.CompareOrdinal(Syntax, objNode.Syntax);
			if (res != 0) return res;

			res = ExpressionNode.Compare(ExpressionNode, objNode.ExpressionNode);
			return res;
		}

		internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
		{
			//ignore
		}

		internal override int GetCleanedHashCode()
		{
			return HashCodeUtility.CombinePersistableHashCode(_opSource.GetCleanedHashCode_Ordinal(), _expressionNode.GetCleanedHashCode());
		}

		internal override bool CleanedEquals(ExpressionNode other)
		{
			return other is OperationFragmentNode node
			       && _opSource.CleanedEquals(node._opSource, StringComparison.Ordinal)
			       && _expressionNode.CleanedEquals(node._expressionNode);
		}

		[System.Reflection.Obfuscation]
		public override int GetHashCode()
		{
			// XOR of the syntax and operand hashes, so equal fragments share both parts and
			// therefore the hash.
			return Syntax.GetHashCode() ^ ExpressionNode.GetHashCode();
		}

		[System.Reflection.Obfuscation]
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (!(obj is OperationFragmentNode)) return false;
			return (CheckNonNullEquality(this, (OperationFragmentNode) obj));
		}

		[System.Reflection.Obfuscation]
		public static bool operator ==(OperationFragmentNode node1, OperationFragmentNode node2)
		{
			if ((object) node2 == null) return ((object) node1 == null);
			if ((object) node1 == null) return false;
			return CheckNonNullEquality(node1, node2);
		}

		[System.Reflection.Obfuscation]
		public static bool operator !=(OperationFragmentNode node1, OperationFragmentNode node2)
		{
			return !(node1 == node2);
		}

		static bool CheckNonNullEquality(OperationFragmentNode node1, OperationFragmentNode node2)
		{
			if (node1.Syntax != node2.Syntax) return false;
			// This == is resolved for the static type ExpressionNode, not for the operands'
			// concrete classes, because C# binds operators at compile time.
			return (node1.ExpressionNode == node2.ExpressionNode);
		}

		internal override bool ReplaceChild(ExpressionNode child, ExpressionNode replacement)
		{
			// Returns false and changes nothing when child is not the current operand. Otherwise
			// the old operand is detached and the replacement, which may be null, becomes the
			// operand with this node as its Parent.
			if (_expressionNode != child) return false;
			if (_expressionNode != null) _expressionNode.Parent = null;
			_expressionNode = replacement;
			if (_expressionNode != null) _expressionNode.Parent = this;
			return true;
		}
	}

	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class OperationGroupNode :
		CompositeNode
	{
		/// <summary>
		/// Set at construction; it feeds SimpleMatchKey, ordering and equality.
		/// </summary>
		private readonly string _operationType;
		/// <summary>
		/// Null when the group is built with the single-argument constructor, but the build and
		/// cleaned-hash methods dereference it, so it must be set before they run.
		/// </summary>
		private ExpressionNode _leadingNode;
		readonly List<OperationFragmentNode> _fragments;

		internal OperationGroupNode(string operationType)
		{
			_operationType = operationType;
			_fragments = new List<OperationFragmentNode>();
		}

		internal OperationGroupNode(string operationType, ExpressionNode leadingNode)
			: this(operationType)
		{
			_leadingNode = leadingNode;
			_leadingNode.Parent = this;
		}

		[System.Reflection.Obfuscation]
		public string OperationType
		{
			get { return _operationType; }
		}

		[System.Reflection.Obfuscation]
		public ExpressionNode LeadingNode
		{
			get { return _leadingNode; }
		}

		[System.Reflection.Obfuscation]
		public OperationFragmentNode[] Fragments
		{
			// Returns a new array on each call, so callers cannot change the list through it; only
			// AddFragment adds fragments.
			get { return _fragments.ToArray(); }
		}

		internal void AddFragment(OperationFragmentNode value)
		{
			_fragments.Add(value);
		}

		[System.Reflection.Obfuscation]
		public override string BuildNodeExpression()
		{
			return BuildNodeExpression(System.Globalization.CultureInfo.CurrentCulture);
		}

		[System.Reflection.Obfuscation]
		public override string BuildNodeExpression(System.Globalization.CultureInfo cultureInfo)
		{
			StringBuilder builder = new StringBuilder(ExpressionNode.AverageExpressionStringCapacity);
			CultureState cultureState = new CultureState(cultureInfo);
			BuildNodeExpression(ref builder, ref cultureState);
			return builder.ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BuildNodeExpression(ref StringBuilder builder, ref CultureState cultureState)
		{
			LeadingNode.BuildNodeExpression(ref builder, ref cultureState);
			for (int i = 0; i < _fragments.Count; i++)
				_fragments[i].BuildNodeExpression(ref builder, ref cultureState);
		}

		internal override void BuildCleanedNodeExpression(StringBuilder builder, CultureState cultureState)
		{
			LeadingNode.BuildCleanedNodeExpression(builder, cultureState);
			for (int i = 0; i < _fragments.Count; i++)
			{
				// Each fragment gets one space before it: with leading a and non-complex fragments
				// + b and - c, the output is a + b - c.
				builder.Append(' ');

				if (_fragments[i].IsComplex)
				{
					builder.Append('(');
					_fragments[i].BuildCleanedNodeExpression(builder, cultureState);
					builder.Append(')');
				}
				else
					_fragments[i].BuildCleanedNodeExpression(builder, cultureState);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string SimpleMatchKey
		{
			// For an operation type T the key is OperatorGroup:T, so groups of the same type share
			// a key whatever their operands.
			get { return "OperatorGroup" + ":" + OperationType; }
		}

		[System.Reflection.Obfuscation]
		public override ExpressionNodeType NodeType
		{
			get { return ExpressionNodeType.OperationGroup; }
		}

		[System.Reflection.Obfuscation]
		public override int CompareTo(object obj)
		{
			if (obj == null) return 1;
			if (!(obj is OperationGroupNode)) return string.CompareOrdinal(GetType().Name, obj.GetType().Name);

			OperationGroupNode objNode = (OperationGroupNode) obj;
			int res;
			res = string.CompareOrdinal(OperationType, objNode.OperationType);
			if (res != 0) return res;

			res = ExpressionNode.Compare(LeadingNode, objNode.LeadingNode);
			if (res != 0) return res;

			OperationFragmentNode[] fragments = Fragments;
			OperationFragmentNode[] other = objNode.Fragments;
			// Counts are checked before any fragment is compared, so a group with 3 fragments
			// sorts after one with 2 even when its first fragments are smaller.
			if (fragments.Length == other.Length)
			{
				if (fragments.Length == 0) return 0;
				for (int i = 0; i < fragments.Length; i++)
				{
					res = ExpressionNode.Compare(fragments[i], other[i]);
					if (res != 0) return res;
				}
				return 0;
			}
			return fragments.Length > other.Length ? 1 : -1;
		}

		[System.Reflection.Obfuscation]
		public override int GetHashCode()
		{
			// The leading node is part of the hash, matching CheckNonNullEquality, which also
			// compares it.
			int hash = _operationType.GetHashCode();
			// XOR ignores order, so groups whose fragments differ only in order share a hash, and
			// two identical fragments cancel each other out.
			if (_leadingNode != null) hash ^= _leadingNode.GetHashCode();
			for (int i = 0; i < _fragments.Count; i++)
				hash ^= _fragments[i].GetHashCode();
			return hash;
		}

		[System.Reflection.Obfuscation]
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (!(obj is OperationGroupNode)) return false;
			return (CheckNonNullEquality(this, (OperationGroupNode) obj));
		}

		[System.Reflection.Obfuscation]
		public static bool operator ==(OperationGroupNode node1, OperationGroupNode node2)
		{
			if ((object) node2 == null) return ((object) node1 == null);
			if ((object) node1 == null) return false;
			return CheckNonNullEquality(node1, node2);
		}

		[System.Reflection.Obfuscation]
		public static bool operator !=(OperationGroupNode node1, OperationGroupNode node2)
		{
			return !(node1 == node2);
		}

		/// <summary>
		/// Equality looks at the operation type, the leading node and the fragments.
		/// </summary>
		static bool CheckNonNullEquality(OperationGroupNode node1, OperationGroupNode node2)
		{
			if (node1.OperationType != node2.OperationType) return false;
			// object.Equals handles a null leading node on either side before calling Equals.
			if (!object.Equals(node1.LeadingNode, node2.LeadingNode)) return false;

			OperationFragmentNode[] fragments1 = node1.Fragments;
			OperationFragmentNode[] fragments2 = node2.Fragments;

			if (fragments1.Length != fragments2.Length) return false;

			for (int i = 0; i < fragments1.Length; i++)
				if (fragments1[i] != fragments2[i]) return false;

			return true;
		}

		[System.Reflection.Obfuscation]
		public override bool IsComplex
		{
			// A group is always complex, so when it is a fragment's operand the cleaned rendering
			// wraps it in parentheses.
			get { return true; }
		}

		internal override void ReplaceLeadingTrailingText(CleanedSpan leadingText, CleanedSpan trailingText)
		{
			//ignore
		}

		internal override int GetCleanedHashCode()
		{
			// Starts from the leading node's cleaned hash and folds in each fragment in list
			// order; the operation type is not part of it.
			int value = _leadingNode.GetCleanedHashCode();

			for (int i = 0; i < _fragments.Count; i++)
				value = HashCodeUtility.CombinePersistableHashCode(value, _fragments[i].GetCleanedHashCode());

			return value;
		}

		internal override bool CleanedEquals(ExpressionNode other)
		{
			// Needs cleaned-equal leading nodes and equal fragment counts before fragments are
			// paired by index; as with the cleaned hash, the operation type is not compared.
			if (!(other is OperationGroupNode node) || !_leadingNode.CleanedEquals(node._leadingNode) || _fragments.Count != node._fragments.Count)
				return false;

			for (int i = 0; i < _fragments.Count; i++)
				if (!_fragments[i].CleanedEquals(node._fragments[i]))
					return false;

			return true;
		}

		internal override bool ReplaceChild(ExpressionNode child, ExpressionNode replacement)
		{
			// The leading node is checked first; a match returns before any fragment is searched.
			if (_leadingNode == child)
			{
				if (_leadingNode != null) _leadingNode.Parent = null;
				_leadingNode = replacement;
				if (_leadingNode != null) _leadingNode.Parent = this;
				return true;
			}

			// Fragments are swapped only fragment for fragment, because the list holds
			// OperationFragmentNode and the replacement is cast to it. When child is a fragment,
			// replacement's NodeType is read, so it must not be null.
			if (child.NodeType == ExpressionNodeType.OperationFragment &&
				replacement.NodeType == ExpressionNodeType.OperationFragment)
			{
				for (int i = 0; i < _fragments.Count; i++)
				{
					if (_fragments[i] == child)
					{
						// The old fragment loses its Parent and the new one takes the same slot
						// with this group as Parent, so fragment order is kept.
						_fragments[i].Parent = null;
						_fragments[i] = (OperationFragmentNode)replacement;
						_fragments[i].Parent = this;
						return true;
					}
				}
			}

			return false;
		}
	}
}
