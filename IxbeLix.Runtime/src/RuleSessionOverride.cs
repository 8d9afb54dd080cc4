/*
 * Describes one override applied to a rule session: its type, target name and property, optional
 * version name and a mutable value. It also holds a callback that Clear runs to undo the override.
 * The shorter constructor leaves VersionName null.
 */
using System;

namespace IxbeLix.Runtime
{
    public sealed class RuleSessionOverride
    {

        public string Name { get; }

        public string PropertyName { get; }

        public string VersionName { get; }

        public OverrideType Type { get; }

        public object Value { get; set; }

        internal RuleSessionOverride(OverrideType type, string name, string propertyName, object value, Action clearOverride) : this(type, name, propertyName, null, value, clearOverride)
        {
        }
        internal RuleSessionOverride(OverrideType type, string name, string propertyName, string versionName, object value, Action clearOverride)
        {
            Name = name;
            PropertyName = propertyName;
            VersionName = versionName;
            Type = type;
            Value = value;
            _clearOverride = clearOverride;
        }

        private readonly Action _clearOverride;
        /// <summary>
        /// Does nothing when no callback was given; Value is left as it was.
        /// </summary>
        internal void Clear()
        {
            if (_clearOverride != null) _clearOverride();
        }
    }
}
