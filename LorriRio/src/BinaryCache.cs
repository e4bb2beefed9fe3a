/*
 * Wraps another BinaryConnection so several callers can share it. Answers from get1 and get1v are
 * kept per key for cacheTime milliseconds. Vector, array and multi-register reads always go to the
 * inner connection. Every inner call runs under one ReaderWriterLockSlim: reads take the read lock
 * when canReadMultiple is set and the write lock otherwise, and writes always take the write lock.
 * After each write, forget drops every kept value for that register, so the next read fetches it
 * again. Once handleShutdown has run, every register call throws DataError(3).
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace LorriRio
{
	/// <summary>
	/// A connection shared by several users: scalar reads are kept for cacheTime ms, writes go
	/// through and update the kept value. Reads may run side by side when canReadMultiple is set,
	/// a write always runs alone.
	/// </summary>
	public class BinaryCache : BinaryConnection
	{
		/// <summary>
		/// Age limit in milliseconds for a kept value. With 0 or less, nothing is ever served from
		/// the cache, because the elapsed time is never below it.
		/// </summary>
		public int cacheTime = 100;

		private BinaryConnection inner;
		private bool canReadMultiple;
		/// <summary>
		/// Recursion is allowed, so a thread that already holds the lock can enter it again.
		/// </summary>
		private ReaderWriterLockSlim rw = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		/// <summary>
		/// Maps a key (the register number, a comma, then a tail) to the time the value was read
		/// and the value itself.
		/// </summary>
		private Dictionary<string, KeyValuePair<DateTime, object>> cache = new Dictionary<string, KeyValuePair<DateTime, object>>();

		public BinaryCache(BinaryConnection inner, bool canReadMultiple)
		{
			this.inner = inner;
			this.canReadMultiple = canReadMultiple;
		}

		private BinaryConnection Inner
		{
			get
			{
				BinaryConnection c = inner;
				// Reached once handleShutdown has cleared inner.
				if (c == null) throw new DataError(3);
				return c;
			}
		}

		private T read<T>(Func<T> f)
		{
			// Without canReadMultiple, reads run one at a time, both with each other and with
			// writes.
			if (!canReadMultiple) return write(f);
			rw.EnterReadLock();
			try { return f(); }
			finally { rw.ExitReadLock(); }
		}

		private T write<T>(Func<T> f)
		{
			rw.EnterWriteLock();
			try { return f(); }
			finally { rw.ExitWriteLock(); }
		}

		private object cached(string key, Func<object> f)
		{
			lock (cache)
			{
				KeyValuePair<DateTime, object> kept;
				// Example: with cacheTime 100, a value read at time t is returned for calls up to
				// t+99 ms, and a call at t+100 reads again.
				if (cache.TryGetValue(key, out kept) && (DateTime.Now - kept.Key).TotalMilliseconds < cacheTime) return kept.Value;
			}
			// The inner read runs outside the cache lock, so other keys can still be looked up
			// while it waits on the connection.
			object v = read(f);
			lock (cache)
			{
				cache[key] = new KeyValuePair<DateTime, object>(DateTime.Now, v);
			}
			return v;
		}

		private void forget(int reg)
		{
			lock (cache)
			{
				// The keys are copied first so that entries can be removed without changing the
				// dictionary while it is being enumerated.
				foreach (string key in new List<string>(cache.Keys))
					if (key.StartsWith(reg + ",")) cache.Remove(key);
			}
		}

		public override object get1(object reg)
		{
			ushort r = _ConvertToRegisterNumber(reg);
			// The ",r" tail keeps get1 keys apart from get1v keys, which carry four numbers. Both
			// kinds start with the register number, so one forget clears both.
			return cached(r + ",r", () => Inner.get1(r));
		}

		public override object[] getN(object[] reg)
		{
			return read(() => Inner.getN(reg));
		}

		public override void put1(object reg, object val)
		{
			ushort r = _ConvertToRegisterNumber(reg);
			write(() => { Inner.put1(r, val); return 0; });
			// The kept values are dropped only after the inner write returns. If the write throws,
			// the old values stay.
			forget(r);
		}

		public override object get1v(int reg, int type, int x, int y)
		{
			return cached(reg + "," + type + "," + x + "," + y, () => Inner.get1v(reg, type, x, y));
		}

		public override void put1v(int reg, int type, int x, int y, object val)
		{
			write(() => { Inner.put1v(reg, type, x, y, val); return 0; });
			forget(reg);
		}

		public override void getvprops(int reg, out int xdim, out int ydim)
		{
			// A lambda cannot capture out parameters, so the two dimensions come back in an array.
			int[] dims = read(() => { int a, b; Inner.getvprops(reg, out a, out b); return new int[] { a, b }; });
			xdim = dims[0];
			ydim = dims[1];
		}

		public override object[,] getvarray(int reg, int type)
		{
			return read(() => Inner.getvarray(reg, type));
		}

		public override object[,] getvarray(int reg, int type, ProgressBar pbar)
		{
			return read(() => Inner.getvarray(reg, type, pbar));
		}

		public override object[] getvector(int reg, int type, int x, int y, int xinc, int yinc, int n)
		{
			return read(() => Inner.getvector(reg, type, x, y, xinc, yinc, n));
		}

		public override void putvector(int reg, int type, int x, int y, object[] data)
		{
			write(() => { Inner.putvector(reg, type, x, y, data); return 0; });
			forget(reg);
		}

		public override string ConnectionType
		{
			get { return "BinaryCache (" + (inner == null ? "closed" : inner.ConnectionType) + ")"; }
		}

		public override void handleShutdown()
		{
			BinaryConnection c = inner;
			// inner is cleared before the inner connection shuts down, so calls made during and
			// after the shutdown throw DataError(3).
			inner = null;
			if (c != null) c.handleShutdown();
		}
	}
}
