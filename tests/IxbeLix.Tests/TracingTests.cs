using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using IxbeLix.Repository;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Frames;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// A rule session with a rule trace on records what ran, and the trace reads back. Each test
	/// starts behind the licence check: it marks the Server product as validated itself.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class TracingTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own file path, and Dispose deletes that file.
		/// </summary>
		private readonly string _path = OrderApp.TempPath(".ruleapp");

		public TracingTests()
		{
			ServerLicence.MarkValidated();
			OrderApp.CreateWithDiscountRule().SaveToFile(_path);
		}

		public void Dispose()
		{
			File.Delete(_path);
		}

		/// <summary>
		/// Applies the rules to an order of 30 x 5 with a rule trace on and returns the trace.
		/// </summary>
		private static IExecutionTrace TraceLargeOrder(RuleSession session)
		{
			// The trace option has to be set before ApplyRules for that request to be traced.
			session.Settings.LogOptions = EngineLogOptions.RuleTrace;
			Entity order = session.CreateEntity("Order");
			order.Fields["Price"].SetValue(30m);
			order.Fields["Quantity"].SetValue(5);
			return session.ApplyRules().GetExecutionTrace();
		}

		private static string[] Events(IExecutionTrace trace)
		{
			return trace.EventReader.GetAllEvents().Select(e => e.ActivityType + " " + e.DisplayName + " = " + e.Result).ToArray();
		}

		[Fact]
		public void RuleTraceRecordsRuleEvaluatedValueSetAndNotificationFired()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			using (IExecutionTrace trace = TraceLargeOrder(session))
			{
				string[] events = Events(trace);
				Assert.Contains("EvaluateRule LargeOrder = true", events);
				// The discount is traced as formatted text, 7.50 on a total of 150.
				Assert.Contains("SetValueAction SetDiscount = 7.50", events);
				Assert.Contains("FireNotificationAction LargeOrderNotice = Large order of 150", events);

				ITraceFrame root = trace.GetRootFrame();
				Assert.Equal(TraceActivityType.EngineRequest, root.ActivityType);
				// Exactly one value-set frame is expected for Order.Discount.
				ITraceFrame discountSet = All(root).Single(f => f.ActivityType == TraceActivityType.ValueSet && f.StateValueKey == "Order.Discount");
				Assert.Equal("7.50", discountSet.Value);
			}
		}

		[Fact]
		public void ValidationRunsUnderTheRuleTraceAndTheEventsWriteAsXmlAndText()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			var tooMany = new SimpleRuleDef("TooMany", "Quantity > 4");
			tooMany.SubRules.Add(new SetFieldInvalidActionDef("Quantity", "\"At most 4\"") { Name = "LimitQuantity" });
			var validate = new RuleSetDef("Validate");
			validate.Rules.Add(tooMany);
			ruleApp.Entities["Order"].RuleElements.Add(validate);

			using (var session = new RuleSession(ruleApp))
			using (IExecutionTrace trace = TraceLargeOrder(session))
			{
				Assert.Contains("SetFieldInvalidAction LimitQuantity = At most 4", Events(trace));
				var text = new StringWriter();
				trace.EventReader.GetAllEvents().WriteTabDelimited(text);
				// The validation rule set must appear as a "Process Container" activity in both
				// the tab-delimited and the XML output.
				Assert.Contains("\tProcess Container\t", text.ToString());
				Assert.Contains("activity=\"Process Container\"", trace.EventReader.GetAllEvents().GetXml());
			}
		}

		[Fact]
		public void ActionAndDecisionRowEventsCarryTheirArgumentsAndARemovedMemberIsTracedAsRemoved()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(line);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Grade", DataType.String));
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			var table = new DecisionTableDef { Name = "Discounts" };
			table.Conditions.Add(new ConditionDimensionDef { Name = "Grade", TargetExpression = "Grade" });
			table.Conditions.Add(new ConditionDimensionDef { Name = "Quantity", TargetExpression = "Quantity" });
			table.Actions.Add(new ActionDimensionDef { FieldName = "Discount", ActionValues = new ActionValueDefCollection() });
			// TraceLargeOrder never sets Grade, so the single row is evaluated and traced as
			// false.
			SessionJobTests.AddRow(table, "5", ConditionTypes.GreaterThan);
			var forEach = new ForEachActionDef("EachLine") { DeclaredIteratorVariable = new DeclareVariableActionDef("line", DataType.Entity, "Line") };
			forEach.Collection.FormulaText = "Lines";
			forEach.RuleElements.Add(new SetValueActionDef("line.Amount", "Total") { Name = "SetAmount" });
			var halt = new HaltRuleSetActionDef("Stop");
			halt.MessageText.FormulaText = "Tidied";
			var tidy = new RuleSetDef("Tidy") { RunMode = RuleSetRunMode.SequentialRunOnce };
			// Order of steps: two members are added, then member "1" is removed, leaving one line.
			// The loop then sets that line's Amount to Total (150), the table runs and halt ends
			// the set.
			foreach (RuleElementDef element in new RuleElementDef[] { new AddCollectionMemberActionDef("Lines") { Name = "AddLine" }, new AddCollectionMemberActionDef("Lines") { Name = "AddAnother" }, new RemoveCollectionMemberActionDef("Lines", "1") { Name = "RemoveFirst" }, forEach, table, halt })
			{
				tidy.Rules.Add(element);
			}
			order.RuleElements.Add(tidy);

			using (var session = new RuleSession(ruleApp))
			using (IExecutionTrace trace = TraceLargeOrder(session))
			{
				ITraceEventReader reader = trace.EventReader;
				string[] events = reader.GetAllEvents().Select(e => e.ActivityType + " " + e.DisplayName + " = " + e.Result + " ["
					+ string.Join(", ", reader.GetAttributes(e).Select(a => a.Name + "=" + a.Value).Concat(reader.GetEvaluations(e).Select(v => v.DisplayName))) + "]").ToArray();
				Assert.Contains("FireNotificationAction LargeOrderNotice = Large order of 150 [Notification Mode=Single, Element=ExecutableBooleanElement: Order:1/CheckOrder/LargeOrder/LargeOrderNotice, Notification Type=Informational, Message]", events);
				Assert.Contains("SetValueAction SetAmount = 150 [Target, Value]", events);
				Assert.Contains("RemoveCollectionMemberAction RemoveFirst =  [Collection, Member Index]", events);
				Assert.Contains("ForEachAction EachLine =  [Collection, Iterator Variable]", events);
				Assert.Contains("DecisionTableRow Discounts (Row1) = false []", events);
				Assert.Contains("HaltRuleSetAction Stop = Tidied [Halt All=false, Message]", events);
				Assert.Equal("Removed", All(trace.GetRootFrame()).Single(f => f.ActivityType == TraceActivityType.MemberRemoved).GetAspectValue("Action"));
			}
		}

		[Fact]
		public void ExportedTraceLoadsBackWithTheSameFramesAndEvents()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			var exclusive = new ExclusiveRuleDef("BySize");
			exclusive.Conditions.Add(new SimpleRuleDef("IsHuge", "Total > 1000"));
			exclusive.DefaultSubRules.Add(new FireNotificationActionDef("SmallNotice") { NotificationMessageText = "Small order" });
			var classify = new RuleSetDef("Classify");
			classify.Rules.Add(exclusive);
			ruleApp.Entities["Order"].RuleElements.Add(classify);
			ruleApp.SaveToFile(_path);
			// The package path is deleted in finally, so a failed assertion still removes it.
			string package = OrderApp.TempPath(".irtrace");
			try
			{
				using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
				using (IExecutionTrace trace = TraceLargeOrder(session))
				{
					// The export is written while the source trace is still open. The loaded copy
					// must match it in frame count, events and source IDs, in order.
					trace.WriteExportPackage(package);
					using (IExecutionTrace loaded = ExecutionTrace.Load(package))
					{
						Assert.Equal(trace.FrameCount, loaded.FrameCount);
						Assert.Equal(Events(trace), Events(loaded));
						Assert.Equal(All(trace.GetRootFrame()).Select(f => f.SourceDefId), All(loaded.GetRootFrame()).Select(f => f.SourceDefId));
					}
				}
			}
			finally
			{
				File.Delete(package);
			}
		}

		[Fact]
		public void ManifestWithAnUnknownElementHoldingTextIsRead()
		{
			// A manifest written by a newer version, read as DecompressTraceFile reads the manifest of a package.
			const string xml = "<TraceManifest version=\"4.6.0\"><Origin>newer writer</Origin><FrameCount>3</FrameCount></TraceManifest>";
			MethodInfo readXml = typeof(TraceManifest).GetMethod("ReadXml", BindingFlags.NonPublic | BindingFlags.Static);
			// The read runs on a task with a 20 s limit, so a read that never returns fails the
			// test instead of hanging the run. The unknown Origin element must be skipped while
			// FrameCount still reads 3.
			Task<TraceManifest> read = Task.Run(() => (TraceManifest)readXml.Invoke(null, new object[] { XmlReader.Create(new StringReader(xml)) }));
			Assert.True(read.Wait(TimeSpan.FromSeconds(20)), "The manifest was still being read after 20 s.");
			Assert.Equal(3, read.Result.FrameCount);
		}

		[Fact]
		public void SecondRequestOfASessionHasItsOwnTrace()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				// The first trace is disposed and the rule trace setting is not set again. The
				// second request still gets a trace rooted at EngineRequest, with LargeOrder true
				// for 30 × 6 = 180.
				TraceLargeOrder(session).Dispose();
				session.GetEntities().Single().Fields["Quantity"].SetValue(6);
				using (IExecutionTrace trace = session.ApplyRules().GetExecutionTrace())
				{
					Assert.Equal(TraceActivityType.EngineRequest, trace.GetRootFrame().ActivityType);
					Assert.Contains("EvaluateRule LargeOrder = true", Events(trace));
				}
			}
		}

		private static IEnumerable<ITraceFrame> All(ITraceFrame frame)
		{
			// Frames come parent first, then each child's subtree in order, so two traces compare
			// frame by frame.
			return new[] { frame }.Concat(frame.ChildFrames.SelectMany(All));
		}
	}
}
