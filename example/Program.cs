using CompareExtensions.NativeTypes;
using System;
using System.Linq;
using System.Reflection;

namespace CompareExtensions.Example
{
    class Program
    {
        /// <summary>
        /// Calls the public method of Compare named by the first argument with the remaining
        /// arguments as its strings, and prints the result.
        /// </summary>
        static int Main(string[] args)
        {
            MethodInfo[] methods = typeof(Compare).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodInfo method = methods.FirstOrDefault(m => args.Length > 0 && m.Name == args[0] && m.GetParameters().Length == args.Length - 1);
            if (method == null)
            {
                Console.Error.WriteLine("Usage: Example.exe <method> [argument ...]; methods:");
                foreach (MethodInfo m in methods)
                {
                    Console.Error.WriteLine("  {0} {1}", m.Name, string.Join(" ", m.GetParameters().Select(p => p.Name)));
                }
                return 1;
            }
            Console.WriteLine(method.Invoke(new Compare(), args.Skip(1).ToArray<object>()));
            return 0;
        }
    }
}
