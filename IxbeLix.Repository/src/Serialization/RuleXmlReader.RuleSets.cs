/*
 * Rebuilds rule-repository definition objects from XML by walking a shared XmlReader cursor. The
 * objects are decision tables with their condition and action nodes, name sort orders, language
 * rules, template values, rule-set folders, rule sets, rule flows and rule-flow designer state.
 * Most readers follow one shape: a null or type check, then an attribute pass that hands shared
 * base attributes to Read_RuleRepositoryDefBaseAttribute and reports the rest to UnknownNode, then
 * a child-element loop that matches local name plus the Ns namespace and ends with ReadEndElement.
 * Nested objects and collections are read by recursive calls into sibling readers, and
 * Read_RuleSetDefBase picks the concrete reader from xsi:type. Because every method moves the one
 * _reader, each must leave the cursor past its own element for the caller's loop to carry on.
 */
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Utilities;
using IxbeLix.Repository.Vocabulary;
using System;
using System.Xml;

namespace IxbeLix.Repository.Serialization
{
	internal sealed partial class RuleXmlReader
	{
		#region Object Construction

		#region Core XML Reader Usage and Startup

		#region DecisionDef

		/// <summary>
		/// Reads one decision-table element into a new DecisionDef. The reader is expected on the
		/// element's start tag, and on return it has moved past the matching end tag so the
		/// caller's loop can continue.
		/// </summary>
		private DecisionDef Read_DecisionDef(bool isNullable, bool checkType)
		{
			// When CheckNull returns true, null is returned before any object is created or any
			// attribute is read.
			if (CheckNull("DecisionDef", isNullable, checkType)) { return null; }

			DecisionDef Result = new DecisionDef();
			
			// Attribute pass: shared base attributes are consumed by
			// Read_RuleRepositoryDefBaseAttribute and namespace declarations are skipped. Anything
			// else goes to UnknownNode with the list of expected names, so an unexpected attribute
			// does not stop the read.
			while (this._reader.MoveToNextAttribute())
			{
				if (Read_RuleRepositoryDefBaseAttribute(Result)
				    || IsXmlnsAttribute(this._reader.Name)) {
					continue;
				}


				UnknownNode(Result, UnknownRuleRepositoryDefBaseAttributeNames);
			}


			// When MoveToChildElements returns false, the object is returned with only its
			// attributes applied, and ReadEndElement below is not reached.
			if (!MoveToChildElements()) { return Result; }

			// Loops over children until the parent's end tag, or None at end of input. Each branch
			// must consume exactly its own child so that the MoveToContent at the bottom lands on
			// the next sibling or on the end tag.
			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
					// Shared base elements are tried first, so a base element name is never
					// matched by the branches below.
					if (Read_RuleRepositoryDefBaseElement(Result))
					{ }
					else if (this._reader.LocalName == @"DecisionID" && this._reader.NamespaceURI == Ns)
					{
						// XmlConvert.ToGuid throws FormatException for text that is not a GUID,
						// which aborts the whole read. A repeated DecisionID element overwrites
						// the earlier value.
						Result.DecisionID = System.Xml.XmlConvert.ToGuid(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"ConditionNodes" && this._reader.NamespaceURI == Ns)
					{
						// A nil ConditionNodes element leaves the property as it was. Otherwise
						// the collection is created only if absent, so several ConditionNodes
						// elements append into one collection.
						if (!ReadNull())
						{
							if (Result.ConditionNodes == null)
							{
								Result.ConditionNodes = new ConditionNodeDefCollection();
							}

							// An empty wrapper such as <ConditionNodes/> yields an existing but
							// empty collection. Skip steps past it because it has no end tag for
							// ReadEndElement to consume.
							if (this._reader.IsEmptyElement)
							{
								this._reader.Skip();
							}
							else
							{
								// ReadStartElement enters the wrapper, and MoveToContent then
								// skips whitespace and comments so the loop tests the first real
								// child.
								this._reader.ReadStartElement();
								this._reader.MoveToContent();

								while (this._reader.NodeType != XmlNodeType.EndElement && this._reader.NodeType != XmlNodeType.None)
								{
									if (this._reader.NodeType == XmlNodeType.Element)
									{
										if (this._reader.LocalName == @"ConditionNodeDef" && this._reader.NamespaceURI == Ns)
										{
											// Items are read with isNullable true, and the return
											// value is added without a check, so a null result
											// becomes a null entry in the collection.
											Result.ConditionNodes.Add(Read_ConditionNodeDef(true, true));
										}
										else
										{
											// Unknown item elements are reported with null as the
											// owner, since they sit inside the collection wrapper
											// rather than directly in the DecisionDef.
											UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ConditionNodeDef");
										}
									}
									else
									{
										UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ConditionNodeDef");
									}

									this._reader.MoveToContent();
								}

								// Consumes the wrapper's end tag, returning the outer loop to the
								// DecisionDef's remaining children.
								ReadEndElement();
							}
						}
					}
					else if (this._reader.LocalName == @"ActionNodes" && this._reader.NamespaceURI == Ns)
					{
						// Same pattern as ConditionNodes: a nil marker is ignored, the collection
						// is created lazily, repeated wrappers append, and an empty wrapper is
						// skipped.
						if (!ReadNull())
						{
							if (Result.ActionNodes == null)
							{
								Result.ActionNodes = new ActionNodeDefCollection();
							}

							if (this._reader.IsEmptyElement)
							{
								this._reader.Skip();
							}
							else
							{
								this._reader.ReadStartElement();
								this._reader.MoveToContent();

								while (this._reader.NodeType != XmlNodeType.EndElement && this._reader.NodeType != XmlNodeType.None)
								{
									if (this._reader.NodeType == XmlNodeType.Element)
									{
										if (this._reader.LocalName == @"ActionNodeDef" && this._reader.NamespaceURI == Ns)
										{
											Result.ActionNodes.Add(Read_ActionNodeDef(true, true));
										}
										else
										{
											UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ActionNodeDef");
										}
									}
									else
									{
										UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:ActionNodeDef");
									}

									this._reader.MoveToContent();
								}

								ReadEndElement();
							}
						}
					}
					else
					{
						// Unknown child element: it is reported with the full list of names this
						// reader accepts, base names first, and the loop then continues with the
						// next sibling.
						UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:DecisionID, http://www.ixbelix.com/XmlSchema/Schema:ConditionNodes, http://www.ixbelix.com/XmlSchema/Schema:ActionNodes");
					}
				}
				else
				{
					// Non-element nodes that MoveToContent does not skip, such as text, are
					// reported through the same path.
					UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:DecisionID, http://www.ixbelix.com/XmlSchema/Schema:ConditionNodes, http://www.ixbelix.com/XmlSchema/Schema:ActionNodes");
				}

				// Advances past whitespace and comments to the next child or to the closing tag
				// that the loop condition tests.
				this._reader.MoveToContent();
			}

