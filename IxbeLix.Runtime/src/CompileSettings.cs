/*
 * An immutable pair of engine log options and a maximum compilation core count. The rule
 * application cache uses it as the dictionary key for compiled delegate caches. Callers get
 * instances only through Create or the static Default, because the constructor is private.
 * Equality and hashing both use the stored log options and core count, so two settings built from
 * equal values find the same cache entry.
 */
using IxbeLix.Common.Utilities;

namespace IxbeLix.Runtime
{
    public class CompileSettings : System.IEquatable<CompileSettings>
    {
        private readonly EngineLogOptions _logOptions;
        private readonly int _maxCompilationCores;

        public static readonly CompileSettings Default;

        private CompileSettings(EngineLogOptions logOptions, int maxCompilationCores)
        {
            // NOTE: Forcing to always be SummaryStatistics when Info level logging is given in configuraiton.
            if (Logger.InfoLevelLoggingEnabled)
            {
                // When info-level logging is on, the SummaryStatistics flag is added here. Under
                // that logger state, Create(None) and Create(SummaryStatistics) therefore store
                // the same options and compare equal.
                _logOptions = logOptions | EngineLogOptions.SummaryStatistics;
            }
            else
            {
                _logOptions = logOptions;
            }

            _maxCompilationCores = maxCompilationCores;
        }

        public override int GetHashCode()
        {
            // Hashes exactly the two fields that Equals compares, so settings that are equal as
            // dictionary keys always land in the same bucket.
            return HashCodeUtility.CombinePersistableHashCode(_logOptions.GetHashCode(), _maxCompilationCores.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            return obj is CompileSettings ? ((System.IEquatable<CompileSettings>) this).Equals((CompileSettings) obj) : false;
        }

        bool System.IEquatable<CompileSettings>.Equals(CompileSettings other)
        {
            // A null other makes the first comparison false, and the && then skips reading
            // other._maxCompilationCores.
            return _logOptions == other?._logOptions && _maxCompilationCores == other._maxCompilationCores;
        }

        static CompileSettings()
        {
            // Built once during type initialization, so the info-logging check in the constructor
            // uses the logger state at that moment.
            Default = new CompileSettings(RuleSessionSettings.GetDefaultEngineLogOptions(), RuleSessionSettings.DefaultMaxCompilationCores);
        }

        public static CompileSettings Create(EngineLogOptions logOptions)
        {
            return new CompileSettings(logOptions, RuleSessionSettings.DefaultMaxCompilationCores);
        }

        public static CompileSettings Create(EngineLogOptions logOptions, int maxCompilationCores)
        {
            return new CompileSettings(logOptions, maxCompilationCores);
        }

        public EngineLogOptions LogOptions
        {
            get { return _logOptions; }
        }

        public int MaxCompilationCores
        {
            get { return _maxCompilationCores; }
        }
    }
}
