/*
 * Reads CSV records one per line, from an in-memory array of lines or from a stream, splitting
 * each line with the shared CSVLine parser. Read returns one split record per call and null at the
 * end; the static helpers collect every record into a list before their reader is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalnerel.General.IO;

namespace Jalnerel.General.Data
{
	public class CSVReader : IDisposable
	{
		readonly CSVLine lineParser = CSVLine.Current;

		CSVReaderMode mode;
		Stream stream;
		StreamReader reader;
		string[] strArray;
		/// <summary>
		/// Starts at -1 because Read increments before indexing, so the first call reads element 0.
		/// </summary>
		int strArrayIndex = -1;
		bool disposed;

		public CSVReader( string[] strArray )
		{
			this.strArray = strArray;
			this.mode = CSVReaderMode.Array;
		}

		public CSVReader( Stream stream )
			: this( stream, false )
		{ }

		public CSVReader( Stream stream, bool ownStream )
		{
			this.mode = CSVReaderMode.Stream;

			// Stored only when owned, so Dispose closes it; otherwise the caller keeps ownership.
			if( ownStream )
				this.stream = stream;

			this.CreateReader( stream );
		}

		public static IEnumerable<string[]> ReadToEnd( Stream stream )
		{
			using( var csv = new CSVReader( stream ) )
				return csv.ReadToEnd();
		}

		public static IEnumerable<string[]> ReadToEnd( Stream stream, out string[] header )
		{
			var file = ReadToEnd( stream );

			// Empty input gives a null header and no records.
			header = file.FirstOrDefault();
			return file.Skip( 1 );
		}

		public static IEnumerable<string[]> ReadToEnd( string filename )
		{
			using( Stream str = KFile.OpenRead( filename ) )
				return ReadToEnd( str );
		}

		void CreateReader( Stream stream )
		{
			reader = new StreamReader( stream );
		}

		public string[] Read()
		{
			string line;
			if( mode == CSVReaderMode.Array )
			{
				strArrayIndex++;
				if( strArrayIndex >= strArray.Length )
					line = null;
				else
					line = strArray[ strArrayIndex ];
			}
			else
				line = reader.ReadLine();

			if( line == null )
				return null;
			return lineParser.SplitCSVLine( line );
		}

		public IEnumerable<string[]> ReadToEnd()
		{
			var lines = new List<string[]>();
			string[] line;
			while( ( line = Read() ) != null )
				lines.Add( line );
			return lines;
		}

		protected void Dispose( bool disposing )
		{
			if (disposed)
				return;

			if (disposing)
			{
				// Array mode and unowned streams release nothing here.
				if( mode == CSVReaderMode.Stream && stream != null )
				{
					reader.Dispose();
					stream.Dispose();
				}
			}
		}

		public void Dispose()
		{
			GC.SuppressFinalize( this );
			this.Dispose( true );
		}
	}
}
