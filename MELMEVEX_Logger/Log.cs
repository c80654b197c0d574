/*
 * Keeps entries in insertion order under a fresh random ID; LogData returns the live list itself,
 * not a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRen.Interfaces;

namespace MELMEVEX_Logger
{
	public class Log : ILog
	{
		private readonly List<ILogData> _data = new List<ILogData>();
		private Guid _id = Guid.NewGuid();
		public Guid ID => _id;
		public List<ILogData> LogData => _data;

		public void Add(ILogData data) 
			=> _data.Add(data);

		public void Clear()
			=> _data.Clear();

		public void Remove(ILogData data) 
			=> _data.Remove(data);

		/// <summary>
		/// Both First and Last throw when the log is empty.
		/// </summary>
		public ILogData First 
			=> _data[0];

		public ILogData Last 
			=> _data.Last();


	}
}