			// Consumes the DecisionDef's own end tag. Without it, the caller's loop would see this
			// end tag and stop early.
			ReadEndElement();

			return Result;
		}

		#endregion

		#region ConditionNodeDef

		/// <summary>
		/// Reads a condition node, which carries only a source dimension GUID and a source value
		/// GUID. It has no shared base attributes, so every attribute other than a namespace
		/// declaration is reported as unknown.
		/// </summary>
		private ConditionNodeDef Read_ConditionNodeDef(bool isNullable, bool checkType)
		{
			if (CheckNull("ConditionNodeDef", isNullable, checkType)) { return null; }

			ConditionNodeDef Result = new ConditionNodeDef();

			while (this._reader.MoveToNextAttribute())
			{
				if (IsXmlnsAttribute(this._reader.Name)) { continue; }
				// No expected-name list is passed, since this element accepts no attributes at
				// all.
				UnknownNode(Result);
			}

			// An element without children returns a ConditionNodeDef whose two GUIDs keep the
			// values a new instance starts with.
			if (!MoveToChildElements()) { return Result; }

			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
						if (this._reader.LocalName == @"SourceDimensionID" && this._reader.NamespaceURI == Ns)
						{
							// Each GUID is parsed with XmlConvert.ToGuid. A repeated element keeps
							// the last value, and malformed text throws FormatException.
							Result.SourceDimensionID = System.Xml.XmlConvert.ToGuid(this._reader.ReadElementString());
						}
						else if (this._reader.LocalName == @"SourceValueID" && this._reader.NamespaceURI == Ns)
						{
							Result.SourceValueID = System.Xml.XmlConvert.ToGuid(this._reader.ReadElementString());
						}
						else
						{
							UnknownNode(Result, @"http://www.ixbelix.com/XmlSchema/Schema:SourceDimensionID, http://www.ixbelix.com/XmlSchema/Schema:SourceValueID");
						}
				}
				else
				{
					UnknownNode(Result, @"http://www.ixbelix.com/XmlSchema/Schema:SourceDimensionID, http://www.ixbelix.com/XmlSchema/Schema:SourceValueID");
				}

