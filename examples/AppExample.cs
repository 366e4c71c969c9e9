using System;
using Jalnerel.App;

namespace Examples
{
    /// <summary>
    /// Jalnerel.App: reads -port (default 50250 when it is no number), -name and the -verbose flag.
    /// </summary>
    static class AppExample
    {
        public static int Run(string[] args)
        {
            var arguments = new Arguments(args);
            Console.WriteLine("port: " + (arguments.ContainsValue("-port") ? arguments.ReadInt("-port", 50250) : 50250));
            Console.WriteLine("name: " + arguments.ReadValueOrEmptyString("-name"));
            Console.WriteLine("verbose: " + arguments.ContainsFlag("-verbose"));
            return 0;
        }
    }
}
