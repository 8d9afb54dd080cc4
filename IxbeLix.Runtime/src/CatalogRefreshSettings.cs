using System;
using System.Xml;
using IxbeLix.Runtime.Configuration;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Specifies for the RuntimeEngineFactory how often the Catalog should be polled for newer Rule Application revisions.
	/// </summary>
	public sealed class CatalogRefreshSettings
	{
		internal const string DefaultRefreshInterval = "00:00:30";
		internal const string DefaultRefreshFailureLimit = "02:00:00";

		/// <summary>
		/// Gets a settings instance defined by the standard configuration.
		/// </summary>
		public static readonly CatalogRefreshSettings Default;

		/// <summary>
		/// Gets a settings instance that disables catalog refreshing.
		/// </summary>
		public static readonly CatalogRefreshSettings NeverCheckLatestRevision;

		/// <summary>
		/// Gets a settings instance that forces the cache to check the catalog for a newer revision with each request.
		/// </summary>
		public static readonly CatalogRefreshSettings AlwaysCheckLatestRevision;

		static CatalogRefreshSettings()
		{
			// Default reads RuntimeConfig once, when the type is first used; later configuration
			// changes do not alter it.
			Default = new CatalogRefreshSettings(RuntimeConfig.CatalogRefreshInterval);
			// TimeSpan.MaxValue stands for never polling; TimeSpan.Zero checks on every request.
			NeverCheckLatestRevision = new CatalogRefreshSettings(TimeSpan.MaxValue);
			AlwaysCheckLatestRevision = new CatalogRefreshSettings(TimeSpan.Zero);
		}

		/// <summary>
		/// Gets the configured refresh interval.
		/// </summary>
		public TimeSpan RefreshInterval { get; private set; }

		/// <summary>
		/// Initializes a new settings instance with a specified refresh interval.
		/// </summary>
		public CatalogRefreshSettings(TimeSpan refreshInterval)
		{
			RefreshInterval = refreshInterval;
		}

		internal static CatalogRefreshSettings FromXml(XmlReader reader)
		{
			reader.MoveToContent();
			var settings = new CatalogRefreshSettings(TimeSpan.Parse(reader.GetAttribute("refreshInterval")));
			// Advances past the element so the caller's reader continues after it.
			reader.Read();
			return settings;
		}

		internal void ToXml(XmlWriter writer)
		{
			// Written with TimeSpan's invariant "c" format, e.g. 00:00:30, which TimeSpan.Parse
			// accepts in FromXml.
			writer.WriteAttributeString("refreshInterval", RefreshInterval.ToString());
		}
	}
}
