/*
 * Runs the key=value string from the first argument through reading, escaping and an
 * encrypt-decrypt round trip, and treats every later argument as a number for the median. It needs
 * the pair string and at least one number; each step prints one line.
 */
using System;
using System.Linq;
using System.Text;
using Jalnerel.General;
using Jalnerel.General.Collections;
using Jalnerel.General.Data;
using Jalnerel.General.Encryption;
using Jalnerel.General.Locations;
using Jalnerel.General.Text;

namespace Examples
{
    /// <summary>
    /// Jalnerel.General: reads key=value pairs, escapes the text, takes the median of the numbers,
    /// encrypts and decrypts the text, looks up a country and makes a unique id.
    /// </summary>
    static class GeneralExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: general <key=value;...> <number>...");
                return 1;
            }
            foreach (var pair in new SemicolonKeyValueReader(args[0]))
                Console.WriteLine($"{pair.Key} -> {pair.Value}");
            Console.WriteLine("escaped: " + new Escaper(new[] { new EscapeChar(';', 's') }, true).Escape(args[0]));
            // double.Parse throws on any argument that isn't a number; for 3 1 2 the median is 2,
            // and for 1 2 3 4 it is 2.5.
            Console.WriteLine("median: " + args.Skip(1).Select(double.Parse).Median());

            // PadKey and PadIV bring the text-derived bytes to the sizes the encryptor expects.
            byte[] key = Encryptor.PadKey(Encoding.UTF8.GetBytes("example key"));
            byte[] iv = Encryptor.PadIV(Encoding.UTF8.GetBytes("example iv"));
            byte[] plain = Encoding.UTF8.GetBytes(args[0]);
            byte[] secret = ByteArrayEncryptor.EncryptBytes(plain, key, iv);
            Console.WriteLine($"encrypted: {Convert.ToBase64String(secret)} ({secret.Length} bytes)");
            // Passing plain.Length trims the block padding; without it the decrypted array keeps
            // the padded length.
            Console.WriteLine("decrypted: " + Encoding.UTF8.GetString(ByteArrayEncryptor.DecryptBytes(secret, key, iv, plain.Length)));

            Console.WriteLine("country GBR: " + Countries.Dictionary["GBR"].Name);
            Console.WriteLine("unique id: " + UniqueIDString.Make("id-"));
            return 0;
        }
    }
}
