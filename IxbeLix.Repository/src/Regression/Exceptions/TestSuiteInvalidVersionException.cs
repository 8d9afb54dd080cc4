/*
 * Rule exception that carries the loaded test suite version and the latest version. Both numbers
 * are stored as decimal strings in the serialized state.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Regression.Exceptions
{
	public class TestSuiteInvalidVersionException : RuleException
	{
		private int _loadedTestSuiteVersion;
		private int _latestTestSuiteVersion;

		protected TestSuiteInvalidVersionException(string message, Exception inner)
			: base(message, inner)
		{

		}

		protected override IxbeLix.Common.DataStructures.Dictionary.SerializableDictionary<string, string> GetState()
		{
			var sd = base.GetState();
			// Values are read through the public properties, so they match what callers see.
			sd.Add("LoadedTestSuiteVersion", LoadedTestSuiteVersion.ToString());
			sd.Add("LatestTestSuiteVersion", LatestTestSuiteVersion.ToString());
			return sd;
		}

		protected override void LoadState(IxbeLix.Common.DataStructures.Dictionary.SerializableDictionary<string, string> state)
		{
			string loadedTestSuiteVersion;
			// A missing key leaves the version unchanged, zero for the protected constructor; text
			// that is not a number makes Convert.ToInt32 throw.
			if (state.TryGetValue("LoadedTestSuiteVersion", out loadedTestSuiteVersion))
			{
				_loadedTestSuiteVersion = Convert.ToInt32(loadedTestSuiteVersion);
			}

			string latestTestSuiteVersion;
			if (state.TryGetValue("LatestTestSuiteVersion", out latestTestSuiteVersion))
			{
				_latestTestSuiteVersion = Convert.ToInt32(latestTestSuiteVersion);
			}
		}

		public TestSuiteInvalidVersionException(string message, int loadedTestSuiteVersion, int latestTestSuiteVersion)
			: base(message)
		{
			_loadedTestSuiteVersion = loadedTestSuiteVersion;
			_latestTestSuiteVersion = latestTestSuiteVersion;
		}

		public int LoadedTestSuiteVersion { get { return _loadedTestSuiteVersion; } }
		public int LatestTestSuiteVersion { get { return _latestTestSuiteVersion; } }
	}
}
