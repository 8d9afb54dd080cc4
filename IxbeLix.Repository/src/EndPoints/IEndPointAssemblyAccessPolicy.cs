/*
 * Contract for controlling allowed assemblies: restrict to a list, deny all, disable, reset, or
 * configure from two setting strings.
 */
namespace IxbeLix.Repository.EndPoints
{
    public interface IEndPointAssemblyAccessPolicy
    {
        void Restrict(params string[] allowedAssemblies);
        void DenyAll();
        void Disable();
        void Reset();
        void ConfigureFromSettings(string restrictValue, string allowedAssembliesValue);
    }
}
