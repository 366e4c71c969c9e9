/*
 * Picks an example by its first argument and hands it the remaining arguments; any other first
 * argument prints the usage and returns 1.
 */
using System;
using System.Linq;

namespace Examples
{
    static class Program
    {
        static int Main(string[] args)
        {
            // With no arguments FirstOrDefault gives null, which matches no case and falls through
            // to the usage text.
            switch (args.FirstOrDefault())
            {
                // Skip(1) drops the command word, so each example sees its own arguments from
                // index 0.
                case "client": return LicenseClientExample.Run(args.Skip(1).ToArray());
                case "general": return GeneralExample.Run(args.Skip(1).ToArray());
                case "app": return AppExample.Run(args.Skip(1).ToArray());
                case "web": return WebExample.Run(args.Skip(1).ToArray());
                case "account": return AccountExample.Run(args.Skip(1).ToArray());
            }
            Console.WriteLine("usage: Examples.exe client <host> <port> [groupid productid]");
            Console.WriteLine("       Examples.exe general <key=value;...> <number>...");
            Console.WriteLine("       Examples.exe app <arguments>...");
            Console.WriteLine("       Examples.exe web <host> <path>");
            Console.WriteLine("       Examples.exe account <tokencode> <validationcode>");
            return 1;
        }
    }
}
