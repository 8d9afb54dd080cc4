using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using IxbeLix.Repository;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.UDFs;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Rule session jobs, run as a caller runs them. Each test starts behind the licence check:
	/// it marks the Server product as validated in LicenseValidator.Instance itself.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class SessionJobTests
	{
		public SessionJobTests()
		{
			ServerLicence.MarkValidated();
		}

		[Fact]
		public void SavedStateWithEntityFieldAndCollectionLoadsIntoANewSession()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var customer = new EntityDef("Customer");
			customer.Fields.Add(new FieldDef("Name", DataType.String));
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(customer);
			ruleApp.Entities.Add(line);
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Customer", DataType.Entity, "Customer"));
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			var state = new MemoryStream();
			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				((EntityField)order.Fields["Customer"]).InitializeWithNewEntity().Fields["Name"].SetValue("Ann");
				var lines = (EntityCollection)order.Collections["Lines"];
				foreach (decimal amount in new[] { 3m, 4m })
				{
					Entity member = session.CreateEntity("Line");
					member.Fields["Amount"].SetValue(amount);
					lines.Add(member);
				}
				session.SaveState(state, false, order);
			}

			using (var session = new RuleSession(ruleApp))
			{
				state.Position = 0;
				var order = (Entity)session.LoadState(state);
				session.ApplyRules();

				Assert.Equal(150m, Convert.ToDecimal(order.Fields["Total"].Value.ToObject()));
				Assert.Equal("Ann", order.Fields["Customer"].Value.ToEntity().Fields["Name"].Value.ToString());
				Assert.Equal(new[] { 3m, 4m }, order.Collections["Lines"].Select(m => Convert.ToDecimal(m.Fields["Amount"].Value.ToObject())));
			}
		}

		[Fact]
		public void SavedRuleSetDeactivationLoadsBackAfterAnEarlierEntityWasRemoved()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			var state = new MemoryStream();
			using (var session = new RuleSession(ruleApp))
			{
				Entity first = session.CreateEntity("Order");
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				order.RuleSets["CheckOrder"].IsActivated = false;
				session.RemoveEntity(first.ElementId);
				session.SaveState(state, true, order);
			}

			using (var session = new RuleSession(ruleApp))
			{
				state.Position = 0;
				session.LoadState(state);
				Entity order = session.GetEntities().Single();
				session.ApplyRules();

				Assert.False(order.RuleSets["CheckOrder"].IsActivated);
				Assert.True(order.Fields["Discount"].Value.IsNull);
			}
		}

		[Fact]
		public void UdfTypedByRuleDataTypesIsCalledFromAFormula()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var udf = new UdfDef("Discount") { ReturnTypeInfo = new UdfTypeInfo { DataType = DataType.Number } };
			udf.FunctionBody.FormulaText = "if (quantity > 3)\n\treturn price * quantity * 0.1;\nreturn 0;";
			udf.FunctionArguments.Add(new UdfArgumentDef("price") { ArgumentTypeInfo = new UdfTypeInfo { DataType = DataType.Number } });
			udf.FunctionArguments.Add(new UdfArgumentDef("quantity") { ArgumentTypeInfo = new UdfTypeInfo { DataType = DataType.Integer } });
			AddLibrary(ruleApp, udf);
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Discount", "Lib.Discount(Price, Quantity)", DataType.Number));

			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				session.ApplyRules();
				Assert.Equal(15m, Convert.ToDecimal(order.Fields["Discount"].Value.ToObject()));
				order.Fields["Quantity"].SetValue(2);
				session.ApplyRules();
				Assert.Equal(0m, Convert.ToDecimal(order.Fields["Discount"].Value.ToObject()));
			}
		}

		[Fact]
		public void ScriptAddsTextToIntegersAndBooleansAsText()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var udf = new UdfDef("Label") { ReturnTypeInfo = new UdfTypeInfo { DataType = DataType.String } };
			udf.FunctionBody.FormulaText = "return 1 + 'a' + ',' + (true + 'b');";
			AddLibrary(ruleApp, udf);
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Label", "Lib.Label()", DataType.String));

			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				session.ApplyRules();
				Assert.Equal("1a,Trueb", order.Fields["Label"].Value.ToString());
			}
		}

		private static void AddLibrary(RuleApplicationDef ruleApp, UdfDef udf)
		{
			var library = new UdfLibraryDef("Lib");
			library.UserDefinedFunctions.Add(udf);
			ruleApp.UdfLibraries.Add(library);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void DecisionTableReadsItsCellsAsValuesInBothModes(bool useCompatibilityMode)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Grade", DataType.String));
			order.Fields.Add(new FieldDef("Discount", DataType.Number));
			var table = new DecisionTableDef { Name = "Discounts", UseCompatibilityMode = useCompatibilityMode };
			var grade = new ConditionDimensionDef { Name = "Grade", TargetExpression = "Grade" };
			var quantity = new ConditionDimensionDef { Name = "Quantity", TargetExpression = "Quantity" };
			var discount = new ActionDimensionDef { FieldName = "Discount", ActionValues = new ActionValueDefCollection() };
			table.Conditions.Add(grade);
			table.Conditions.Add(quantity);
			table.Actions.Add(discount);
			AddRow(table, "<%Total * 0.1%>", ConditionTypes.GreaterThan);
			AddRow(table, "5", ConditionTypes.EqualToOrLessThan);
			var ruleSet = new RuleSetDef("SetDiscount");
			ruleSet.Rules.Add(table);
			order.RuleElements.Add(ruleSet);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Grade"].SetValue("N");
				entity.Fields["Price"].SetValue(30m);
				entity.Fields["Quantity"].SetValue(5);
				session.ApplyRules();
				Assert.Equal(15m, Convert.ToDecimal(entity.Fields["Discount"].Value.ToObject()));
				entity.Fields["Quantity"].SetValue(2);
				session.ApplyRules();
				Assert.Equal(5m, Convert.ToDecimal(entity.Fields["Discount"].Value.ToObject()));
			}
		}

		/// <summary>
		/// A row: Grade equal to N, Quantity compared with 3, Discount set to the action cell.
		/// </summary>
		internal static void AddRow(DecisionTableDef table, string action, ConditionTypes quantityComparison)
		{
			var row = new DecisionDef();
			var gradeValue = new ConditionValueDef { ConditionType = ConditionTypes.EqualTo };
			gradeValue.Tokens[Literals.Value] = "N";
			var quantityValue = new ConditionValueDef { ConditionType = quantityComparison };
			quantityValue.Tokens[Literals.Value] = "3";
			var actionValue = new ActionValueDef();
			actionValue.Tokens[Literals.Value] = action;
			table.Conditions[0].ConditionValues.Add(gradeValue);
			table.Conditions[1].ConditionValues.Add(quantityValue);
			table.Actions[0].ActionValues.Add(actionValue);
			row.ConditionNodes.Add(new ConditionNodeDef(table.Conditions[0].DimensionID, gradeValue.ValueID));
			row.ConditionNodes.Add(new ConditionNodeDef(table.Conditions[1].DimensionID, quantityValue.ValueID));
			row.ActionNodes.Add(new ActionNodeDef(table.Actions[0].DimensionID, actionValue.ValueID));
			table.Decisions.Add(row);
		}

		/// <summary>
		/// Runs a decision table in a default (Sequential) rule set: one condition column on the field, rows of
		/// (condition type, value, upper value) setting Rate to 1, 2, ... in row order; returns Rate for each input.
		/// </summary>
		private static object[] RateByTable(FieldDef field, object[] inputs, params Tuple<ConditionTypes, string, string>[] rows)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(field);
			order.Fields.Add(new FieldDef("Rate", DataType.Number));
			var table = new DecisionTableDef { Name = "Rates" };
			table.Conditions.Add(new ConditionDimensionDef { Name = field.Name, TargetExpression = field.Name });
			table.Actions.Add(new ActionDimensionDef { FieldName = "Rate", ActionValues = new ActionValueDefCollection() });
			for (int i = 0; i < rows.Length; i++)
			{
				var conditionValue = new ConditionValueDef { ConditionType = rows[i].Item1 };
				conditionValue.Tokens[rows[i].Item3 == null ? Literals.Value : Literals.Value1] = rows[i].Item2;
				if (rows[i].Item3 != null)
					conditionValue.Tokens[Literals.Value2] = rows[i].Item3;
				var actionValue = new ActionValueDef();
				actionValue.Tokens[Literals.Value] = (i + 1).ToString();
				table.Conditions[0].ConditionValues.Add(conditionValue);
				table.Actions[0].ActionValues.Add(actionValue);
				var row = new DecisionDef();
				row.ConditionNodes.Add(new ConditionNodeDef(table.Conditions[0].DimensionID, conditionValue.ValueID));
				row.ActionNodes.Add(new ActionNodeDef(table.Actions[0].DimensionID, actionValue.ValueID));
				table.Decisions.Add(row);
			}
			var ruleSet = new RuleSetDef("SetRate");
			ruleSet.Rules.Add(table);
			order.RuleElements.Add(ruleSet);

			using (var session = new RuleSession(ruleApp))
			{
				return inputs.Select(input =>
				{
					Entity entity = session.CreateEntity("Order");
					entity.Fields[field.Name].SetValue(input);
					session.ApplyRules();
					return entity.Fields["Rate"].IsNull ? null : (object)Convert.ToDecimal(entity.Fields["Rate"].Value.ToObject());
				}).ToArray();
			}
		}

		[Fact]
		public void DecisionTableComparesADateColumnInADefaultRuleSet()
		{
			Assert.Equal(new object[] { 1m, 2m, 3m },
				RateByTable(new FieldDef("Start", DataType.Date), new object[] { new DateTime(2031, 6, 1), new DateTime(2023, 6, 1), new DateTime(2024, 6, 1) },
					Tuple.Create(ConditionTypes.GreaterThan, "2030-12-31", (string)null),
					Tuple.Create(ConditionTypes.LessThan, "2024-01-01", (string)null),
					Tuple.Create(ConditionTypes.Between, "2024-01-01", "2030-12-31")));
		}

		[Fact]
		public void DecisionTableNoneCellHoldsWhateverTheValueInADefaultRuleSet()
		{
			Assert.Equal(new object[] { 1m, 2m },
				RateByTable(new FieldDef("Age", DataType.Integer), new object[] { 20, 50 },
					Tuple.Create(ConditionTypes.LessThan, "25", (string)null),
					Tuple.Create(ConditionTypes.None, "", (string)null)));
		}

		[Fact]
		public void InvokeEntityMethodCallsTheMethodOfTheBoundObject()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var item = new EntityDef("Item");
			item.Fields.Add(new FieldDef("Name", DataType.String));
			ruleApp.Entities.Add(item);
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Item", DataType.Entity, "Item"));
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Description", "InvokeEntityMethod(Item, \"Describe\", \"big\")", DataType.String));

			using (var session = new RuleSession(ruleApp))
			{
				var orders = new[] { "lamp", "desk" }.Select(name =>
				{
					Entity order = session.CreateEntity("Order");
					((EntityField)order.Fields["Item"]).InitializeWithNewEntity(new Product { Name = name });
					return order;
				}).ToArray();
				session.ApplyRules();

				Assert.Equal(new[] { "big lamp", "big desk" }, orders.Select(order => order.Fields["Description"].Value.ToString()));
			}
		}

		[Fact]
		public void RefreshedBoundStateShowsChangedListsAndChildObjectsToTheNextRun()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var item = new EntityDef("Item");
			item.Fields.Add(new FieldDef("Name", DataType.String));
			ruleApp.Entities.Add(item);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Item", DataType.Entity, "Item"));
			order.Fields.Add(new FieldDef("Items", DataType.Entity, "Item") { IsCollection = true });
			order.Fields.Add(new FieldDef("Label", "Concat(Item.Name, \" \", Count(Items), \" \", ToList(Items, Name))", DataType.String));

			using (var session = new RuleSession(ruleApp))
			{
				var basket = new Basket { Item = new Product { Name = "lamp" }, Items = new List<Product> { new Product { Name = "desk" } } };
				Entity entity = session.CreateEntity("Order", basket);
				session.ApplyRules();
				Assert.Equal("lamp 1 \"desk\"", entity.Fields["Label"].Value.ToString());

				basket.Item.Name = "sofa";
				basket.Items[0].Name = "bed";
				basket.Items.Add(new Product { Name = "rug" });
				entity.RefreshBoundState();
				session.ApplyRules();
				Assert.Equal("sofa 2 \"bed\",\"rug\"", entity.Fields["Label"].Value.ToString());

				basket.Items.RemoveAt(0);
				basket.Items[0].Name = "mat";
				session.RefreshBoundState();
				session.ApplyRules();
				Assert.Equal("sofa 1 \"mat\"", entity.Fields["Label"].Value.ToString());
			}
		}

		[Fact]
		public void XPathQueryActionFindsNamesWithAndWithoutAQuote()
		{
			var ruleApp = new RuleApplicationDef("People");
			ruleApp.DataElements.Add(new XmlDocumentDef("PeopleXml", new XmlDocumentSettings(XmlDocumentSourceType.Inline,
				"<people><person name=\"Smith\" id=\"4\"/><person name=\"O'Brien\" id=\"7\"/></people>")));
			var query = new XPathQueryDef("IdOf") { XPathQuerySettings = { DataElementName = "PeopleXml", QueryText = "/people/person[@name='$name']/@id" } };
			query.XPathQuerySettings.Parameters.Add("$name");
			ruleApp.DataElements.Add(query);
			var person = new EntityDef("Person");
			person.Fields.Add(new FieldDef("Name", DataType.String));
			person.Fields.Add(new FieldDef("Id", DataType.Integer));
			var read = new ExecuteXPathQueryActionDef("Read") { XPathQuery = "IdOf", QueryReturnAssignTo = "Id" };
			read.ParameterValues.Add(new NameExpressionPairDef("$name", "Name"));
			person.RuleElements.Add(new RuleSetDef("Load") { Rules = { read } });
			ruleApp.Entities.Add(person);

			using (var session = new RuleSession(ruleApp))
			{
				var people = new[] { "Smith", "O'Brien" }.Select(name =>
				{
					Entity entity = session.CreateEntity("Person");
					entity.Fields["Name"].SetValue(name);
					return entity;
				}).ToArray();
				session.ApplyRules();

				Assert.Equal(new[] { 4, 7 }, people.Select(entity => Convert.ToInt32(entity.Fields["Id"].Value.ToObject())));
			}
		}

		[Fact]
		public void SqlQueryActionReadsOutputParametersThatTheDriverFillsWhenTheRowsAreClosed()
		{
			var ruleApp = new RuleApplicationDef("Shop");
			ruleApp.EndPoints.Add(new DatabaseConnection("Shop", "Data Source=shop") { DbConnectionTypeName = typeof(OutputsOnCloseConnection).FullName + ", IxbeLix.Tests" });
			var query = new SqlQueryDef("Items") { SqlQuerySettings = { DatabaseEndPointName = "Shop", CommandType = IxbeLix.Repository.CommandType.Select, QueryText = "select Item from Line; select @count = count(*) from Line" } };
			query.SqlQuerySettings.Parameters.Add(new SqlQueryParmDef("@count", DataType.Integer) { SQLQueryParameterDirection = SqlQueryParmDef.ParameterDirection.Output });
			ruleApp.DataElements.Add(query);
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Item", DataType.String));
			ruleApp.Entities.Add(line);
			var order = new EntityDef("Order");
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			order.Fields.Add(new FieldDef("Count", DataType.Integer));
			var execute = new ExecuteSqlQueryActionDef("Read") { SqlQuery = "Items", QueryReturnAssignTo = "Lines" };
			execute.ParameterValues.Add(new ExecuteSqlQueryActionParameterValueDef("@count", "Count", DataType.Integer, SqlQueryParmDef.ParameterDirection.Output));
			order.RuleElements.Add(new RuleSetDef("Load") { Rules = { execute } });
			ruleApp.Entities.Add(order);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				session.ApplyRules();

				Assert.Equal(2, entity.Collections["Lines"].Count);
				Assert.Equal(2, Convert.ToInt32(entity.Fields["Count"].Value.ToObject()));
			}
		}

		/// <summary>
		/// A driver that, as SQL Server's does, fills its output parameters only when the reader closes: every
		/// query reads the rows "bolt" and "nut" in a column Item and sets each output parameter to the row count.
		/// </summary>
		public class OutputsOnCloseConnection : IDbConnection
		{
			public OutputsOnCloseConnection(string connectionString) { ConnectionString = connectionString; }
			public string ConnectionString { get; set; }
			public int ConnectionTimeout => 0;
			public string Database => "";
			public ConnectionState State { get; private set; }
			public IDbTransaction BeginTransaction() => throw new NotSupportedException();
			public IDbTransaction BeginTransaction(IsolationLevel il) => throw new NotSupportedException();
			public void ChangeDatabase(string databaseName) => throw new NotSupportedException();
			public void Open() => State = ConnectionState.Open;
			public void Close() => State = ConnectionState.Closed;
			public IDbCommand CreateCommand() => new Command { Connection = this };
			public void Dispose() => Close();

			private class Command : IDbCommand
			{
				private readonly SqlCommand _parameters = new SqlCommand();
				public IDbConnection Connection { get; set; }
				public IDbTransaction Transaction { get; set; }
				public string CommandText { get; set; }
				public int CommandTimeout { get; set; }
				public System.Data.CommandType CommandType { get; set; }
				public UpdateRowSource UpdatedRowSource { get; set; }
				public IDataParameterCollection Parameters => _parameters.Parameters;
				public IDbDataParameter CreateParameter() => _parameters.CreateParameter();
				public void Cancel() { }
				public void Prepare() { }
				public int ExecuteNonQuery() => throw new NotSupportedException();
				public object ExecuteScalar() => throw new NotSupportedException();
				public IDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
				public void Dispose() => _parameters.Dispose();

				public IDataReader ExecuteReader(CommandBehavior behavior)
				{
					var table = new DataTable();
					table.Columns.Add("Item");
					table.Rows.Add("bolt");
					table.Rows.Add("nut");
					return (IDataReader)new Reader(table.CreateDataReader(), this).GetTransparentProxy();
				}
			}

			/// <summary>
			/// Serves the rows of a DataTableReader; on Close or Dispose it first fills the output parameters.
			/// </summary>
			private class Reader : RealProxy
			{
				private readonly IDataReader _rows;
				private readonly Command _command;

				public Reader(IDataReader rows, Command command) : base(typeof(IDataReader))
				{
					_rows = rows;
					_command = command;
				}

				public override IMessage Invoke(IMessage message)
				{
					var call = (IMethodCallMessage)message;
					if (call.MethodName == "Close" || call.MethodName == "Dispose")
						foreach (IDataParameter parameter in _command.Parameters)
							if (parameter.Direction != ParameterDirection.Input)
								parameter.Value = 2;
					return new ReturnMessage(call.MethodBase.Invoke(_rows, call.Args), null, 0, call.LogicalCallContext, call);
				}
			}
		}

		public class Basket
		{
			public decimal Price { get; set; }
			public int Quantity { get; set; }
			public decimal Total { get; set; }
			public string Label { get; set; }
			public Product Item { get; set; }
			public List<Product> Items { get; set; }
		}

		public class Product
		{
			public string Name { get; set; }

			public string Describe(string size)
			{
				return size + " " + Name;
			}
		}
	}
}
