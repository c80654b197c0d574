/*
 * Severity of a log entry, ordered from Info (0) to Error (2).
 */
namespace MELMEVEX_Logger.Enums
{
	public enum LogLevel
	{
		Info = 0,
		Warning = 1,
		Error = 2
	}
}
