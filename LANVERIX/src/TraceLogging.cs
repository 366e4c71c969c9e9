/*
 * Formats each entry as local time, level and message separated by tabs and writes it to Trace;
 * subclasses override WriteToLog and CleanUp to add outputs.
 */
using System;
using System.Diagnostics;

namespace LANVERIX
{
	public class TraceLogging : ILogging
	{
		public void Dispose()
		{
			CleanUp();
		}

		public void Error(string msg)
		{
			Write("error", msg);
		}

		public void Info(string msg)
		{
			Write("info", msg);
		}

		void Write(string type, string msg)
		{
			string formatted = string.Format("{0}\t{1}\t{2}", DateTime.Now.ToString(), type, msg);
			WriteToLog(formatted);
		}

		protected virtual void WriteToLog(string value)
		{
			Trace.WriteLine(value);
		}

		protected virtual void CleanUp()
		{
		}
	}
}
