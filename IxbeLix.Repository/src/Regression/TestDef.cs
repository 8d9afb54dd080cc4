/*
 * Holds one regression test's definition: its root context, input and expected data states,
 * overrides, assertions, test type and run options, each read and written by name through the base
 * class's value store. Setting Container passes the owner down to both data state collections. The
 * DataStates, ExpectedDataStates and Assertions getters create an empty collection on first read,
 * so callers get a collection rather than null. Before saving, the test must have a root context;
 * it is then added to the suite's loaded tests, and each input data state mapping and the
 * overrides are prepared. Clone and IsEquivalentTo cover the same properties, and
 * AreDataStatesValid checks that mapped data states resolve.
 */
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Regression;
using System.Xml.Serialization;
using System.ComponentModel;
using IxbeLix.Repository.Regression.Utility;

namespace IxbeLix.Repository.Regression
{
	[Category("SGenCustomCategoryAttrib")]
	[XmlRootAttribute(Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	[XmlTypeAttribute(Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public sealed class TestDef
		: IdentifiedDefBase
	{
		/// <summary>
		/// The owner link is not serialized, so a test read from XML gets its container only when
		/// it is added to a TestDefCollection or assigned one directly.
		/// </summary>
		[XmlIgnore]
		public override IDef Container
		{
			get { return base.Container; }
			set
			{
				// The data states take the new container first, so they share the test's owner.
				if (this.DataStates != null)
					this.DataStates.Container = value;
				// Reading either collection creates it if it is missing, so both collections exist
				// after this setter runs.
				if (this.ExpectedDataStates != null)
					this.ExpectedDataStates.Container = value;
				base.Container = value;
			}
		}

		/// <summary>
		/// Saving requires a root context; it registers the test with the suite and then prepares
		/// the data states and overrides.
		/// </summary>
		internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
		{
			if (this.RootContext == null)
			{
				throw new RuleException("Must assign a RootContext before persisting Test.");
			}

			// AddIfNotMember keeps a test that is saved more than once from being listed twice in
			// the suite.
			testSuiteDef.LoadedTestDefs.AddIfNotMember(this);

			// Reading DataStates creates an empty collection if none is stored, so this loop runs
			// zero times rather than throwing.
			foreach (DataStateMappingDef dataStateMappingDef in this.DataStates)
			{
				dataStateMappingDef.OnBeforeSave(testSuiteDef);
			}

			// Overrides is not created on demand; the constructor sets it, so it is null here only
			// if it was assigned null.
			this.Overrides.OnBeforeSave(testSuiteDef);
		}

		public TestDef()
		{
			// IsEnabled has no DefaultValue attribute, so its value is written to XML whether it
			// is true or false.
			this.IsEnabled = true;
			this.Overrides = new DataOverrideDefCollection();
			this.ExpectedOverrides = new DataOverrideDefCollection();
			// Five matches the [DefaultValue(5)] on Iterations; the XML serializer leaves out a
			// value equal to the default, so reading the XML back relies on this constructor to
			// restore it.
			this.Iterations = 5;
		}

		/// <summary>
		/// Settings keep the defaults: enabled, five iterations and empty override collections.
		/// </summary>
		public TestDef(TestContextDef rootContext) : this()
		{
			this.RootContext = rootContext;
		}

		/// <summary>
		/// RootContext must not be null here; NotificationsMustMatch is neither copied nor
		/// compared.
		/// </summary>
		internal TestDef Clone()
		{
			// The copy is created without a container. When the cloned data state collections are
			// assigned, the setter gives them the new test's container, which is null at that
			// point.
			return new TestDef
			{
				DisplayName = DisplayName,
				RootContext = this.RootContext.Clone(),
				IsEnabled = IsEnabled,
				Notes = Notes,
				DataStates = DataStates.Clone(),
				ExpectedDataStates = ExpectedDataStates.Clone(),
				Overrides = Overrides.Clone(),
				ExpectedOverrides = ExpectedOverrides.Clone(),
				Assertions = Assertions.Clone(),
				TestType = TestType,
				ValidationsMustMatch = ValidationsMustMatch,
				Iterations = Iterations,
				PerformWarmup = PerformWarmup,
				IncludeExecutionMessages = IncludeExecutionMessages,
				IncludeRuleValues = IncludeRuleValues,
				IncludeStateChanges = IncludeStateChanges,
				IncludeSummaryStatistics = IncludeSummaryStatistics,
				IncludeDetailStatistics = IncludeDetailStatistics
			};
		}

		internal bool IsEquivalentTo(TestDef def)
		{
			// This call passes def.RootContext to TestContextDef.IsEquivalentTo, which reads its
			// fields, so both tests need a root context. Reading the collections on either test
			// may create empty ones as a side effect.
			return this.DisplayName == def.DisplayName
				&& this.RootContext.IsEquivalentTo(def.RootContext)
				&& this.IsEnabled == def.IsEnabled
				&& this.Notes == def.Notes
				&& this.DataStates.IsEquivalentTo(def.DataStates)
				&& this.ExpectedDataStates.IsEquivalentTo(def.ExpectedDataStates)
				&& this.Overrides.IsEquivalentTo(def.Overrides)
				&& this.ExpectedOverrides.IsEquivalentTo(def.ExpectedOverrides)
				&& this.Assertions.IsEquivalentTo(def.Assertions)
				&& this.TestType == def.TestType
				&& this.ValidationsMustMatch == def.ValidationsMustMatch
				&& this.Iterations == def.Iterations
				&& this.PerformWarmup == def.PerformWarmup
				&& this.IncludeExecutionMessages == def.IncludeExecutionMessages
				&& this.IncludeRuleValues == def.IncludeRuleValues
				&& this.IncludeStateChanges == def.IncludeStateChanges
				&& this.IncludeSummaryStatistics == def.IncludeSummaryStatistics
				&& this.IncludeDetailStatistics == def.IncludeDetailStatistics;
		}

		[XmlIgnore]
		public string RootContextName
		{
			get
			{
				// When no root context is set, this returns an empty string rather than null.
				return this.RootContext != null ? this.RootContext.RootContextName : string.Empty;
			}
		}

		public string DisplayName
		{
			get { return this.GetValue<string>("DisplayName"); }
			set { this.SetValue<string>("DisplayName", value); }
		}

		public TestContextDef RootContext
		{
			get { return this.GetValue<TestContextDef>("RootContext"); }
			set { this.SetValue<TestContextDef>("RootContext", value); }
		}

		public bool IsEnabled
		{
			get { return this.GetValue<bool>("IsEnabled"); }
			set { this.SetValue<bool>("IsEnabled", value); }
		}

		public string Notes
		{
			get { return this.GetValue<string>("Notes"); }
			set { this.SetValue<string>("Notes", value); }
		}

		public DataStateMappingDefCollection DataStates
		{
			get
			{
				// Created on first read so callers never see null; the setter also gives the new
				// collection the test's container.
				var result = this.GetValue<DataStateMappingDefCollection>("DataStates");
				if (result != null) return result;

				this.DataStates = new DataStateMappingDefCollection();
				return this.GetValue<DataStateMappingDefCollection>("DataStates");
			}
			set
			{
				// A null value throws here, since the container is assigned before storing.
				value.Container = this.Container;
				this.SetValue<DataStateMappingDefCollection>("DataStates", value);
			}
		}

		public DataOverrideDefCollection Overrides
		{
			get { return this.GetValue<DataOverrideDefCollection>("Overrides"); }
			set { this.SetValue<DataOverrideDefCollection>("Overrides", value); }
		}

		public DataOverrideDefCollection ExpectedOverrides
		{
			get { return this.GetValue<DataOverrideDefCollection>("ExpectedOverrides"); }
			set { this.SetValue<DataOverrideDefCollection>("ExpectedOverrides", value); }
		}

		public AssertionDefCollection Assertions
		{
			get
			{
				var result = this.GetValue<AssertionDefCollection>("Assertions");
				if (result != null) return result;

				// Unlike the data state setters, this setter does not assign a container to the
				// new collection.
				Assertions = new AssertionDefCollection();
				return this.GetValue<AssertionDefCollection>("Assertions");
			}
			set { this.SetValue<AssertionDefCollection>("Assertions", value); }
		}

		/// <summary>
		/// Because Assertion is the declared default, the XML serializer does not write a TestType
		/// of Assertion.
		/// </summary>
		[DefaultValue(TestType.Assertion)]
		public TestType TestType
		{
			get { return this.GetValue<TestType>("TestType"); }
			set { this.SetValue<TestType>("TestType", value); }
		}

		[XmlIgnore]
		public string Title
		{
			// For example, a Compare test shows "Compare Test".
			get { return string.Format("{0} Test", this.TestType); }
		}

		[DefaultValue(false)]
		public bool ValidationsMustMatch
		{
			get { return this.GetValue<bool>("ValidationsMustMatch"); }
			set { this.SetValue<bool>("ValidationsMustMatch", value); }
		}

		[DefaultValue(false)]
		public bool NotificationsMustMatch
		{
			get { return this.GetValue<bool>("NotificationsMustMatch"); }
			set { this.SetValue<bool>("NotificationsMustMatch", value); }
		}


		[DefaultValue(5)]
		public int Iterations
		{
			get { return this.GetValue<int>("Iterations"); }
			set { this.SetValue<int>("Iterations", value); }
		}

		[DefaultValue(false)]
		public bool PerformWarmup
		{
			get { return this.GetValue<bool>("PerformWarmup"); }
			set { this.SetValue<bool>("PerformWarmup", value); }
		}

		[DefaultValue(false)]
		public bool IncludeExecutionMessages
		{
			get { return this.GetValue<bool>("IncludeExecutionMessages"); }
			set { this.SetValue<bool>("IncludeExecutionMessages", value); }
		}

		[DefaultValue(false)]
		public bool IncludeRuleValues
		{
			get { return this.GetValue<bool>("IncludeRuleValues"); }
			set { this.SetValue<bool>("IncludeRuleValues", value); }
		}

		[DefaultValue(false)]
		public bool IncludeStateChanges
		{
			get { return this.GetValue<bool>("IncludeStateChanges"); }
			set { this.SetValue<bool>("IncludeStateChanges", value); }
		}

		[DefaultValue(false)]
		public bool IncludeSummaryStatistics
		{
			get { return this.GetValue<bool>("IncludeSummaryStatistics"); }
			set { this.SetValue<bool>("IncludeSummaryStatistics", value); }
		}

		[DefaultValue(false)]
		public bool IncludeDetailStatistics
		{
			get { return this.GetValue<bool>("IncludeDetailStatistics"); }
			set { this.SetValue<bool>("IncludeDetailStatistics", value); }
		}


		public DataStateMappingDefCollection ExpectedDataStates
		{
			get
			{
				var result = this.GetValue<DataStateMappingDefCollection>("ExpectedDataStates");
				if (result != null) return result;

				this.ExpectedDataStates = new DataStateMappingDefCollection();
				return this.GetValue<DataStateMappingDefCollection>("ExpectedDataStates");
			}
			set
			{
				// As with DataStates, the collection takes the test's current container, and a
				// null value throws before anything is stored.
				value.Container = this.Container;
				this.SetValue<DataStateMappingDefCollection>("ExpectedDataStates", value);
			}
		}

		/// <summary>
		/// Every input data state must resolve; expected data states are checked only for Compare
		/// tests.
		/// </summary>
		internal bool AreDataStatesValid()
		{
			// An empty mapping collection counts as valid. Reading it here creates the collection
			// if none exists.
			foreach (DataStateMappingDef dataStateMappingDef in this.DataStates)
			{
				if (dataStateMappingDef.DataState == null)
					return false;
			}

			// For test types other than Compare, expected data states are not checked, so an
			// unresolved one does not make the test invalid.
			if (this.TestType == TestType.Compare)
			{
				foreach (DataStateMappingDef dataStateMappingDef in this.ExpectedDataStates)
				{
					if (dataStateMappingDef.DataState == null)
						return false;
				}
			}

			return true;
		}
	}
}
