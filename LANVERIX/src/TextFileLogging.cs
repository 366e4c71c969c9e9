/*
 * Extends Trace logging by also appending each line to a file, flushed after every write. If the
 * file cannot be opened the failure goes to Trace only, and later entries still reach Trace.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace LANVERIX
{
	public class TextFileLogging : TraceLogging
	{
		StreamWriter writer;
		object lockObj = new object();

		public TextFileLogging (string filename) : base()
		{
			try {
				this.writer = new StreamWriter (filename);
				this.Info ("Log file: " + filename);
				this.Info ("Started: " + DateTime.Now.ToString());
			} catch (Exception e) {
				Trace.WriteLine(string.Format("Failed to create log file ({0}): {1}", filename, e.Message));
			}
		}

		protected override void CleanUp ()
		{
			base.CleanUp ();

			if (writer != null) {
				this.writer.Dispose ();
				this.writer = null;
			}
		}

		protected override void WriteToLog (string value)
		{
			base.WriteToLog (value);

			// The lock keeps lines from concurrent callers whole in the file.
			lock (lockObj) {
				if (this.writer != null) {
					writer.WriteLine(value);
					writer.Flush();
				}
			}
		}
	}
}
