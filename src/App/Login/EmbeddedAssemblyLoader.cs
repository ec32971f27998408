/*
 * Loads an assembly carried as a manifest resource of this program and offers it to the runtime
 * when a resource lookup fails. The static constructor looks for a resource named exactly like the
 * executing assembly. It passes that stream through ResourceReader.DecryptAndInflate and loads the
 * bytes. RegisterResourceResolver then hooks AppDomain.ResourceResolve so that later lookups can
 * be answered from it.
 */
using System;
using System.Reflection;

namespace App.Login
{
    internal class EmbeddedAssemblyLoader
    {
        private static readonly Assembly resourceAssembly;

        /// <summary>
        /// Runs once, before first use of the class; if no resource matches, resourceAssembly stays
        /// null and the handler answers nothing.
        /// </summary>
        static EmbeddedAssemblyLoader()
        {
            if (EmbeddedAssemblyLoader.resourceAssembly != null)
                return;
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string name = executingAssembly.GetName().Name;
            foreach (string manifestResourceName in executingAssembly.GetManifestResourceNames())
            {
                if (name == manifestResourceName)
                {
                    byte[] rawAssembly = ResourceReader.DecryptAndInflate(executingAssembly.GetManifestResourceStream(name));
                    EmbeddedAssemblyLoader.resourceAssembly = Assembly.Load(rawAssembly);
                    break;
                }
            }
        }

        internal static void RegisterResourceResolver()
        {
            AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(EmbeddedAssemblyLoader.OnResourceResolve);
        }

        /// <summary>
        /// Returns the loaded assembly only when it holds a manifest resource whose name equals
        /// args.Name exactly; otherwise null, so the runtime continues its normal failure.
        /// </summary>
        private static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
        {
            if (EmbeddedAssemblyLoader.resourceAssembly == null)
                return null;
            foreach (string manifestResourceName in EmbeddedAssemblyLoader.resourceAssembly.GetManifestResourceNames())
            {
                if (manifestResourceName == args.Name)
                    return EmbeddedAssemblyLoader.resourceAssembly;
            }
            return null;
        }
    }
}
