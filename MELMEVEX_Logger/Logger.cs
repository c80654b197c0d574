/*
 * Keeps a list of logs plus a current one; CreateLog appends and selects the new log, and Current
 * creates one when none is set.
 */
using LorroRen.Interfaces;
using System;
using System.Collections.Generic;

namespace MELMEVEX_Logger
{
	public class Logger : ILogger
	{
		private readonly List<ILog> _logs = new List<ILog>();
		private ILog _currentLog;
		public List<ILog> Logs => _logs;

		public ILog CreateLog()
		{
			ILog log = new Log();
			_logs.Add(log);
			_currentLog = log;
			return log;
		}
		public ILog Current
		{
			get
			{
				if(_currentLog == null)
					CreateLog();

				return _currentLog;
			}
			set
			{
				_currentLog = value;
			}
		}
		public void DeleteLog(ILog log)
		{
			// Clearing current first makes the next Current read create a new log instead of
			// returning the deleted one.
			if(_currentLog == log)
				_currentLog = null;

			_logs.Remove(log);
		}
		public void DeleteLog(int index)
		{
			if (_currentLog == _logs[index])
				_currentLog = null;

			_logs.RemoveAt(index);
		}

		public void DeleteLog(Guid logId)
		{
			if (_currentLog != null && _currentLog.ID == logId)
				_currentLog = null;

			_logs.RemoveAll(log => log.ID == logId);
		}
	}
}
