/*
 * Contract for a log with an ID and an editable, ordered list of entries.
 */
using System;
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
	public interface ILog
	{
		Guid ID { get; }
		List<ILogData> LogData { get; }
		void Add(ILogData data);
		void Remove(ILogData data);
		ILogData First { get; }
		ILogData Last { get; }
		void Clear();
	}
}
