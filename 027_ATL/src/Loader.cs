/*
 * Resolves assemblies the runtime fails to find by loading them as bytes from one search folder,
 * with an optional symbol file beside each.
 */
using System;

internal class Loader
{
    protected string m_SearchDir;
    protected AppDomain m_AppDomain;

    public Loader(string searchDir)
    {
        m_SearchDir = searchDir;
        m_AppDomain = AppDomain.CurrentDomain;
        m_AppDomain.AssemblyResolve += this.ResolveAssembly;
    }

    public System.Reflection.Assembly ResolveAssembly(object sender, ResolveEventArgs e)
    {
        int commaIndex = e.Name.IndexOf(",", StringComparison.Ordinal);
        var assemblyName = commaIndex < 0 ? e.Name : e.Name.Substring(0, commaIndex);
        string assemblyFilePath = System.IO.Path.Combine(m_SearchDir, assemblyName + ".dll");

        if (System.IO.File.Exists(assemblyFilePath))
        {
            var rawAssembly = System.IO.File.ReadAllBytes(assemblyFilePath);
            // The path variable is reused for the symbol file: Foo.dll becomes Foo.prilelix beside it.
            assemblyFilePath = System.IO.Path.ChangeExtension(assemblyFilePath, "prilelix");

            byte[] rawSymbolStore;
            if (System.IO.File.Exists(assemblyFilePath))
            {
                rawSymbolStore = System.IO.File.ReadAllBytes(assemblyFilePath);
            }
            else
            {
                rawSymbolStore = null;
            }

            // When no symbol file exists, the null symbol store still lets the assembly load, only
            // without symbols.
            return m_AppDomain.Load(rawAssembly, rawSymbolStore);
        }
        else
        {
            // Returning null tells the runtime this resolver has no match.
            return null;
        }
    }
}
