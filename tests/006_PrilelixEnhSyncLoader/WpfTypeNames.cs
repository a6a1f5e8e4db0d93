using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Tests
{
    /// <summary>
    /// Stands in for WPF's PresentationFramework, which Mono lacks, so that 006's ClientLoader
    /// (an IClientStartup&lt;Window&gt;) and App (an Application) can be loaded: the type names
    /// they name, and empty Window members that the loader's methods call on its progress window.
    /// 011's tests need the names of its form control, message windows and value model fields, and
    /// a wait cursor (PresentationCore) that does nothing. 004's MainWindow holds two DataGrids, 008's FileController a WrapPanel.
    /// Nothing of WPF runs; the tests take the silent paths, which show no window. It is built in
    /// memory, since a PresentationFramework.dll in stubs/ would be referenced by every build.
    /// </summary>
    internal static class WpfTypeNames
    {
        static AssemblyBuilder s_Assembly, s_Core;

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
            // 011's form control, message windows and the field types of its value model; 004's grids, 008's panel
            foreach (string name in new[] { "System.Windows.FrameworkElement", "System.Windows.Controls.Control", "System.Windows.Controls.UserControl",
                "System.Windows.Controls.Grid", "System.Windows.Controls.Image", "System.Windows.Controls.TextBlock", "System.Windows.Controls.Button",
                "System.Windows.Controls.DataGrid", "System.Windows.Controls.WrapPanel" })
                module.DefineType(name, TypeAttributes.Public).CreateType();
            var result = module.DefineEnum("System.Windows.MessageBoxResult", TypeAttributes.Public, typeof(int)).CreateType();
            var box = module.DefineType("System.Windows.MessageBox", TypeAttributes.Public);
            var show = box.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, result, new[] { typeof(string) });
            show.GetILGenerator().Emit(OpCodes.Ldc_I4_0);
            show.GetILGenerator().Emit(OpCodes.Ret);
            box.CreateType();

            // 011's wait cursor (PresentationCore): Mouse.OverrideCursor = Cursors.Wait does nothing
            s_Core = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore, Version=4.0.0.0"), AssemblyBuilderAccess.Run);
            var core = s_Core.DefineDynamicModule("PresentationCore");
            var cursor = core.DefineType("System.Windows.Input.Cursor", TypeAttributes.Public).CreateType();
            var cursors = core.DefineType("System.Windows.Input.Cursors", TypeAttributes.Public);
            var wait = cursors.DefineMethod("get_Wait", MethodAttributes.Public | MethodAttributes.Static, cursor, Type.EmptyTypes);
            wait.GetILGenerator().Emit(OpCodes.Ldnull);
            wait.GetILGenerator().Emit(OpCodes.Ret);
            cursors.CreateType();
            var mouse = core.DefineType("System.Windows.Input.Mouse", TypeAttributes.Public);
            mouse.DefineMethod("set_OverrideCursor", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { cursor }).GetILGenerator().Emit(OpCodes.Ret);
            mouse.CreateType();
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("PresentationFramework,", StringComparison.Ordinal) ? s_Assembly
                : e.Name.StartsWith("PresentationCore,", StringComparison.Ordinal) ? s_Core : null;
        }
    }
}
