// Stand-in for the maker's CTCThreadLib.Threading (also named TELBEZOThreadLib.Threading): a queue of
// work items run one at a time, in order, on a background thread.
using System;
using System.Collections.Generic;
using System.Threading;

namespace CTCThreadLib.Threading
{
	public abstract class WorkItem
	{
		public abstract void Perform();
	}

	/// <summary>
	/// Runs its items first in, first out on one background thread, which ends when the queue is
	/// empty and starts again with the next Add.
	/// </summary>
	public class WorkQueue
	{
		private readonly Queue<WorkItem> items = new Queue<WorkItem>();
		private bool running;

		/// <summary>
		/// The items waiting plus the one running.
		/// </summary>
		public int Count
		{
			get
			{
				lock (items)
				{
					return items.Count + (running ? 1 : 0);
				}
			}
		}

		public void Add(WorkItem item)
		{
			lock (items)
			{
				items.Enqueue(item);
				if (!running)
				{
					running = true;
					Thread t = new Thread(Run);
					t.IsBackground = true;
					t.Start();
				}
			}
		}

		/// <summary>
		/// Drops the items that have not started; the running one goes on.
		/// </summary>
		public void Clear()
		{
			lock (items)
			{
				items.Clear();
			}
		}

		/// <summary>
		/// Blocks until the queue is empty and no item runs.
		/// </summary>
		public void WaitAll()
		{
			lock (items)
			{
				while (running)
				{
					Monitor.Wait(items);
				}
			}
		}

		private void Run()
		{
			while (true)
			{
				WorkItem item;
				lock (items)
				{
					if (items.Count == 0)
					{
						running = false;
						Monitor.PulseAll(items);
						return;
					}
					item = items.Dequeue();
				}
				try
				{
					item.Perform();
				}
				catch (Exception)
				{
					// a failed item is dropped; the next one still runs
				}
			}
		}
	}
}
