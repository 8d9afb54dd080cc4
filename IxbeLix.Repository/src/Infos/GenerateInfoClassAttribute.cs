using System;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Marks an eval info class whose supporting info code is generated from it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class GenerateInfoClassAttribute : Attribute
    {
    }
}
