/*
 * Runs code on the AutoCAD application's Idle event. Each instance subscribes itself when it is
 * constructed. Its handler either runs a one-shot action and then unsubscribes, or repeats a
 * predicate until the predicate returns true. A static marker records the instance whose action is
 * running, so Invoke calls made from inside that action run at once unless deferred. Distinct
 * queues an action at most once until it has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Extensions;

namespace Autodesk.AutoCAD.Runtime.Extensions
{
	public class Idle
	{
		static Idle current = null;
		static object currentLock = new object();

		Action action = null;
		Func<bool> func = null;

		Idle(Action action)
		{
			Assert.IsNotNull(action, nameof(action));

			this.action = action;
			Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += idle;
		}

		Idle(Func<bool> func)
		{
			Assert.IsNotNull(func, nameof(func));

			this.func = func;
			Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += idle;
		}

		public static void Invoke(Action action, bool deferred = false)
		{
			Assert.IsNotNull(action, nameof(action));

			lock (currentLock)
			{
				// Inside a running idle action the call runs synchronously; otherwise it waits for
				// the next Idle event.
				if (current != null && !deferred)
				{
					action();
				}
				else
				{
					new Idle(action);
				}
			}
		}

		public static void InvokeWhile(Func<bool> func, bool deferred = false)
		{
			Assert.IsNotNull(func, nameof(func));

			new Idle(func);
		}

		void idle(object sender, EventArgs e)
		{
			if (action != null)
			{
				Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= idle;
				var a = action;
				action = null;
				current = this;
				try
				{
					a();
				}
				finally
				{
					current = null;
				}
			}
			else if (func != null)
			{
				// If func throws, remove stays true, so the handler is detached before the
				// exception leaves.
				bool remove = true;

				try
				{
					remove = func();
				}
				finally
				{
					if (remove)
					{
						func = null;
						Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= idle;
					}
				}
			}
		}

		public static class Distinct
		{
			static HashSet<Action> actions = new HashSet<Action>();

			public static bool Invoke(Action action)
			{
				Assert.IsNotNull(action, nameof(action));

				// HashSet.Add returns false when an equal delegate is already queued, so that
				// delegate is not scheduled again.
				var b = actions.Add(action);
				if (b)
					Idle.Invoke(() => Remove(action));

				return b;
			}

			static void Remove(Action action)
			{
				actions.Remove(action);
				action();
			}
		}
	}
}
