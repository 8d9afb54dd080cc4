/*
 * Turns XML elements that describe rule actions into their RuleElements objects, with one reader
 * method per element type. The action types covered are mail-attachment arguments, field
 * invalidation, value assignment, collection sort and copy, rule-set halt, activation and
 * deactivation of rule sets and categories, and member rule-set execution. Every element reader
 * makes the same pass over the shared _reader. CheckNull may end it with null; otherwise each
 * attribute goes to the common base-attribute reader, and each child element goes first to the
 * common base-element reader, then in most methods to Read_Versions, and only then is matched by
 * local name and the Ns namespace. Expression children are delegated to Read_CalcDef, enum text
 * goes through the static string-to-enum switches, and list wrappers loop over repeated items.
 * Read_HaltRuleSetActionDef can also reparse XML kept in an attribute group, so its result may be
 * a different definition type.
 */
using System;
using System.Xml;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Serialization
{
	internal sealed partial class RuleXmlReader
	{
		/// <summary>
		/// Reads one mail-attachment argument, whose only own child is ArgValue, parsed as an
		/// expression. Unlike most readers here it does not offer children to Read_Versions, so a
		/// Versions child that the base-element reader does not take ends up in UnknownNode.
		/// </summary>
		private IxbeLix.Repository.RuleElements.SendMailActionAttachmentDef Read_SendMailActionAttachmentDef(bool isNullable, bool checkType) {
			// A true result from CheckNull means the element stands for null, so null is returned
			// before any attribute is read; isNullable and checkType are passed through unchanged.
			if ( CheckNull ( "SendMailActionAttachmentDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.SendMailActionAttachmentDef o = new IxbeLix.Repository.RuleElements.SendMailActionAttachmentDef();
			// MoveToNextAttribute walks every attribute of the start tag. Each one is first
			// offered to the shared base-attribute reader, namespace declarations are passed over
			// quietly, and anything else goes to UnknownNode with the list of accepted base
			// attribute names.
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			// When there is no child content to read, o is returned with only its attribute values
			// set, and no ReadEndElement call is made here.
			if ( ! MoveToChildElements() ) {
				return o;
			}

			// The loop stops at the parent's end tag, or at NodeType None when the input runs out.
			// Each pass relies on its handler consuming the current node, so that the
			// MoveToContent at the bottom lands on a new one.
			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					// Short-circuit order matters here: the shared base-element reader gets first
					// claim on every child, and only a child it does not consume is matched by
					// name.
					if ( ! Read_RuleRepositoryDefBaseElement (o) ) {
						if ( _reader.LocalName == "ArgValue" && _reader.NamespaceURI == Ns ) {
							// ArgValue is read as non-nullable with type checking. A second
							// ArgValue child replaces the first, since the property is simply
							// assigned.
							o.ArgValue = Read_CalcDef ( false, true );
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ArgValue" );
						}
					}
				} else {
					// Non-element nodes such as stray text are reported with the same
					// expected-name list as an unknown element.
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ArgValue" );
				}
				// MoveToContent skips whitespace, comments and processing instructions, so the
				// loop condition sees the next element or end tag.
				_reader.MoveToContent ();
			}

			ReadEndElement () ;

			return o;
		}

		/// <summary>
		/// Reads a set-field-invalid action, where Message is an expression and FieldName is plain
		/// text. Each child goes to the base-element reader first, then to Read_Versions, before
		/// the names of this type are tried.
		/// </summary>
		private IxbeLix.Repository.RuleElements.SetFieldInvalidActionDef Read_SetFieldInvalidActionDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "SetFieldInvalidActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.SetFieldInvalidActionDef o = new IxbeLix.Repository.RuleElements.SetFieldInvalidActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					// Read_Versions is only called when the base reader declined the child, so a
					// name that both could accept is always taken by the base reader.
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "Message" && _reader.NamespaceURI == Ns ) {
							o.Message = Read_CalcDef ( false, true );
						}
						else if ( _reader.LocalName == "FieldName" && _reader.NamespaceURI == Ns ) {
							// ReadElementString returns the element's text and leaves the reader
							// after its end tag. Under XmlReader rules it throws if the element
							// holds child elements.
							o.FieldName = _reader.ReadElementString ();
						} else {
							// The unknown-node message lists every child name this reader accepts,
							// base names first, so this text has to be kept in step with the
							// branches above.
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Message, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":FieldName" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Message, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":FieldName" );
				}
				_reader.MoveToContent ();
			}

			ReadEndElement();

			return o;
		}

		/// <summary>
		/// Reads a set-value action whose target Element and assigned Value are both expressions
		/// delegated to Read_CalcDef. A later duplicate of either child overwrites the earlier one.
		/// </summary>
		private IxbeLix.Repository.RuleElements.SetValueActionDef Read_SetValueActionDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "SetValueActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.SetValueActionDef o = new IxbeLix.Repository.RuleElements.SetValueActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "Element" && _reader.NamespaceURI == Ns ) {
							o.Element = Read_CalcDef ( false, true );
						}
						else if ( _reader.LocalName == "Value" && _reader.NamespaceURI == Ns ) {
							o.Value = Read_CalcDef ( false, true );
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Element, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Value" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Element, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Value" );
				}
				_reader.MoveToContent ();
			}

			ReadEndElement();

			return o;
		}

		/// <summary>
		/// Reads a sort action. CollectionToSort is an expression, and SortFields is a wrapper
		/// element whose NameSortOrderDef items are appended to o.SortFields in document order.
		/// </summary>
		private IxbeLix.Repository.RuleElements.SortCollectionActionDef Read_SortCollectionActionDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "SortCollectionActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.SortCollectionActionDef o = new IxbeLix.Repository.RuleElements.SortCollectionActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "CollectionToSort" && _reader.NamespaceURI == Ns ) {
							o.CollectionToSort = Read_CalcDef ( false, true );
						}
						else if ( _reader.LocalName == "SortFields" && _reader.NamespaceURI == Ns ) {
							// ReadNull gets the first say on the wrapper; when it reports true, no
							// item is added to SortFields.
							if ( !ReadNull () ) {
								// An empty SortFields tag has no end tag, so treating it as
								// open-and-close would run into the parent's end tag; Skip moves
								// past it instead and nothing is added.
								if (_reader.IsEmptyElement) {
									_reader.Skip();
								}
								else {
									// Enters the wrapper; MoveToContent then positions the reader
									// on its first item or on its end tag.
									_reader.ReadStartElement();
									_reader.MoveToContent();

									while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
										if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
											if (_reader.LocalName == "NameSortOrderDef" && _reader.NamespaceURI == Ns) {
												// Items are read with isNullable true, and whatever
												// the item reader returns is added as is. The list
												// is added to rather than replaced, so two
												// SortFields wrappers combine their items.
												o.SortFields.Add ( Read_NameSortOrderDef ( true, true ) );
											}
											else {
												// Inside the wrapper the object passed to
												// UnknownNode is null rather than o, and
												// NameSortOrderDef is the only accepted name.
												UnknownNode((object) null, "http://www.ixbelix.com/XmlSchema/Schema:NameSortOrderDef");
											}
										} else {
											UnknownNode((object) null, "http://www.ixbelix.com/XmlSchema/Schema:NameSortOrderDef");
										}
										_reader.MoveToContent();
									}
									// Consumes the wrapper's end tag; the outer MoveToContent then
									// moves on to the action's next child.
									ReadEndElement();
								}
							}
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":CollectionToSort, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":SortFields" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":CollectionToSort, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":SortFields" );
				}
				_reader.MoveToContent ();
			}

			ReadEndElement();

			return o;
		}

		/// <summary>
		/// Reads a copy-collection action with six own children. Three are expressions (source,
		/// target and member filter), plus the CopyMode enum text, a SortFields list in the same
		/// wrapper form as the sort action, and the AppendToTargetCollection flag.
		/// </summary>
		private IxbeLix.Repository.RuleElements.CopyCollectionActionDef Read_CopyCollectionActionDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "CopyCollectionActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.CopyCollectionActionDef o = new IxbeLix.Repository.RuleElements.CopyCollectionActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			// Children are matched by name on each pass, so their order in the XML is not checked.
			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "FromCollection" && _reader.NamespaceURI == Ns ) {
							o.FromCollection = Read_CalcDef ( false, true );
						}
						else if ( _reader.LocalName == "ToCollection" && _reader.NamespaceURI == Ns ) {
							o.ToCollection = Read_CalcDef ( false, true );
						}
						else if ( _reader.LocalName == "CopyFromCollectionMemberFilter" && _reader.NamespaceURI == Ns ) {
							o.CopyFromCollectionMemberFilter = Read_CalcDef ( false, true );
						}
						else if ( _reader.LocalName == "CopyMode" && _reader.NamespaceURI == Ns ) {
							// The element text is mapped exactly. For example, "ShallowCopy" gives
							// CopyMode.ShallowCopy, while " ShallowCopy" or "shallowcopy" reaches
							// the default case and throws.
							o.CopyMode = Read_CopyMode ( _reader.ReadElementString () );
						}
						else if ( _reader.LocalName == "SortFields" && _reader.NamespaceURI == Ns ) {
							if ( !ReadNull () ) {
								if (_reader.IsEmptyElement) {
									_reader.Skip();
								}
								else {
									_reader.ReadStartElement();
									_reader.MoveToContent();

									while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
										if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
											if (_reader.LocalName == "NameSortOrderDef" && _reader.NamespaceURI == Ns) {
												o.SortFields.Add ( Read_NameSortOrderDef ( true, true ) );
											}
											else {
												UnknownNode((object) null, "http://www.ixbelix.com/XmlSchema/Schema:NameSortOrderDef");
											}
										} else {
											UnknownNode((object) null, "http://www.ixbelix.com/XmlSchema/Schema:NameSortOrderDef");
										}
										_reader.MoveToContent();
									}
									ReadEndElement();
								}
							}
						}
						else if ( _reader.LocalName == "AppendToTargetCollection" && _reader.NamespaceURI == Ns ) {
							// XmlConvert.ToBoolean accepts true, false, 1 and 0, with surrounding
							// whitespace trimmed. For example, "1" sets the flag to true, while
							// "True" throws a FormatException.
							o.AppendToTargetCollection = System.Xml.XmlConvert.ToBoolean ( _reader.ReadElementString () );
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":FromCollection, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ToCollection, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":CopyFromCollectionMemberFilter, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":CopyMode, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":SortFields, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":AppendToTargetCollection" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":FromCollection, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ToCollection, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":CopyFromCollectionMemberFilter, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":CopyMode, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":SortFields, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":AppendToTargetCollection" );
				}
				_reader.MoveToContent ();
			}

			ReadEndElement();

			return o;
		}

		/// <summary>
		/// Maps CopyMode element text to the enum by an exact, case-sensitive string match. Any
		/// other value throws the exception built by CreateUnknownConstantException, naming the
		/// text and the enum type.
		/// </summary>
		private static IxbeLix.Repository.RuleElements.CopyMode Read_CopyMode(string s) {
			switch (s) {
				case @"None":
					return IxbeLix.Repository.RuleElements.CopyMode.None;
				case @"ByReference":
					return IxbeLix.Repository.RuleElements.CopyMode.ByReference;
				case @"ShallowCopy":
					return IxbeLix.Repository.RuleElements.CopyMode.ShallowCopy;
				case @"DeepCopy":
					return IxbeLix.Repository.RuleElements.CopyMode.DeepCopy;
				default:
					throw CreateUnknownConstantException(s, typeof (IxbeLix.Repository.RuleElements.CopyMode));
			}
		}

		/// <summary>
		/// Public entry point for halt actions. Its return type is the broader RuleElementDef
		/// because the result may be either the halt action itself or whatever
		/// Read_ExecuteDecisionActionDef builds from it. The getExecuteDecisionActionDef callback
		/// is only passed on to that call.
		/// </summary>
		public IxbeLix.Repository.RuleElements.RuleElementDef Read_HaltRuleSetActionDef (bool isNullable, bool checkType, Func<IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef> getExecuteDecisionActionDef) {
			if ( CheckNull ( "HaltRuleSetActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.HaltRuleSetActionDef o = new IxbeLix.Repository.RuleElements.HaltRuleSetActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "HaltAllRuleExecution" && _reader.NamespaceURI == Ns ) {
							// HaltAllRuleExecution is parsed with XmlConvert.ToBoolean, so any
							// text other than true, false, 1 or 0 throws instead of defaulting to
							// false.
							o.HaltAllRuleExecution = System.Xml.XmlConvert.ToBoolean ( _reader.ReadElementString () );
						}
						else if ( _reader.LocalName == "MessageText" && _reader.NamespaceURI == Ns ) {
							// MessageText is an expression, not plain text, so it goes through
							// Read_CalcDef.
							o.MessageText = Read_CalcDef ( false, true );
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":HaltAllRuleExecution, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":MessageText" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":HaltAllRuleExecution, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":MessageText" );
				}
				_reader.MoveToContent ();
			}

			// The end tag is consumed before any attribute-held XML is parsed, so the outer reader
			// is left past the halt element whichever object is returned.
			ReadEndElement();

			// Once the element is fully read, the reserved attribute group may hold an entry keyed
			// by the ExecuteDecisionActionDef type name, whose text is a separate XML fragment.
			if (o.Attributes.Contains(RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey)) {
				string executeDecisionXml = o.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey][typeof(IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef).Name];
				// Null, empty or whitespace-only text means there is nothing to reparse, and the
				// plain halt action is returned.
				if (!string.IsNullOrWhiteSpace(executeDecisionXml)) {
					// Both using blocks dispose the string and XML readers when the nested call
					// returns or throws, so the fragment has to be read completely within that
					// call.
					using (var sr = new System.IO.StringReader(executeDecisionXml))
					using (var xmlReader = System.Xml.XmlReader.Create(sr)) {
						// A fresh RuleXmlReader over the fragment leaves the outer _reader's
						// position untouched. The halt action o is handed to
						// Read_ExecuteDecisionActionDef, whose result replaces o as the return
						// value.
						var reader = new RuleXmlReader(xmlReader);
						return reader.Read_ExecuteDecisionActionDef(o, getExecuteDecisionActionDef);
					}
				}
			}
			return o;
		}

		/// <summary>
		/// Reads an activate-rule-set action, where Target is plain text and ActivationType is enum
		/// text mapped by Read_RuleSetActivationType.
		/// </summary>
		private IxbeLix.Repository.RuleElements.ActivateRuleSetActionDef Read_ActivateRuleSetActionDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "ActivateRuleSetActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.ActivateRuleSetActionDef o = new IxbeLix.Repository.RuleElements.ActivateRuleSetActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "Target" && _reader.NamespaceURI == Ns ) {
							o.Target = _reader.ReadElementString ();
						}
						else if ( _reader.LocalName == "ActivationType" && _reader.NamespaceURI == Ns ) {
							// For example, "ByName" yields RuleSetActivationType.ByName, while any
							// other text, including a different letter case, throws from
							// Read_RuleSetActivationType.
							o.ActivationType = Read_RuleSetActivationType ( _reader.ReadElementString () );
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Target, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ActivationType" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Target, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ActivationType" );
				}
				_reader.MoveToContent ();
			}

			ReadEndElement();

			return o;
		}

		/// <summary>
		/// Reads a deactivate-rule-set action with the same children and handling as the activate
		/// reader above; it differs only in the object type it builds.
		/// </summary>
		private IxbeLix.Repository.RuleElements.DeactivateRuleSetActionDef Read_DeactivateRuleSetActionDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "DeactivateRuleSetActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.DeactivateRuleSetActionDef o = new IxbeLix.Repository.RuleElements.DeactivateRuleSetActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "Target" && _reader.NamespaceURI == Ns ) {
							o.Target = _reader.ReadElementString ();
						}
						else if ( _reader.LocalName == "ActivationType" && _reader.NamespaceURI == Ns ) {
							o.ActivationType = Read_RuleSetActivationType ( _reader.ReadElementString () );
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Target, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ActivationType" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Target, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ActivationType" );
				}
				_reader.MoveToContent ();
			}

			ReadEndElement();

			return o;
		}

		/// <summary>
		/// Exact, case-sensitive mapping with two accepted values. Unknown text throws the
		/// exception from CreateUnknownConstantException rather than falling back to a default.
		/// </summary>
		private static IxbeLix.Repository.RuleElements.RuleSetActivationType Read_RuleSetActivationType(string s) {
			switch (s) {
				case @"ByName":
					return IxbeLix.Repository.RuleElements.RuleSetActivationType.ByName;
				case @"ByInstance":
					return IxbeLix.Repository.RuleElements.RuleSetActivationType.ByInstance;
				default:
					throw CreateUnknownConstantException(s, typeof (IxbeLix.Repository.RuleElements.RuleSetActivationType));
			}
		}

		/// <summary>
		/// Reads an activate-category action whose only own child is Target, as plain text.
		/// </summary>
		private IxbeLix.Repository.RuleElements.ActivateCategoryActionDef Read_ActivateCategoryActionDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "ActivateCategoryActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.ActivateCategoryActionDef o = new IxbeLix.Repository.RuleElements.ActivateCategoryActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "Target" && _reader.NamespaceURI == Ns ) {
							// A repeated Target overwrites the earlier value, so the last one in
							// the document wins.
							o.Target = _reader.ReadElementString ();
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Target" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Target" );
				}
				_reader.MoveToContent ();
			}

			ReadEndElement();

			return o;
		}

		/// <summary>
		/// Has the same structure as the activate-category reader but builds a
		/// DeactivateCategoryActionDef.
		/// </summary>
		private IxbeLix.Repository.RuleElements.DeactivateCategoryActionDef Read_DeactivateCategoryActionDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "DeactivateCategoryActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.DeactivateCategoryActionDef o = new IxbeLix.Repository.RuleElements.DeactivateCategoryActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "Target" && _reader.NamespaceURI == Ns ) {
							o.Target = _reader.ReadElementString ();
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Target" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Target" );
				}
				_reader.MoveToContent ();
			}

			ReadEndElement();

			return o;
		}

		/// <summary>
		/// Reads an execute-member-rule-set action. Collection, RuleSet and FilteredBy are
		/// expressions, and ParameterValues is a wrapper list of ExecuteActionParamDef items.
		/// </summary>
		private IxbeLix.Repository.RuleElements.ExecuteMemberRuleSetActionDef Read_ExecuteMemberRuleSetActionDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "ExecuteMemberRuleSetActionDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.ExecuteMemberRuleSetActionDef o = new IxbeLix.Repository.RuleElements.ExecuteMemberRuleSetActionDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) && ! Read_Versions (o) ) {
						if ( _reader.LocalName == "Collection" && _reader.NamespaceURI == Ns ) {
							o.Collection = Read_CalcDef ( false, true );
						}
						else if ( _reader.LocalName == "RuleSet" && _reader.NamespaceURI == Ns ) {
							o.RuleSet = Read_CalcDef ( false, true );
						}
						else if ( _reader.LocalName == "FilteredBy" && _reader.NamespaceURI == Ns ) {
							o.FilteredBy = Read_CalcDef ( false, true );
						}
						else if ( _reader.LocalName == "ParameterValues" && _reader.NamespaceURI == Ns ) {
							// Uses the same wrapper handling as SortFields: ReadNull first, an
							// empty tag is skipped, and otherwise items are appended to
							// o.ParameterValues until the wrapper's end tag.
							if ( !ReadNull () ) {
								if (_reader.IsEmptyElement) {
									_reader.Skip();
								}
								else {
									_reader.ReadStartElement();
									_reader.MoveToContent();

									while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
										if (_reader.NodeType == System.Xml.XmlNodeType.Element) {
											if (_reader.LocalName == "ExecuteActionParamDef" && _reader.NamespaceURI == Ns) {
												// Each parameter is read through
												// Read_ExecuteActionParamDef below with isNullable
												// true, and the returned value is added as is.
												o.ParameterValues.Add ( Read_ExecuteActionParamDef ( true, true ) );
											}
											else {
												UnknownNode((object) null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteActionParamDef");
											}
										} else {
											UnknownNode((object) null, "http://www.ixbelix.com/XmlSchema/Schema:ExecuteActionParamDef");
										}
										_reader.MoveToContent();
									}
									ReadEndElement();
								}
							}
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Collection, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":RuleSet, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":FilteredBy, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ParameterValues" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Versions, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":Collection, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":RuleSet, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":FilteredBy, " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ParameterValues" );
				}
				_reader.MoveToContent ();
			}

			ReadEndElement();

			return o;
		}

		/// <summary>
		/// Reads one parameter value for member rule-set execution. It has the same single ArgValue
		/// child as the mail-attachment reader and, like it, does not consult Read_Versions.
		/// </summary>
		private IxbeLix.Repository.RuleElements.ExecuteActionParamDef Read_ExecuteActionParamDef (bool isNullable, bool checkType) {
			if ( CheckNull ( "ExecuteActionParamDef", isNullable, checkType ) ) {
				return null;
			}
			IxbeLix.Repository.RuleElements.ExecuteActionParamDef o = new IxbeLix.Repository.RuleElements.ExecuteActionParamDef();
			while ( _reader.MoveToNextAttribute () ) {
				if ( ! Read_RuleRepositoryDefBaseAttribute ( o ) && ! IsXmlnsAttribute ( _reader.Name ) ) {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseAttributeNames );
				}
			}

			if ( ! MoveToChildElements() ) {
				return o;
			}

			while ( _reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None) {
				if ( _reader.NodeType == System.Xml.XmlNodeType.Element ) {
					if ( ! Read_RuleRepositoryDefBaseElement (o) ) {
						if ( _reader.LocalName == "ArgValue" && _reader.NamespaceURI == Ns ) {
							o.ArgValue = Read_CalcDef ( false, true );
						} else {
							UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ArgValue" );
						}
					}
				} else {
					UnknownNode ( (object) o, UnknownRuleRepositoryDefBaseElementNames + ", " + "http://www.ixbelix.com/XmlSchema/Schema" + ":ArgValue" );
				}
				_reader.MoveToContent ();
			}

			// Closes the parameter element so the calling ParameterValues loop resumes at the next
			// sibling.
			ReadEndElement();

			return o;
		}
	}
}
