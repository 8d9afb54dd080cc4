/*
 * Describes one shape on the rule-flow designer surface on top of the base designer layout: its
 * shape type, the key of the content it shows, an optional convergence key, font size, text source
 * and alias. Each optional value has a paired *Specified flag that XmlSerializer checks, so values
 * at their defaults are left out of the XML. The constructor gives Start and End shapes fixed
 * content keys, and Validate reports shapes whose key doesn't fit their type. A non-serialized
 * override can make ShapeType report a type other than the stored one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Designer;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.RuleFlow
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleFlowDesignerItemLayout : DesignerItemLayout
	{
		/// <summary>
		/// Marks "no convergence key set". The constructor assigns it and ConvergenceKeySpecified
		/// compares against it, so the key stays out of the XML until ConvergenceKey is given
		/// another value.
		/// </summary>
		public static readonly Guid UnspecifiedConvergenceKey = new Guid("6B499A0E-3C36-4CB4-95C8-121B9A2C551C");

		private double _fontSize;
		private Guid _contentKey;
		private Guid _convergenceKey;
		private string _alias;

		private RuleFlowShapeTextSource _shapeTextSource;
		private RuleFlowShapeType _shapeType;
		/// <summary>
		/// Binary serialization skips this field, and as a private field XmlSerializer never writes
		/// it. After reading, ShapeType therefore reports the stored _shapeType until
		/// SetShapeTypeLazily is called again.
		/// </summary>
		[NonSerialized]
		private RuleFlowShapeType? _shapeTypeOverride = null;

		/// <summary>
		/// XmlSerializer uses this constructor, which creates a RuleSet shape with the orphan
		/// content key; deserialized elements then replace those values.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleFlowDesignerItemLayout() : this(RuleFlowShapeType.RuleSet, RuleFlowDef.OrphanShapeID) { }

		public RuleFlowDesignerItemLayout(RuleFlowShapeType shapeType) : this(shapeType, RuleFlowDef.OrphanShapeID) { }

		public RuleFlowDesignerItemLayout(RuleFlowShapeType shapeType, Guid contentKey)
		{
			_shapeType = shapeType;
			_contentKey = contentKey;
			_convergenceKey = UnspecifiedConvergenceKey;

			// Only the orphan key is replaced, and only for Start and End. For example, (Start,
			// OrphanShapeID) becomes StartShapeID, while (Start, any other key) keeps that key and
			// is then reported by Validate.
			if (_contentKey == RuleFlowDef.OrphanShapeID)
			{
				switch (shapeType)
				{
					case RuleFlowShapeType.Start:
						_contentKey = RuleFlowDef.StartShapeID;
						break;
					case RuleFlowShapeType.End:
						_contentKey = RuleFlowDef.EndShapeID;
						break;
				}
			}
		}

		public double FontSize
		{
			get { return _fontSize; }
			set { _fontSize = value; }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool FontSizeSpecified
		{
			// FontSize is written only when it is above 1.0, so the unset 0 and any value up to
			// 1.0 are omitted and read back as 0. The flag is derived from the value, so whatever
			// the serializer assigns to it is ignored.
			get { return this._fontSize > 1.0; }
			set { /* leave this setter here for the XML serializer */ }
		}

		public Guid ContentKey
		{
			get { return _contentKey; }
			set { _contentKey = value; }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ContentKeySpecified
		{
			// An orphan key is left out of the XML; on reading, the OrphanShapeID set by the
			// parameterless constructor stays in place.
			get { return _contentKey != RuleFlowDef.OrphanShapeID; }
			set { /* leave this setter here for the XML serializer */ }
		}

		public Guid ConvergenceKey
		{
			get 
			{
				// Any shape type may write the key, but reading it is allowed only when ShapeType,
				// including an override, is Convergence; any other type throws RuleException.
				if (this.ShapeType != RuleFlowShapeType.Convergence)
				{
					throw new RuleException("Get access is only supported when ShapeType is '" + typeof(RuleFlowShapeType).Name + "." + RuleFlowShapeType.Convergence.ToString() + "'");
				}
				return _convergenceKey; 
			}
			set { _convergenceKey = value; }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ConvergenceKeySpecified
		{
			get { return _convergenceKey != RuleFlowDesignerItemLayout.UnspecifiedConvergenceKey; }
			set { /* leave this setter here for the XML serializer */ }
		}
		
		public RuleFlowShapeType ShapeType
		{
			[EditorBrowsable(EditorBrowsableState.Never)]
			get 
			{
				// An override from SetShapeTypeLazily wins over the stored value. The setter below
				// writes only _shapeType, so once an override exists, assigning ShapeType no
				// longer changes what this getter, Validate or ConvergenceKey see.
				if (_shapeTypeOverride != null)
				{
					return _shapeTypeOverride.Value;
				}
				return _shapeType;
			}
			set { _shapeType = value; }
		}

		/// <summary>
		/// Changes the type reported by ShapeType without touching the serialized _shapeType. The
		/// override cannot be cleared, because it is only ever assigned a non-null value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetShapeTypeLazily(RuleFlowShapeType shapeType)
		{
			_shapeTypeOverride = shapeType;
		}

		public RuleFlowShapeTextSource TextSource
		{
			get { return _shapeTextSource; }
			set { _shapeTextSource = value; }
		}

		public string Alias
		{
			get { return _alias; }
			set { _alias = value; }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AliasSpecified
		{
			get { return !String.IsNullOrEmpty(_alias); }
			set { /* leave this setter here for the XML serializer */ }
		}

		/// <summary>
		/// Collects every problem instead of stopping at the first, and returns true only when none
		/// were found. For example, an End shape whose key is some ordinary content key produces
		/// one message naming that key.
		/// </summary>
		public bool Validate(out string[] messages)
		{
			List<string> messageList = new List<string>();
			if (this.ContentKey == RuleFlowDef.OrphanShapeID)
			{
				messageList.Add("Orphaned shapes should not be part of an " + typeof(RuleFlowDesignerLayout).Name + " (" + this.ShapeType.ToString () + ")");
			}

			// The listed types other than Start and End pass with no further check on their key; a
			// value outside the listed cases, such as a cast undefined number, lands in default.
			switch (this.ShapeType)
			{
				case RuleFlowShapeType.Start:
					if (this.ContentKey != RuleFlowDef.StartShapeID)
					{
						messageList.Add(typeof(RuleFlowShapeType).Name + "." + RuleFlowShapeType.Start.ToString() + " had the invalid content key: " + this.ContentKey.ToString());
					}
					break;
				case RuleFlowShapeType.End:
					if (this.ContentKey != RuleFlowDef.EndShapeID)
					{
						messageList.Add(typeof(RuleFlowShapeType).Name + "." + RuleFlowShapeType.End.ToString() + " had the invalid content key: " + this.ContentKey.ToString());
					}
					break;
				case RuleFlowShapeType.Condition:
					break;
				case RuleFlowShapeType.RuleSet:
					break;
				case RuleFlowShapeType.RuleFlow:
					break;
				case RuleFlowShapeType.WorkFlow:
					break;
				case RuleFlowShapeType.MemberRuleSet:
					break;
				case RuleFlowShapeType.Halt:
					break;	
				case RuleFlowShapeType.Convergence:
					break;	
				default:
					messageList.Add("Layout Validation: Unexpected " + typeof (RuleFlowShapeType).Name + " '" + this.ShapeType.ToString() + "'");
					break;
			}

			messages = messageList.ToArray();
			return messages.Length == 0;
		}

		public override string ToString()
		{
			// Appends the base layout's own text after the shape type and content key.
			return String.Format("ShapeType = {0}, ContentKey = {1}, {2}", this.ShapeType, this.ContentKey, base.ToString());
		}
	}
}
