using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Logging.LogEntries;

namespace IxbeLix.Repository.Logging.Loggers
{
	[global::System.Reflection.Obfuscation]
	internal class XmlLogger : LoggerBase, IDisposable
	{
		private string _filename;

		private bool _updatesEnabled = true;

		/// <summary>
		/// When writeAsAttributes = false, writes each field/property name/value pair as an elemnt,
		/// otherwise, writes each field/property name/value pair as an attribute of the root element.
		/// </summary>
		private bool _writeAsAttributes = true;

		private static readonly object FileWriteSemaphore = new object();
		public static readonly string FILENAME_OPTION = "filename";
		public static readonly string EVENTSOURCE_OPTION = "eventSource";
		public static readonly string WRITEASATTRIBUTES_OPTION = "writeAsAttributes";

		protected override void OnWrite(ILogEntry entry, bool bypassLevelCheck)
		{
			// Set to false after the first failure, so a broken log file stops all later writes
			// from this logger.
			if (!_updatesEnabled) { return; }

			try
			{
				// One static lock serialises writes from every XmlLogger instance in the process.
				lock (FileWriteSemaphore)
				{
					// Attempt to open the log data file
					var directoryPath = Path.GetDirectoryName(Path.GetFullPath(_filename));
					if (!Directory.Exists(directoryPath))
					{
						Directory.CreateDirectory(directoryPath);
					}

					// Each entry is an XML fragment added to the end of the file, so the file as a
					// whole has no single root element.
					var file = new XmlTextWriter(new FileStream(_filename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8);
					try
					{
						// Write the properties for this log file entry
						WriteFieldAndPropValues(file, entry);

						// Append an extra CRLF to the file to make it easier to read
						file.WriteRaw(Environment.NewLine);
					}
					finally
					{
						file.Dispose();
					}
				}
			}
			catch (Exception e)
			{
				try
				{

					// Writing stops before the event log is tried, so even a failed report leaves
					// the logger switched off.
					_updatesEnabled = false;
					using (var log = new EventLog())
					{
						log.Source = "WSH";
						log.WriteEntry($"OnWrite failed for '{GetType().Name}' on '{_filename}': {e}", EventLogEntryType.Error);
					}
				}
				catch
				{
					// Don't want this to cause any problems..
				}
			}
		}

		public void Close()
		{
			Dispose();
		}

		/// <summary>
		/// Writes public fields first, then public properties; _writeAsAttributes chooses
		/// attributes or child elements.
		/// </summary>
		private void WriteFieldAndPropValues(XmlTextWriter writer, object o)
		{
			var type = o.GetType();

			writer.WriteStartElement("logEntry");
			foreach (var fldInfo in type.GetFields())
			{
				var value = Convert.ToString(fldInfo.GetValue(o));
				if (_writeAsAttributes)
					writer.WriteAttributeString(fldInfo.Name, value);
				else
					writer.WriteElementString(fldInfo.Name, value);
			}

			foreach (var propInfo in type.GetProperties())
			{
				var value = Convert.ToString(propInfo.GetValue(o, new object[0]));
				if (_writeAsAttributes)
					writer.WriteAttributeString(propInfo.Name, value);
				else
					writer.WriteElementString(propInfo.Name, value);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Options to be used are :
		/// filename=The name of the file where the logged information will be written.
		/// eventSource=The event resource name the EventLog application entry will be written to.
		/// </summary>
		/// <param name="options">Should contain an object with a String key of "filename" containing the name of the file where the
		/// logged information will be written and FatalOnly with a key of "Event" containing the name of the event to log the fatal error</param>
		public override void Initialize(IDictionary options)
		{
			_filename = (string)options[FILENAME_OPTION];
			if (string.IsNullOrEmpty(_filename))
			{
				_filename = FileLogger.GetLogFilenameToUse();
			}
			else
			{
				_filename = FileLogger.GetLogFilenameToUse(_filename);
			}
			// eventSource must be present only for this check; the value itself is not kept.
			if (string.IsNullOrEmpty((string)options[EVENTSOURCE_OPTION]))
			{
				throw new RuleException("The '" + GetType().Name + "' requires the '" + EVENTSOURCE_OPTION + "' option in the application configuration file.");
			}
			if (options.Contains(WRITEASATTRIBUTES_OPTION))
			{
				try
				{
					// bool.Parse accepts only "true" or "false", case-insensitive; anything else
					// is rethrown as a RuleException.
					_writeAsAttributes = bool.Parse(options[WRITEASATTRIBUTES_OPTION].ToString());
				}
				catch (Exception e)
				{
					throw new RuleException(LoggingResourceManager.GetException("InvalidXmlLoggerWriteAsAttributesValue"), e);
				}
			}
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
