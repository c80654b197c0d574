/*
 * Contract for holding several logs, creating and deleting them, and choosing a current one.
 */
using System;
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
	public interface ILogger
	{
		List<ILog> Logs { get; }
		ILog CreateLog();
		void DeleteLog(ILog log);
		void DeleteLog(int index);
		void DeleteLog(Guid logId);
		ILog Current { get; set; }
	}
}
