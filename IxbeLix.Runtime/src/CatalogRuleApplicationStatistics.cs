using System;
using System.Text;
using System.Xml;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Provides access to performance statistics for interacting with the catalog when requesting rule applications.
	/// </summary>
	public sealed class CatalogRuleApplicationStatistics
	{
		/// <summary>
		/// Gets the total time spent making calls to the catalog service for the requested rule applications.
		/// </summary>
		/// <value>
		/// The total time spent making calls to the catalog service for the requested rule applications.
		/// </value>
		/// <remarks>
		/// This instance property is a <c cref="ExecStatInfo" />. It exposes multiple properties that can be inspected for detailed performance information
		/// about this client call. For example <c cref="ExecStatInfo" />.<c cref="ExecStatInfo" />.<c cref="ExecStatInfo.RunningTotal" />
		/// returns the total amount of time spent talking to the catalog service for all requests. <c cref="ExecStatInfo" />.<c cref="ExecStatInfo" />.<c cref="ExecStatInfo.SampleCount" /> returns
		/// the number of times the client made calls to the catalog service for the requested rule applications.
		/// </remarks>
		public ExecStatInfo CatalogTotalClientCallTime { get; private set; }
		/// <summary>
		/// Gets the total time spent on the catalog service servicing the requests for rule applications made by this class.
		/// </summary>
		/// <value>
		/// The total time spent on the catalog service servicing the requests for rule applications made by this class.
		/// </value>
		/// <remarks>
		/// This instance property is a <c cref="ExecStatInfo" />. It exposes multiple properties that can be inspected for detailed performance information.
		/// For example <c cref="ExecStatInfo" />.<c cref="ExecStatInfo" />.<c cref="ExecStatInfo.RunningTotal" />
		/// returns the total amount of time spent by the catalog service for all requests. <c cref="ExecStatInfo" />.<c cref="ExecStatInfo" />.<c cref="ExecStatInfo.SampleCount" /> returns
		/// the number of times the client made calls to the catalog service for the requested rule applications.
		/// </remarks>
		public ExecStatInfo CatalogTotalServerCallTime { get; private set; }
		/// <summary>
		/// Gets the total time the client call spent determining if a new version of each rule application requested by the client exists.
		/// </summary>
		/// <value>
		/// The total time the client call spent determining if a new version of each rule application requested by the client exists.
		/// </value>
		/// <remarks>
		/// This instance property is a <c cref="ExecStatInfo" />. It exposes multiple properties that can be inspected for detailed performance information
		/// about this client call. For example <c cref="ExecStatInfo" />.<c cref="ExecStatInfo" />.<c cref="ExecStatInfo.RunningTotal" />
		/// returns the total amount of time spent waiting for all version check calls to complete. <c cref="ExecStatInfo" />.<c cref="ExecStatInfo" />.<c cref="ExecStatInfo.SampleCount" /> returns
		/// the number of rule applications requested by the client call and checked for new versions.
		/// </remarks>
		public ExecStatInfo CatalogRuleApplicationVersionCheckTime { get; private set; }
		/// <summary>
		/// Gets the total time spent downloading rules. Includes the time spent downloading, decompressing, and deserializing the rule application object from the server.
		/// </summary>
		/// <value>
		/// The total time spent downloading rules. Includes the time spent downloading, decompressing, and deserializing the rule application object from the server.
		/// </value>
		/// <remarks>
		/// This instance property is a <see cref="ExecStatInfo" />. It exposes multiple properties that can be inspected for detailed performance information
		/// about this client call. For example <c cref="ExecStatInfo" />.<c cref="ExecStatInfo" />.<c cref="ExecStatInfo.RunningTotal" />
		/// returns the total amount of time spent waiting for all rule downloads to complete. <c cref="ExecStatInfo" />.<c cref="ExecStatInfo" />.<c cref="ExecStatInfo.SampleCount" /> returns
		/// the number of rule applications requested by the client call that needed to be downloaded.
		/// </remarks>
		public ExecStatInfo CatalogRuleApplicationDownloadTime { get; private set; }
		/// <summary>
		/// Gets the amount of time spent interacting with the Catalog service, either on the client, service, or both.
		/// </summary>
		/// <value>
		/// The amount of time spent interacting with the Catalog service during the execution of this client call.
		/// </value>
		/// <remarks>
		/// This property is a <see cref="TimeSpan" />. It is the sum of all time spent on the client (<see cref="CatalogTotalClientCallTime" />)
		/// and all time spent on the service (<see cref="CatalogTotalServerCallTime" />).
		/// </remarks>
		public TimeSpan RunningTotalAllTime
		{
			// Only the client and server totals are summed; version-check and download times are
			// not added in. For example, a client total of 120 ms and a server total of 45 ms give
			// 165 ms.
			get { return CatalogTotalClientCallTime.RunningTotal + CatalogTotalServerCallTime.RunningTotal; }
		}

		/// <summary>
		/// Gets the catalog statistics as an indented XML string.
		/// </summary>
		/// <returns>An indented XML string holding the catalog statistics.</returns>
		public string GetXml()
		{
			var sb = new StringBuilder();
			// The writer must be disposed before the builder is read, because only disposal
			// flushes the closing tags into the builder.
			using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true }))
			{
				WriteXml(writer);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes the catalog statistics to the specified writer.
		/// </summary>
		/// <param name="writer">The <c cref="XmlWriter" />.</param>
		public void WriteXml(XmlWriter writer)
		{
			// The child elements are written in a fixed order under one root in the runtime
			// namespace. Anything that reads this XML by position depends on that order.
			writer.WriteStartElement("CatalogRuleApplicationStatistics", NamespaceUris.Schema);

			writer.WriteStartElement("CatalogTotalClientCallTime", NamespaceUris.Schema);
			// Each statistic writes its own content inside the wrapper element opened just above.
			// Every start element here therefore needs a matching end element right after the
			// statistic's output.
			CatalogTotalClientCallTime.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("CatalogTotalServerCallTime", NamespaceUris.Schema);
			CatalogTotalServerCallTime.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("CatalogRuleApplicationVersionCheckTime", NamespaceUris.Schema);
			CatalogRuleApplicationVersionCheckTime.WriteXml(writer);
			writer.WriteEndElement();

			writer.WriteStartElement("CatalogRuleApplicationDownloadTime", NamespaceUris.Schema);
			CatalogRuleApplicationDownloadTime.WriteXml(writer);
			writer.WriteEndElement();

			// This closes the root element opened at the top of the method.
			writer.WriteEndElement();
		}
		/// <summary>
		/// Gets a text report of each catalog statistic that has at least one sample.
		/// </summary>
		/// <returns>One line per statistic with its running total in milliseconds and its sample count.</returns>
		public string GetRunningTotalAllReport()
		{
			// Statistics with no samples are left out, so a session that never used the catalog
			// gets an empty string, not zero lines.
			var sb = new StringBuilder();

			if (CatalogTotalClientCallTime.SampleCount > 0)
			{
				// The total is in milliseconds with three decimals, followed by the raw sample
				// count. For example, "CatalogTotalClientCallTime: 12.500ms 3".
				sb.AppendFormat("CatalogTotalClientCallTime: {0}ms {1}", CatalogTotalClientCallTime.RunningTotal.TotalMilliseconds.ToString("F3"), CatalogTotalClientCallTime.SampleCount);
				sb.AppendLine();
			}

			if (CatalogTotalServerCallTime.SampleCount > 0)
			{
				sb.AppendFormat("CatalogTotalServerCallTime: {0}ms {1}", CatalogTotalServerCallTime.RunningTotal.TotalMilliseconds.ToString("F3"), CatalogTotalServerCallTime.SampleCount);
				sb.AppendLine();
			}

			if (CatalogRuleApplicationVersionCheckTime.SampleCount > 0)
			{
				sb.AppendFormat("CatalogRuleApplicationVersionCheckTime: {0}ms {1}", CatalogRuleApplicationVersionCheckTime.RunningTotal.TotalMilliseconds.ToString("F3"), CatalogRuleApplicationVersionCheckTime.SampleCount);
				sb.AppendLine();
			}

			if (CatalogRuleApplicationDownloadTime.SampleCount > 0)
			{
				sb.AppendFormat("CatalogRuleApplicationDownloadTime: {0}ms {1}", CatalogRuleApplicationDownloadTime.RunningTotal.TotalMilliseconds.ToString("F3"), CatalogRuleApplicationDownloadTime.SampleCount);
				sb.AppendLine();
			}

			return sb.ToString();
		}
		/// <summary>
		/// All four statistics start empty. Because of this the properties are never null, and the
		/// report and XML methods can read them without checks.
		/// </summary>
		internal CatalogRuleApplicationStatistics()
		{
			CatalogTotalClientCallTime = new ExecStatInfo();
			CatalogTotalServerCallTime = new ExecStatInfo();
			CatalogRuleApplicationVersionCheckTime = new ExecStatInfo();
			CatalogRuleApplicationDownloadTime = new ExecStatInfo();
		}

		/// <summary>
		/// This appends every raw sample from one compile run to the matching running statistic.
		/// Calling it twice with the same stats counts those samples twice. The purge and
		/// cache-load lists on the compile stats are not merged here.
		/// </summary>
		internal void MergeCompileStats(CompileStatistics stats)
		{
			stats.CatalogTotalClientCallTime.ForEach(stat => CatalogTotalClientCallTime.AddSample(stat));
			stats.CatalogTotalServerCallTime.ForEach(stat => CatalogTotalServerCallTime.AddSample(stat));
			stats.CatalogRuleApplicationVersionCheckTime.ForEach(stat => CatalogRuleApplicationVersionCheckTime.AddSample(stat));
			stats.CatalogRuleApplicationDownloadTime.ForEach(stat => CatalogRuleApplicationDownloadTime.AddSample(stat));
		}
	}
}
