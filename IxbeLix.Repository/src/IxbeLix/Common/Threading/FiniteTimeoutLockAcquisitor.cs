using System;
using System.Threading;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Common.Threading
{
	/// <summary>
	/// A named lock that is taken with a time limit instead of waiting for ever. The same thread
	/// may take it again while holding it; each Acquire is released by disposing its result.
	/// </summary>
	public class FiniteTimeoutLockAcquisitor
	{
		private readonly object _lock = new object();
		private readonly string _name;

		public FiniteTimeoutLockAcquisitor(string name)
		{
			_name = name;
		}

		/// <summary>
		/// The name the lock was created with, used in the timeout message.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Takes the lock for the named operation, waiting at most the timeout. Throws a
		/// RuleException naming the lock, the operation and the session when the time runs out.
		/// </summary>
		public IDisposable Acquire(string operationName, TimeSpan timeout, Guid sessionId)
		{
			if (!Monitor.TryEnter(_lock, timeout))
			{
				throw new RuleException(string.Format(
					"Timed out after {0} waiting for lock '{1}' during operation '{2}' (session {3}).",
					timeout, _name, operationName, sessionId));
			}
			return new Releaser(_lock);
		}

		private sealed class Releaser : IDisposable
		{
			private object _heldLock;

			public Releaser(object heldLock)
			{
				_heldLock = heldLock;
			}

			public void Dispose()
			{
				object heldLock = Interlocked.Exchange(ref _heldLock, null);
				if (heldLock != null)
					Monitor.Exit(heldLock);
			}
		}
	}
}
