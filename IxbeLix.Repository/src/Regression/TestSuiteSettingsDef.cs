/*
 * Holds suite-wide settings: name, format version, the identity and origin of the rule
 * application, and run options such as logging, tracing, stopping on a failed assertion and
 * suppressing validation. Most setters raise a property-change notification only when the value
 * actually changes; the rule application name, Guid and origin are plain auto-properties that
 * raise none. New instances start at the latest suite version. RuleAppOrigin is not serialized
 * itself but is persisted as text through RuleAppOriginUri.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using IxbeLix.Repository;
using IxbeLix.Repository.Regression;

namespace IxbeLix.Repository.Regression
{
	[Category("SGenCustomCategoryAttrib")]
	[XmlRootAttribute(Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	[XmlTypeAttribute(Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public sealed class TestSuiteSettingsDef
	: DefBase
	{

		private string _name;
		private int _version;
		private bool _includeRuleExecutionLog;
		private bool _includeXmlRuleTrace;
		private bool _stopTest;
		/// <summary>
		/// New instances are stamped with this value by the constructor.
		/// FirstBinaryTestScenarioVersion currently has the same value, 5.
		/// </summary>
		[Obfuscation]
		internal const int LatestTestSuiteVersion = 5;
		internal const int FirstBinaryTestScenarioVersion = 5;

		public TestSuiteSettingsDef()
		{
			this.Version = LatestTestSuiteVersion;
		}


		internal override void OnBeforeSave(TestSuiteDef testSuiteDef)
		{
		}

		/// <summary>
		/// The message is forwarded to the owning suite; it is dropped when the settings are not
		/// attached to one.
		/// </summary>
		internal void OnStatusUpdate(string message)
		{
			var testSuiteDef = this.GetAncestor<TestSuiteDef>();
			if (testSuiteDef != null)
				testSuiteDef.OnStatusUpdate(message);
		}

		internal TestSuiteSettingsDef Clone()
		{
			return new TestSuiteSettingsDef
			{
				Name = this.Name,
				Version = this.Version,
				RuleAppName = this.RuleAppName,
				RuleAppGuid = this.RuleAppGuid,
				RuleAppOrigin = this.RuleAppOrigin,
				IncludeRuleExecutionLog = this.IncludeRuleExecutionLog,
				IncludeXmlRuleTrace = this.IncludeXmlRuleTrace,
				StopTestOnAssertionFailure = this.StopTestOnAssertionFailure,
				SuppressValidation = this.SuppressValidation
			};
		}

		internal bool IsEquivalentTo(TestSuiteSettingsDef def)
		{
			return this.Name == def.Name
				&& this.Version == def.Version
				&& this.RuleAppName == def.RuleAppName
				&& this.RuleAppGuid == def.RuleAppGuid
				&& this.RuleAppOrigin == def.RuleAppOrigin
				&& this.IncludeRuleExecutionLog == def.IncludeRuleExecutionLog
				&& this.IncludeXmlRuleTrace == def.IncludeXmlRuleTrace
				&& this.StopTestOnAssertionFailure == def.StopTestOnAssertionFailure
				&& this.SuppressValidation == def.SuppressValidation;
		}

		public string Name
		{
			get { return _name; }
			set
			{
				// Returns early on an equal value, so no notification is raised for a no-op
				// assignment.
				if (_name == value) return;
				_name = value;
				this.OnPropertyChanged("Name");
			}
		}

		public int Version
		{
			get { return _version; }
			set
			{
				if (_version == value) return;
				_version = value;
				this.OnPropertyChanged("Version");
			}
		}

		public string RuleAppName
		{
			get; set;
		}

		public Guid RuleAppGuid
		{
			get; set;
		}

		/// <summary>
		/// Kept out of XML; RuleAppOriginUri carries it instead.
		/// </summary>
		[XmlIgnore]
		public Uri RuleAppOrigin
		{
			get; set;
		}

		public string RuleAppOriginUri {
			get {
				if (this.RuleAppOrigin == null)
					return null;

				if (this.RuleAppOrigin.IsAbsoluteUri == true && this.RuleAppOrigin.UserInfo.Contains(":") == false)
					return this.RuleAppOrigin.OriginalString;
				else if (this.RuleAppOrigin.IsAbsoluteUri == false)
					return this.RuleAppOrigin.OriginalString;

				string uri = this.RuleAppOrigin.OriginalString;
				int atIndex = uri.IndexOf('@');
				return uri.Substring(0, uri.LastIndexOf(':', atIndex)) + uri.Substring(atIndex);
			}
			// Accepts both relative and absolute text.
			set { this.RuleAppOrigin = new Uri(value, UriKind.RelativeOrAbsolute); }
		}

		public bool IncludeRuleExecutionLog
		{
			get { return _includeRuleExecutionLog; }
			set
			{
				if (_includeRuleExecutionLog == value) return;
				_includeRuleExecutionLog = value;
				// The notification uses the name IncludeRuleExecutionLogInTests, not the
				// property's own name, so listeners must match that string.
				this.OnPropertyChanged("IncludeRuleExecutionLogInTests");
			}
		}

		public bool IncludeXmlRuleTrace
		{
			get { return _includeXmlRuleTrace; }
			set
			{
				if (_includeXmlRuleTrace == value) return;
				_includeXmlRuleTrace = value;
				// The notification uses the name IncludeRuleTraceInTests, not the property's own
				// name.
				this.OnPropertyChanged("IncludeRuleTraceInTests");
			}
		}

		public bool StopTestOnAssertionFailure
		{
			get { return _stopTest; }
			set
			{
				if (_stopTest == value) return;
				_stopTest = value;
				this.OnPropertyChanged("StopTestOnAssertionFailure");
			}
		}

		private bool _suppressValidation;
		public bool SuppressValidation
		{
			get { return _suppressValidation; }
			set
			{
				if (_suppressValidation == value) return;
				_suppressValidation = value;
				this.OnPropertyChanged("SuppressValidation");
			}
		}

	}
}
