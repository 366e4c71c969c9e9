/*
 * Holds the shared static logger, writing to Trace until reassigned.
 */
namespace LANVERIX
{
	public static class LoggingContext
	{
		public static ILogging Current { get; set; } = new TraceLogging();
	}
}
