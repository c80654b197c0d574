/*
 * Read-only contract for one log entry: time, text, severity, and caller member, file and line.
 */
using MELMEVEX_Logger;
using MELMEVEX_Logger.Enums;
using System;

namespace LorroRen.Interfaces
{
	public interface ILogData
	{
		DateTime DateTime { get; } //automatic
		string Contents { get; } 
		LogLevel LogLevel { get; } 
		string CallerMemberName { get; }
		string CallerFilePath { get; }
		int CallerLineNumber { get; }
	}
}
