/*
 * Debug-only attribute, repeatable on classes, recording one usage per application: an
 * InfoUsageType, a target name string and a collection flag.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    [System.Diagnostics.Conditional("DEBUG")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    sealed class Aspect_UsageAttribute : Attribute
    {
        public InfoUsageType Type { get; set; }
        public string Target { get; set; }
        public bool IsCollection { get; set; }
    }
}
