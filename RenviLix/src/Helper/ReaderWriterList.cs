using System;
using System.Collections.Generic;
using System.Threading;

namespace RenviLix.Helper.ReaderWriterList
{
    /// <summary>
    /// A list shared by the game loop's pool threads and the UI thread, guarded by a
    /// reader/writer lock. Readers never get the inner list.
    /// </summary>
    public class ReaderWriterList<T>
    {
        private readonly List<T> list = new List<T>();
        /// <summary>
        /// The lock does not allow recursion. A Sort comparison or FindAll predicate that calls
        /// back into this list throws LockRecursionException.
        /// </summary>
        private readonly ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim();

        private void Write(Action action)
        {
            rwLock.EnterWriteLock();
            try { action(); }
            finally { rwLock.ExitWriteLock(); }
        }

        private R Read<R>(Func<R> func)
        {
            rwLock.EnterReadLock();
            try { return func(); }
            finally { rwLock.ExitReadLock(); }
        }

        public void Add(T item) => Write(() => list.Add(item));

        public bool Remove(T item)
        {
            bool removed = false;
            // Write takes an Action, so the result is carried out through a captured local.
            Write(() => removed = list.Remove(item));
            return removed;
        }

        /// <summary>
        /// An out-of-range index throws, but the finally block still releases the lock.
        /// </summary>
        public void RemoveAt(int index) => Write(() => list.RemoveAt(index));

        public void Clear() => Write(() => list.Clear());

        public void Sort(Comparison<T> comparison) => Write(() => list.Sort(comparison));

        public int Count() => Read(() => list.Count);

        /// <summary>
        /// This returns a snapshot copy. Later changes to the list do not show in it.
        /// </summary>
        public T[] ToArray() => Read(() => list.ToArray());

        public List<T> FindAll(Predicate<T> match) => Read(() => list.FindAll(match));
    }
}
