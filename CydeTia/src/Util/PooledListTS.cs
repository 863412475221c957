namespace CydeTia.Util
{
    using CydeTia.Gameplay;
    using CydeTia.Util.DataStructures;
    using System.Collections.Generic;

    /// <summary>
    /// A list subclass that includes pooling of provided objects.
    /// As well as thread safety for non-active pend to active list.
    /// </summary>
    /// <typeparam name="T">The type of object that this list will hold.</typeparam>
    public class PooledListTS<T>
    {
        /// <summary>
        /// Stores the active objects.
        /// </summary>
        private List<T> _Active;

        /// <summary>
        /// Stores the pending objects.
        /// </summary>
        private List<T> _PendingActive;

        /// <summary>
        /// Holds the pool of objects that have been preconfigured for later use.
        /// </summary>
        protected Queue<T> _Pool;

        /// <summary>
        /// Used to construct new objects of type T.
        /// </summary>
        protected Construct<T> Constructor;

        /// <summary>
        /// Used to clean up objects as they are no longer needed.
        /// </summary>
        protected InstanceMethod<T> Cleaner;

        /// <summary>
        /// Used to check the validity of the object before making it active.
        /// </summary>
        protected InstanceBool<T> ValidityCheck;

        /// <summary>
        /// Called whenever an instance becomes an active instance.
        /// </summary>
        protected InstanceMethod<T> OnValid;

        /// <summary>
        /// Controls how an item is initialized when unpooled prior to use.
        /// </summary>
        protected InstanceMethod<T> Initialize;

        /// <summary>
        /// Determines whether the list expands to provide more items if nessasary.
        /// </summary>
        protected bool ExpandPool;

        /// <summary>
        /// Initializes a new instance of the PooledList class.
        /// </summary>
        /// <param name="poolSize">The initial size of the pool.</param>
        /// <param name="constructor">The way to construct a new instance of type T.</param>
        /// <param name="expandPool">Tells the list whether or not to expand the pool on unpool.</param>
        /// <param name="initialize">How to initialize unpooled items.</param>
        /// <param name="validityCheck">How to check a pending item's validity before it goes active.</param>
        /// <param name="onValid">What operation to perform once a pending item has become a part of the active list.</param>
        /// <param name="instanceClean">Cleanup method for a repooled object.</param>
        public PooledListTS(
            int poolSize,
            Construct<T> constructor,
            bool expandPool = true,
            InstanceMethod<T> initialize = null,
            InstanceBool<T> validityCheck = null,
            InstanceMethod<T> onValid = null,
            InstanceMethod<T> instanceClean = null)
        {
            // Assign base values.
            this.ExpandPool = expandPool;
            // Every collection is presized to the pool size, so filling up to that count does not
            // reallocate.
            this._Active = new List<T>(poolSize);
            this._PendingActive = new List<T>(poolSize);
            this._Pool = new Queue<T>(poolSize);
            this.Constructor = constructor;
            this.Cleaner = instanceClean;
            this.ValidityCheck = validityCheck;
            this.OnValid = onValid;
            this.Initialize = initialize;

            // Fill the pool.
            for (int i = 0; i < poolSize; i++)
            {
                // The pool is filled eagerly here, so poolSize constructor calls run before the
                // list can be used.
                this._Pool.Enqueue(constructor());
            }
        }

        /// <summary>
        /// Gets an element of type T at a given index.
        /// </summary>
        /// <param name="index">The index to grab at.</param>
        /// <returns>An element of type T.</returns>
        public T this[int index]
        {
            get { return this._Active[index]; }
        }

        /// <summary>
        /// Removes and returns an object from the pool.
        /// </summary>
        public T Unpool()
        {
            T unpooledThing;
            // The pool lock only guards dequeue and initialization; the pending list is taken
            // under its own lock afterwards.
            lock (this._Pool)
            {
                // If the pool is empty add a new element
                if (this._Pool.Count == 0)
                {
                    // When expansion is on, exactly one new instance is built, only when the pool
                    // is empty, so the pool grows by one at a time.
                    if (this.ExpandPool)
                    {
                        this._Pool.Enqueue(this.Constructor());
                    }
                    // If not expanding the pool, return null.
                    else
                    {
                        // For reference types this returns null and nothing is added to the
                        // pending list, so callers must check the result.
                        return default(T);
                    }
                }

                unpooledThing = this._Pool.Dequeue();
                if (Initialize != null)
                {
                    Initialize(unpooledThing);
                }
            }

            // Unpooled items are not active yet; they become visible to the indexer and Count only
            // after DoPendingActiveLogic runs.
            lock (this._PendingActive)
            {
                this._PendingActive.Add(unpooledThing);
            }

            return unpooledThing;
        }

        /// <summary>
        /// Takes an item from the active items list and places it back into the pool of available items.
        /// Also notifies the thrown object that it is no longer needed, so that its resources may be released as required.
        /// </summary>
        /// <param name="item">Specific instance of the item to repool.</param>
        public void Repool(T item)
        {
            lock (this._Pool)
            {
                // The item is enqueued before it is cleaned, but both happen under the pool lock,
                // so no other Unpool can take it mid-clean.
                this._Pool.Enqueue(item);
                if (this.Cleaner != null)
                {
                    this.Cleaner.Invoke(item);
                }
            }
        }

        /// <summary>
        /// Removes the item at the given index from the active items list and repools it.
        /// </summary>
        public void RemoveAt(int index)
        {
            // Return the item at the given index to the pool.
            this.Repool(this._Active[index]);

            // Remove the item at the given index.
            this._Active.RemoveAt(index);
        }

        /// <summary>
        /// Removes a specific item from the active items list.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        public void Remove(T item)
        {
            // The item is repooled even if it is not in the active list; Remove on the list
            // returning false does not undo that.
            this.Repool(item);
            this._Active.Remove(item);
        }

        /// <summary>
        /// This is necessary to do to ensure that any active particles have a stable state when drawing.
        /// Also performs validity checks on the pending particles.
        /// </summary>
        public void DoPendingActiveLogic()
        {
            // Items appended past oldCount are the ones newly promoted in this call, and OnValid
            // below relies on that boundary.
            int oldCount = this._Active.Count;
            // The pending count is read once under the lock, so items added by other threads
            // during this pass wait for the next call.
            int pendingCount = 0;
            lock (this._PendingActive)
            {
                // Figure out how many particles need to be updated.
                pendingCount = this._PendingActive.Count;
            }

            // Default to true.
            bool valid = true;
            // The loop walks backwards so RemoveAt(i) does not shift the indices still to be
            // visited; new Unpool calls only append past pendingCount.
            for (int i = pendingCount - 1; i >= 0; i--)
            {
                // With no validity check, valid stays true and every pending item is promoted.
                if (this.ValidityCheck != null)
                {
                    valid = this.ValidityCheck(this._PendingActive[i]);
                }

                // If valid add to the active list.
                if (valid)
                {
                    this._Active.Add(this._PendingActive[i]);
                }
                // Otherwise repool it.
                else
                {
                    this.Repool(this._PendingActive[i]);
                }

                // Remove the pending particle, it's in a list forever now, either active or pooled.
                lock (this._PendingActive)
                {
                    this._PendingActive.RemoveAt(i);
                }
            }

            // Since the last updated count of items are the !new! ones, tell them they are officially valid now.
            if (this.OnValid != null)
            {
                // For example, with 5 active items and 3 promoted, OnValid runs for indices 5 to 7
                // only.
                for (int i = oldCount; i < this._Active.Count; i++)
                {
                    this.OnValid.Invoke(this._Active[i]);
                }
            }
        }

        /// <summary>
        /// Clears all active and pending items, returning them to the pool.
        /// This is a fast alternative to allocating a new pooled list when the lifetime is unknown.
        /// Usefull in cases such as stopping a recording during playback and then beginning playback without finishing the recording.
        /// </summary>
        public void Clear()
        {
            // First clear the active list.
            for (int i = this._Active.Count - 1; i >= 0; i--)
            {
                // RemoveAt repools through Repool, so the cleaner runs on each active item.
                this.RemoveAt(i);
            }

            // Next clear the pending list.
            lock (this._PendingActive)
            {
                for (int i = this._PendingActive.Count - 1; i >= 0; i--)
                {
                    // Pending items go straight back to the queue without the cleaner, under the
                    // pending and pool locks.
                    lock (this._Pool)
                    {
                        this._Pool.Enqueue(this._PendingActive[i]);
                    }

                    this._PendingActive.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Gets the active item count.
        /// </summary>
        public int Count
        {
            get { return this._Active.Count; }
        }
    }
}
