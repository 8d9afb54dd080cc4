using System;
using System.Reflection;
using System.IO;
using System.Xml;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using System.IO.Packaging;
using System.Xml.Serialization;

namespace IxbeLix.Runtime.Tracing
{
    /// <summary>
    /// Provides metadata and reader version information for a compressed .inruletrace file.
    /// </summary>
    // NOTE: The version number is not specified on the type declaration as it is only reserved for TraceManifest.Version
    public sealed class TraceManifest
    {
        /// <summary>
        /// The manifest format version written into the version attribute; ReadXml also falls back
        /// to it when that attribute is missing or does not parse.
        /// </summary>
        internal static readonly Version Version = new Version(4, 5, 0);
        private static readonly Uri _traceManifestUri = new Uri("/TraceManifest.xml", UriKind.Relative);
        /// <summary>
        /// The four-byte ZIP local file header signature followed by a fifth byte;
        /// IsCompressedTraceFile requires all five to match, so a ZIP whose fifth byte differs is
        /// treated as uncompressed.
        /// </summary>
        private static readonly byte[] _zipMagicBytes = new byte[] {0x50, 0x4b, 0x03, 0x04, 0x14};

        /// <summary>
        /// Parses a TraceManifest from the specified <see cref="XmlReader"/> stream.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static TraceManifest ReadXml(XmlReader reader)
        {
            // A reader that is null, or whose root element is not TraceManifest, still yields a
            // manifest: it keeps the current Version and default values for every other property.
            var manifest = new TraceManifest();
            
            if (reader == null)
            {
                return manifest;
            }

            // Skips the XML declaration, whitespace and comments so that LocalName is the root
            // element's name.
            reader.MoveToContent();
            if (reader.LocalName == nameof(TraceManifest))
            {
                Version version;
                // A missing or unparsable version attribute falls back to the current Version
                // instead of failing the read.
                manifest.ManifestVersion = Version.TryParse(reader.GetAttribute("version"), out version) ? version : TraceManifest.Version;
                // Children of the root sit deeper than the root, so the loop stops at the root's
                // end tag or at end of file, where Depth returns to zero.
                var depth = reader.Depth;
                reader.Read();
                while (reader.Depth > depth)
                {
                    reader.MoveToContent();
                    if (reader.IsStartElement())
                    {
                        switch (reader.LocalName)
                        {
                            case "TraceReaderVersion":
                                // Throws if the element content is not a valid integer; the same
                                // applies to FrameCount and EventCount.
                                manifest.TraceReaderVersion = reader.ReadElementContentAsInt();
                                break;
                            case "TraceReaderAssemblyQualifiedName":
                                manifest.TraceReaderAssemblyQualifiedName = reader.ReadElementContentAsString();
                                break;
                            case "OriginalFileName":
                                manifest.OriginalFileName = reader.ReadElementContentAsString();
                                break;
                            case "RuleApplicationName":
                                manifest.RuleApplicationName = reader.ReadElementContentAsString();
                                break;
                            case "FrameCount":
                                manifest.FrameCount = reader.ReadElementContentAsInt();
                                break;
                            case "EventCount":
                                manifest.EventCount = reader.ReadElementContentAsInt();
                                break;
                            // Unknown elements are stepped past one node at a time, so their
                            // descendants are visited too and a nested element with a known name
                            // would still be read.
                            default:
                                reader.Read();
                                break;
                        }
                    }
                    else
                    {
                        reader.Read();
                    }
                }
            }
            return manifest;
        }

