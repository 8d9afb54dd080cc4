using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.ViewsAndControllers;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Tracing;
using Microsoft.CSharp;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Imports from outside sources (assemblies, web services) and rules that reach outside hosts
	/// (databases, assemblies beside the program). The assemblies are compiled by the tests themselves.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class ImportAndHostTests : IDisposable
	{
		/// <summary>
		/// The path is used as a folder; the constructor creates it.
		/// </summary>
		private readonly string _dir = OrderApp.TempPath("");

		public ImportAndHostTests()
		{
			ServerLicence.MarkValidated();
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			// An assembly loaded from this folder can keep its file open for the rest of the
			// process, so a failed delete is ignored.
			try { Directory.Delete(_dir, true); }
			catch (IOException) { }
		}

		/// <summary>
		/// Compiles C# source into the given path and returns the path.
		/// </summary>
		private static string Compile(string path, string source)
		{
			var parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll" }, path);
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
			Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
			return path;
		}

		[Fact]
		public void ImportedAssemblyClassesBecomeEntitiesOnApply()
		{
			string path = Compile(Path.Combine(_dir, "Shop.dll"),
				"namespace Shop { using System.Collections.Generic;" +
				"public class Address { public string Street { get; set; } public string City; }" +
				"public class OrderLine { public string Product { get; set; } public int Quantity { get; set; } }" +
				"public class Customer { public string Name { get; set; } public decimal Credit { get; set; }" +
				" public Address Address { get; set; } public List<OrderLine> Lines { get; set; } } }");
			var ruleApp = new RuleApplicationDef("Shop");
			var assemblyDef = new AssemblyDef("ShopSchema", true);
			ruleApp.EndPoints.Add(assemblyDef);
			var controller = new AssemblyDefController(assemblyDef);
			controller.Import(path);
			// Clearing the selection first means only Customer and the classes it depends on,
			// Address and OrderLine, become entities.
			controller.DeSelectAllClasses();
			controller.CheckAllSelectedDependentEntities(assemblyDef.ClassInfos.GetByFullName("Shop.Customer"));
			controller.Apply();

			EntityDef customer = ruleApp.Entities["Customer"];
			Assert.NotNull(customer);
			// Customer's fields must come in the order its members are declared.
			Assert.Equal(new[] { "Name", "Credit", "Address", "Lines" }, customer.Fields.Cast<FieldDef>().Select(f => f.Name));
			// decimal becomes Number and int becomes Integer. A class-typed member or a List of
			// one becomes an entity field or collection.
			Assert.Equal(DataType.Number, customer.Fields["Credit"].DataType);
			Assert.Equal("Address", customer.Fields["Address"].DataTypeEntityName);
			Assert.False(customer.Fields["Address"].IsCollection);
			Assert.True(customer.Fields["Lines"].IsCollection);
			Assert.Equal("OrderLine", customer.Fields["Lines"].DataTypeEntityName);
			// City is a field and Street a property, so they are compared after sorting.
			Assert.Equal(new[] { "City", "Street" }, ruleApp.Entities["Address"].Fields.Cast<FieldDef>().Select(f => f.Name).OrderBy(n => n));
			Assert.Equal(DataType.Integer, ruleApp.Entities["OrderLine"].Fields["Quantity"].DataType);
			Assert.Equal("Shop.Customer", customer.BoundEntityTypeInfo.FullName);
		}

		/// <summary>
		/// The Zoo classes cover a computed getter (Keeper.Id), nullable members (Cub), a private
		/// setter inherited by a subclass (Animal and Lion), an enum (Diet), and lists of plain
		/// values (Pride).
		/// </summary>
		private const string ZooSource =
			"namespace Zoo { using System; using System.Collections.Generic; public enum Diet { Meat, Fish }" +
			"public class Keeper { public string Name { get; set; } public string Id { get { return \"K\" + Name; } } }" +
			"public class Cub { public int? Age; public decimal? Weight; public DateTime? Born; public bool? Tame; }" +
			"public class Animal { public string Id { get; private set; } }" +
			"public class Lion : Animal { public string Name { get; set; } public Diet Diet { get; set; } public Animal Prey { get; set; } }" +
			"public class Pride { public List<Diet> Diets = new List<Diet>(); public List<string> Names = new List<string>(); } }";

		/// <summary>
		/// Compiles the Zoo assembly, imports it and applies the class <paramref name="className"/>
		/// as an entity; returns the rule app.
		/// </summary>
		private RuleApplicationDef ImportZoo(string className, bool bindEnumerationFieldsToValueLists = false)
		{
			var ruleApp = new RuleApplicationDef("Zoo");
			var assemblyDef = new AssemblyDef("ZooSchema", true) { BindEnumerationFieldsToValueLists = bindEnumerationFieldsToValueLists };
			ruleApp.EndPoints.Add(assemblyDef);
			var controller = new AssemblyDefController(assemblyDef);
			controller.Import(Compile(Path.Combine(_dir, "Zoo.dll"), ZooSource));
			controller.DeSelectAllClasses();
			controller.CheckAllSelectedDependentEntities(assemblyDef.ClassInfos.GetByFullName("Zoo." + className));
			controller.Apply();
			return ruleApp;
		}

		[Fact]
		public void ReadOnlyPropertyIsReadOnlyAfterTheFirstApplyAndRulesRun()
		{
			RuleApplicationDef ruleApp = ImportZoo("Keeper");
			var ruleSet = new RuleSetDef("Greet");
			// The message reads Id, which the class computes from Name.
			ruleSet.Rules.Add(new FireNotificationActionDef("Hello") { NotificationMessageText = "Keeper <%Id%>" });
			ruleApp.Entities["Keeper"].RuleElements.Add(ruleSet);

			Assert.True(ruleApp.Entities["Keeper"].Fields["Id"].ReadOnly);
			Assert.Empty(ruleApp.Validate());
			using (var session = new RuleSession(ruleApp))
			{
				// The entity is bound to a live Keeper object, so Id comes out as "K" + "Ann".
				object keeper = Assembly.LoadFrom(Path.Combine(_dir, "Zoo.dll")).CreateInstance("Zoo.Keeper");
				session.CreateEntity("Keeper", keeper).Fields["Name"].SetValue("Ann");
				session.ApplyRules();
				Assert.Equal("Keeper KAnn", session.GetNotifications().Single().Message);
			}
		}

		[Fact]
		public void PropertyWithAPrivateSetterIsReadOnlyOnItsClassAndOnASubclass()
		{
			RuleApplicationDef ruleApp = ImportZoo("Lion");

			Assert.True(ruleApp.Entities["Lion"].Fields["Id"].ReadOnly);
			// Animal comes in as a dependency of Lion, and its Id is read-only there too.
			Assert.True(ruleApp.Entities["Animal"].Fields["Id"].ReadOnly);
		}

		[Fact]
		public void NullableMembersTakeTheirUnderlyingType()
		{
			FieldDefCollection fields = ImportZoo("Cub").Entities["Cub"].Fields;

			// int?, decimal?, DateTime? and bool? map to Integer, Number, DateTime and Boolean.
			Assert.Equal(new[] { "Integer", "Number", "DateTime", "Boolean" }, new[] { "Age", "Weight", "Born", "Tame" }.Select(name => fields[name].DataType.ToString()));
		}

		[Fact]
		public void EnumMemberIsBoundToAValueListOfItsNames()
		{
			RuleApplicationDef ruleApp = ImportZoo("Lion", true);

			var valueList = (InlineValueListDef)ruleApp.DataElements[ruleApp.Entities["Lion"].Fields["Diet"].ValueList.SourceValueListName];
			// The items are the enum names in declaration order.
			Assert.Equal(new[] { "Meat", "Fish" }, valueList.Items.Cast<ValueListItemDef>().Select(item => item.Value));
			Assert.Empty(ruleApp.Validate());
		}

		[Fact]
		public void ListsOfPlainValuesBecomeComplexCollectionsWithAValueField()
		{
			RuleApplicationDef ruleApp = ImportZoo("Pride");
			FieldDefCollection fields = ruleApp.Entities["Pride"].Fields;

			// A list of plain values cannot hold entities, so each member becomes a complex value
			// with a single Value field.
			Assert.All(new[] { fields["Diets"], fields["Names"] }, field => Assert.True(field.IsCollection && field.DataType == DataType.Complex));
			Assert.Equal(DataType.String, fields["Names"].Fields["Value"].DataType);
			Assert.Empty(ruleApp.Validate());
			using (var session = new RuleSession(ruleApp))
			{
				dynamic pride = Assembly.LoadFrom(Path.Combine(_dir, "Zoo.dll")).CreateInstance("Zoo.Pride");
				pride.Names.Add("Ann");
				pride.Names.Add("Bo");
				// The cast to object makes the call bind at compile time rather than at run time
				// through dynamic.
				Entity entity = session.CreateEntity("Pride", (object)pride);
				Assert.Equal(new[] { "Ann", "Bo" }, entity.Collections["Names"].Select(member => member.Fields["Value"].Value.ToString()));
			}
		}

		[Fact]
		public void EntityBoundToADictionaryOfStringsReadsItsFieldsThroughTheIndexer()
		{
			using (var session = new RuleSession(OrderApp.Create()))
			{
				// The values are strings, yet "30" × "5" must still give a Total of 150.
				var values = new Dictionary<string, string> { ["Price"] = "30", ["Quantity"] = "5" };
				Entity order = session.CreateEntity("Order", values);
				session.ApplyRules();
				Assert.Equal(150m, Convert.ToDecimal(order.Fields["Total"].Value.ToObject()));
			}
		}

		[Fact]
		public void EmptyingAFieldBoundToAMissingXmlAttributeWritesAnEmptyAttribute()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			// The leading @ binds the field to an attribute of the element.
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Note", DataType.String) { CustomXmlName = "@Note" });
			using (var session = new RuleSession(ruleApp))
			{
				var xml = XElement.Parse("<Order><Price>30</Price><Quantity>5</Quantity></Order>");
				// The element has no Note attribute. Setting null must add one with an empty
				// value.
				session.CreateEntity("Order", xml).Fields["Note"].SetValue(null);
				Assert.Equal("", (string)xml.Attribute("Note"));
			}
		}

		private const string QuoteWsdl =
			"<definitions xmlns='http://schemas.xmlsoap.org/wsdl/' xmlns:soap='http://schemas.xmlsoap.org/wsdl/soap/'" +
			" xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:tns='urn:quotes' targetNamespace='urn:quotes'>" +
			"<types><xs:schema targetNamespace='urn:quotes' elementFormDefault='qualified'>" +
			"<xs:element name='GetQuote'><xs:complexType><xs:sequence><xs:element name='Code' type='xs:string'/></xs:sequence></xs:complexType></xs:element>" +
			"<xs:element name='GetQuoteResponse'><xs:complexType><xs:sequence><xs:element name='Price' type='xs:decimal'/></xs:sequence></xs:complexType></xs:element>" +
			"</xs:schema></types>" +
			"<message name='GetQuoteIn'><part name='parameters' element='tns:GetQuote'/></message>" +
			"<message name='GetQuoteOut'><part name='parameters' element='tns:GetQuoteResponse'/></message>" +
			"<portType name='QuotePort'><operation name='GetQuote'><input message='tns:GetQuoteIn'/><output message='tns:GetQuoteOut'/></operation></portType>" +
			"<binding name='QuoteBinding' type='tns:QuotePort'><soap:binding transport='http://schemas.xmlsoap.org/soap/http'/>" +
			"<operation name='GetQuote'><soap:operation soapAction='urn:quotes/GetQuote'/><input><soap:body use='literal'/></input><output><soap:body use='literal'/></output></operation></binding>" +
			"<service name='QuoteService'><port name='QuotePort' binding='tns:QuoteBinding'><soap:address location='http://localhost/quotes'/></port></service>" +
			"</definitions>";

		[Fact]
		public void WebServiceImportDownloadsTheWsdlWithTheDefaultTimeout()
		{
			// The free-port trick from CatalogFixture, this time for a plain HttpListener.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			var http = new HttpListener();
			http.Prefixes.Add("http://localhost:" + port + "/");
			http.Start();
			int served = 0;
			// Every request gets the same WSDL and is counted. The loop ends when Close makes
			// GetContext throw one of the two caught exceptions.
			var server = new Thread(() =>
			{
				try
				{
					while (true)
					{
						HttpListenerContext context = http.GetContext();
						byte[] body = Encoding.UTF8.GetBytes(QuoteWsdl);
						context.Response.ContentType = "text/xml";
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
						Interlocked.Increment(ref served);
					}
				}
				catch (HttpListenerException) { }
				catch (ObjectDisposedException) { }
			}) { IsBackground = true };
			// IsBackground keeps the thread from holding the process open.
			server.Start();
			try
			{
				var webServiceDef = new WebServiceDef("Quotes") { WsdlUri = "http://localhost:" + port + "/quotes?wsdl" };
				new RuleApplicationDef("Quotes").EndPoints.Add(webServiceDef);
				try
				{
					new WebServiceDefController(webServiceDef).Import();
					Assert.Equal("QuoteService", webServiceDef.ServiceName);
				}
				catch (RuleException e)
				{
					// Mono's System.ServiceModel cannot generate the proxy (README: What Mono cannot run).
					Assert.DoesNotContain("Timeout", e.Message);
				}
				// Whether or not the proxy is built, the WSDL must have been fetched at least
				// once.
				Assert.True(served > 0, "the WSDL was not downloaded");
			}
			finally
			{
				http.Close();
			}
		}

		/// <summary>
		/// Builds a query on the Shop endpoint that returns Number by default. Each named parameter
		/// is a String.
		/// </summary>
		private static SqlQueryDef Query(string name, CommandType commandType, string sql, params string[] parameters)
		{
			var query = new SqlQueryDef(name);
			query.SqlQuerySettings.DatabaseEndPointName = "Shop";
			query.SqlQuerySettings.CommandType = commandType;
			query.SqlQuerySettings.QueryText = sql;
			query.SqlQuerySettings.ReturnDataType = DataType.Number;
			foreach (string parameter in parameters)
				query.SqlQuerySettings.Parameters.Add(new SqlQueryParmDef(parameter, DataType.String));
			return query;
		}

		/// <summary>
		/// Every parameter of the action takes its value from the Code field. A null assignTo
		/// leaves the result unassigned.
		/// </summary>
		private static ExecuteSqlQueryActionDef Execute(string name, string query, string assignTo, params string[] parameters)
		{
			var action = new ExecuteSqlQueryActionDef(name) { SqlQuery = query, QueryReturnAssignTo = assignTo };
			foreach (string parameter in parameters)
				action.ParameterValues.Add(new ExecuteSqlQueryActionParameterValueDef(parameter, "Code", DataType.String, SqlQueryParmDef.ParameterDirection.Input));
			return action;
		}

		[Fact]
		public void SqlQueryActionsWithParametersRunOnACustomAdoNetConnection()
		{
			string connectionString = "Data Source=" + Path.Combine(_dir, "shop.db");
			using (var connection = new SQLiteConnection(connectionString))
			{
				connection.Open();
				using (SQLiteCommand command = connection.CreateCommand())
				{
					// A1 has two lines and B2 one; Log starts empty.
					command.CommandText = "create table Product (Code text, Price numeric); create table Line (Code text, Item text, Qty integer);" +
						" create table Log (Code text); insert into Product values ('A1', 12.5), ('B2', 3);" +
						" insert into Line values ('A1', 'Bolt', 4), ('A1', 'Nut', 6), ('B2', 'Pin', 1);";
					command.ExecuteNonQuery();
				}
			}
			var ruleApp = new RuleApplicationDef("Shop");
			// The type name is assembly-qualified so that the connection class can be found by
			// name.
			ruleApp.EndPoints.Add(new DatabaseConnection("Shop", connectionString) { DbConnectionTypeName = typeof(SQLiteConnection).FullName + ", System.Data.SQLite" });
			ruleApp.DataElements.Add(Query("PriceOf", CommandType.SelectValue, "select Price from Product where Code = @code", "@code"));
			ruleApp.DataElements.Add(Query("LinesOf", CommandType.Select, "select Item, Qty from Line where Code = @code order by Item", "@code"));
			ruleApp.DataElements.Add(Query("LogOrder", CommandType.Execute, "insert into Log (Code) values (@code)", "@code"));
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Item", DataType.String));
			line.Fields.Add(new FieldDef("Qty", DataType.Integer));
			ruleApp.Entities.Add(line);
			var order = new EntityDef("Order");
			order.Fields.Add(new FieldDef("Code", DataType.String));
			order.Fields.Add(new FieldDef("Price", DataType.Number));
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			var ruleSet = new RuleSetDef("Load");
			ruleSet.Rules.Add(Execute("GetPrice", "PriceOf", "Price", "@code"));
			ruleSet.Rules.Add(Execute("GetLines", "LinesOf", "Lines", "@code"));
			ruleSet.Rules.Add(Execute("Log", "LogOrder", null, "@code"));
			order.RuleElements.Add(ruleSet);
			ruleApp.Entities.Add(order);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Code"].SetValue("A1");
				session.ApplyRules();

				Assert.Equal(12.5m, Convert.ToDecimal(entity.Fields["Price"].Value.ToObject()));
				// The "order by Item" in the query puts Bolt before Nut, and B2's Pin is left out.
				Assert.Equal(new[] { "Bolt 4", "Nut 6" }, entity.Collections["Lines"].Select(m => m.Fields["Item"].Value.ToObject() + " " + m.Fields["Qty"].Value.ToObject()));
			}
			// A fresh connection checks that LogOrder inserted exactly one row, for A1.
			using (var connection = new SQLiteConnection(connectionString))
			{
				connection.Open();
				using (SQLiteCommand command = connection.CreateCommand())
				{
					command.CommandText = "select group_concat(Code) from Log";
					Assert.Equal("A1", command.ExecuteScalar());
				}
			}
		}

		[Fact]
		public void CachedSqlQueryKeepsApartArgumentsThatJoinAlike()
		{
			string connectionString = "Data Source=" + Path.Combine(_dir, "pairs.db");
			var ruleApp = new RuleApplicationDef("Pairs");
			ruleApp.EndPoints.Add(new DatabaseConnection("Shop", connectionString) { DbConnectionTypeName = typeof(SQLiteConnection).FullName + ", System.Data.SQLite" });
			// "a,b" with "c" and "a" with "b,c" would both read "a,b,c" if joined with a comma.
			// With caching on, each pair must still get its own result.
			SqlQueryDef query = Query("JoinOf", CommandType.SelectValue, "select @a || '|' || @b", "@a", "@b");
			query.SqlQuerySettings.ReturnDataType = DataType.String;
			query.SqlQuerySettings.CacheDuration = 60;
			ruleApp.DataElements.Add(query);
			var pair = new EntityDef("Pair");
			pair.Fields.Add(new FieldDef("A", DataType.String));
			pair.Fields.Add(new FieldDef("B", DataType.String));
			pair.Fields.Add(new FieldDef("Joined", DataType.String));
			var join = new ExecuteSqlQueryActionDef("Join") { SqlQuery = "JoinOf", QueryReturnAssignTo = "Joined" };
			join.ParameterValues.Add(new ExecuteSqlQueryActionParameterValueDef("@a", "A", DataType.String, SqlQueryParmDef.ParameterDirection.Input));
			join.ParameterValues.Add(new ExecuteSqlQueryActionParameterValueDef("@b", "B", DataType.String, SqlQueryParmDef.ParameterDirection.Input));
			var ruleSet = new RuleSetDef("Load");
			ruleSet.Rules.Add(join);
			pair.RuleElements.Add(ruleSet);
			ruleApp.Entities.Add(pair);

			using (var session = new RuleSession(ruleApp))
			{
				Entity first = session.CreateEntity("Pair");
				first.Fields["A"].SetValue("a,b");
				first.Fields["B"].SetValue("c");
				Entity second = session.CreateEntity("Pair");
				second.Fields["A"].SetValue("a");
				second.Fields["B"].SetValue("b,c");
				session.ApplyRules();

				Assert.Equal("a,b|c", first.Fields["Joined"].Value.ToObject());
				Assert.Equal("a|b,c", second.Fields["Joined"].Value.ToObject());
			}
		}

		[Fact]
		public void XPathQueryActionUsesItsDefaultAndTheFirstRow()
		{
			var ruleApp = new RuleApplicationDef("Catalog");
			ruleApp.DataElements.Add(new XmlDocumentDef("Products", new XmlDocumentSettings(XmlDocumentSourceType.Inline,
				"<products><product code='A1'><price>1.5</price></product><product code='B2'><price>2.25</price></product></products>")));
			// None matches no node, so its action falls back to the default -1.
			ruleApp.DataElements.Add(new XPathQueryDef("None") { XPathQuerySettings = { DataElementName = "Products", QueryText = "/products/product[@code='ZZ']/price" } });
			// All matches two prices. ReturnFirstRow takes the first, 1.5.
			ruleApp.DataElements.Add(new XPathQueryDef("All") { XPathQuerySettings = { DataElementName = "Products", QueryText = "/products/product/price" } });
			var order = new EntityDef("Order");
			order.Fields.Add(new FieldDef("Price", DataType.Number));
			order.Fields.Add(new FieldDef("First", DataType.Number));
			var ruleSet = new RuleSetDef("Load");
			ruleSet.Rules.Add(new ExecuteXPathQueryActionDef("Missing") { XPathQuery = "None", QueryReturnAssignTo = "Price", DefaultReturnValue = "-1" });
			ruleSet.Rules.Add(new ExecuteXPathQueryActionDef("Two") { XPathQuery = "All", QueryReturnAssignTo = "First", ReturnFirstRow = true });
			order.RuleElements.Add(ruleSet);
			ruleApp.Entities.Add(order);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				session.ApplyRules();

				Assert.Equal(-1m, (decimal)entity.Fields["Price"].Value);
				Assert.Equal(1.5m, (decimal)entity.Fields["First"].Value);
			}
		}

		[Fact]
		public void XPathQueryActionReadsTheAttributesOfSelfClosingElements()
		{
			var ruleApp = new RuleApplicationDef("Store");
			ruleApp.DataElements.Add(new XmlDocumentDef("ProductXml", new XmlDocumentSettings(XmlDocumentSourceType.Inline,
				"<products><product code='A1' price='1.5'/><product code='B2' price='2.25'/></products>")));
			// Each product element becomes one member of Products. The mappings name its
			// attributes, code and price, and the fields they fill.
			ruleApp.DataElements.Add(new XPathQueryDef("All") { XPathQuerySettings = { DataElementName = "ProductXml", QueryText = "/products/product" } });
			var product = new EntityDef("Product");
			product.Fields.Add(new FieldDef("Code", DataType.String));
			product.Fields.Add(new FieldDef("Price", DataType.Number));
			ruleApp.Entities.Add(product);
			var shelf = new EntityDef("Shelf");
			shelf.Fields.Add(new FieldDef("Products", DataType.Entity, "Product") { IsCollection = true });
			var ruleSet = new RuleSetDef("Load");
			var read = new ExecuteXPathQueryActionDef("Read") { XPathQuery = "All", QueryReturnAssignTo = "Products" };
			read.ColumnMappings.Add(new NameExpressionPairDef("code", "Code"));
			read.ColumnMappings.Add(new NameExpressionPairDef("price", "Price"));
			ruleSet.Rules.Add(read);
			shelf.RuleElements.Add(ruleSet);
			ruleApp.Entities.Add(shelf);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Shelf");
				session.ApplyRules();

				Assert.Equal(new[] { "A1 1.5", "B2 2.25" }, entity.Collections["Products"].Select(m => m.Fields["Code"].Value.ToObject() + " " + Convert.ToDecimal(m.Fields["Price"].Value.ToObject())));
			}
		}

		[Fact]
		public void MethodCallActionLoadsAnAssemblyFromTheProgramFolder()
		{
			// A library beside the program that nothing has loaded: the import inspects it in its own app domain.
			string path = Compile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalcLib.dll"),
				"namespace CalcLib { public static class Calc { public static decimal Twice(decimal x) { return x * 2; } } }");
			try
			{
				RuleApplicationDef ruleApp = OrderApp.Create();
				var library = new AssemblyDef("CalcLib", false);
				ruleApp.EndPoints.Add(library);
				new AssemblyDefController(library).Import(path);
				EntityDef order = ruleApp.Entities["Order"];
				order.Fields.Add(new FieldDef("Doubled", DataType.Number));
				var action = new ExecuteMethodActionDef("CallTwice") { AliasName = "Calc", MethodName = "Twice", MethodReturnAssignTo = "Doubled" };
				// The method's parameter x gets the value of Total, typed as decimal from
				// mscorlib.
				action.ParameterValues.Add(new ExecuteMethodActionParamDef("Total", "x", typeof(decimal).FullName, "mscorlib"));
				var ruleSet = new RuleSetDef("Double");
				ruleSet.Rules.Add(action);
				order.RuleElements.Add(ruleSet);
				// Importing must not have loaded CalcLib into this app domain.
				Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "CalcLib");

				using (var session = new RuleSession(ruleApp))
				{
					Entity entity = session.CreateEntity("Order");
					entity.Fields["Price"].SetValue(2.5m);
					entity.Fields["Quantity"].SetValue(3);
					session.ApplyRules();
					// Total is 2.5 × 3 = 7.5, and Twice doubles it to 15.
					Assert.Equal(15m, Convert.ToDecimal(entity.Fields["Doubled"].Value.ToObject()));
				}
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void LoadedTraceResolvesTheStateIdsOfTheLiveTrace()
		{
			string package = Path.Combine(_dir, "order.irtrace");
			using (var session = new RuleSession(OrderApp.CreateWithDiscountRule()))
			{
				// RuleTrace logging makes ApplyRules keep a trace that can be exported.
				session.Settings.LogOptions = EngineLogOptions.RuleTrace;
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				using (IExecutionTrace trace = session.ApplyRules().GetExecutionTrace())
				{
					trace.WriteExportPackage(package);
					using (IExecutionTrace loaded = ExecutionTrace.Load(package))
					{
						// The live trace carries state ids such as this one. The trace loaded from
						// the package must give the same XML.
						Assert.Contains("stateId=\"Order:1/CheckOrder/LargeOrder\"", trace.GetXml());
						Assert.Equal(trace.GetXml(), loaded.GetXml());
					}
				}
			}
		}
	}
}
