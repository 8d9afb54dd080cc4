/*
 * Records the bubbled property and collection changes raised by a root definition and renders them
 * as XML. The constructor subscribes to the root's two bubbled events, and each event becomes a
 * BubbledChangeLogEntry appended to Items in arrival order. Callers can filter the list by sender,
 * optionally also by args type, reset it with Clear, or serialize it with ToXml, which wraps each
 * entry's own fragment in one ChangeLog element.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Xml;
using IxbeLix.Repository.Regression.Utility;

namespace IxbeLix.Repository.Regression {
	[Obfuscation]
	internal class BubbledChangeLogEntry {
		public object Sender;
		public EventArgs EventArgs;

		public BubbledChangeLogEntry(object sender, EventArgs e)
		{
			Sender = sender;
			EventArgs = e;
		}

		public string ToXml()
		{
			StringBuilder sb = new StringBuilder();
			var settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter writer = XmlWriter.Create(sb, settings)) {
				if (writer == null)
				{
					return null;
				}

				writer.WriteStartElement("LogEntry");
				// Type holds only the simple class name of the args, e.g.
				// PropertyChangedEventArgs; Sender is written only when the sender can describe
				// itself.
				writer.WriteAttributeString("Type", EventArgs.GetType().Name);
				if (Sender is IDef)
				{
					var def = (IDef) Sender;
					writer.WriteAttributeString("Sender", def.GetDefDescription());
				}
				writer.WriteAttributeString("Event", ToString());
				writer.WriteEndElement();
			}
			return sb.ToString();
		}

		/// <summary>
		/// For a describable sender this gives e.g. "Name Changed on &lt;description&gt;" or
		/// "Collection Add on &lt;description&gt;". Other args types give an empty string, and any
		/// other sender falls back to the default type name.
		/// </summary>
		public override string ToString()
		{
			string result = "";
			if (Sender is IDef) {
				var def = Sender as IDef;
				if (EventArgs is PropertyChangedEventArgs) {
					var args = (PropertyChangedEventArgs)EventArgs;
					result = $"{args.PropertyName} Changed on {def.GetDefDescription()}";
				} else if (EventArgs is NotifyCollectionChangedEventArgs) {
					var args = (NotifyCollectionChangedEventArgs)EventArgs;
					result = $"Collection {args.Action} on {def.GetDefDescription()}";
				}
				return result;
			}
			return base.ToString();
		}

	}

	[Obfuscation]
	internal class BubbledChangesLogger
	{
		public List<BubbledChangeLogEntry> Items = new List<BubbledChangeLogEntry>();
		private readonly IDef _rootDef;


		public BubbledChangesLogger(IDef rootDef) {
			_rootDef = rootDef;
			_rootDef.BubbledCollectionChanged += _rootDef_BubbledCollectionChanged;
			_rootDef.BubbledPropertyChanged += _rootDef_BubbledPropertyChanged;
		}

		private void _rootDef_BubbledPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Items.Add(new BubbledChangeLogEntry(sender, e));
		}


		private void _rootDef_BubbledCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Items.Add(new BubbledChangeLogEntry(sender, e));
		}


		/// <summary>
		/// Replaces the list instead of emptying it, so a reference to Items taken earlier keeps
		/// the old entries.
		/// </summary>
		public void Clear() {
			Items = new List<BubbledChangeLogEntry>();
		}

		public List<BubbledChangeLogEntry> GetItemsFromSender(object sender) {
			return Items.FindAll(r => r.Sender == sender);
		}

		public List<BubbledChangeLogEntry> GetItemsFromSender(object sender, Type eventArgType) {
			// Senders match by reference, but args types match by simple name only, so same-named
			// types from different namespaces count as equal.
			return Items.FindAll(r => r.Sender == sender && r.EventArgs.GetType().Name == eventArgType.Name);
		}

		public string ToXml()
		{
			StringBuilder sb = new StringBuilder();
			var settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			using (XmlWriter writer = XmlWriter.Create(sb, settings)) {
				if (writer == null)
				{
					return null;
				}

				writer.WriteStartElement("ChangeLog");
				foreach (BubbledChangeLogEntry item in Items) {
					// WriteRaw inserts each entry's fragment unescaped, so ChangeLog holds one
					// LogEntry element per item.
					writer.WriteRaw(item.ToXml());
				}
				writer.WriteEndElement();
			}
			return sb.ToString();
		}
	}
}