				this._reader.MoveToContent();
			}

			// Closes the condition node so the DecisionDef's ConditionNodes loop resumes at the
			// next item.
			ReadEndElement();

			return Result;
		}

		#endregion

		#region ActionNodeDef

		/// <summary>
		/// Parses an action node the same way Read_ConditionNodeDef parses a condition node,
		/// accepting the same two GUID elements, but builds an ActionNodeDef.
		/// </summary>
		private ActionNodeDef Read_ActionNodeDef(bool isNullable, bool checkType)
		{
			if (CheckNull("ActionNodeDef", isNullable, checkType)) { return null; }

			ActionNodeDef Result = new ActionNodeDef();

			while (this._reader.MoveToNextAttribute())
			{
				if (IsXmlnsAttribute(this._reader.Name)) { continue; }
				UnknownNode(Result);
			}

			if (!MoveToChildElements()) { return Result; }

			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
						if (this._reader.LocalName == @"SourceDimensionID" && this._reader.NamespaceURI == Ns)
						{
							Result.SourceDimensionID = System.Xml.XmlConvert.ToGuid(this._reader.ReadElementString());
						}
						else if (this._reader.LocalName == @"SourceValueID" && this._reader.NamespaceURI == Ns)
						{
							Result.SourceValueID = System.Xml.XmlConvert.ToGuid(this._reader.ReadElementString());
						}
						else
						{
							UnknownNode(Result, @"http://www.ixbelix.com/XmlSchema/Schema:SourceDimensionID, http://www.ixbelix.com/XmlSchema/Schema:SourceValueID");
						}
				}
				else
				{
					UnknownNode(Result, @"http://www.ixbelix.com/XmlSchema/Schema:SourceDimensionID, http://www.ixbelix.com/XmlSchema/Schema:SourceValueID");
				}

				this._reader.MoveToContent();
			}

			ReadEndElement();

			return Result;
		}

		#endregion

		#region NameSortOrderDef

		/// <summary>
		/// Reads a NameSortOrderDef: shared base attributes and elements plus a single SortOrder
		/// element whose text is mapped by Read_SortOrder.
		/// </summary>
		private NameSortOrderDef Read_NameSortOrderDef(bool isNullable, bool checkType)
		{
			if (CheckNull("NameSortOrderDef", isNullable, checkType)) { return null; }

			NameSortOrderDef Result = new NameSortOrderDef();
			
			while (this._reader.MoveToNextAttribute())
			{
				if (Read_RuleRepositoryDefBaseAttribute(Result)
				    || IsXmlnsAttribute(this._reader.Name)) {
					continue;
				}


				UnknownNode(Result, UnknownRuleRepositoryDefBaseAttributeNames);
			}


			if (!MoveToChildElements()) { return Result; }

			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
					if (Read_RuleRepositoryDefBaseElement(Result))
					{ }
					else if (this._reader.LocalName == @"SortOrder" && this._reader.NamespaceURI == Ns)
					{
						// ReadElementString returns the element's text, which Read_SortOrder turns
						// into the enum value. An unrecognised word throws and aborts the read.
						Result.SortOrder = Read_SortOrder(this._reader.ReadElementString());
					}
					else
					{
						UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:SortOrder");
					}
				}
				else
				{
					UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:SortOrder");
				}

				this._reader.MoveToContent();
			}

			ReadEndElement();

			return Result;
		}

		/// <summary>
		/// Maps the serialized name to a SortOrder by exact, case-sensitive comparison. For
		/// example, "Descending" gives SortOrder.Descending, while "descending" or " Ascending"
		/// with a leading space matches no branch.
		/// </summary>
		static private SortOrder Read_SortOrder(string s)
		{
			if (s == @"Ascending")
			{
				return SortOrder.Ascending;
			}
			else if (s == @"Descending")
			{
				return SortOrder.Descending;
			}
			else if (s == @"ByIndex")
			{
				return SortOrder.ByIndex;
			}

			// Any other string, including empty text from <SortOrder/>, ends in the exception
			// built by CreateUnknownConstantException and thrown here.
			throw CreateUnknownConstantException(s, typeof(SortOrder));
		}

		#endregion

		#region LanguageRuleDef
		/// <summary>
		/// Public entry point that fills a LanguageRuleDef instance supplied by the caller through
		/// getLanguageRuleDef, so the caller chooses the object being populated.
		/// </summary>
		public LanguageRuleDef Read_LanguageRuleDef(bool isNullable, bool checkType, Func<LanguageRuleDef> getLanguageRuleDef)
		{
			if (CheckNull("LanguageRuleDef", isNullable, checkType)) { return null; }

			// The factory is called only after the null check, so it is not invoked when CheckNull
			// returns true. Whatever it returns is populated as-is.
			LanguageRuleDef Result = getLanguageRuleDef();

			while (this._reader.MoveToNextAttribute())
			{
				if (Read_RuleRepositoryDefBaseAttribute(Result)
				    || IsXmlnsAttribute(this._reader.Name)) {
					continue;
				}


				UnknownNode(Result, UnknownRuleRepositoryDefBaseAttributeNames);
			}


			if (!MoveToChildElements()) { return Result; }

			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
					// Matching order matters: base elements first, then Read_Versions, then
					// RuleElement, then Read_ContextVersionSettings. A helper returning true ends
					// the match for that child.
					if (Read_RuleRepositoryDefBaseElement(Result))
					{ }
					else if (Read_Versions(Result))
					{ }
					else if (this._reader.LocalName == @"RuleElement" && this._reader.NamespaceURI == Ns)
					{
						// Each RuleElement child replaces the previously read rule element.
						Result.RuleElement = Read_RuleElementDef(false, true);
					}
					else if (Read_ContextVersionSettings(Result))
					{
					}
					else
					{
						// The expected-name list also names the context-version elements that
						// Read_ContextVersionSettings handles.
						UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:RuleElement, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName");
					}
				}
				else
				{
					UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:RuleElement, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName");
				}

				this._reader.MoveToContent();
			}

			ReadEndElement();

			return Result;
		}

		#endregion

		#region TemplateValueDef

		/// <summary>
		/// Reads a TemplateValueDef: base data, versions, placeholder values, the source template
		/// GUID and a compiled type name.
		/// </summary>
		private TemplateValueDef Read_TemplateValueDef(bool isNullable, bool checkType)
		{
			if (CheckNull("TemplateValueDef", isNullable, checkType)) { return null; }

			TemplateValueDef Result = new TemplateValueDef();

			while (this._reader.MoveToNextAttribute())
			{
				if (Read_RuleRepositoryDefBaseAttribute(Result)
				    || IsXmlnsAttribute(this._reader.Name)) {
					continue;
				}


				UnknownNode(Result, UnknownRuleRepositoryDefBaseAttributeNames);
			}


			if (!MoveToChildElements()) { return Result; }

			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
					if (Read_RuleRepositoryDefBaseElement(Result))
					{ }
					else if (Read_Versions(Result))
					{ }
					else if (this._reader.LocalName == @"PlaceholderValues" && this._reader.NamespaceURI == Ns)
					{
						// PlaceholderValues is delegated to ReadSerializable with a fresh
						// ExpressionDictionary, and the result is cast back. Each
						// PlaceholderValues element replaces the dictionary rather than merging
						// into it.
						Result.PlaceholderValues = (ExpressionDictionary)ReadSerializable(new ExpressionDictionary());
					}
					else if (this._reader.LocalName == @"SourceTemplateGuid" && this._reader.NamespaceURI == Ns)
					{
						Result.SourceTemplateGuid = System.Xml.XmlConvert.ToGuid(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"CompiledTypeName" && this._reader.NamespaceURI == Ns)
					{
						// CompiledTypeName is stored as raw text without parsing. An empty element
						// gives an empty string.
						Result.CompiledTypeName = this._reader.ReadElementString();
					}
					else
					{
						UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:PlaceholderValues, http://www.ixbelix.com/XmlSchema/Schema:SourceTemplateGuid, http://www.ixbelix.com/XmlSchema/Schema:CompiledTypeName");
					}
				}
				else
				{
					UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:PlaceholderValues, http://www.ixbelix.com/XmlSchema/Schema:SourceTemplateGuid, http://www.ixbelix.com/XmlSchema/Schema:CompiledTypeName");
				}

				this._reader.MoveToContent();
			}

			ReadEndElement();

			return Result;
		}

		#endregion

		#region RuleSetFolderDef

		/// <summary>
		/// Reads a folder of rule sets, whose RuleSets child is parsed by
		/// Read_RuleSetDefBaseCollection.
		/// </summary>
		private RuleSetFolderDef Read_RuleSetFolderDef(bool isNullable, bool checkType)
		{
			if (CheckNull("RuleSetFolderDef", isNullable, checkType)) { return null; }

			RuleSetFolderDef Result = new RuleSetFolderDef();
			
			while (this._reader.MoveToNextAttribute())
			{
				if (Read_RuleRepositoryDefBaseAttribute(Result)
				    || IsXmlnsAttribute(this._reader.Name)) {
					continue;
				}


				UnknownNode(Result, UnknownRuleRepositoryDefBaseAttributeNames);
			}


			if (!MoveToChildElements()) { return Result; }

			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
					if (Read_RuleRepositoryDefBaseElement(Result))
					{ }
					else if (Read_Versions(Result))
					{ }
					else if (this._reader.LocalName == @"RuleSets" && this._reader.NamespaceURI == Ns)
					{
						// Unlike the DecisionDef collections, a non-nil RuleSets element assigns a
						// freshly read collection, so a second RuleSets element replaces the
						// first. A nil one leaves the property unchanged.
						if (!ReadNull())
						{
							Result.RuleSets = Read_RuleSetDefBaseCollection();
						}
					}
					else
					{
						UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:RuleSets");
					}
				}
				else
				{
					UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:RuleSets");
				}

				this._reader.MoveToContent();
			}

			ReadEndElement();

			return Result;
		}

		#endregion

		#region RuleSetDefBase

		/// <summary>
		/// Reads an element declared as the abstract RuleSetDefBase by dispatching on its xsi:type
		/// to the concrete reader for a folder, a rule set or a rule flow.
		/// </summary>
		public RuleSetDefBase Read_RuleSetDefBase(bool isNullable, bool checkType)
		{
			// The xsi:type is looked up only when checkType is true. Otherwise Type stays null and
			// the method cannot dispatch.
			var Type = checkType ? GetXsiType() : null;
			var IsNull = false;
			
			// The nil marker is read before dispatch but acted on only afterwards, so an element
			// that has both a derived xsi:type and a nil marker still goes to the derived reader.
			if (isNullable) { IsNull = ReadNull(); }

			if (checkType && Type != null && Type.Name != @"RuleSetDefBase")
			{
				// Types outside Ns are rejected using ordinal comparison, so a namespace that
				// differs only in case is not accepted.
				if (!Type.Namespace.Equals(Ns, StringComparison.Ordinal)) { throw CreateUnknownTypeException(Type); }
				
				switch (Type.Name)
				{
					case @"RuleSetFolderDef":
						// Derived readers get checkType false because the type is already resolved
						// here. isNullable is passed on unchanged.
						return Read_RuleSetFolderDef(isNullable, false);
					case @"RuleSetDef":
						return Read_RuleSetDef(isNullable, false);
					case @"RuleFlowDef":
						return Read_RuleFlowDef(isNullable, false);
					default:
						// An xsi:type name in Ns that is not one of the three known derived types
						// throws.
						throw CreateUnknownTypeException(Type);
				}
			}
			else if (IsNull) { return null; }

			// Reached when there is no xsi:type, or it names RuleSetDefBase itself, and the
			// element was not nil. An abstract type cannot be built, so, for example, an element
			// with neither xsi:type nor a nil marker fails here.
			throw CreateAbstractTypeException(@"RuleSetDefBase", Ns);
		}

		/// <summary>
		/// Reads a RuleSetDef, redirecting to Read_RuleFlowDef when xsi:type names RuleFlowDef. The
		/// return there means a RuleFlowDef converts to RuleSetDef.
		/// </summary>
		private RuleSetDef Read_RuleSetDef(bool isNullable, bool checkType)
		{
			var Type = checkType ? GetXsiType() : null;
			var IsNull = false;
			
			if (isNullable) { IsNull = ReadNull(); }

			// Only types in Ns enter this branch. An xsi:type from another namespace skips it, and
			// the element is then read as a plain RuleSetDef.
			if (checkType && Type != null && Type.Name != @"RuleSetDef" && Type.Namespace == Ns)
			{
				if (Type.Name == @"RuleFlowDef" && Type.Namespace == Ns)
				{
					return Read_RuleFlowDef(isNullable, false);
				}

				// Any other type name in Ns throws, so a RuleSetFolderDef type is rejected where a
				// RuleSetDef is expected.
				throw CreateUnknownTypeException(Type);
			}
			else if (IsNull) { return null; }

			// From here the element is parsed as a RuleSetDef itself.
			RuleSetDef Result = new RuleSetDef();
			
			while (this._reader.MoveToNextAttribute())
			{
				if (Read_RuleRepositoryDefBaseAttribute(Result)
				    || IsXmlnsAttribute(this._reader.Name)) {
					continue;
				}


				UnknownNode(Result, UnknownRuleRepositoryDefBaseAttributeNames);
			}


			if (!MoveToChildElements()) { return Result; }

			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
					if (Read_RuleRepositoryDefBaseElement(Result))
					{ }
					else if (Read_Versions(Result))
					{ }
					else if (this._reader.LocalName == @"Parameters" && this._reader.NamespaceURI == Ns)
					{
						// A nil Parameters element leaves the property unchanged. Otherwise a
						// newly read collection replaces any earlier one, and Rules below behaves
						// the same way.
						if (!ReadNull())
						{
							Result.Parameters = Read_RuleSetParameterDefCollection();
						}
					}
					else if (this._reader.LocalName == @"DefaultActivation" && this._reader.NamespaceURI == Ns)
					{
						// XmlConvert.ToBoolean accepts only true, false, 1 and 0, with surrounding
						// whitespace allowed. Anything else, including "True", throws
						// FormatException.
						Result.DefaultActivation = System.Xml.XmlConvert.ToBoolean(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"FireMode" && this._reader.NamespaceURI == Ns)
					{
						// FireMode text is converted by Read_RuleSetFireMode, and RunMode below by
						// Read_RuleSetRunMode.
						Result.FireMode = Read_RuleSetFireMode(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"RunMode" && this._reader.NamespaceURI == Ns)
					{
						Result.RunMode = Read_RuleSetRunMode(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"Rules" && this._reader.NamespaceURI == Ns)
					{
						if (!ReadNull())
						{
							Result.Rules = Read_RuleElementDefCollection();
						}
					}
					else if (this._reader.LocalName == @"HasContextVersionSettings" && this._reader.NamespaceURI == Ns)
					{
						Result.HasContextVersionSettings = System.Xml.XmlConvert.ToBoolean(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"VersionEffectiveDateFieldName" && this._reader.NamespaceURI == Ns)
					{
						// Both date field names are kept as plain strings. An empty element gives
						// an empty string, not null.
						Result.VersionEffectiveDateFieldName = this._reader.ReadElementString();
					}
					else if (this._reader.LocalName == @"VersionCreatedDateFieldName" && this._reader.NamespaceURI == Ns)
					{
						Result.VersionCreatedDateFieldName = this._reader.ReadElementString();
					}
					else if (this._reader.LocalName == @"Vocabulary" && this._reader.NamespaceURI == Ns)
					{
						// A repeated Vocabulary element replaces the earlier one.
						Result.Vocabulary = Read_VocabularyDef(false, true);
					}
					else
					{
						UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:DefaultActivation, http://www.ixbelix.com/XmlSchema/Schema:FireMode, http://www.ixbelix.com/XmlSchema/Schema:RunMode, http://www.ixbelix.com/XmlSchema/Schema:Rules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:Vocabulary");
					}
				}
				else
				{
					UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:DefaultActivation, http://www.ixbelix.com/XmlSchema/Schema:FireMode, http://www.ixbelix.com/XmlSchema/Schema:RunMode, http://www.ixbelix.com/XmlSchema/Schema:Rules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:Vocabulary");
				}

				this._reader.MoveToContent();
			}

			// Consumes the rule set's end tag so the enclosing collection or folder loop can
			// continue.
			ReadEndElement();

			return Result;
		}

		/// <summary>
		/// Reads a RuleFlowDef. It accepts every child element that Read_RuleSetDef accepts, in the
		/// same order, plus DesignerLayout and AuthoringState. It uses CheckNull and does no
		/// xsi:type redirection of its own.
		/// </summary>
		private RuleFlowDef Read_RuleFlowDef(bool isNullable, bool checkType)
		{
			if (CheckNull("RuleFlowDef", isNullable, checkType)) { return null; }

			RuleFlowDef Result = new RuleFlowDef();
			
			while (this._reader.MoveToNextAttribute())
			{
				if (Read_RuleRepositoryDefBaseAttribute(Result)
				    || IsXmlnsAttribute(this._reader.Name)) {
					continue;
				}


				UnknownNode(Result, UnknownRuleRepositoryDefBaseAttributeNames);
			}


			if (!MoveToChildElements()) { return Result; }

			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
					if (Read_RuleRepositoryDefBaseElement(Result))
					{ }
					else if (Read_Versions(Result))
					{ }
					else if (this._reader.LocalName == @"Parameters" && this._reader.NamespaceURI == Ns)
					{
						if (!ReadNull())
						{
							Result.Parameters = Read_RuleSetParameterDefCollection();
						}
					}
					else if (this._reader.LocalName == @"DefaultActivation" && this._reader.NamespaceURI == Ns)
					{
						Result.DefaultActivation = System.Xml.XmlConvert.ToBoolean(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"FireMode" && this._reader.NamespaceURI == Ns)
					{
						Result.FireMode = Read_RuleSetFireMode(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"RunMode" && this._reader.NamespaceURI == Ns)
					{
						Result.RunMode = Read_RuleSetRunMode(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"Rules" && this._reader.NamespaceURI == Ns)
					{
						if (!ReadNull())
						{
							Result.Rules = Read_RuleElementDefCollection();
						}
					}
					else if (this._reader.LocalName == @"HasContextVersionSettings" && this._reader.NamespaceURI == Ns)
					{
						Result.HasContextVersionSettings = System.Xml.XmlConvert.ToBoolean(this._reader.ReadElementString());
					}
					else if (this._reader.LocalName == @"VersionEffectiveDateFieldName" && this._reader.NamespaceURI == Ns)
					{
						Result.VersionEffectiveDateFieldName = this._reader.ReadElementString();
					}
					else if (this._reader.LocalName == @"VersionCreatedDateFieldName" && this._reader.NamespaceURI == Ns)
					{
						Result.VersionCreatedDateFieldName = this._reader.ReadElementString();
					}
					else if (this._reader.LocalName == @"Vocabulary" && this._reader.NamespaceURI == Ns)
					{
						Result.Vocabulary = Read_VocabularyDef(false, true);
					}
					else if (this._reader.LocalName == @"DesignerLayout" && this._reader.NamespaceURI == Ns)
					{
						// Designer layout and authoring state each have their own reader.
						// AuthoringState is parsed by Read_RuleFlowDesignerState below.
						Result.DesignerLayout = Read_RuleFlowDesignerLayout(false, true);
					}
					else if (this._reader.LocalName == @"AuthoringState" && this._reader.NamespaceURI == Ns)
					{
						Result.AuthoringState = Read_RuleFlowDesignerState(false, true);
					}
					else
					{
						UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:DefaultActivation, http://www.ixbelix.com/XmlSchema/Schema:FireMode, http://www.ixbelix.com/XmlSchema/Schema:RunMode, http://www.ixbelix.com/XmlSchema/Schema:Rules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:Vocabulary, http://www.ixbelix.com/XmlSchema/Schema:DesignerLayout, http://www.ixbelix.com/XmlSchema/Schema:AuthoringState");
					}
				}
				else
				{
					UnknownNode(Result, UnknownRuleRepositoryDefBaseElementNames + @", http://www.ixbelix.com/XmlSchema/Schema:Versions, http://www.ixbelix.com/XmlSchema/Schema:Parameters, http://www.ixbelix.com/XmlSchema/Schema:DefaultActivation, http://www.ixbelix.com/XmlSchema/Schema:FireMode, http://www.ixbelix.com/XmlSchema/Schema:RunMode, http://www.ixbelix.com/XmlSchema/Schema:Rules, http://www.ixbelix.com/XmlSchema/Schema:HasContextVersionSettings, http://www.ixbelix.com/XmlSchema/Schema:VersionEffectiveDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:VersionCreatedDateFieldName, http://www.ixbelix.com/XmlSchema/Schema:Vocabulary, http://www.ixbelix.com/XmlSchema/Schema:DesignerLayout, http://www.ixbelix.com/XmlSchema/Schema:AuthoringState");
				}

				this._reader.MoveToContent();
			}

			ReadEndElement();

			return Result;
		}

		#endregion

		

		

		#region RuleFlowDesignerState

		/// <summary>
		/// Reads the saved designer state of a rule flow: a list of item states, a list of
		/// connection states and a selection flag. Attributes other than namespace declarations are
		/// all reported as unknown.
		/// </summary>
		private RuleFlow.RuleFlowDesignerState Read_RuleFlowDesignerState(bool isNullable, bool checkType)
		{
			if (CheckNull("RuleFlowDesignerState", isNullable, checkType)) { return null; }

			RuleFlow.RuleFlowDesignerState Result = new RuleFlow.RuleFlowDesignerState();

			while (this._reader.MoveToNextAttribute())
			{
				if (IsXmlnsAttribute(this._reader.Name)) { continue; }
				UnknownNode(Result);
			}

			if (!MoveToChildElements()) { return Result; }

			while (_reader.NodeType != XmlNodeType.EndElement && _reader.NodeType != XmlNodeType.None)
			{
				if (this._reader.NodeType == XmlNodeType.Element)
				{
					if (this._reader.LocalName == @"Items" && this._reader.NamespaceURI == Ns)
					{
						if (!ReadNull())
						{
							// The list is created only when missing, so repeated Items wrappers
							// append to one list, and an empty <Items/> leaves an empty list.
							if (Result.Items == null)
							{
								Result.Items = new System.Collections.Generic.List<RuleFlow.RuleFlowDesignerItemState>();
							}

							if (this._reader.IsEmptyElement)
							{
								this._reader.Skip();
							}
							else
							{
								this._reader.ReadStartElement();
								this._reader.MoveToContent();

								while (this._reader.NodeType != XmlNodeType.EndElement && this._reader.NodeType != XmlNodeType.None)
								{
									if (this._reader.NodeType == XmlNodeType.Element)
									{
										if (this._reader.LocalName == @"RuleFlowDesignerItemState" && this._reader.NamespaceURI == Ns)
										{
											// Whatever Read_RuleFlowDesignerItemState returns is
											// added without a check, null included.
											Result.Items.Add(Read_RuleFlowDesignerItemState(true, true));
										}
										else
										{
											UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleFlowDesignerItemState");
										}
									}
									else
									{
										UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleFlowDesignerItemState");
									}

									this._reader.MoveToContent();
								}

								ReadEndElement();
							}
						}
					}
					else if (this._reader.LocalName == @"Connections" && this._reader.NamespaceURI == Ns)
					{
						if (!ReadNull())
						{
							// Connections follows the Items pattern: a nil marker is ignored, the
							// list is created lazily, and repeated wrappers append.
							if (Result.Connections == null)
							{
								Result.Connections = new System.Collections.Generic.List<RuleFlow.RuleFlowConnectionState>();
							}

							if (this._reader.IsEmptyElement)
							{
								this._reader.Skip();
							}
							else
							{
								this._reader.ReadStartElement();
								this._reader.MoveToContent();

								while (this._reader.NodeType != XmlNodeType.EndElement && this._reader.NodeType != XmlNodeType.None)
								{
									if (this._reader.NodeType == XmlNodeType.Element)
									{
										if (this._reader.LocalName == @"RuleFlowConnectionState" && this._reader.NamespaceURI == Ns)
										{
											// Each connection is read with isNullable and
											// checkType true and added unchecked.
											Result.Connections.Add(Read_RuleFlowConnectionState(true, true));
										}
										else
										{
											UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleFlowConnectionState");
										}
									}
									else
									{
										UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:RuleFlowConnectionState");
									}

									this._reader.MoveToContent();
								}

								ReadEndElement();
							}
						}
					}
					else if (this._reader.LocalName == @"IsSelection" && this._reader.NamespaceURI == Ns)
					{
						// Parsed with XmlConvert.ToBoolean, so only true, false, 1 or 0 are
						// accepted. A repeated IsSelection element keeps the last value.
						Result.IsSelection = System.Xml.XmlConvert.ToBoolean(this._reader.ReadElementString());
					}
					else
					{
						UnknownNode(Result, @"http://www.ixbelix.com/XmlSchema/Schema:Items, http://www.ixbelix.com/XmlSchema/Schema:Connections, http://www.ixbelix.com/XmlSchema/Schema:IsSelection");
					}
				}
				else
				{
					UnknownNode(Result, @"http://www.ixbelix.com/XmlSchema/Schema:Items, http://www.ixbelix.com/XmlSchema/Schema:Connections, http://www.ixbelix.com/XmlSchema/Schema:IsSelection");
				}

				this._reader.MoveToContent();
			}

			// Consumes the state element's end tag so the caller's RuleFlowDef loop resumes at the
			// next sibling.
			ReadEndElement();

			return Result;
		}

		#endregion

		#endregion

		#endregion
	}
}
