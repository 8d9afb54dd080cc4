/*
 * Empty debug-only marker attribute; it carries no data and leaves no metadata in builds without
 * DEBUG.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    [System.Diagnostics.Conditional("DEBUG")]
    class Aspect_SourceDefInfoAttribute : Attribute
    {
    }
}
