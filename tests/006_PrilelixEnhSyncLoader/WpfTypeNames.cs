using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Tests
{
    /// <summary>
    /// Stands in for WPF's PresentationFramework, which Mono lacks, so that 006's ClientLoader
    /// (an IClientStartup&lt;Window&gt;) and App (an Application) can be loaded: the type names
    /// they name, and empty Window members that the loader's methods call on its progress window.
    /// Nothing of WPF runs; the tests take the silent paths, which show no window. It is built in
    /// memory, since a PresentationFramework.dll in stubs/ would be referenced by every build.
    /// </summary>
    internal static class WpfTypeNames
    {
        static AssemblyBuilder s_Assembly;

        public static void Install()
        {
            if (s_Assembly != null)
                return;

            s_Assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework, Version=4.0.0.0"), AssemblyBuilderAccess.Run);
            var module = s_Assembly.DefineDynamicModule("PresentationFramework");
            var window = module.DefineType("System.Windows.Window", TypeAttributes.Public);
            window.DefineDefaultConstructor(MethodAttributes.Public);
            foreach (var member in new[] { ("set_Owner", (Type)window), ("set_ShowInTaskbar", typeof(bool)), ("Show", null), ("Close", null) })
            {
                var method = window.DefineMethod(member.Item1, MethodAttributes.Public, typeof(void), member.Item2 == null ? Type.EmptyTypes : new[] { member.Item2 });
                method.GetILGenerator().Emit(OpCodes.Ret);
            }
            window.CreateType();
            module.DefineType("System.Windows.Application", TypeAttributes.Public).CreateType();
            module.DefineType("System.Windows.Controls.ProgressBar", TypeAttributes.Public).CreateType();
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("PresentationFramework,", StringComparison.Ordinal) ? s_Assembly : null;
        }
    }
}
