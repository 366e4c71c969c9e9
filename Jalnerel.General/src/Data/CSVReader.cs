/*
 * Reads comma-separated text line by line from a file or stream, splitting each line into fields.
 * Read returns null at end of input, which ReadToEnd uses to stop collecting rows. Disposal
 * releases the reader and stream only when the stream is owned, that is, opened from a filename or
 * passed in with ownStream true.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Jalnerel.General.Data
{
    public class CSVReader : IDisposable
    {
        #region Fields

        /// <summary>
        /// Set only for owned streams; its null check in Dispose decides whether anything is
        /// released.
        /// </summary>
        private Stream _stream;
        private StreamReader _reader;
        private bool _disposed;

        #endregion

        #region Constructors

        public CSVReader(string filename)
        {
            _stream = File.OpenRead(filename);
            CreateReader(_stream);
        }

        public CSVReader(Stream stream) : this(stream, false) { }

        /// <summary>
        /// A non-owned stream is still read through a new StreamReader, but _stream stays null so
        /// disposal leaves the stream alone.
        /// </summary>
        public CSVReader(Stream stream, bool ownStream)
        {
            if (ownStream)
                _stream = stream;
            CreateReader(stream);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// The rows are fully read into a list before the using block disposes the reader, so the
        /// returned rows remain valid.
        /// </summary>
        public static IEnumerable<string[]> ReadToEnd(string filename)
        {
            using (var csv = new CSVReader(filename))
                return csv.ReadToEnd();
        }

        #endregion

        #region Private Methods

        private void CreateReader(Stream stream)
        {
            _reader = new StreamReader(stream);
        }

        #endregion

        #region Public Methods

        public string[] Read()
        {
            var line = _reader.ReadLine();

            if (line == null)
                return null;

            // An empty line yields a one-element array holding an empty string, not null.
            return SplitCSVLine(line);
        }

        public IEnumerable<string[]> ReadToEnd()
        {
            var results = new List<string[]>();
            string[] current;
            while ((current = Read()) != null)
                results.Add(current);

            return results;
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Quoted commas are split too, e.g. a,"b,c" gives three fields.
        /// </summary>
        private string[] SplitCSVLine(string line)
        {
            // only supports simple parsing
            // not complex things like quoting, custom separators
            // just good old "," separated - this IS a csv file...
            return line.Split(',');
        }

        #endregion

        #region Disposal

        #region Methods

        /// <summary>
        /// Disposing the StreamReader also closes the stream it wraps, so the stream is released
        /// even before the second call.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing && _stream != null)
            {
                _reader.Dispose();
                _stream.Dispose();
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        #endregion

        #endregion
    }
}
