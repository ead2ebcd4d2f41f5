using System;
using System.Threading;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// A reader/writer lock entered through IDisposable scopes for using blocks. A thread that
    /// holds it may enter it again (write inside write, read inside write or read), and locks of
    /// any levels may be nested: the level only names the lock in a timeout message.
    /// </summary>
    public class LevelledReaderWriterLockSlim
    {
        private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly double m_dLevel;
        private readonly string m_sName;

        /// <summary>
        /// Creates the lock with its level and a name for messages.
        /// </summary>
        public LevelledReaderWriterLockSlim(double dLevel, string sName)
        {
            m_dLevel = dLevel;
            m_sName = sName;
        }

        /// <summary>
        /// Waits for shared access; disposing the result releases it.
        /// </summary>
        public IDisposable EnterRead()
        {
            m_Lock.EnterReadLock();
            return new Scope(m_Lock.ExitReadLock);
        }

        /// <summary>
        /// Waits without limit for exclusive access; disposing the result releases it.
        /// </summary>
        public IDisposable EnterWrite()
        {
            return EnterWrite(Timeout.Infinite);
        }

        /// <summary>
        /// Waits up to nTimeoutMs for exclusive access and throws TimeoutException when it is not
        /// granted; disposing the result releases it.
        /// </summary>
        public IDisposable EnterWrite(int nTimeoutMs)
        {
            if (!m_Lock.TryEnterWriteLock(nTimeoutMs))
            {
                throw new TimeoutException("Lock " + m_sName + " (level " + m_dLevel + ") not granted within " + nTimeoutMs + " ms");
            }
            return new Scope(m_Lock.ExitWriteLock);
        }

        /// <summary>
        /// Runs its exit action once, on the first Dispose.
        /// </summary>
        private class Scope : IDisposable
        {
            private Action m_Exit;

            public Scope(Action exit)
            {
                m_Exit = exit;
            }

            public void Dispose()
            {
                Action exit = m_Exit;
                m_Exit = null;
                if (exit != null)
                {
                    exit();
                }
            }
        }
    }
}
