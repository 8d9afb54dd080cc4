using System.Text;
using System.Xml;

namespace IxbeLix.Repository.Upgraders
{
    /// <summary>
    /// Copies the reader's current node into a UTF-8 string, then defers to the XML string path so
    /// every source shares one upgrade pipeline.
    /// </summary>
    internal sealed class LoadReaderUpgrader : RuleApplicationUpgrader
    {
        private readonly XmlReader _reader;

        public LoadReaderUpgrader(XmlReader reader)
        {
            _reader = reader;
        }

        public override RuleApplicationDef Load()
        {
            // .Load(TextReader) wants to convert to a string in another encoding, so first convert from the reader
            // to a UTF-8 encoded string, then call .LoadXml().
            _reader.MoveToContent();
            StringBuilder builder = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = UTF8Encoding.UTF8;
            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                // The true argument copies default attributes too, so the string matches what the
                // reader exposes.
                writer.WriteNode(_reader, true);
                writer.Flush();
            }
            // The writer is disposed before the builder is read, so all output is flushed into it.
            return new LoadXmlUpgrader(builder.ToString()).Load();
        }
    }
}
