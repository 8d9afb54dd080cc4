/*
 * Builds template and placeholder definition objects by reading XML from the shared `_reader`
 * field. The readers for the two abstract kinds, DefTemplateBaseDef and PlaceholderValueDef, read
 * `xsi:type` and hand off to a concrete reader, passing `checkType` as false. Each concrete reader
 * creates its object and offers every attribute to the shared base-attribute reader. It then walks
 * the child elements, matching each by local name and the `Ns` namespace, and sends anything it
 * does not recognise to UnknownNode. It finishes with ReadEndElement. Child collections are read
 * by nested loops over wrapper elements, and TemplateScopeValues supplies the name-to-number table
 * for parsing TemplateScope text.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.Vocabulary.DefTemplates;
namespace IxbeLix.Repository.Serialization
{
	internal sealed partial class RuleXmlReader
	{
		/// <summary>
		/// Lookup table that ToEnum uses to turn TemplateScope names into numbers. It is built on
		/// the first read, cached in `_templateScopeValues`, and every later read returns that same
		/// instance.
		/// </summary>
		internal System.Collections.Hashtable TemplateScopeValues
		{
			get
			{
				if ((this._templateScopeValues == null))
				{
					System.Collections.Hashtable h = new System.Collections.Hashtable();
					// Values are stored as boxed `long`. Read_TemplateScope narrows the result to
					// Int32 before casting it to the enum.
					h.Add("Disabled", ((long)(0)));
					h.Add("Local", ((long)(1)));
					h.Add("Referenced", ((long)(2)));
					this._templateScopeValues = h;
				}
				return this._templateScopeValues;
			}
		}
		
		/// <summary>
		/// Converts the text of a TemplateScope value through ToEnum and the table above. For
		/// example, "Referenced" maps to 2L, then Int32 2, then TemplateScope value 2.
		/// </summary>
		private IxbeLix.Repository.Vocabulary.TemplateScope Read_TemplateScope(string s)
		{
			return ((IxbeLix.Repository.Vocabulary.TemplateScope)(System.Int32)(ToEnum(s, this.TemplateScopeValues, "global::IxbeLix.Repository.Vocabulary.TemplateScope")));
		}
		
		/// <summary>
		/// Reader for the abstract template base. It never builds a DefTemplateBaseDef of its own:
		/// it either hands off to a concrete reader chosen by `xsi:type`, returns null for a nil
		/// element, or throws.
		/// </summary>
		private IxbeLix.Repository.Vocabulary.DefTemplateBaseDef Read_DefTemplateBaseDef(bool isNullable, bool checkType)
		{
			// The `xsi:type` attribute is read only when the caller asks for type checking.
			// Otherwise `xsiType` stays null and the dispatch below is skipped.
			System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
			bool isNull = false;
			// The nil check runs only for nullable positions, so a non-nullable element marked nil
			// still reaches the abstract-type exception.
			if (isNullable) isNull = this.ReadNull();
			// Dispatch runs only when a type is given and that type is not the abstract base
			// itself. A missing type, or one naming the base, falls through to the nil check at
			// the end.
			if (checkType && ((object)xsiType != null) && xsiType.Name != "DefTemplateBaseDef")
			{
				// The type's namespace must equal `Ns` by exact ordinal comparison. A matching
				// name in any other namespace is reported as an unknown type.
				if (!xsiType.Namespace.Equals(Ns, StringComparison.Ordinal))
					throw this.CreateUnknownTypeException(xsiType);
				// Each concrete reader is called with `checkType` false, so it does not read or
				// test `xsi:type` a second time. `isNullable` is passed through unchanged.
				switch (xsiType.Name)
				{
				case "ExecuteWebServiceTemplateDef":
					return this.Read_ExecuteWebServiceTemplateDef(isNullable, false);
				case "RemoveCollectionMemberTemplateDef":
					return this.Read_RemoveCollectionMemberTemplateDef(isNullable, false);
				case "ActivateCategoryTemplateDefBase":
					return this.Read_ActivateCategoryTemplateDefBase(isNullable, false);
				case "DeactivateCategoryTemplateDef":
					return this.Read_DeactivateCategoryTemplateDef(isNullable, false);
				case "ActivateCategoryTemplateDef":
					return this.Read_ActivateCategoryTemplateDef(isNullable, false);
				case "ActivateRuleSetTemplateDefBase":
					return this.Read_ActivateRuleSetTemplateDefBase(isNullable, false);
				case "DeactivateRuleSetTemplateDef":
					return this.Read_DeactivateRuleSetTemplateDef(isNullable, false);
				case "ActivateRuleSetTemplateDef":
					return this.Read_ActivateRuleSetTemplateDef(isNullable, false);
				case "SortCollectionTemplateDef":
					return this.Read_SortCollectionTemplateDef(isNullable, false);
				case "ExecuteSqlQueryTemplateDef":
					return this.Read_ExecuteSqlQueryTemplateDef(isNullable, false);
				case "ClearCollectionTemplateDef":
					return this.Read_ClearCollectionTemplateDef(isNullable, false);
				case "ExecuteMethodTemplateDef":
					return this.Read_ExecuteMethodTemplateDef(isNullable, false);
				case "ExecuteRestServiceTemplateDef":
					return this.Read_ExecuteRestServiceTemplateDef(isNullable, false);
				case "NotificationTemplateDef":
					// This is the only case that passes a third argument,
					// `CreateExecuteDecisionTemplateDef`, to its reader.
					return this.Read_NotificationTemplateDef(isNullable, false, CreateExecuteDecisionTemplateDef);
				case "AddCollectionMemberTemplateDef":
					return this.Read_AddCollectionMemberTemplateDef(isNullable, false);
				case "ExecuteRulesetTemplateDef":
					return this.Read_ExecuteRulesetTemplateDef(isNullable, false);
				case "ExecuteMemberRulesetTemplateDef":
					return this.Read_ExecuteMemberRulesetTemplateDef(isNullable, false);
				case "AssignmentTemplateDef":
					return this.Read_AssignmentTemplateDef(isNullable, false);
				default:
					throw this.CreateUnknownTypeException(xsiType);
				}
			}
			// Example: an element marked nil with no `xsi:type` returns null here. The same
			// element without nil throws the abstract-type exception on the next line.
			if (isNull) return null;
			throw this.CreateAbstractTypeException("DefTemplateBaseDef", Ns);
		}
		
		/// <summary>
		/// Reads one web-service template. Attributes come first, then child elements in any order
		/// until the closing tag. Known children fill the object, and anything else is reported
		/// through UnknownNode.
		/// </summary>
		private ExecuteWebServiceTemplateDef Read_ExecuteWebServiceTemplateDef(bool isNullable, bool checkType)
		{
			// When CheckNull returns true, the method returns null before any attribute or child
			// is read.
			if ((this.CheckNull("ExecuteWebServiceTemplateDef", isNullable, checkType))) return null;
			ExecuteWebServiceTemplateDef o = new ExecuteWebServiceTemplateDef();
			// Each attribute is first offered to the shared base-attribute reader. Namespace
			// declarations are then let through, and any other attribute is reported with the list
			// of expected base attribute names.
			while (_reader.MoveToNextAttribute())
			{
				if (!(Read_RuleRepositoryDefBaseAttribute(o) || this.IsXmlnsAttribute(_reader.Name)))
					UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
			}
			// When MoveToChildElements returns false, the object is returned holding only its
			// attribute values, and this method does not call ReadEndElement.
			if (!this.MoveToChildElements()) return o;
			// The loop stops at the parent's end tag or when the reader reaches `None`, which is
			// the end of input.
			while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (_reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					// The base-element and template-element readers get each child first. A child
					// they accept is never compared with the web-service names below, so their
					// names take precedence.
					if (!(Read_RuleRepositoryDefBaseElement(o) || Read_TemplateDefElement(o)))
					{
						{
							if (((_reader.LocalName == "WebServiceEndPointName") && _reader.NamespaceURI == Ns))
							{
								// ReadElementString takes the element's text and moves the reader
								// past its end tag, which is what lets the loop advance.
								o.WebServiceEndPointName = _reader.ReadElementString();
							}
							else if (((_reader.LocalName == "OperationName") && _reader.NamespaceURI == Ns))
							{
								o.OperationName = _reader.ReadElementString();
							}
							else if (((_reader.LocalName == "Retry") && _reader.NamespaceURI == Ns))
							{
								// XmlConvert.ToInt32 throws on text that is not an integer or is
								// out of Int32 range. For example, "2147483648" fails, so one bad
								// Retry value stops the whole read.
								o.Retry = System.Xml.XmlConvert.ToInt32(_reader.ReadElementString());
							}
							else if (((_reader.LocalName == "TimeoutMs") && _reader.NamespaceURI == Ns))
							{
								o.TimeoutMs = System.Xml.XmlConvert.ToInt32(_reader.ReadElementString());
							}
							else if (((_reader.LocalName == "Inputs") && _reader.NamespaceURI == Ns))
							{
								// A nil Inputs element leaves `o.Inputs` as it was, which is null
								// unless an earlier Inputs element created it.
								if (!(this.ReadNull()))
								{
									// The collection is created only if it is missing. A second
									// Inputs element therefore appends to the first: two wrappers
									// with one TypeMapping each give two entries.
									if ((o.Inputs == null)) o.Inputs = new IxbeLix.Repository.RuleElements.TypeMappingCollection();
									// An empty `<Inputs/>` is skipped after the collection is
									// created. This produces an empty collection rather than null,
									// so it stays distinct from a missing element.
									if (_reader.IsEmptyElement) { _reader.Skip(); }
									else
									{
										// ReadStartElement steps inside the wrapper. MoveToContent
										// then skips whitespace and comments so the loop starts on
										// a real node.
										_reader.ReadStartElement();
										_reader.MoveToContent();
										while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
										{
											if (_reader.NodeType == System.Xml.XmlNodeType.Element)
											{
												// Each TypeMapping is read as nullable with type
												// checking on. Any other child element, or stray
												// text, is reported with a null owner and the single
												// expected name.
												if (((_reader.LocalName == "TypeMapping") && _reader.NamespaceURI == Ns)) { o.Inputs.Add(Read_TypeMapping(true, true)); }
												else
													UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TypeMapping");
											}
											else
												UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TypeMapping");
											// Moving to content after each item skips whitespace
											// between items. Without it, the loop could stop on a
											// whitespace node.
											_reader.MoveToContent();
										}
										// Consumes the wrapper's own end tag, so the outer loop
										// resumes at the next sibling of Inputs.
										ReadEndElement();
									}
								}
							}
							else if (((_reader.LocalName == "Outputs") && _reader.NamespaceURI == Ns))
							{
								// Outputs follows the same rules as Inputs: nil leaves it
								// untouched, it is created only if missing, and an empty element
								// gives an empty collection.
								if (!(this.ReadNull()))
								{
									if ((o.Outputs == null)) o.Outputs = new IxbeLix.Repository.RuleElements.TypeMappingCollection();
									if (_reader.IsEmptyElement) { _reader.Skip(); }
									else
									{
										_reader.ReadStartElement();
										_reader.MoveToContent();
										while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
										{
											if (_reader.NodeType == System.Xml.XmlNodeType.Element)
											{
												if (((_reader.LocalName == "TypeMapping") && _reader.NamespaceURI == Ns)) { o.Outputs.Add(Read_TypeMapping(true, true)); }
												else
													UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TypeMapping");
											}
											else
												UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TypeMapping");
											_reader.MoveToContent();
										}
										ReadEndElement();
									}
								}
							}
							else if (((_reader.LocalName == "RequestHeaders") && _reader.NamespaceURI == Ns))
							{
								// RequestHeaders uses the same TypeMapping wrapper pattern, with
								// the same handling of nil, repeated and empty elements.
								if (!(this.ReadNull()))
								{
									if ((o.RequestHeaders == null)) o.RequestHeaders = new IxbeLix.Repository.RuleElements.TypeMappingCollection();
									if (_reader.IsEmptyElement) { _reader.Skip(); }
									else
									{
										_reader.ReadStartElement();
										_reader.MoveToContent();
										while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
										{
											if (_reader.NodeType == System.Xml.XmlNodeType.Element)
											{
												if (((_reader.LocalName == "TypeMapping") && _reader.NamespaceURI == Ns)) { o.RequestHeaders.Add(Read_TypeMapping(true, true)); }
												else
													UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TypeMapping");
											}
											else
												UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TypeMapping");
											_reader.MoveToContent();
										}
										ReadEndElement();
									}
								}
							}
							else if (((_reader.LocalName == "ResponseHeaders") && _reader.NamespaceURI == Ns))
							{
								// ResponseHeaders also uses the TypeMapping wrapper pattern. The
								// fallback after it reports any unmatched child with the full list
								// of expected names.
								if (!(this.ReadNull()))
								{
									if ((o.ResponseHeaders == null)) o.ResponseHeaders = new IxbeLix.Repository.RuleElements.TypeMappingCollection();
									if (_reader.IsEmptyElement) { _reader.Skip(); }
									else
									{
										_reader.ReadStartElement();
										_reader.MoveToContent();
										while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
										{
											if (_reader.NodeType == System.Xml.XmlNodeType.Element)
											{
												if (((_reader.LocalName == "TypeMapping") && _reader.NamespaceURI == Ns)) { o.ResponseHeaders.Add(Read_TypeMapping(true, true)); }
												else
													UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TypeMapping");
											}
											else
												UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:TypeMapping");
											_reader.MoveToContent();
										}
										ReadEndElement();
									}
								}
							}
							else
								UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", ", UnknownTemplateDefElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:WebServiceEndPointName, http://www.ixbelix.com/XmlSchema/Schema:OperationName, http://www.ixbelix.com/XmlSchema/Schema:Retry, http://www.ixbelix.com/XmlSchema/Schema:TimeoutMs, http://www.ixbelix.com/XmlSchema/Schema:Inputs, http://www.ixbelix.com/XmlSchema/Schema:Outputs, http://www.ixbelix.com/XmlSchema/Schema:RequestHeaders, http://www.ixbelix.com/XmlSchema/Schema:ResponseHeaders"));
						}
					}
				}
				else
					UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", ", UnknownTemplateDefElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:WebServiceEndPointName, http://www.ixbelix.com/XmlSchema/Schema:OperationName, http://www.ixbelix.com/XmlSchema/Schema:Retry, http://www.ixbelix.com/XmlSchema/Schema:TimeoutMs, http://www.ixbelix.com/XmlSchema/Schema:Inputs, http://www.ixbelix.com/XmlSchema/Schema:Outputs, http://www.ixbelix.com/XmlSchema/Schema:RequestHeaders, http://www.ixbelix.com/XmlSchema/Schema:ResponseHeaders"));
				// Moves past whitespace or comments after each child so the loop test sees the
				// next element or the closing tag.
				this._reader.MoveToContent();
			}
			// Consumes this element's end tag. This is reached only when child content was
			// entered, which matches the early return above.
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads a placeholder definition. Unlike the template readers, it consults only the
		/// base-element reader before its own names: DisplayText, Description, Accepts and
		/// IsMultiSelect.
		/// </summary>
		private TemplatePlaceholderDef Read_TemplatePlaceholderDef(bool isNullable, bool checkType)
		{
			if ((this.CheckNull("TemplatePlaceholderDef", isNullable, checkType))) return null;
			TemplatePlaceholderDef o = new TemplatePlaceholderDef();
			while (_reader.MoveToNextAttribute())
			{
				if (!(Read_RuleRepositoryDefBaseAttribute(o) || this.IsXmlnsAttribute(_reader.Name)))
					UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
			}
			if (!this.MoveToChildElements()) return o;
			while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (_reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (!(Read_RuleRepositoryDefBaseElement(o)))
					{
						{
							if (((_reader.LocalName == "DisplayText") && _reader.NamespaceURI == Ns))
							{
								o.DisplayText = _reader.ReadElementString();
							}
							else if (((_reader.LocalName == "Description") && _reader.NamespaceURI == Ns))
							{
								o.Description = _reader.ReadElementString();
							}
							else if (((_reader.LocalName == "Accepts") && _reader.NamespaceURI == Ns))
							{
								if (!(this.ReadNull()))
								{
									// Accepts holds placeholder values. It is created only when
									// missing, so repeated Accepts elements merge into one
									// collection.
									if ((o.Accepts == null)) o.Accepts = new IxbeLix.Repository.Vocabulary.PlaceholderValueDefCollection();
									if (_reader.IsEmptyElement) { _reader.Skip(); }
									else
									{
										_reader.ReadStartElement();
										_reader.MoveToContent();
										while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
										{
											if (_reader.NodeType == System.Xml.XmlNodeType.Element)
											{
												// Items are read with type checking on, so each
												// needs an `xsi:type` naming a concrete value kind.
												// An item with neither a type nor nil makes
												// Read_PlaceholderValueDef throw the abstract-type
												// exception.
												if (((_reader.LocalName == "PlaceholderValueDef") && _reader.NamespaceURI == Ns)) { o.Accepts.Add(Read_PlaceholderValueDef(true, true)); }
												else
													UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:PlaceholderValueDef");
											}
											else
												UnknownNode(null, @"http://www.ixbelix.com/XmlSchema/Schema:PlaceholderValueDef");
											_reader.MoveToContent();
										}
										ReadEndElement();
									}
								}
							}
							else if (((_reader.LocalName == "IsMultiSelect") && _reader.NamespaceURI == Ns))
							{
								// XmlConvert.ToBoolean accepts "true", "false", "1" and "0". Other
								// text such as "yes" throws and stops the read.
								o.IsMultiSelect = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
							}
							else
								UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:DisplayText, http://www.ixbelix.com/XmlSchema/Schema:Description, http://www.ixbelix.com/XmlSchema/Schema:Accepts, http://www.ixbelix.com/XmlSchema/Schema:IsMultiSelect"));
						}
					}
				}
				else
					UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:DisplayText, http://www.ixbelix.com/XmlSchema/Schema:Description, http://www.ixbelix.com/XmlSchema/Schema:Accepts, http://www.ixbelix.com/XmlSchema/Schema:IsMultiSelect"));
				this._reader.MoveToContent();
			}
			ReadEndElement();
			return o;
		}
		/// <summary>
		/// Reader for the abstract placeholder value. `xsi:type` picks one of six concrete readers,
		/// a nil element gives null, and a missing or base type on a non-nil element throws.
		/// </summary>
		private IxbeLix.Repository.Vocabulary.PlaceholderValueDef Read_PlaceholderValueDef(bool isNullable, bool checkType)
		{
			System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
			bool isNull = false;
			if (isNullable) isNull = this.ReadNull();
			if (checkType && ((object)xsiType != null) && xsiType.Name != "PlaceholderValueDef")
			{
				// As in the template dispatcher, the type's namespace must match `Ns` exactly
				// before its name is looked up.
				if (!xsiType.Namespace.Equals(Ns, StringComparison.Ordinal))
					throw this.CreateUnknownTypeException(xsiType);
				switch (xsiType.Name)
				{
				// Concrete readers receive `checkType` false because the type has already been
				// settled here.
				case "ExpressionValueDef":
					return this.Read_ExpressionValueDef(isNullable, false);
				case "ListValueDef":
					return this.Read_ListValueDef(isNullable, false);
				case "LiteralValueDef":
					return this.Read_LiteralValueDef(isNullable, false);
				case "EntityValueDef":
					return this.Read_EntityValueDef(isNullable, false);
				case "DataTypeValueDef":
					return this.Read_DataTypeValueDef(isNullable, false);
				case "CategoryValueDef":
					return this.Read_CategoryValueDef(isNullable, false);
				default:
					throw this.CreateUnknownTypeException(xsiType);
				}
			}
			if (isNull) return null;
			throw this.CreateAbstractTypeException("PlaceholderValueDef", Ns);
		}
		
		/// <summary>
		/// Reads a category value. Besides the base elements, only CategoryName is recognised. A
		/// repeated CategoryName overwrites the earlier one.
		/// </summary>
		private CategoryValueDef Read_CategoryValueDef(bool isNullable, bool checkType)
		{
			if ((this.CheckNull("CategoryValueDef", isNullable, checkType))) return null;
			CategoryValueDef o = new CategoryValueDef();
			while (_reader.MoveToNextAttribute())
			{
				if (!(Read_RuleRepositoryDefBaseAttribute(o) || this.IsXmlnsAttribute(_reader.Name)))
					UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
			}
			if (!this.MoveToChildElements()) return o;
			while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (_reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (!(Read_RuleRepositoryDefBaseElement(o)))
					{
						{
							if (((_reader.LocalName == "CategoryName") && _reader.NamespaceURI == Ns))
							{
								o.CategoryName = _reader.ReadElementString();
							}
							else
								UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:CategoryName"));
						}
					}
				}
				else
					UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:CategoryName"));
				this._reader.MoveToContent();
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads a data-type value whose single own child holds the type as text.
		/// </summary>
		private DataTypeValueDef Read_DataTypeValueDef(bool isNullable, bool checkType)
		{
			if ((this.CheckNull("DataTypeValueDef", isNullable, checkType))) return null;
			DataTypeValueDef o = new DataTypeValueDef();
			while (_reader.MoveToNextAttribute())
			{
				if (!(Read_RuleRepositoryDefBaseAttribute(o) || this.IsXmlnsAttribute(_reader.Name)))
					UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
			}
			if (!this.MoveToChildElements()) return o;
			while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (_reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (!(Read_RuleRepositoryDefBaseElement(o)))
					{
						{
							if (((_reader.LocalName == "DataType") && _reader.NamespaceURI == Ns))
							{
								// The element text is passed to Read_DataType for conversion, so
								// an unrecognised name fails in whatever way that reader handles
								// it.
								o.DataType = Read_DataType(_reader.ReadElementString());
							}
							else
								UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:DataType"));
						}
					}
				}
				else
					UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:DataType"));
				this._reader.MoveToContent();
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads an entity value. EntityName is its only child beyond the base elements, and the
		/// last occurrence wins.
		/// </summary>
		private EntityValueDef Read_EntityValueDef(bool isNullable, bool checkType)
		{
			if ((this.CheckNull("EntityValueDef", isNullable, checkType))) return null;
			EntityValueDef o = new EntityValueDef();
			while (_reader.MoveToNextAttribute())
			{
				if (!(Read_RuleRepositoryDefBaseAttribute(o) || this.IsXmlnsAttribute(_reader.Name)))
					UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
			}
			if (!this.MoveToChildElements()) return o;
			while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (_reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (!(Read_RuleRepositoryDefBaseElement(o)))
					{
						{
							if (((_reader.LocalName == "EntityName") && _reader.NamespaceURI == Ns))
							{
								o.EntityName = _reader.ReadElementString();
							}
							else
								UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:EntityName"));
						}
					}
				}
				else
					UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:EntityName"));
				this._reader.MoveToContent();
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads a literal value. Value is stored as raw text, and no conversion is applied here.
		/// </summary>
		private LiteralValueDef Read_LiteralValueDef(bool isNullable, bool checkType)
		{
			if ((this.CheckNull("LiteralValueDef", isNullable, checkType))) return null;
			LiteralValueDef o = new LiteralValueDef();
			while (_reader.MoveToNextAttribute())
			{
				if (!(Read_RuleRepositoryDefBaseAttribute(o) || this.IsXmlnsAttribute(_reader.Name)))
					UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
			}
			if (!this.MoveToChildElements()) return o;
			while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (_reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (!(Read_RuleRepositoryDefBaseElement(o)))
					{
						{
							if (((_reader.LocalName == "Value") && _reader.NamespaceURI == Ns))
							{
								o.Value = _reader.ReadElementString();
							}
							else
								UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:Value"));
						}
					}
				}
				else
					UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:Value"));
				this._reader.MoveToContent();
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads a list value with ListName and a flag controlling how its values are treated.
		/// </summary>
		private ListValueDef Read_ListValueDef(bool isNullable, bool checkType)
		{
			if ((this.CheckNull("ListValueDef", isNullable, checkType))) return null;
			ListValueDef o = new ListValueDef();
			while (_reader.MoveToNextAttribute())
			{
				if (!(Read_RuleRepositoryDefBaseAttribute(o) || this.IsXmlnsAttribute(_reader.Name)))
					UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
			}
			if (!this.MoveToChildElements()) return o;
			while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (_reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (!(Read_RuleRepositoryDefBaseElement(o)))
					{
						{
							if (((_reader.LocalName == "ListName") && _reader.NamespaceURI == Ns))
							{
								o.ListName = _reader.ReadElementString();
							}
							else if (((_reader.LocalName == "TreatValuesAsExpressions") && _reader.NamespaceURI == Ns))
							{
								// TreatValuesAsExpressions accepts only the XML boolean forms, so
								// "1" sets it to true and "yes" throws.
								o.TreatValuesAsExpressions = System.Xml.XmlConvert.ToBoolean(_reader.ReadElementString());
							}
							else
								UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:ListName, http://www.ixbelix.com/XmlSchema/Schema:TreatValuesAsExpressions"));
						}
					}
				}
				else
					UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:ListName, http://www.ixbelix.com/XmlSchema/Schema:TreatValuesAsExpressions"));
				this._reader.MoveToContent();
			}
			ReadEndElement();
			return o;
		}
		
		/// <summary>
		/// Reads an expression value. DisplayText and ExpressionText are each stored as raw text,
		/// and a later duplicate replaces an earlier one.
		/// </summary>
		private ExpressionValueDef Read_ExpressionValueDef(bool isNullable, bool checkType)
		{
			if ((this.CheckNull("ExpressionValueDef", isNullable, checkType))) return null;
			ExpressionValueDef o = new ExpressionValueDef();
			while (_reader.MoveToNextAttribute())
			{
				if (!(Read_RuleRepositoryDefBaseAttribute(o) || this.IsXmlnsAttribute(_reader.Name)))
					UnknownNode(o, UnknownRuleRepositoryDefBaseAttributeNames);
			}
			if (!this.MoveToChildElements()) return o;
			while (_reader.NodeType != System.Xml.XmlNodeType.EndElement && _reader.NodeType != System.Xml.XmlNodeType.None)
			{
				if (_reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (!(Read_RuleRepositoryDefBaseElement(o)))
					{
						{
							if (((_reader.LocalName == "DisplayText") && _reader.NamespaceURI == Ns))
							{
								o.DisplayText = _reader.ReadElementString();
							}
							else if (((_reader.LocalName == "ExpressionText") && _reader.NamespaceURI == Ns))
							{
								o.ExpressionText = _reader.ReadElementString();
							}
							else
								UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:DisplayText, http://www.ixbelix.com/XmlSchema/Schema:ExpressionText"));
						}
					}
				}
				else
					UnknownNode(o, string.Concat(UnknownRuleRepositoryDefBaseElementNames, @", http://www.ixbelix.com/XmlSchema/Schema:DisplayText, http://www.ixbelix.com/XmlSchema/Schema:ExpressionText"));
				this._reader.MoveToContent();
			}
			// Closes the expression element so the enclosing collection loop can continue with the
			// next item.
			ReadEndElement();
			return o;
		}
	}
}
