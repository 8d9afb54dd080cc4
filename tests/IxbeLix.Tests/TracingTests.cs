using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxbeLix.Repository;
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
				Assert.Contains("SetValueAction SetDiscount = 7.50", events);
				Assert.Contains("FireNotificationAction LargeOrderNotice = ", events);

				ITraceFrame root = trace.GetRootFrame();
				Assert.Equal(TraceActivityType.EngineRequest, root.ActivityType);
				ITraceFrame discountSet = All(root).Single(f => f.ActivityType == TraceActivityType.ValueSet && f.StateValueKey == "Order.Discount");
				Assert.Equal("7.50", discountSet.Value);
			}
		}

		[Fact]
		public void ExportedTraceLoadsBackWithTheSameFramesAndEvents()
		{
			string package = OrderApp.TempPath(".irtrace");
			try
			{
				using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
				using (IExecutionTrace trace = TraceLargeOrder(session))
				{
					trace.WriteExportPackage(package);
					using (IExecutionTrace loaded = ExecutionTrace.Load(package))
					{
						Assert.Equal(trace.FrameCount, loaded.FrameCount);
						Assert.Equal(Events(trace), Events(loaded));
					}
				}
			}
			finally
			{
				File.Delete(package);
			}
		}

		private static IEnumerable<ITraceFrame> All(ITraceFrame frame)
		{
			return new[] { frame }.Concat(frame.ChildFrames.SelectMany(All));
		}
	}
}
