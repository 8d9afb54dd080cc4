/*
 * Models the evaluation details attached to trace events as a tree of source/result pairs. It
 * renders that tree as readable expression text and as a compact tagged binary form. Each node is
 * a literal, an argument, a collection member argument, a member set or a shared empty node, and
 * its children live in a lazily created list on the base class. Serialize writes a node's type and
 * its children first, then the subclass fields, and DeserializeEvalDetail reads them back in that
 * same order, recursing into each child. The file also holds a helper that builds argument path
 * keys, a holder grouping a trace event with its child frames and events, and the settings for
 * writing trace events as XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IxbeLix.Repository.Utilities.ProtocolBuffers;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Runtime.Tracing.Events
{
	/// <summary>
	/// Abstract node whose subclasses supply DetailType, FrameId and the two expression strings,
	/// overriding the virtual defaults (empty strings, -1 indexes, node type None) only where they
	/// carry that data.
	/// </summary>
	public abstract class TraceEventEvaluationDetail
	{
		/// <summary>
		/// Field numbers of the tagged binary layout. TagValue does double duty: it is the frame id
		/// field and also the offset added to the type value, so a written type of 10 or more marks
		/// the current layout and anything lower marks the older one.
		/// </summary>
		internal const uint TagDetailType = 1;
		internal const uint TagChildPairCount = 2;
		internal const uint TagChildPairs = 3;
		internal const uint TagSource = 4;
		internal const uint TagResult = 5;
		internal const uint TagNodeType = 6;
		internal const uint TagSourceKey = 7;
		internal const uint TagArgIndex = 8;
		internal const uint TagMemberIndex = 9;
		internal const uint TagValue = 10;

		/// <summary>
		/// Its numeric values 0 to 4 are what DeserializeEvalDetail switches on after the TagValue
		/// offset is removed.
		/// </summary>
		internal enum EvalDetailType : byte
		{
			EvalDetailEmpty,
			EvalDetailLiteral,
			EvalDetailArg,
			EvalDetailMemberArg,
			EvalDetailMemberArgSet
		}

		/// <summary>
		/// Shared singleton: AddEmpty and the deserializer hand out this same instance rather than
		/// new objects, so a child pair added to it is seen through every reference.
		/// </summary>
		internal static TraceEventEvaluationDetail Empty = EvalDetailEmpty.Instance;

		/// <summary>
		/// Created on first access, so nodes that never get children allocate no list; Serialize
		/// checks IsValueCreated to write a zero count without forcing creation.
		/// </summary>
		protected readonly Lazy<List<TraceEventEvaluationDetail>> _childPairs;

		internal abstract EvalDetailType DetailType { get; }

		public abstract long FrameId { get; }

		public abstract string SourceExpression { get; }

		public abstract string ResultExpression { get; }

		public virtual string SourceKey { get { return string.Empty; } }

		public virtual string Source { get { return string.Empty; } }

		public virtual string Result { get { return string.Empty; } }

		public virtual int ArgumentIndex { get { return -1; } }

		public virtual int MemberIndex { get { return -1; } }

		public virtual EvaluationDetailNodeType NodeType { get { return EvaluationDetailNodeType.None; } }

		public IEnumerable<TraceEventEvaluationDetail> ChildPairs { get { return _childPairs.Value; } }

		/// <summary>
		/// Reading this forces the list to be created even when it stays empty.
		/// </summary>
		public bool HasChildPairs { get { return _childPairs.Value.Count > 0; } }

		protected TraceEventEvaluationDetail()
		{
			this._childPairs = new Lazy<List<TraceEventEvaluationDetail>>(() => { return new List<TraceEventEvaluationDetail>(); });
		}

		internal void Add(TraceEventEvaluationDetail pair)
		{
			this._childPairs.Value.Add(pair);
		}

		/// <summary>
		/// Appends in enumeration order, which is the order ChildPairs and the expression
		/// formatting will later see.
		/// </summary>
		internal void AddRange(IEnumerable<TraceEventEvaluationDetail> pairs)
		{
			foreach (TraceEventEvaluationDetail item in pairs)
			{
				this.Add(item);
			}
		}

		internal void AddLiteral(string source, string result)
		{
			this._childPairs.Value.Add(new EvalDetailLiteral(source, result));
		}

		internal void AddArgument(string source, string result, int frameId, string sourceKey, int argumentIndex, EvaluationDetailNodeType nodeType)
		{
			this._childPairs.Value.Add(new EvalDetailArg(source, result, frameId, sourceKey, argumentIndex, nodeType));
		}

		internal void AddCollectionMember(string source, string result, int frameId, string sourceKey, int argumentIndex, EvaluationDetailNodeType nodeType, int memberIndex)
		{
			this._childPairs.Value.Add(new EvalDetailMemberArg(source, result, frameId, sourceKey, argumentIndex, nodeType, memberIndex));
		}

		internal void AddEmpty()
		{
			this._childPairs.Value.Add(Empty);
		}

		/// <summary>
		/// Removes the first entry equal to pair by the element's Equals; nothing changes if it is
		/// absent.
		/// </summary>
		internal void Remove(TraceEventEvaluationDetail pair)
		{
			this._childPairs.Value.Remove(pair);
		}

		/// <summary>
		/// Only EvalDetailArg and its subclasses store an argument index that can change; other
		/// nodes ignore the call.
		/// </summary>
		internal virtual void UpdateArgumentIndex(int newIndex)
		{
			// noop
		}

		internal void SerializeEvalDetail(Stream stream)
		{
			this.Serialize(stream);
		}

		/// <summary>
		/// Reads one node: Deserialize consumes the type, count and every child first, then the
		/// switch reads the subclass fields that follow them, matching the write order of
		/// Serialize.
		/// </summary>
		internal static TraceEventEvaluationDetail DeserializeEvalDetail(Stream stream)
		{
			uint tag;
			int version;
			List<TraceEventEvaluationDetail> childPairs = Deserialize(stream, out tag, out version);
			
			// Type values past EvalDetailMemberArgSet yield the shared empty node.
			if (tag < (uint)EvalDetailType.EvalDetailEmpty || tag > (uint)EvalDetailType.EvalDetailMemberArgSet)
			{
				return Empty;
			}

			TraceEventEvaluationDetail eventDetail;

			switch ((EvalDetailType)tag)
			{
				case EvalDetailType.EvalDetailArg:
					{
						string source;
						string result;
						EvalDetailLiteral.Deserialize(stream, out source, out result);
						int sourceKey;
						int argIndex;
						int frameId;
						EvaluationDetailNodeType nodeType;
						// Version 1 records carry no frame id, so 0 is used; version 2 reads it
						// after the argument index.
						if (version == 1)
						{
							EvalDetailArg.Deserialize_v1(stream, out nodeType, out sourceKey, out argIndex);
							frameId = 0;
						}
						else
						{
							EvalDetailArg.Deserialize_v2(stream, out nodeType, out sourceKey, out argIndex, out frameId);
						}
						eventDetail = new EvalDetailArg(source, result, frameId, sourceKey, argIndex, nodeType);
					}
					break;
				case EvalDetailType.EvalDetailEmpty:
					return Empty;
				// A literal is returned directly, so child pairs read for it are not attached.
				case EvalDetailType.EvalDetailLiteral:
					{
						string source;
						string result;
						EvalDetailLiteral.Deserialize(stream, out source, out result);
						return new EvalDetailLiteral(source, result);
					}
				case EvalDetailType.EvalDetailMemberArg:
					{
						string source;
						string result;
						EvalDetailLiteral.Deserialize(stream, out source, out result);
						int sourceKey;
						int argIndex;
						int memberIndex;
						int frameId;
						EvaluationDetailNodeType nodeType;
						if (version == 1)
						{
							EvalDetailArg.Deserialize_v1(stream, out nodeType, out sourceKey, out argIndex);
							frameId = 0;
						}
						else
						{
							EvalDetailArg.Deserialize_v2(stream, out nodeType, out sourceKey, out argIndex, out frameId);
						}
						// The member index follows the argument fields because
						// EvalDetailMemberArg.Serialize appends it after base.Serialize.
						EvalDetailMemberArg.Deserialize(stream, out memberIndex);
						eventDetail = new EvalDetailMemberArg(source, result, frameId, sourceKey, argIndex, nodeType, memberIndex);
					}
					break;
				// The stored result, node type and frame id are read to move past them but not
				// used: the set constructor fixes the result text, the node type
				// CollectionMemberSet and frame id 0.
				case EvalDetailType.EvalDetailMemberArgSet:
					{
						string source;
						string result;
						EvalDetailLiteral.Deserialize(stream, out source, out result);
						int sourceKey;
						int argIndex;
						int frameId;
						if (version == 1)
						{
							EvaluationDetailNodeType nodeType;
							EvalDetailArg.Deserialize_v1(stream, out nodeType, out sourceKey, out argIndex);
						}
						else
						{
							EvaluationDetailNodeType nodeType;
							EvalDetailArg.Deserialize_v2(stream, out nodeType, out sourceKey, out argIndex, out frameId);
						}
						eventDetail = new EvalDetailMemberArgSet(source, sourceKey, argIndex);
					}
					break;
				default:
					return Empty;
			}
			// Deserialize returns null rather than an empty list when the count is zero.
			if (childPairs != null)
			{
				eventDetail.AddRange(childPairs);
			}
			return eventDetail;
		}

		/// <summary>
		/// Writes the header: the type plus TagValue (a literal, type 1, is written as 11), then
		/// the child count, then each child as a TagChildPairs field followed by that child's full
		/// record. Subclasses call this first and then append their own fields.
		/// </summary>
		internal virtual void Serialize(Stream stream)
		{
			VarintEncoder.WriteField(stream, TagDetailType, (byte)((byte)this.DetailType + TagValue));
			if (!this._childPairs.IsValueCreated)
			{
				VarintEncoder.WriteField(stream, TagChildPairCount, 0);
				return;
			}
			VarintEncoder.WriteField(stream, TagChildPairCount, (uint)this._childPairs.Value.Count);
			foreach (TraceEventEvaluationDetail childPair in this._childPairs.Value)
			{
				LengthDelimitedEncoder.WriteField(stream, TagChildPairs);
				childPair.Serialize(stream);
			}
		}

		/// <summary>
		/// Reads the header written by Serialize. A type below TagValue is taken as version 1 and
		/// kept as is; otherwise TagValue is subtracted, so 13 becomes type 3 at version 2.
		/// </summary>
		internal static List<TraceEventEvaluationDetail> Deserialize(Stream stream, out uint type, out int version)
		{
			type = VarintEncoder.ReadFieldUint32(stream); // type
			version = type < TagValue ? 1 : 2;
			type = version == 1 ? type : type - TagValue;
			uint count = VarintEncoder.ReadFieldUint32(stream); // child pairs count
			if (count < 1)
			{
				return null;
			}
			List<TraceEventEvaluationDetail> result = new List<TraceEventEvaluationDetail>();
			for (int i = 0; i < count; ++i)
			{
				uint fieldNumber;
				WireType wireType;
				// Stops early, keeping the children read so far, when the next key is missing or
				// is not a length-delimited TagChildPairs field.
				if (!WireTypeExtensions.ReadFieldKey(stream, out wireType, out fieldNumber) || wireType != WireType.LengthDelimited || fieldNumber != TagChildPairs)
				{
					break;
				}
				// The length prefix is read and discarded; the child record is parsed by walking
				// its fields instead.
				LengthDelimitedEncoder.ReadFieldLength(stream);
				result.Add(DeserializeEvalDetail(stream));
			}
			return result;
		}
	}

	/// <summary>
	/// Literal String.
	/// </summary>
	internal class EvalDetailLiteral : TraceEventEvaluationDetail
	{
		/// <summary>
		/// Both strings are returned unchanged by Source and Result and by this class's expression
		/// properties.
		/// </summary>
		private readonly string _source;
		private readonly string _result;

		/// <summary>
		/// Source and result follow the header and children, and EvalDetailLiteral.Deserialize
		/// reads them in that same order for every node type derived from this class.
		/// </summary>
		internal override void Serialize(Stream stream)
		{
			base.Serialize(stream);
			LengthDelimitedEncoder.WriteField(stream, TagSource, this._source);
			LengthDelimitedEncoder.WriteField(stream, TagResult, this._result);
		}

		internal static void Deserialize(Stream stream, out string source, out string result)
		{
			source = LengthDelimitedEncoder.ReadFieldString(stream);
			result = LengthDelimitedEncoder.ReadFieldString(stream);
		}

		internal override EvalDetailType DetailType { get { return EvalDetailType.EvalDetailLiteral; } }

		public EvalDetailLiteral(string source, string result)
		{
			this._source = source;
			this._result = result;
		}

		public override string Source { get { return _source; } }

		public override string Result { get { return _result; } }

		public override EvaluationDetailNodeType NodeType { get { return EvaluationDetailNodeType.Literal; } }

		public override string SourceExpression { get { return this.Source; } }

		public override string ResultExpression { get { return this.Result; } }

		public override long FrameId { get { return 0; } }
	}

	/// <summary>
	/// Argument node that adds a source key, argument index, frame id and node type; its expression
	/// properties combine its own text with its children's according to the node type.
	/// </summary>
	internal class EvalDetailArg : EvalDetailLiteral
	{
		/// <summary>
		/// The string constructor stores the string's hash code, while the int constructor, used
		/// when deserializing, stores the value as given.
		/// </summary>
		private readonly int _sourceKey;
		/// <summary>
		/// The only mutable field, changed through UpdateArgumentIndex.
		/// </summary>
		private int _argumentIndex;
		private readonly long _frameId;
		private readonly EvaluationDetailNodeType _nodeType;

		/// <summary>
		/// Builds one side of the expression: isSource picks the source rendering, and
		/// childExpression is applied to each child, so the call recurses through the tree using
		/// either SourceExpression or ResultExpression.
		/// </summary>
		private string FormatSourceResultExpression(string expression, bool isSource, Func<TraceEventEvaluationDetail, string> childExpression)
		{
			switch (this._nodeType)
			{
				case EvaluationDetailNodeType.None:
				case EvaluationDetailNodeType.Literal:
				case EvaluationDetailNodeType.Value:
				case EvaluationDetailNodeType.ShortCircuitMetadata:
					return expression;
				// Renders a call: expression Max with children 1 and 2 gives Max(1, 2). The
				// trailing separator is removed unless no child was appended, which gives Max().
				case EvaluationDetailNodeType.Function:
					{
						var sb = new StringBuilder(expression);
						sb.Append('(');
						foreach (var childPair in this.ChildPairs)
						{
							sb.Append(childExpression(childPair));
							sb.Append(", ");
						}
						if (sb[sb.Length - 1] != '(')
						{
							sb.Remove(sb.Length - 2, 2);
						}
						sb.Append(')');
						return sb.ToString();
					}
				// On the source side the text is prefixed, as in f ≈ x + 1; the result side is
				// only the first child's text. First() requires at least one child.
				case EvaluationDetailNodeType.UserFunction:
					{
						var sb = new StringBuilder();
						var sourceText = expression;
						if (isSource && sourceText != null)
						{
							sb.AppendFormat("{0} ≈ ", sourceText);
						}
						sb.Append(childExpression(this.ChildPairs.First()));
						return sb.ToString();
					}
				// With two or more children this renders first.last, skipping any middle children;
				// with one it is that child; with none it is the node's own text.
				case EvaluationDetailNodeType.ContextOperator:
					if (this.ChildPairs.Count() > 1)
					{
						return string.Format("{0}.{1}", childExpression(this.ChildPairs.First()), childExpression(this.ChildPairs.Last()));
					}
					if(this.ChildPairs.Count() > 0)
						return childExpression(this.ChildPairs.First());
					return expression;
				// Binary form from the first and last child, for example (a + b); with a single
				// child both sides are that child.
				case EvaluationDetailNodeType.Operator:
					return string.Format("({0} {1} {2})", childExpression(this.ChildPairs.First()), expression, childExpression(this.ChildPairs.Last()));
				// Prefix form with no space: expression - and child x give (-x).
				case EvaluationDetailNodeType.UnaryOperator:
					return string.Format("({0}{1})", expression, childExpression(this.ChildPairs.First()));
				// The source side is the first member's source text, or the node's own text when
				// there are no members. The result side labels each member by its MemberIndex, as
				// in 0:{5}, 2:{7}, and shows [Empty Set] when there are none.
				case EvaluationDetailNodeType.CollectionMemberSet:
					{
						if (isSource)
						{
							var sourceNode = this.ChildPairs.FirstOrDefault();
							return sourceNode != null ? sourceNode.SourceExpression : expression;
						}
						else
						{
							var sb = new StringBuilder();
							foreach (var childPair in this.ChildPairs)
							{
								sb.Append(childPair.MemberIndex).Append(":{");
								sb.Append(childExpression(childPair));
								sb.Append("}, ");
							}
							if (sb.Length > 0)
							{
								sb.Remove(sb.Length - 2, 2);
							}
							else
							{
								sb.Append("[Empty Set]");
							}
							return sb.ToString();
						}
					}
				// Joins children with no separator, wrapping each child that is not None or
				// Literal in <% %>, so a literal Total: and a value child n give Total: <%n%>.
				case EvaluationDetailNodeType.AlternativeConcatFunction:
					{
						var sb = new StringBuilder();
						foreach (var childPair in this.ChildPairs)
						{
							if (childPair.NodeType == EvaluationDetailNodeType.None || childPair.NodeType == EvaluationDetailNodeType.Literal)
							{
								sb.Append(childExpression(childPair));
							}
							else
							{
								sb.Append("<%");
								sb.Append(childExpression(childPair));
								sb.Append("%>");
							}
						}
						return sb.ToString();
					}
				// Node types not listed render as an empty string.
				default:
					return string.Empty;
			}
		}

		internal override void UpdateArgumentIndex(int newIndex)
		{
			this._argumentIndex = newIndex;
		}

		/// <summary>
		/// Appends node type, source key, argument index and frame id in that order, which
		/// Deserialize_v2 must follow. Zigzag keeps negative values such as -1 short, and the frame
		/// id is written as an unsigned 32-bit value.
		/// </summary>
		internal override void Serialize(Stream stream)
		{
			base.Serialize(stream);
			VarintEncoder.WriteField(stream, TagNodeType, (byte)this.NodeType);
			VarintEncoder.WriteFieldZigZag(stream, TagSourceKey, this._sourceKey);
			VarintEncoder.WriteFieldZigZag(stream, TagArgIndex, this._argumentIndex);
			VarintEncoder.WriteField(stream, TagValue, (uint)this._frameId);
		}

		/// <summary>
		/// Older layout without the frame id field.
		/// </summary>
		internal static void Deserialize_v1(Stream stream, out EvaluationDetailNodeType nodeType, out int sourceKey, out int argIndex)
		{
			nodeType = (EvaluationDetailNodeType)(byte)VarintEncoder.ReadFieldUint32(stream);
			sourceKey = VarintEncoder.ReadFieldInt32ZigZag(stream);
			argIndex = VarintEncoder.ReadFieldInt32ZigZag(stream);
		}

		/// <summary>
		/// Reads the frame id back as a 32-bit int.
		/// </summary>
		internal static void Deserialize_v2(Stream stream, out EvaluationDetailNodeType nodeType, out int sourceKey, out int argIndex, out int frameId)
		{
			nodeType = (EvaluationDetailNodeType)(byte)VarintEncoder.ReadFieldUint32(stream);
			sourceKey = VarintEncoder.ReadFieldInt32ZigZag(stream);
			argIndex = VarintEncoder.ReadFieldInt32ZigZag(stream);
			frameId = (int)VarintEncoder.ReadFieldUint32(stream);
		}

		internal override EvalDetailType DetailType { get { return EvalDetailType.EvalDetailArg; } }

		public EvalDetailArg(string source, string result, long frameId, string sourceKey, int argumentIndex, EvaluationDetailNodeType nodeType)
			: base(source, result)
		{
			// A key string is reduced to its hash code here, so only the hash is kept and
			// serialized.
			this._sourceKey = sourceKey.GetHashCode();
			this._argumentIndex = argumentIndex;
			this._nodeType = nodeType;
			this._frameId = frameId;
		}

		public EvalDetailArg(string source, string result, long frameId, int sourceKey, int argumentIndex, EvaluationDetailNodeType nodeType)
			: base(source, result)
		{
			this._sourceKey = sourceKey;
			this._argumentIndex = argumentIndex;
			this._nodeType = nodeType;
			this._frameId = frameId;
		}

		/// <summary>
		/// Chooses the node class from the frame: a member index of 0 or more yields an
		/// EvalDetailMemberArg, otherwise a plain argument node.
		/// </summary>
		public static EvalDetailArg Create(string source, string result, long frameId, string sourceKey, ITraceFrame evalFunctionArgFrame, EvaluationDetailNodeType nodeType)
		{
			int memberIndex = evalFunctionArgFrame.MemberIndex;
			if (memberIndex >= 0)
			{
				return new EvalDetailMemberArg(source, result, frameId, sourceKey, evalFunctionArgFrame.ArgumentIndex, nodeType, memberIndex);
			}
			return new EvalDetailArg(source, result, frameId, sourceKey, evalFunctionArgFrame.ArgumentIndex, nodeType);
		}

		/// <summary>
		/// Shows the stored int as eight uppercase hex digits, so -1 appears as FFFFFFFF and 255 as
		/// 000000FF.
		/// </summary>
		public override string SourceKey
		{
			get
			{
				return this._sourceKey.ToString("X8");
			}
		}

		public override int ArgumentIndex { get { return _argumentIndex; } }

		/// <summary>
		/// Plain argument nodes report no collection member; EvalDetailMemberArg overrides this.
		/// </summary>
		public override int MemberIndex { get { return -1; } }

		public override EvaluationDetailNodeType NodeType { get { return this._nodeType; } }

		/// <summary>
		/// Source text recurses through the children's SourceExpression and result text through
		/// their ResultExpression.
		/// </summary>
		public override string SourceExpression { get { return this.FormatSourceResultExpression(this.Source, true, child => child.SourceExpression); } }

		public override string ResultExpression { get { return this.FormatSourceResultExpression(this.Result, false, child => child.ResultExpression); } }

		public override long FrameId { get { return this._frameId; } }
	}

	/// <summary>
	/// Argument node for one member of a collection; its member index is the label that
	/// CollectionMemberSet formatting prints.
	/// </summary>
	internal sealed class EvalDetailMemberArg : EvalDetailArg
	{
		private readonly int _memberIndex;

		/// <summary>
		/// Writes the member index last, after every EvalDetailArg field.
		/// </summary>
		internal override void Serialize(Stream stream)
		{
			base.Serialize(stream);
			VarintEncoder.WriteFieldZigZag(stream, TagMemberIndex, this._memberIndex);
		}

		internal static void Deserialize(Stream stream, out int memberIndex)
		{
			memberIndex = VarintEncoder.ReadFieldInt32ZigZag(stream);
		}

		internal override EvalDetailType DetailType { get { return EvalDetailType.EvalDetailMemberArg; } }

		public EvalDetailMemberArg(string source, string result, long frameId, string sourceKey, int argumentIndex, EvaluationDetailNodeType nodeType, int memberIndex)
			: base(source, result, frameId, sourceKey, argumentIndex, nodeType)
		{
			this._memberIndex = memberIndex;
		}

		public EvalDetailMemberArg(string source, string result, long frameId, int sourceKey, int argumentIndex, EvaluationDetailNodeType nodeType, int memberIndex)
			: base(source, result, frameId, sourceKey, argumentIndex, nodeType)
		{
			this._memberIndex = memberIndex;
		}

		public override int MemberIndex { get { return _memberIndex; } }
	}

	/// <summary>
	/// Collection set node whose result is always the text [Member Grid], with frame id 0 and node
	/// type CollectionMemberSet; its members are its child pairs.
	/// </summary>
	internal sealed class EvalDetailMemberArgSet : EvalDetailArg
	{
		internal override EvalDetailType DetailType { get { return EvalDetailType.EvalDetailMemberArgSet; } }

		public EvalDetailMemberArgSet(string source, string sourceKey, int argumentIndex)
			: base(source, "[Member Grid]", 0, sourceKey, argumentIndex, EvaluationDetailNodeType.CollectionMemberSet)
		{
			
		}
		public EvalDetailMemberArgSet(string source, int sourceKey, int argumentIndex)
			: base(source, "[Member Grid]", 0, sourceKey, argumentIndex, EvaluationDetailNodeType.CollectionMemberSet)
		{
			
		}

		public override EvaluationDetailNodeType NodeType { get { return EvaluationDetailNodeType.CollectionMemberSet; } }

	}

	/// <summary>
	/// The private constructor leaves Instance as the only node of this kind; the base defaults
	/// give it empty strings, -1 indexes and node type None.
	/// </summary>
	internal sealed class EvalDetailEmpty : TraceEventEvaluationDetail
	{
		private EvalDetailEmpty()
		{
		}

		internal override EvalDetailType DetailType { get { return EvalDetailType.EvalDetailEmpty; } }

		public override string SourceExpression { get { return string.Empty; } }

		public override string ResultExpression { get { return string.Empty; } }

		public override long FrameId { get { return 0; } }

		public static EvalDetailEmpty Instance = new EvalDetailEmpty();
	}

	/// <summary>
	/// Builds dotted argument path text from a prefix, Eval: by default.
	/// </summary>
	internal sealed class TraceEventEvaluationDetailSourceKey
	{
		private readonly StringBuilder _sb;

		public TraceEventEvaluationDetailSourceKey(string init)
		{
			this._sb = new StringBuilder();
			if (init != null)
				this._sb.Append(init);
		}

		public TraceEventEvaluationDetailSourceKey()
			: this("Eval:") { }

		/// <summary>
		/// Returns an extended copy and leaves this key unchanged. A non-negative index gives
		/// Arg[2]., turning Eval: into Eval:Arg[2].; a negative index uses the frame's name and id,
		/// as in Arg[x7]. for name x and id 7.
		/// </summary>
		public TraceEventEvaluationDetailSourceKey StartArgument(ITraceFrame evalFunctionArgFrame)
		{
			var ex = this.Duplicate();
			var argIndex = evalFunctionArgFrame.ArgumentIndex;
			if (argIndex < 0)
				ex._sb.AppendFormat("Arg[{0}{1}].", evalFunctionArgFrame.Name, evalFunctionArgFrame.FrameId);
			else
				ex._sb.AppendFormat("Arg[{0}].", argIndex);
			return ex;
		}

		public TraceEventEvaluationDetailSourceKey StartArgument(int argumentIndex)
		{
			var ex = this.Duplicate();
			ex._sb.AppendFormat("Arg[{0}].", argumentIndex);
			return ex;
		}
		
		/// <summary>
		/// Copies the current text into a new key so later appends do not alter this one.
		/// </summary>
		public TraceEventEvaluationDetailSourceKey Duplicate()
		{
			return new TraceEventEvaluationDetailSourceKey(_sb.ToString());
		}

		public override string ToString()
		{
			return _sb.ToString();
		}
	}

	/// <summary>
	/// Groups a trace event with its child frames, child events and optional parent event id in
	/// public, writable fields.
	/// </summary>
	internal sealed class TraceEventFrameSet
	{
		public TraceEvent TraceEvent;
		public IEnumerable<ITraceFrame> ChildFrames;
		public IEnumerable<TraceEventFrameSet> ChildEvents;
		public int? ParentEventId;

		public TraceEventFrameSet(TraceEvent traceEvent)
		{
			this.TraceEvent = traceEvent;
			// Defaults point to shared empty arrays, so no collection is allocated per set.
			this.ChildFrames = _emptyChildFrameArray;
			this.ChildEvents = _emptyChildEventArray;
		}

		public TraceEventFrameSet(TraceEvent traceEvent, IEnumerable<ITraceFrame> childFrames)
		{
			this.TraceEvent = traceEvent;
			this.ChildFrames = childFrames;
			this.ChildEvents = _emptyChildEventArray;
		}

		/// <summary>
		/// A passthrough set carries no event of its own, only the frame's non-passthrough child
		/// frames.
		/// </summary>
		public static TraceEventFrameSet Passthrough(ITraceFrame frame)
		{
			return new TraceEventFrameSet(null, frame.GetNonPassthroughChildFrames());
		}

		private static readonly IEnumerable<ITraceFrame> _emptyChildFrameArray = new ITraceFrame[0];
		private static readonly IEnumerable<TraceEventFrameSet> _emptyChildEventArray = new TraceEventFrameSet[0];
		
	}

	/// <summary>
	/// Options for writing trace events as XML, fixed at construction.
	/// </summary>
	public sealed class TraceEventXmlWriterSettings
	{
		public static readonly Version IxbeLixTraceEventXmlVersion = new Version(4, 0);

		/// <summary>
		/// Defaults: indented output with parent event id, state id, attributes and evaluations
		/// included, and root frame id and timestamp left out.
		/// </summary>
		public TraceEventXmlWriterSettings()
			: this(new System.Xml.XmlWriterSettings(), true, false, false, true, true, true)
		{
			this.XmlWriterSettings.Indent = true;
		}

		/// <summary>
		/// Creates new XmlWriterSettings and applies indent to it; the other flags pass straight
		/// through.
		/// </summary>
		public TraceEventXmlWriterSettings(bool indent, bool includeParentEventId, bool includeRootFrameId, bool includeTimestamp, bool includeStateId, bool includeAttributes, bool includeEvaluations)
			: this(new System.Xml.XmlWriterSettings(), includeParentEventId, includeRootFrameId, includeTimestamp, includeStateId, includeAttributes, includeEvaluations)
		{
			this.XmlWriterSettings.Indent = indent;
		}

		/// <summary>
		/// Keeps a reference to the given XmlWriterSettings, so later changes the caller makes to
		/// that object show through.
		/// </summary>
		public TraceEventXmlWriterSettings(System.Xml.XmlWriterSettings xmlWriterSettings, bool includeParentEventId, bool includeRootFrameId, bool includeTimestamp, bool includeStateId, bool includeAttributes, bool includeEvaluations)
		{
			this.XmlWriterSettings = xmlWriterSettings;
			this.IncludeParentEventId = includeParentEventId;
			this.IncludeRootFrameId = includeRootFrameId;
			this.IncludeTimestamp = includeTimestamp;
			this.IncludeStateId = includeStateId;
			this.IncludeAttributes = includeAttributes;
			this.IncludeEvaluations = includeEvaluations;
		}

		public System.Xml.XmlWriterSettings XmlWriterSettings { get; private set; }
		public bool IncludeParentEventId { get; private set; }
		public bool IncludeRootFrameId { get; private set; }
		public bool IncludeTimestamp { get; private set; }
		public bool IncludeStateId { get; private set; }
		public bool IncludeAttributes { get; private set; }
		public bool IncludeEvaluations { get; private set; }
	}
}
