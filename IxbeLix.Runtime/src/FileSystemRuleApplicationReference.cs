/*
 * References a rule application stored as a file. It is identified by the file's full path,
 * lower-cased. The last loaded definition is kept together with the FileInfo it was read from. The
 * statistics overload of SourceHasChanges compares last write times and drops the stored
 * definition when the file is newer. GetRuleApplicationDef then reloads the file when no
 * definition is stored or the write time differs, retrying for a while if the file is locked. Both
 * methods update that shared state under _lastFileInfoLock.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using IxbeLix.Repository;
using IxbeLix.Runtime.Configuration;

namespace IxbeLix.Runtime
{
    public sealed class FileSystemRuleApplicationReference : RuleApplicationReference
    {
        private const int MaxReadFileAttempts = 5;

        private static readonly TimeSpan ReadFileAttemptDelay = TimeSpan.FromMilliseconds(500);

        private static bool IsFileLocked(Exception ex)
        {
            // For Windows Only
            var errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
            return errorCode == 32 || errorCode == 33;
        }

        private readonly object _lastFileInfoLock;
        private readonly string _originalPath;
        private readonly int _hashCode;
        private readonly string _trackingKey;
        /// <summary>
        /// A null value means the next GetRuleApplicationDef call must read the file again.
        /// </summary>
        private RuleApplicationDef _ruleAppDef;

        // Optimization to avoid re-parsing and re-writing the def when it is not necessary.
        private FileInfo _lastFileInfo;

        public FileSystemRuleApplicationReference(string ruleApplicationPath)
            : this(ruleApplicationPath, null)
        {
        }
        /// <summary>
        /// The path is resolved to a full path and must exist now. A null
        /// enableBackgroundCompilation falls back to the runtime configuration value.
        /// </summary>
        public FileSystemRuleApplicationReference(string ruleApplicationPath, bool? enableBackgroundCompilation)
        {
            if (ruleApplicationPath == null)
            {
                throw new ArgumentNullException("ruleApplicationPath");
            }

            _lastFileInfo = new FileInfo(System.IO.Path.GetFullPath(ruleApplicationPath));

            if (!_lastFileInfo.Exists)
            {
                throw IntegrationExceptionFactory.SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath(ruleApplicationPath);
            }

            _originalPath = _lastFileInfo.FullName;
            // Id and hash code both come from this lower-cased path, and Equals compares Ids
            // ignoring case, so two spellings of the same path that differ only by case are equal.
            _trackingKey = _originalPath.ToLower(); // lower case for invariance.
            _hashCode = _trackingKey.GetHashCode();
            _lastFileInfoLock = new object();

            EnableBackgroundCompilation = enableBackgroundCompilation ?? RuntimeConfigSectionHandler.Config.RuleEngine.EnableBackgroundCompilation;
        }

        /// <summary>
        /// Reports a change only when the file's current write time is later than the stored one.
        /// An equal or older time returns false. On a change it stores a fresh FileInfo and drops
        /// the cached definition so the next load reads the file. A missing file throws.
        /// </summary>
        internal override bool SourceHasChanges(CompileStatistics stats)
        {
            var incomingFileInfo = new FileInfo(_originalPath);

            if (!incomingFileInfo.Exists)
            {
                throw IntegrationExceptionFactory.SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath(_originalPath, new FileNotFoundException(_originalPath));
            }

            // Get a thread lock then store the FileInfo after checking the LastWriteTimeUtc attribute.

            lock (_lastFileInfoLock)
            {
                if (incomingFileInfo.LastWriteTimeUtc <= _lastFileInfo.LastWriteTimeUtc)
                {
                    return false;
                }

                _lastFileInfo = new FileInfo(_originalPath);

                _ruleAppDef = null;
            }

            return true;
        }

        /// <summary>
        /// This overload always reports no change; file change detection goes through the
        /// statistics overload above.
        /// </summary>
        protected override bool SourceHasChanges()
        {
            return false;
        }

        internal override bool IsExternalType
        {
            get { return false; }
        }

        protected override bool CanCheckSourceHasChanged
        {
            get { return true; }
        }

        public override bool Equals(RuleApplicationReference other)
        {
            // Any reference whose Id matches this path, ignoring case, counts as equal.
            return other != null &&
                   String.Compare(other.Id, _trackingKey, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override int GetHashCode()
        {
            return _hashCode;
        }

        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        public override RuleApplicationDef GetRuleApplicationDef()
        {
            var incomingFileInfo = new FileInfo(_originalPath);

            if (!incomingFileInfo.Exists)
            {
                throw IntegrationExceptionFactory.SDKFileSystemRuleApplicationWasNotFoundAtSpecifiedPath(_originalPath, new FileNotFoundException(_originalPath));
            }

            RuleApplicationDef ruleAppDef;

            lock (_lastFileInfoLock)
            {
                // Shouldn't have to check file saved date here.
                // But if configured properly, don't make unnecessary calls to FileInfo.LastWriteTime.
                if (_ruleAppDef != null
                    && incomingFileInfo.LastWriteTimeUtc == _lastFileInfo.LastWriteTimeUtc)
                {
                    return _ruleAppDef;
                }

                FileStream ruleAppStream = null;

                try
                {
                    // The counter starts at 5 and drops by one for each locked-file failure. A
                    // locked file is therefore opened at most 6 times with 5 waits of 500 ms,
                    // about 2.5 s in all. Any other IOException, or a lock after the counter
                    // reaches 0, is rethrown. The waits happen while holding _lastFileInfoLock, so
                    // other callers block meanwhile.
                    for (var fileAttempts = MaxReadFileAttempts;; )
                    {
                        try
                        {
                            ruleAppStream = incomingFileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
                            break;
                        }
                        catch (IOException e)
                        {
                            if (fileAttempts > 0 && IsFileLocked(e))
                            {
                                --fileAttempts;
                                Thread.Sleep(ReadFileAttemptDelay);
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                    ruleAppDef = RuleApplicationDef.Load(ruleAppStream);
                }
                finally
                {
                    // The stream is disposed whether Load succeeds or throws; if every open
                    // attempt fails it stays null.
                    if (ruleAppStream != null)
                    {
                        ruleAppStream.Dispose();
                    }
                }

                // Cache for later use when side step a check isn't necessary.
                _ruleAppDef = ruleAppDef;

                // Records the FileInfo used for this read, so the next call compares against this
                // file's write time.
                _lastFileInfo = incomingFileInfo;
            }
            return ruleAppDef;
        }

        public override string Id
        {
            get { return _trackingKey; }
        }

        public string Path
        {
            get { return _originalPath; }
        }
    }
}
