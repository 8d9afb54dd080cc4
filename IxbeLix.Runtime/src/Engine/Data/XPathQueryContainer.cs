/*
 * Runs one XPath query against an XML document container, after PrepareQuery puts the call's
 * arguments into the query text. ExecuteScalar turns the first node into one string, ExecuteRows
 * turns every node into a row of name-value pairs, and ToList builds a value list from those rows.
 * Execute always throws NotSupportedException. Each scalar or row call increments a counter
 * atomically, while QueryCacheHits always reads 0.
 */
using System.Linq;

namespace IxbeLix.Runtime.Engine.Data
{
	internal sealed class XPathQueryContainer : IQueryDataContainer
	{
		public XPathQueryContainer(IxbeLix.Repository.Infos.IXPathQueryInfo queryInfo, IXmlDocumentContainer xmlDocumentContainer, string queryText)
		{
			this.DataContainerId = System.Guid.NewGuid();
			this._queryInfo = queryInfo;
			this._xmlDocumentContainer = xmlDocumentContainer;
			this._queryText = queryText;
		}

		public IxbeLix.Repository.Infos.IInfo Info
		{
			get
			{
				return this._queryInfo;
			}
		}

		public System.Guid DataContainerId { get; private set; }

		public DataQueryExecuteResult Execute(RuleEngine engine, long frameId, object[] args)
		{
			throw new System.NotSupportedException();
		}

		public DataQueryScalarResult ExecuteScalar(RuleEngine engine, long frameId, object[] args, ScalarResultRowsBehavior ignored, object defaultValue = null)
		{
			// Counted before the query is prepared, so calls that throw still count.
			System.Threading.Interlocked.Increment(ref this._queryCount);
			string text = this.PrepareQuery(args);
			System.Xml.XPath.XPathNavigator xpathNavigator = this._xmlDocumentContainer.Execute(engine, this._queryInfo, frameId, text).FirstOrDefault<System.Xml.XPath.XPathNavigator>();
			if (xpathNavigator == null)
			{
				// With no node, the result is the default value converted to string, or an empty
				// string when no default is given.
				return new DataQueryScalarResult(new SingleValueValueAccessor((defaultValue == null) ? string.Empty : IxbeLix.Runtime.Engine.ImplicitCasting.ImplicitCaster.Convert<string>(defaultValue)));
			}
			switch (xpathNavigator.NodeType)
			{
			case System.Xml.XPath.XPathNodeType.Element:
			{
				// An element uses the value of its first text child if it has one; otherwise it
				// uses its inner markup. For example, <a><b>1</b></a> gives "<b>1</b>", and an
				// empty <a/> gives an empty string.
				if (!xpathNavigator.MoveToChild(System.Xml.XPath.XPathNodeType.Text))
				{
					return new DataQueryScalarResult(new SingleValueValueAccessor(xpathNavigator.InnerXml));
				}
				SingleValueValueAccessor singleValueValueAccessor = new SingleValueValueAccessor(xpathNavigator.Value);
				return new DataQueryScalarResult(singleValueValueAccessor);
			}
			case System.Xml.XPath.XPathNodeType.Attribute:
			case System.Xml.XPath.XPathNodeType.Text:
			{
				SingleValueValueAccessor singleValueValueAccessor2 = new SingleValueValueAccessor(xpathNavigator.Value);
				return new DataQueryScalarResult(singleValueValueAccessor2);
			}
			}
			// Other node types, such as comments, end in this exception.
			throw EngineExceptionFactory.StateUnexpectedNodeReturnFromXPathQuery(xpathNavigator.NodeType.ToString());
		}

