using System;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Common.Utilities
{
    [System.Reflection.Obfuscation]
    internal class XmlValidatingReaderCheck
	{
		/// <summary>
		/// Holds only error-severity messages, in the order the validating reader raised them.
		/// </summary>
		readonly ArrayList _checkXmlList;

		/// <summary>
		/// Reads the whole input once, validating against the schema. Errors are collected, not
		/// thrown. Only unexpected failures such as malformed XML are raised, as RuleException.
		/// </summary>
		public XmlValidatingReaderCheck(XmlReader reader, XmlSchema schema)
		{
			// Locks on the schema object, so two checks that share one schema instance never run
			// at the same time.
			lock(schema)
			{
				System.IO.StringWriter schemaString = new System.IO.StringWriter();
                XmlSchemaSerializer schemaSerializer = new XmlSchemaSerializer();
                schemaSerializer.Serialize(System.Xml.XmlWriter.Create(schemaString), schema);

				_checkXmlList = new ArrayList();

				// Create the reader with the specified settings
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.Schema;
				settings.ValidationEventHandler += new ValidationEventHandler(ValidationEventErrorsOnly);
				settings.Schemas.Add(schema);

				XmlReader xmlReader = XmlReader.Create(reader, settings);
				try
				{
					// The loop body is empty because reading to the end is what drives validation
					// and fires the handler.
					while (xmlReader.Read())
					{}
				}
				catch (Exception e)
				{
					// Only the message of the inner exception is kept, not its type or stack.
					throw new IxbeLix.Common.Exceptions.RuleException("XmlValidatingReaderCheck: Unexpected error while validating: " + e.Message);
				}
				finally
				{
					// Removing a new delegate instance works because delegate equality compares
					// target and method.
					settings.ValidationEventHandler -= new ValidationEventHandler(ValidationEventErrorsOnly);
				}
			}
		}

		public string[] ValidationMessages
		{
			// Returns a new array each time, so callers cannot change the collected list.
			get { return (string[])_checkXmlList.ToArray(typeof(string)); }
		}

		private void ValidationEventErrorsOnly(object sender, ValidationEventArgs args)
		{
			string text = args.Message;
			
			// Skip validation warnings, only stack up errors
			if (args.Severity != XmlSeverityType.Error)
			{
				return;
			}
			// In our schema there are no element names called anyType
			// skip any of the messages about the anyType element
			if ((sender is XmlReader) && (((XmlReader)sender).Name == "anyType"))
			{
				// Messages raised while the reader is on an element named anyType are dropped.
				return;
			}

			// Try to suppliment the message with what we can see
			if (args.Exception != null)
			{
				text = text + ": ";
				// When the source URI is empty it is left out, so the suffix is just
				// line,position, for example ": 12,5".
				if (args.Exception.SourceUri != string.Empty)
				{
					text = text + args.Exception.SourceUri + ",";
				}
				text = text + args.Exception.LineNumber.ToString() + "," + args.Exception.LinePosition.ToString();
			}
			_checkXmlList.Add(text);
		}
	}
}
