using System;
using System.Collections.Generic;
using System.Threading;

namespace IxbeLix.Runtime.Engine.Data.Caching
{
    /// <summary>
    /// Hands out one monitor per name. Each entry is removed from the table when its lock is
    /// released and no other thread holds or waits on it.
    /// </summary>
    internal sealed class NamedLockManager
    {
        private readonly Dictionary<string, NamedLock> _namedLocks;
        private readonly object _managerLock;

        public NamedLockManager()
        {
            _namedLocks = new Dictionary<string, NamedLock>();
            _managerLock = new object();
        }

        public IDisposable Acquire(string name)
        {
            NamedLock namedLock;

            lock (_managerLock)
            {
                if (_namedLocks.TryGetValue(name, out namedLock) == false)
                {
                    namedLock = new NamedLock(name, this);
                    _namedLocks[name] = namedLock;
                }
                namedLock.RefCount++;
            }

            // The monitor is entered outside the manager lock, so waiting on one name does not
            // block other names.
            Monitor.Enter(namedLock);
            return namedLock;
        }

        private void AcquireManagerLockAndRemoveNamedLock(string name)
        {
            Monitor.Enter(_managerLock);
            if (--_namedLocks[name].RefCount == 0)
                _namedLocks.Remove(name);
        }

        private void ReleaseManagerLock()
        {
            Monitor.Exit(_managerLock);
        }

        private sealed class NamedLock : IDisposable
        {
            private readonly string _name;
            private readonly NamedLockManager _manager;
            internal int RefCount;

            public NamedLock(string name, NamedLockManager manager)
            {
                _name = name;
                _manager = manager;
            }

            //Per MSDN, locked code SHOULD use try-finally
            public void Dispose()
            {
                var releaseManagerLock = false;

                try
                {
                    // The entry is removed while its monitor is still held, once no other thread
                    // waits on it. A thread arriving after this gets a new lock object for the same name.
                    _manager.AcquireManagerLockAndRemoveNamedLock(_name);
                    releaseManagerLock = true;

                    Monitor.Exit(this);
                }
                finally
                {
                    if (releaseManagerLock)
                        _manager.ReleaseManagerLock();
                }
            }
        }
    }
}
