/*
 * Debug-only marker attribute with no data; its ToString returns the fixed text IInfo().
 */
using System;

namespace IxbeLix.Repository.Infos
{
    [System.Diagnostics.Conditional("DEBUG")]
    class Aspect_IInfoAttribute : Attribute
    {
        public override string ToString()
        {
            return String.Format("IInfo()");
        }
    }
}
