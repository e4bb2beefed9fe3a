// Stand-in for the maker's CTCThreadLib (also named TELBEZOThreadLib): a background loop that
// calls an Updater's work() until it is stopped.
using System;
using System.Threading;

namespace CTCThreadLib
{
	/// <summary>
	/// Work done over and over on a background thread; work() does its own waiting.
	/// </summary>
	public abstract class Updater
	{
		public abstract void work();
	}

	/// <summary>
	/// Starts calling updater.work() at once, on a background thread, until stop().
	/// </summary>
	public class UpdaterThread
	{
		private volatile bool running = true;

		public UpdaterThread(Updater updater)
		{
			Thread t = new Thread(() =>
			{
				while (running)
				{
					try
					{
						updater.work();
					}
					catch (Exception)
					{
						// a failed pass (its window closing, say) is dropped; stop() ends the loop
					}
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		/// <summary>
		/// Ends the loop after the current work(); does not wait for it, since work() may be
		/// waiting on the caller's thread.
		/// </summary>
		public void stop()
		{
			running = false;
		}
	}
}
