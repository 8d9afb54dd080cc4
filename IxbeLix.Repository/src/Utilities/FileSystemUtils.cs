/*
 * Helpers for compiling a CodeDOM unit into an in-memory C# assembly, loading an assembly by name
 * without throwing, and building compiled delegates that read a WCF proxy's InnerChannel and
 * ClientCredentials properties. The delegates are built from expression trees, so each is tied to
 * the base type of the proxy it was made from.
 */
using System;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Reflection;
using System.ServiceModel;
using System.Linq.Expressions;

using IxbeLix.Common.Utilities;
using System.ServiceModel.Description;

namespace IxbeLix.Repository.Utilities
{
    internal static class FileSystemUtils
    {
        public static Assembly CompileAssembly(string name, CodeCompileUnit ccu)
        {
            return CompileAssembly(name, ccu, null);
        }

        /// <summary>
        /// Temp files go to the compilation temp path and are not kept. The optional callback can
        /// change any compiler parameter before the compile, overriding the defaults set here.
        /// </summary>
        public static Assembly CompileAssembly(string name, CodeCompileUnit ccu, Action<CompilerParameters> extraCompileSteps)
        {
            CompilerResults results;

            var provider = CodeDomProvider.CreateProvider("C#");
            var options = new CompilerParameters
            {
                TempFiles = new TempFileCollection(TempStore.GetTempPath(TempStore.TempFileCategory.Compilation), false),
                GenerateExecutable = false,
                OutputAssembly = name,
                GenerateInMemory = true
            };

            
            if (extraCompileSteps != null)
            {
                extraCompileSteps(options);
            }

            results = provider.CompileAssemblyFromDom(options, ccu);
            if (results.Errors.HasErrors)
            {
                // With several errors, only the first one's text is shown, followed by a count of
                // the rest: three errors give "first error text and 2 others".
                if (results.Errors.Count > 1)
                {
                    string message = string.Format("{0} and {1} others", results.Errors[0].ErrorText, results.Errors.Count - 1);
                    throw new InvalidOperationException(message);
                }
                else
                {
                    string message = results.Errors[0].ErrorText;
                    throw new InvalidOperationException(message);
                }
            }

            // Compile errors are reported by the exception above; otherwise results.CompiledAssembly
            // is returned.
            return results.CompiledAssembly;

        }

        public static Assembly LoadAssembly(string name)
        {
            try
            {
                // Any failure to load is turned into a null return, so callers cannot tell a
                // missing assembly from other load errors.
                return Assembly.Load(name);
            }
            catch
            {
                return null;
            }
        }

        public static Func<ICommunicationObject, IContextChannel> InitChannelFactory(ICommunicationObject proxy)
        {
            // The lambda casts its argument to the base type of this proxy's runtime type, so
            // calling it with an object not of that type throws InvalidCastException.
            var communicationObjectType = proxy.GetType().GetTypeInfo().BaseType;
            ParameterExpression proxyParameter = Expression.Parameter(typeof(ICommunicationObject));
            return Expression.Lambda<Func<ICommunicationObject, IContextChannel>>(
                Expression.Convert(Expression.Property(Expression.Convert(proxyParameter, communicationObjectType), "InnerChannel"), typeof(IContextChannel)), proxyParameter).
                Compile();
        }

        public static Func<ICommunicationObject, ClientCredentials> InitCredentialsFactory(ICommunicationObject proxy)
        {
            // Same cast pattern as InitChannelFactory, reading ClientCredentials with no cast on
            // the result.
            var communicationObjectType = proxy.GetType().GetTypeInfo().BaseType;
            ParameterExpression proxyParameter = Expression.Parameter(typeof(ICommunicationObject));
            return Expression.Lambda<Func<ICommunicationObject, ClientCredentials>>(
                Expression.Property(Expression.Convert(proxyParameter, communicationObjectType), "ClientCredentials"), proxyParameter).Compile();
        }
    }
}
