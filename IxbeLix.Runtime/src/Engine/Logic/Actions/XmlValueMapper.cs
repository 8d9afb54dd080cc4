/*
 * Parses an XML string and writes its content into an engine state element, walking the document
 * recursively. Map loads the document and starts MapXmlNode at its first node. MapXmlNode decides
 * whether a node fills a collection or a single container; PopulateCollectionContainer adds one
 * item per child node, and PopulateContainer sets attributes and primitive fields, recursing
 * through MapXmlNode for nested elements. The three flags fixed by the private constructor decide
 * whether shape and casting mismatches are skipped or thrown, and whether names match
 * case-insensitively. Auto rule sets run after a collection is filled and after a non-root
 * container is assigned.
 */
using System.Xml;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal sealed class XmlValueMapper
	{
		#region Constructor

		private XmlValueMapper(bool ignoreCastingErrors, bool ignoreDataShapeErrors, bool useCaseInsensitiveNameMatch)
		{
			_ignoreCastingErrors = ignoreCastingErrors;
			_ignoreDataShapeErrors = ignoreDataShapeErrors;
			_useCaseInsensitiveNameMatch = useCaseInsensitiveNameMatch;
		}

		#endregion

		#region Instance Fields

		private readonly bool _ignoreCastingErrors;
		private readonly bool _ignoreDataShapeErrors;
		private readonly bool _useCaseInsensitiveNameMatch;

		#endregion

		#region Private Methods

		private void MapXmlNode(XmlNode xmlNode, IStateElement targetElement, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			var childXmlNodesAreCollectionMembers = ChildXmlNodesAreCollectionMembers(xmlNode, targetElement);

			// Shape mismatches, such as a node with differently named children mapped to a
			// collection, are skipped silently when _ignoreDataShapeErrors is set and thrown
			// otherwise.
			if (targetElement.IsCollection)
			{
				var collectionElement = (CollectionElement)targetElement;

				if (!childXmlNodesAreCollectionMembers)
				{
					if (_ignoreDataShapeErrors)
						return;

					throw EngineExceptionFactory.CannotAssignObjectToACollection(GetElementFullName(collectionElement));
				}

				// A node with no children empties the target collection rather than leaving it as
				// it was.
				if (xmlNode.ChildNodes.Count == 0)
				{
					StateContainerHelpers.ClearChildrenFromCollectionElement(collectionElement, scope, frameId, valueStack);
				}
				else
				{
					PopulateCollectionContainer(xmlNode.ChildNodes, collectionElement, scope, frameId, valueStack);
				}
			}
			else if (targetElement.IsContainerElement || targetElement.IsRoot)
			{
				if (childXmlNodesAreCollectionMembers)
				{
					if (_ignoreDataShapeErrors)
						return;

					throw EngineExceptionFactory.CannotAssignArrayToAField(GetElementFullName(targetElement));
				}

				var newTargetContainer = targetElement.IsRoot
					                         ? targetElement.Container
					                         : StateContainerHelpers.GetContainerForFieldElement((ContainerElement)targetElement, scope, frameId, valueStack, false);

				// A node with no children and no attributes, like <Address/>, sets the field to
				// null; <Address id="1"/> is not empty and gets a populated container.
				if (IsEmptyNode(xmlNode))
					newTargetContainer = null;
				else
					PopulateContainer(xmlNode, newTargetContainer, scope, frameId, valueStack);

				// Only elements that are not complex, not the root and not a collection get the
				// container assigned back; their auto rule sets are skipped when the field was set
				// to null.
				if (!targetElement.IsComplex && !targetElement.IsRoot && !targetElement.IsCollection)
				{
					targetElement.SetValue(newTargetContainer, scope, frameId, valueStack);

					if (newTargetContainer != null)
						scope.Engine.ExecuteAutoRuleSets(targetElement, newTargetContainer, frameId, valueStack);
				}
			}
		}

		private void PopulateCollectionContainer(XmlNodeList collectionXmlNodes, CollectionElement collectionElement, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			// The collection is read through a no-dependency scope and cleared first, so the XML
			// replaces its items rather than appending to them.
			var collection = collectionElement.GetTypedValue(scope.CreateNoDepsScope(), frameId, valueStack);
			collection.Clear(scope, frameId, valueStack);

			foreach (XmlNode collectionXmlNode in collectionXmlNodes)
			{
				// Adds one item for every child node, whatever its node type; an empty child still
				// adds an item, which is left unpopulated.
				var itemContainer = collection.Add(scope, frameId, valueStack);

				if (!IsEmptyNode(collectionXmlNode))
					PopulateContainer(collectionXmlNode, itemContainer, scope, frameId, valueStack);
			}

			RuleEngine.ExecuteAutoRuleSets(collection, scope, frameId, valueStack);
		}

		private void PopulateContainer(XmlNode xmlNode, StateContainer targetContainer, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			// Attributes are mapped before child elements, so a child element that resolves to the
			// same field as an attribute overwrites the attribute's value.
			ProcessAttributes(xmlNode, targetContainer, scope, frameId, valueStack);

			foreach (XmlNode element in xmlNode.ChildNodes)
			{
				var targetElement = StateContainerHelpers.GetElement(targetContainer.ContainerInfo, targetContainer, element.Name, _useCaseInsensitiveNameMatch);

				// Child nodes whose names match no element in the container are ignored.
				if (targetElement == null)
					continue;

				if (targetElement.ElementInfo.IsField && ((IFieldInfo)targetElement.ElementInfo).IsPrimitive)
				{
					// A primitive field with no child nodes, like <Name/>, keeps its current
					// value.
					if (element.HasChildNodes)
					{
						// The first child must be a text node; a nested element or a CDATA section
						// counts as a shape error.
						if (element.FirstChild.NodeType != XmlNodeType.Text)
						{
							if (!_ignoreDataShapeErrors)
								throw EngineExceptionFactory.CannotMapDataToPrimitiveField(GetElementFullName(targetElement));

							continue;
						}

						try
						{
							StateContainerHelpers.SetValue(targetElement, false, element.InnerText, scope, frameId, valueStack);
						}
						catch (EngineException ex)
						{
							// Only casting failures are skipped under _ignoreCastingErrors; any
							// other engine exception propagates.
							if (ex.IsCastingException() && _ignoreCastingErrors)
							{
								continue;
							}

							throw;
						}
					}
				}
				else
				{
					MapXmlNode(element, targetElement, scope, frameId, valueStack);
				}
			}
		}

		private void ProcessAttributes(XmlNode node, StateContainer container, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			if (node.Attributes == null || node.Attributes.Count == 0)
				return;

			foreach (XmlAttribute attr in node.Attributes)
			{
				IStateElement element = StateContainerHelpers.GetElement(container.ContainerInfo, container, attr.Name, _useCaseInsensitiveNameMatch);

				if (element != null)
				{
					// Attribute values are set outside any try/catch, so conversion errors here
					// reach the caller whatever the flags say.
					StateContainerHelpers.SetValue(element, false, attr.Value, scope, frameId, valueStack);
				}
			}
		}

		/// <summary>
		/// Counts only element children. Two or more with one shared name, e.g.
		/// &lt;Items&gt;&lt;Item/&gt;&lt;Item/&gt;&lt;/Items&gt;, mark collection members.
		/// Differing names, e.g. &lt;Order&gt;&lt;Id/&gt;&lt;Name/&gt;&lt;/Order&gt;, stop the loop
		/// at the first mismatch and give false. With zero or one element child, the target's own
		/// IsCollection decides.
		/// </summary>
		private bool ChildXmlNodesAreCollectionMembers(XmlNode xmlNode, IStateElement targetElement)
		{
			string lastElementName = null;
			bool allElementsAreTheSame = true;
			int normalNodeCount = 0;

			if (!xmlNode.HasChildNodes)
				return targetElement.IsCollection;

			foreach (XmlNode node in xmlNode.ChildNodes)
			{
				if (node.NodeType == XmlNodeType.Element)
				{
					normalNodeCount++;

					if (lastElementName == null)
						lastElementName = node.Name;
					else if (lastElementName != node.Name)
					{
						allElementsAreTheSame = false;
						break;
					}
				}
			}

			if (normalNodeCount >= 2)
				return allElementsAreTheSame;

			return targetElement.IsCollection;
		}

		private static string GetElementFullName(IStateElement element)
		{
			return element.IsRoot ? element.Container.ContainerInfo.Name : element.ElementInfo.FullName;
		}

		private static bool IsEmptyNode(XmlNode node)
		{
			// Non-element nodes have null Attributes, so they never count as empty.
			return node.ChildNodes.Count == 0 && node.Attributes != null && node.Attributes.Count == 0;
		}

		#endregion

		#region Internal Methods

		internal static void Map(string xml, bool ignoreCastingErrors, bool ignoreDataShapeErrors, bool useCaseInsensitiveNameMatch, IStateElement targetElement, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			// Null or empty input throws before parsing, and so does a primitive target, because
			// XML maps here only to containers and collections.
			if (string.IsNullOrEmpty(xml))
				throw EngineExceptionFactory.XmlStringCannotBeNullOrEmpty();

			if (targetElement.IsPrimitive)
				throw EngineExceptionFactory.CannotMapDataToPrimitiveField(targetElement.ElementInfo.Name);

			var xmlDoc = new XmlDocument();

			using (var reader = new System.IO.StringReader(xml))
			{
				using (var xmlReader = XmlReader.Create(reader))
				{
					try
					{
						xmlDoc.Load(xmlReader);
					}
					catch (XmlException ex)
					{
						// Parse errors surface as an InvalidXml engine exception that carries the
						// parser's message.
						throw EngineExceptionFactory.InvalidXml(ex.Message);
					}
				}
			}

			var mapper = new XmlValueMapper(ignoreCastingErrors, ignoreDataShapeErrors, useCaseInsensitiveNameMatch);

			// Mapping starts from the document's first child node and a mapper holding this call's
			// flags.
			mapper.MapXmlNode(xmlDoc.FirstChild, targetElement, scope, frameId, valueStack);
		}

		#endregion
	}
}
