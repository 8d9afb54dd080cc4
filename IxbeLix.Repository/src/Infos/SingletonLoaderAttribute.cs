using System;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Names the loader type and method that create this info from one definition of the given
    /// definition type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class SingletonLoaderAttribute : Attribute
    {
        public SingletonLoaderAttribute(string loaderTypeName, string loaderMethodName, Type defType)
        {
            LoaderTypeName = loaderTypeName;
            LoaderMethodName = loaderMethodName;
            DefType = defType;
        }

        public string LoaderTypeName { get; }

        public string LoaderMethodName { get; }

        public Type DefType { get; }
    }
}
