/*
 * Unit tests for the general helper libraries, each stating a rule through concrete inputs so the
 * assertions read as worked examples of edge cases: empty input, missing keys, case-sensitive
 * lookups and fallback values. The tests share no state apart from a temporary file that the JPEG
 * test creates and deletes.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnerel.App;
using Jalnerel.General;
using Jalnerel.General.Collections;
using Jalnerel.General.Data;
using Jalnerel.General.DbUtils;
using Jalnerel.General.Encryption;
using Jalnerel.General.Graphics;
using Jalnerel.General.Locations;
using Jalnerel.General.Sys;
using Jalnerel.General.Text;
using Jalnerel.General.Types;
using Jalnerel.General.Xml;
using Xunit;

namespace BackEnd.Tests
{
    public class GeneralLibraryTests
    {
        [Fact]
        public void MedianOfOddEvenAndEmpty()
        {
            Assert.Equal(2, new[] { 3, 1, 2 }.Median());
            // Even counts average the two middle values: sorted 1,2,3,4 gives (2+3)/2 = 2.5, so a
            // long input yields a fractional result; an empty input throws rather than returning a
            // value.
            Assert.Equal(2.5, new long[] { 4, 1, 3, 2 }.Median());
            Assert.Equal(1.5, new[] { 1f, 2f }.Median());
            Assert.Throws<EmptyListException>(() => new double[0].Median());
        }

        [Fact]
        public void CsvReaderSplitsLinesAndLeavesACallersStreamOpen()
        {
            // The blank line reads as one empty field and the final newline adds no record, giving
            // three records in all.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes("a,b,c\n\n1,2\n"));
            using (var csv = new CSVReader(stream))
            {
                Assert.Equal(new[] { "a", "b", "c" }, csv.Read());
                Assert.Equal(new[] { new[] { "" }, new[] { "1", "2" } }, csv.ReadToEnd());
                Assert.Null(csv.Read());
            }
            // Disposing the reader leaves open a stream the caller passed in.
            Assert.True(stream.CanRead);
        }

        [Fact]
        public void EscaperRoundTripsAndRefusesUnknownEscapes()
        {
            var escaper = new Escaper();
            Assert.Equal("a\\nb\\\\c", escaper.Escape("a\nb\\c"));
            Assert.Equal("a\nb\\c", escaper.Unescape("a\\nb\\\\c"));
            // Assert.Throws matches the exact type, so the unknown escape must throw Exception
            // itself, not a subclass.
            Assert.Throws<Exception>(() => escaper.Unescape("a\\qb"));
            // The leading space is trimmed, a value keeps everything after its first '=', and an
            // item with no '=' or an empty trailing item is dropped.
            Assert.Equal(new[] { "a", "b" }, new SemicolonKeyValueReader(" a=1;b=x=y;junk;").Keys);
            Assert.Equal("x=y", new SemicolonKeyValueReader("a=1;b=x=y").Values.Last());
        }

        [Fact]
        public void EncryptionRoundTripsWithTheTrimmedCount()
        {
            var key = Encryptor.PadKey(Encoding.UTF8.GetBytes("a key"));
            var iv = Encryptor.PadIV(Encoding.UTF8.GetBytes("an iv that is longer than sixteen bytes"));
            var plain = Encoding.UTF8.GetBytes("twenty bytes of text");
            var secret = ByteArrayEncryptor.EncryptBytes(plain, key, iv);
            // 20 bytes pad up to the next whole 16-byte block, 32 bytes; decrypting without a
            // count returns all 32, and a count of 0 is refused.
            Assert.Equal(32, secret.Length);
            Assert.Equal(Encryptor.CalculateEncryptedDataSize(plain.Length, 16), secret.Length);
            Assert.Equal(plain, ByteArrayEncryptor.DecryptBytes(secret, key, iv, plain.Length));
            Assert.Equal(32, ByteArrayEncryptor.DecryptBytes(secret, key, iv).Length);
            Assert.Throws<ArgumentException>(() => ByteArrayEncryptor.DecryptBytes(secret, key, iv, 0));
        }

        [Fact]
        public void XmlHelpersBuildAndReadADocument()
        {
            var doc = new XmlDocument();
            var root = doc.CreateRoot("config");
            Assert.Throws<XmlExtensionsException>(() => doc.CreateRoot("other"));
            root.CreateChild("port", "50250").SetAttributeValue("kind", "tcp");
            root.GetChild("port").SetAttributeValue("kind", "udp");
            Assert.Equal("50250", doc.GetRoot("config").GetChildValue("port"));
            Assert.Equal("udp", root.GetChild("port").GetAttributeValue("kind"));
            // A missing child reads as an empty string, while a wrong root name, even one
            // differing only in case, throws.
            Assert.Equal("", root.GetChildValue("missing"));
            Assert.True(root.HasChild("port"));
            Assert.False(root.GetChild("port").HasAttribute("missing"));
            Assert.Throws<XmlExtensionsException>(() => doc.GetRoot("Config"));
        }

        [Fact]
        public void CountriesLookUpByCode()
        {
            Assert.Equal("GB", Countries.Dictionary["GBR"].Code2);
            Assert.Equal("Zimbabwe", Countries.List.Single(c => c.Code2 == "ZW").Name);
            // Country codes are matched case-sensitively.
            Assert.False(Countries.Dictionary.ContainsKey("gbr"));
        }

        [Fact]
        public void CommandMapRunsTheFirstMatchWithItsWildcards()
        {
            var map = new CommandMap();
            string ran = null;
            map.Add(new[] { "get", ".id" }, args => ran = "get " + string.Join(",", args));
            map.Add(new[] { "get", "all" }, () => ran = "all");
            map.Add(new[] { "stop" }, () => ran = "stop");
            // ".id" acts as a wildcard, so the first registration matches get all and receives
            // "all" as its argument; the later exact get all entry never runs for this input.
            Assert.True(map.Run(new[] { "get", "all" }));
            Assert.Equal("get all", ran);
            Assert.True(map.Run(new[] { "stop" }));
            Assert.Equal("stop", ran);
            // Input shorter than every pattern matches nothing and returns false.
            Assert.False(map.Run(new[] { "get" }));
        }

        [Fact]
        public void SysArgumentsReadValuesFlagsAndFallbacks()
        {
            var args = new Jalnerel.General.Sys.Arguments(new[] { "-out", "-v", "-n", "5", "-x", "no" });
            Assert.False(args.ContainsValue("-out"));
            // The one-argument ReadString returns the next token even though it starts with '-',
            // while ContainsValue and the fallback overload treat it as no value.
            Assert.Equal("-v", args.ReadString("-out"));
            Assert.Equal("fallback", args.ReadString("-out", "fallback"));
            Assert.Equal(5, args.ReadInt("-n"));
            // A value that isn't an integer gives the fallback, as does a missing key.
            Assert.Equal(9, args.ReadInt("-x", 9));
            Assert.Equal(9, args.ReadInt("-missing", 9));
            Assert.True(args.ContainsAllValues("-n", "-x"));
            Assert.False(args.ReadBool("-x"));
            Assert.Throws<Jalnerel.General.Sys.ArgumentNotFoundException>(() => args.ReadString("-missing"));
        }

        [Fact]
        public void AppArgumentsReadValuesFlagsAndDefaults()
        {
            var args = new Jalnerel.App.Arguments(new[] { "-n", "-5", "-port", "x", "/quiet", "-yes", "TRUE" });
            // ContainsValue by default doesn't count -5 as a value, yet ReadInt still parses it;
            // passing false makes it count.
            Assert.False(args.ContainsValue("-n"));
            Assert.True(args.ContainsValue("-n", false));
            Assert.Equal("", args.ReadValueOrEmptyString("-n"));
            Assert.Equal(-5, args.ReadInt("-n"));
            Assert.Equal(50250, args.ReadInt("-port", 50250));
            Assert.True(args.ContainsFlag("/quiet"));
            Assert.True(args.ReadBool("-yes"));
            Assert.True(args.TryReadValue("-port", out var port));
            Assert.Equal("x", port);
            // Unlike the Sys parser, a missing key throws here even when a default is given; the
            // default only covers a value that doesn't parse, as with -port x.
            Assert.Throws<Jalnerel.App.ArgumentNotFoundException>(() => args.ReadInt("-missing", 1));
        }

        [Fact]
        public void TypeUtilsAnswerSubclassInterfaceAndConstructors()
        {
            Assert.True(TypeUtils.IsSubclassOf(typeof(ArgumentException), typeof(Exception)));
            // A type isn't counted as its own subclass.
            Assert.False(TypeUtils.IsSubclassOf(typeof(Exception), typeof(Exception)));
            Assert.True(TypeUtils.Implements(typeof(CSVReader), typeof(IDisposable)));
            // Passing a class instead of an interface throws instead of returning false.
            Assert.Throws<InvalidOperationException>(() => TypeUtils.Implements(typeof(CSVReader), typeof(Exception)));
            Assert.Equal(3, TypeUtils.GetConstructors(typeof(CSVReader)).Length);
            Assert.Throws<InvalidOperationException>(() => TypeUtils.GetConstructors(typeof(int)));
        }

        [Fact]
        public void UniqueIdsAreThirtyTwoHexCharacters()
        {
            var id = UniqueIDString.Make("k-");
            Assert.Matches("^k-[0-9a-f]{32}$", id);
            Assert.NotEqual(id, UniqueIDString.Make("k-"));
        }

        [Fact]
        public void JpegIsSavedAndLoadsBack()
        {
            // A fresh unique name keeps repeated or parallel runs from sharing the file.
            var file = Path.Combine(Path.GetTempPath(), UniqueIDString.Make() + ".jpg");
            using (var bitmap = new Bitmap(8, 6))
                bitmap.SaveAsJpgWithQuality(file, 80);
            using (var loaded = Image.FromFile(file))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, loaded.RawFormat.Guid);
                Assert.Equal(8, loaded.Width);
            }
            // The delete follows the using block because Image.FromFile holds the file open until
            // the image is disposed.
            File.Delete(file);
        }

        [Fact]
        public void DbCastReadsColumnsAndNulls()
        {
            var table = new DataTable();
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add(7, DBNull.Value);
            using (var reader = table.CreateDataReader())
            {
                Assert.True(reader.Read());
                Assert.Equal(7, DbCast.Cast<int>(reader, "id"));
                // DBNull comes back as null for a reference type, and an int column read as long
                // throws rather than widening.
                Assert.Null(DbCast.Cast<string>(reader, "name"));
                Assert.Throws<InvalidCastException>(() => DbCast.Cast<long>(reader, "id"));
            }
        }
    }
}
