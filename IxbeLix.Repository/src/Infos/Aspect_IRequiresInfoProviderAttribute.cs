/*
 * Debug-only marker attribute with no data; its ToString returns the fixed text
 * IRequiresInfoProvider().
 */
using System;

namespace IxbeLix.Repository.Infos
{
    [System.Diagnostics.Conditional("DEBUG")]
    class Aspect_IRequiresInfoProviderAttribute : Attribute
    {
        public override string ToString()
        {
            return String.Format("IRequiresInfoProvider()");
        }
    }
}
