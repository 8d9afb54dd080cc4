/*
 * Stores a test suite as an Open Packaging (zip) file, with each item held as a separate XML part.
 * The outer provider passes every read, write and delete to a private static helper. The helper
 * opens the package, does one operation and closes it again, so the package is never held open
 * between calls. A package opened for reading must contain the settings part, or it is rejected as
 * an invalid test suite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Text;
using System.Xml;
using IxbeLix.Repository.Regression.Exceptions;

namespace IxbeLix.Repository.Regression
{
    public sealed class ZipFileTestSuitePersistenceProvider : XmlTestSuitePersistenceProvider
    {
        /// <summary>
        /// Holds only the path. Each helper call opens the file afresh, so nothing is cached
        /// between operations.
        /// </summary>
        private readonly FileInfo _zipFile;

        /// <summary>
        /// Deleting the file is enough to start a new suite, because the next write finds no file
        /// and creates a new package with FileMode.CreateNew.
        /// </summary>
        public override void CreateNewTestSuite()
        {
            if (_zipFile.Exists) _zipFile.Delete();
        }

        public override string StorageLocation
        {
            get { return _zipFile.FullName; }
        }

        /// <summary>
        /// Returns null when the package exists but has no part at itemPath. It throws
        /// InvalidTestSuiteException when the file or its settings part is missing.
        /// </summary>
        internal override XmlDocument ReadItem(string itemPath)
        {
            return PackagedFileHelper.ReadTextItem(_zipFile, itemPath);
        }

        internal override DefBase ReadItem(string itemPath, DefBase.DepersistDelegate depersistor)
        {
            return PackagedFileHelper.ReadTextItem(_zipFile, itemPath, depersistor);
        }

        /// <summary>
        /// Returns items in the order the package enumerates its parts, which may not be sorted.
        /// </summary>
        internal override DefBase[] ReadFolderContents(string folderPath, DefBase.DepersistDelegate depersistor)
        {
            return PackagedFileHelper.ReadTextItemsInDir(_zipFile, folderPath, depersistor).ToArray();
        }

        internal override void WriteItem(string itemPath, DefBase item)
        {
            PackagedFileHelper.WriteTextItem(_zipFile, itemPath, item);
        }

        internal override void DeleteItem(string itemPath)
        {
            PackagedFileHelper.DeleteItemIfExists(_zipFile, itemPath);
        }

        /// <summary>
        /// A null or empty name is rejected here, so every later FileInfo use has a path.
        /// </summary>
        public ZipFileTestSuitePersistenceProvider(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new Common.Exceptions.RuleException(typeof(ZipFileTestSuitePersistenceProvider).GetType().Name +
                                           " must be provided with a valid file name.");
            _zipFile = new FileInfo(fileName);
        }

        /// <summary>
        /// Each public method opens its own package inside a using block, so the zip file is closed
        /// again before the method returns.
        /// </summary>
        private static class PackagedFileHelper
        {
            private const CompressionOption CompressionType = CompressionOption.SuperFast;

            /// <summary>
            /// Package part URIs must begin with a slash, so an item path "Tests/a.xml" becomes the
            /// relative URI "/Tests/a.xml".
            /// </summary>
            private static Uri GetPartUri(string itemName)
            {
                return new Uri("/" + itemName, UriKind.Relative);
            }

            /// <summary>
            /// A zero-length file is deleted first and then treated as missing. Reading a missing
            /// file throws. Writing creates a new package in that case. Read mode also needs the
            /// settings part, and the package is closed before that throw so the file handle is not
            /// left open.
            /// </summary>
            private static Package OpenPackage(string packageFileName, bool forWriting)
            {
                DeletePackageIfInvalid(packageFileName);
                bool packageExists = File.Exists(packageFileName);
                if (!packageExists && !forWriting)
                    throw new InvalidTestSuiteException(string.Format("Invalid TestSuite file: Unable to find '{0}'.", packageFileName));
                var package = Package.Open(packageFileName, packageExists ? FileMode.Open : FileMode.CreateNew,
                    forWriting ? FileAccess.ReadWrite : FileAccess.Read);
                if (!forWriting && !package.PartExists(GetPartUri(GetSettingsDefPath())))
                {
                    package.Close();
                    throw new InvalidTestSuiteException(string.Format("Invalid TestSuite file: Unable to find '{0}'.", GetSettingsDefPath()));
                }
                return package;
            }


            private static void DeletePackageIfInvalid(string packageFileName)
            {
                var fi = new FileInfo(packageFileName);
                if (fi.Exists && fi.Length == 0)
                    fi.Delete();
            }

            /// <summary>
            /// The depersistor runs inside the using block, so it must finish reading before the
            /// part stream is disposed.
            /// </summary>
            private static DefBase ReadPartText(PackagePart part, DefBase.DepersistDelegate depersistor)
            {
                DefBase result;
                using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
                    result = depersistor(new StreamReader(stream, Encoding.UTF8));
                return result;
            }

            /// <summary>
            /// Opens in write mode, so calling this on a missing file creates an empty package
            /// rather than failing.
            /// </summary>
            public static void DeleteItemIfExists(FileSystemInfo zipFile, string itemPath)
            {
                using (var package = OpenPackage(zipFile.FullName, true))
                {
                    var partUri = GetPartUri(itemPath);
                    if (package.PartExists(partUri)) package.DeletePart(partUri);
                }
            }

            /// <summary>
            /// An existing part is removed first because Package.CreatePart throws when the URI is
            /// already present. This opens and closes the package twice per write.
            /// </summary>
            public static void WriteTextItem(FileSystemInfo zipFile, string itemName, DefBase item)
            {
                DeleteItemIfExists(zipFile, itemName);
                using (var package = OpenPackage(zipFile.FullName, true))
                {
                    var partUri = GetPartUri(itemName);
                    // Parts are stored with the text/xml content type and use the SuperFast
                    // compression set above.
                    var part = package.CreatePart(partUri, System.Net.Mime.MediaTypeNames.Text.Xml, CompressionType);
                    using (var stream = part.GetStream(FileMode.Create, FileAccess.ReadWrite))
                        item.Persist(stream);
                }
            }

            public static XmlDocument ReadTextItem(FileSystemInfo zipFile, string itemName)
            {
                using (var package = OpenPackage(zipFile.FullName, false))
                {
                    var partUri = GetPartUri(itemName);
                    if (!package.PartExists(partUri))
                        return null;
                    PackagePart part = package.GetPart(partUri);
                    XmlDocument doc = new XmlDocument();
                    using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
                        doc.Load(stream);
                    return doc;
                }
            }

            /// <summary>
            /// Unlike the XmlDocument overload, this one hands a UTF-8 reader to the depersistor
            /// and returns whatever it builds.
            /// </summary>
            public static DefBase ReadTextItem(FileSystemInfo zipFile, string itemName, DefBase.DepersistDelegate depersistor)
            {
                using (var package = OpenPackage(zipFile.FullName, false))
                {
                    var partUri = GetPartUri(itemName);
                    if (!package.PartExists(partUri))
                        return null;
                    PackagePart part = package.GetPart(partUri);
                    using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
                        return depersistor(new StreamReader(stream, Encoding.UTF8));
                }
            }

            /// <summary>
            /// This function will enumerate the Parts in a Package file looking for all Parts whose path starts with
            /// the specified folder name.
            /// </summary>
            /// <param name="zipFile"></param>
            /// <param name="dirName"></param>
            /// <param name="depersistor"></param>
            /// <returns>List of Depersisted Objects</returns>
            public static List<DefBase> ReadTextItemsInDir(FileSystemInfo zipFile, string dirName, DefBase.DepersistDelegate depersistor)
            {
                using (var package = OpenPackage(zipFile.FullName, false))
                {
                    Uri itemUri = GetPartUri(dirName);

                    List<DefBase> returnDefs = new List<DefBase>();
                    foreach (PackagePart part in package.GetParts())
                    {
                        // Both URIs are lowercased before a plain string prefix test. For example,
                        // dirName "Tests" gives "/tests", which matches a part "/Tests/One.xml",
                        // so the test ignores case.
                        if (part.Uri.ToString().ToLower().StartsWith(itemUri.ToString().ToLower()))
                        {
                            returnDefs.Add(ReadPartText(part, depersistor));
                        }
                    }
                    return returnDefs;
                }
            }

        }

    }
    
}
