using System;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Marks a loader method with the name of the column it loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ColumnLoaderMethodAttribute : Attribute
    {
        public ColumnLoaderMethodAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; }
    }
}
