using System;
using System.Linq;
using System.Reflection;

namespace Examples
{
    /// <summary>
    /// Starts one example: Examples.exe &lt;part&gt; [args]. Each example is a static class
    /// in this namespace, named after the part's library, with a static int Run(string[] args).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var examples = typeof(Program).Assembly.GetTypes()
                .Where(t => t.Namespace == "Examples" && t.GetMethod("Run", BindingFlags.Public | BindingFlags.Static) != null)
                .ToList();
            var example = args.Length > 0 ? examples.FirstOrDefault(t => string.Equals(t.Name, args[0], StringComparison.OrdinalIgnoreCase)) : null;
            if (example == null)
            {
                Console.Error.WriteLine("usage: Examples.exe <part> [args]; parts: " + string.Join(", ", examples.Select(t => t.Name)));
                return 2;
            }
            return (int)example.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
        }
    }
}