        /// <summary>
        /// Writes the specified <see cref="TraceManifest"/> to the specified <see cref="XmlWriter"/>.
        /// </summary>
        private void WriteXml(XmlWriter writer)
        {
            // Written with a namespace, but ReadXml compares only LocalName, so a manifest in any
            // namespace is accepted.
            writer.WriteStartElement(nameof(TraceManifest), "http://www.rulevendor.example/XmlSchema/Schema");
            writer.WriteAttributeString("version", ManifestVersion.ToString());
            writer.WriteElementString("TraceReaderVersion", TraceReaderVersion.ToString());
            writer.WriteElementString("TraceReaderAssemblyQualifiedName", TraceReaderAssemblyQualifiedName);
            writer.WriteElementString("OriginalFileName", OriginalFileName);
            writer.WriteElementString("RuleApplicationName", RuleApplicationName);
            writer.WriteElementString("FrameCount", FrameCount.ToString());
            writer.WriteElementString("EventCount", EventCount.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns a value indicating whether the specified trace file is compressed by testing the compression magic bytes.
        /// </summary>
        /// <param name="file">The <see cref="FileInfo"/> for the trace file to test.</param>
        /// <param name="throwOnInvalidSize">Whether an <see cref="RuleException"/> should be thrown if the specified <see cref="FileStream"/> cannot be fully read.</param>
        /// <returns></returns>
        /// <exception cref="RuleException">Thrown if the specified trace file cannot be read due to an invalid size.</exception>
        [Obfuscation]
        internal static bool IsCompressedTraceFile(FileInfo file, bool throwOnInvalidSize)
        {
            // Five bytes, matching the length of _zipMagicBytes; the comparison loop indexes both
            // arrays by the same position.
            var magicBytes = new byte[5];
            int bytesRead;
            using (var strm = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // A single Read may return fewer bytes than asked for, so a short result is
                // treated as a file that is too small.
                bytesRead = strm.Read(magicBytes, 0, magicBytes.Length);
            }

            if (bytesRead != magicBytes.Length)
            {
                if (throwOnInvalidSize)
                {
                    throw new RuleException(string.Format("Unable to load invalid trace file '{0}'.", 
                        file.FullName));
                }
                return false;
            }

            for (var i = 0; i < magicBytes.Length; i++)
            {
                if (magicBytes[i] != _zipMagicBytes[i])
                {
                    return false;
                }
            }

            return true;
        }

        [Obfuscation]
        internal static FileInfo CompressTraceFile(FileInfo uncompressedTraceFile, string compressedTraceFilePath, TraceManifest manifest)
        {
            // FileMode.Create overwrites any existing file at compressedTraceFilePath.
            using (var pack = Package.Open(compressedTraceFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                // The part is named after the source file alone, and DecompressTraceFile finds it
                // again through manifest.OriginalFileName, so the two must agree for the package
                // to be readable.
                var uncompressedTraceFileUri = new Uri("/" + Path.GetFileName(uncompressedTraceFile.FullName), UriKind.Relative);
                var packPart1 = pack.CreatePart(uncompressedTraceFileUri, "application/octet-stream", CompressionOption.Normal);
                using (var stream = packPart1.GetStream(FileMode.Create, FileAccess.ReadWrite))
                {
                    // FileShare.ReadWrite allows the trace file to be copied while another writer
                    // still has it open.
                    using (var uncompressedTraceFileStream = new FileStream(uncompressedTraceFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1024 * 512))
                    {
                        var buffer = new byte[1024 * 512];
                        int bytesRead;
                        do
                        {
                            // The final Write of zero bytes on end of file has no effect, so the
                            // do-while needs no separate check.
                            bytesRead = uncompressedTraceFileStream.Read(buffer, 0, (1024 * 512));
                            stream.Write(buffer, 0, bytesRead);
                        }
                        while (bytesRead > 0);
                    }
                }
               
                // The manifest is written after the trace data, so its counts and names must
                // already be final when this method is called.
                var packPart2 = pack.CreatePart(_traceManifestUri, "text/xml", CompressionOption.Normal);
                using (var stream = packPart2.GetStream(FileMode.Create, FileAccess.ReadWrite))
                {
                    using (var writer = XmlWriter.Create(stream))
                    {
                        manifest.WriteXml(writer);
                    }
                }
            }
            return new FileInfo(compressedTraceFilePath);
        }

        [Obfuscation]
        internal static FileInfo DecompressTraceFile(FileInfo compressedTraceFile, string uncompressedTraceFilePath, out TraceManifest manifest)
        {
            using (var pack = Package.Open(compressedTraceFile.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The manifest is read first because its OriginalFileName names the data part;
                // GetPart throws if that part is absent.
                using (var stream = pack.GetPart(_traceManifestUri).GetStream(FileMode.Open, FileAccess.Read))
                {
                    using (var reader = XmlReader.Create(stream))
                    {
                        manifest = ReadXml(reader);
                    }
                }
                var uncompressedTraceFileUri = new Uri("/" + manifest.OriginalFileName, UriKind.Relative);
                using (var stream = pack.GetPart(uncompressedTraceFileUri).GetStream(FileMode.Open, FileAccess.Read))
                {
                    // FileMode.Create overwrites any existing file at uncompressedTraceFilePath.
                    using (var uncompressedFileStream = new FileStream(uncompressedTraceFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 1024 * 512))
                    {
                        var buffer = new byte[1024 * 512];
                        int bytesRead;
                        do
                        {
                            bytesRead = stream.Read(buffer, 0, (1024 * 512));
                            uncompressedFileStream.Write(buffer, 0, bytesRead);
                        }
                        while (bytesRead > 0);
                    }
                }
            }
            return new FileInfo(uncompressedTraceFilePath);
        }

        public TraceManifest()
        {
            // New manifests are stamped with the current format version; ReadXml overwrites it
            // with the stored one.
            ManifestVersion = Version;
        }

        public TraceManifest(int traceReaderVersion, string traceReaderAssemblyQualifiedName, string originalFileName, string ruleApplicationName, int frameCount, int eventCount) : this()
        {
            TraceReaderVersion = traceReaderVersion;
            TraceReaderAssemblyQualifiedName = traceReaderAssemblyQualifiedName;
            OriginalFileName = originalFileName;
            RuleApplicationName = ruleApplicationName;
            FrameCount = frameCount;
            EventCount = eventCount;
        }
        
        /// <summary>
        /// Gets or sets the version of this trace manifest.
        /// </summary>
        [XmlAttribute("version")]
        public Version ManifestVersion { get; set; }

        /// <summary>
        /// Gets or sets the version of the reader for the underlaying Uncompressed trace file.
        /// </summary>
        public int TraceReaderVersion { get; set; }

        /// <summary>
        /// Gets or sets the AQN of type which used to read the underlaying uncompressed trace file.
        /// </summary>
        public string TraceReaderAssemblyQualifiedName { get; set; }

        /// <summary>
        /// Gets or sets the file name of the underlaying uncompressed trace file.
        /// </summary>
        public string OriginalFileName { get; set; }

        /// <summary>
        /// Gets or sets the name of the rule application from which the trace file originated.
        /// </summary>
        public string RuleApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the number of frames in the uncompressed trace file.
        /// </summary>
        public int FrameCount { get; set; }

        /// <summary>
        /// Gets or sets the number of events in the uncompressed trace file.
        /// </summary>
        public int EventCount { get; set; }
    }

}
