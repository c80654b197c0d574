/*
 * Immutable log entry that stamps local time at construction and lets the compiler fill in the
 * calling member, file and line.
 */
using MELMEVEX_Logger.Enums;
using LorroRen.Interfaces;
using System;
using System.Runtime.CompilerServices;

namespace MELMEVEX_Logger
{
	public class LogData : ILogData
	{
		private readonly DateTime _dateTime;
		private readonly string _contents;
		private readonly string _callerMemberName;
		private readonly string _callerFilePath;
		private readonly int _callerLineNumber;
		private readonly LogLevel _logLevel;

		public DateTime DateTime => _dateTime;
		public string Contents => _contents;
		public LogLevel LogLevel => _logLevel;
		public string CallerMemberName => _callerMemberName;
		public string CallerFilePath => _callerFilePath;
		public int CallerLineNumber => _callerLineNumber;

		/// <summary>
		/// With no level given, the entry is Info; the caller attributes fill their parameters only
		/// when the caller omits them, so passing them explicitly overrides the recorded origin.
		/// </summary>
		public LogData(string contents, [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = 0)
		{
			// DateTime.Now is local time, so entries made across a time-zone or daylight-saving
			// change may not sort by this value.
			_dateTime = DateTime.Now;
			_contents = contents;
			_logLevel = LogLevel.Info;
			_callerMemberName = callerMemberName;
			_callerFilePath = callerFilePath;
			_callerLineNumber = callerLineNumber;
		}
		public LogData(string contents, LogLevel level, [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = 0)
		{
			_dateTime = DateTime.Now;
			_contents = contents;
			_logLevel = level;
			_callerMemberName = callerMemberName;
			_callerFilePath = callerFilePath;
			_callerLineNumber = callerLineNumber;
		}
	}
}
