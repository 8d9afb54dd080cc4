/*
 * Pairs one parsed scope's items with the source span it covers, for location lookups.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.IntelliSense.Parser;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting.IntelliSense
{
    class Display
    {
        public IntelliSenseScope ActivationRecord { get; set; }
        public SourceSpan Span { get; set; }
    }
}