		public DataQueryResultSet ExecuteRows(RuleEngine engine, long frameId, object[] args, bool firstRowOnly)
		{
			System.Threading.Interlocked.Increment(ref this._queryCount);
			string text = this.PrepareQuery(args);
			ValueAccessor[] array = this._xmlDocumentContainer.Execute(engine, this._queryInfo, frameId, text).Select<System.Xml.XPath.XPathNavigator, ValueAccessor>(delegate(System.Xml.XPath.XPathNavigator nav)
			{
				XPathValueAccessor xpathValueAccessor = new XPathValueAccessor();
				switch (nav.NodeType)
				{
				case System.Xml.XPath.XPathNodeType.Element:
				{
					// An empty element gives one pair of its name and an empty string. If it has
					// attributes, it instead gives one pair per attribute and none for the element
					// itself.
					if (nav.IsEmptyElement)
					{
						if (!nav.HasAttributes)
						{
							xpathValueAccessor.Add(nav.LocalName, string.Empty);
						}
						else
						{
							nav.MoveToFirstAttribute();
							do
							{
								xpathValueAccessor.Add(nav.LocalName, nav.Value);
							}
							while (nav.MoveToNextAttribute());
						}
					}
					else
					{
						string localName = nav.LocalName;
						// Text content wins: the element's name maps to its first text child's
						// value, and its attributes are not read.
						if (nav.MoveToChild(System.Xml.XPath.XPathNodeType.Text))
						{
							xpathValueAccessor.Add(localName, nav.Value);
						}
						else
						{
							// Otherwise the row holds the inner markup, each attribute and each
							// child element's text. For example, <r id="1"><a>2</a><b/></r> gives
							// id=1, a=2 and an empty b. A child holding only elements adds
							// nothing.
							xpathValueAccessor.AddInnerXml(nav.InnerXml);
							if (nav.MoveToFirstAttribute())
							{
								do
								{
									xpathValueAccessor.Add(nav.LocalName, nav.Value);
								}
								while (nav.MoveToNextAttribute());
								// Moves back from the last attribute to the element, so the child
								// walk starts from it.
								nav.MoveToParent();
							}
							if (nav.MoveToChild(System.Xml.XPath.XPathNodeType.Element))
							{
								do
								{
									localName = nav.LocalName;
									if (nav.MoveToChild(System.Xml.XPath.XPathNodeType.Text))
									{
										xpathValueAccessor.Add(localName, nav.Value);
										// Returns to the child element so that MoveToNext steps to
										// its next sibling.
										nav.MoveToParent();
									}
									else if (nav.IsEmptyElement || !nav.HasChildren)
									{
										xpathValueAccessor.Add(localName, string.Empty);
									}
								}
								while (nav.MoveToNext());
							}
						}
					}
					break;
				}
				case System.Xml.XPath.XPathNodeType.Attribute:
					xpathValueAccessor.Add(nav.LocalName, nav.Value);
					break;
				// Top-level text nodes are rejected here, unlike in ExecuteScalar.
				default:
					throw EngineExceptionFactory.StateUnexpectedNodeReturnFromXPathQuery(nav.NodeType.ToString());
				}
				return xpathValueAccessor;
			}).ToArray<ValueAccessor>();
			// Every node is still converted before only the first row is kept.
			if (!firstRowOnly || array.Length == 0)
			{
				return new DataQueryResultSet(array);
			}
			return new DataQueryResultSet(new ValueAccessor[]
			{
				array[0]
			});
		}

		public ValueListDataContainer ToList(RuleEngine engine, IxbeLix.Repository.Infos.IDataInfo info, long frameId, RuleSessionDataProvider dataCache, string valueColumn, string displayColumn, object[] args)
		{
			// Reads all rows, and ValueListDataContainer.FromRowset picks the value and display
			// columns from them.
			DataQueryResultSet dataQueryResultSet = this.ExecuteRows(engine, frameId, args, false);
			return ValueListDataContainer.FromRowset(dataCache, info, dataQueryResultSet.Rows, valueColumn, displayColumn);
		}

		public string Name
		{
			get
			{
				return this._queryInfo.Name;
			}
		}

		public int QueryCount
		{
			get
			{
				return this._queryCount;
			}
		}

		public int QueryCacheHits
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Throws unless there is exactly one argument per declared parameter. Each parameter name
		/// in the query text is then replaced by its argument's ToString, in declaration order:
		/// inside a quoted literal the literal is quoted again to hold the value, and elsewhere a
		/// value that is not a plain number becomes a quoted literal.
		/// </summary>
		private string PrepareQuery(object[] args)
		{
			IxbeLix.Repository.Infos.IXPathQueryInfoParametersCollection parameters = this._queryInfo.Parameters;
			// For example, two declared parameters with one argument throws, naming 2 and 1.
			if (args.Length != parameters.Count)
			{
				throw EngineExceptionFactory.QueryArgumentCountMismatch(parameters.Count.ToString(), args.Length.ToString());
			}
			string text = this._queryText;
			for (int i = 0; i < parameters.Count; i++)
			{
				string name = parameters.ElementAt(i).ParameterName;
				string value = args[i].ToString();
				// Quoted literals are tried before the name at each position, so a name inside a
				// literal is handled together with that literal. For $id with argument 5, "@id=$id
				// and @n='x$id'" becomes "@id=5 and @n='x5'". With argument ab it becomes
				// "@id='ab' and @n='xab'". Only digits and a decimal point count as a number here,
				// so -3 becomes '-3'.
				text = System.Text.RegularExpressions.Regex.Replace(text, "'[^']*'|\"[^\"]*\"|" + System.Text.RegularExpressions.Regex.Escape(name), match =>
					match.Value == name
						? (double.TryParse(value, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out _) ? value : QuoteLiteral(value))
						: (match.Value.Contains(name) ? QuoteLiteral(match.Value.Substring(1, match.Value.Length - 2).Replace(name, value)) : match.Value));
			}
			return text;
		}

		/// <summary>
		/// XPath literals have no escapes, so text holding both quote characters is joined from
		/// pieces with concat.
		/// </summary>
		private static string QuoteLiteral(string text)
		{
			if (!text.Contains("'"))
			{
				return "'" + text + "'";
			}
			if (!text.Contains("\""))
			{
				return "\"" + text + "\"";
			}
			// For example, a'b"c becomes concat('a', "'", 'b"c').
			return "concat('" + text.Replace("'", "', \"'\", '") + "')";
		}

		private readonly IxbeLix.Repository.Infos.IXPathQueryInfo _queryInfo;

		private readonly IXmlDocumentContainer _xmlDocumentContainer;

		private readonly string _queryText;

		private int _queryCount;
	}
}
