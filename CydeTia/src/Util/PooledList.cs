namespace CydeTia.Util
{
    using CydeTia.Util.DataStructures;
    using System.Collections.Generic;

    /// <summary>
    /// A list that includes pooling of provided objects. Unlike PooledListTS, an unpooled item is
    /// active at once, and nothing is locked: use it from one thread.
    /// </summary>
    /// <typeparam name="T">The type of object that this list will hold.</typeparam>
    public class PooledList<T>
    {
        /// <summary>
        /// Stores the active objects.
        /// </summary>
        private List<T> _Active;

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
        /// Used to check the validity of an unpooled object before making it active.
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
        /// <param name="validityCheck">How to check an unpooled item's validity before it goes active.</param>
        /// <param name="onValid">What operation to perform once an unpooled item has become a part of the active list.</param>
        /// <param name="instanceClean">Cleanup method for a repooled object.</param>
        public PooledList(
            int poolSize,
            Construct<T> constructor,
            bool expandPool = true,
            InstanceMethod<T> initialize = null,
            InstanceBool<T> validityCheck = null,
            InstanceMethod<T> onValid = null,
            InstanceMethod<T> instanceClean = null)
        {
            this.ExpandPool = expandPool;
            this._Active = new List<T>(poolSize);
            this._Pool = new Queue<T>(poolSize);
            this.Constructor = constructor;
            this.Cleaner = instanceClean;
            this.ValidityCheck = validityCheck;
            this.OnValid = onValid;
            this.Initialize = initialize;

            for (int i = 0; i < poolSize; i++)
            {
                this._Pool.Enqueue(constructor());
            }
        }

        /// <summary>
        /// Gets an active element of type T at a given index.
        /// </summary>
        public T this[int index]
        {
            get { return this._Active[index]; }
        }

        /// <summary>
        /// Removes an object from the pool, initializes it and appends it to the active list.
        /// Returns default(T) when the pool is empty and may not expand, or when the item fails
        /// the validity check (it is then repooled).
        /// </summary>
        public T Unpool()
        {
            if (this._Pool.Count == 0)
            {
                if (!this.ExpandPool)
                {
                    return default(T);
                }
                this._Pool.Enqueue(this.Constructor());
            }

            T unpooledThing = this._Pool.Dequeue();
            if (this.Initialize != null)
            {
                this.Initialize(unpooledThing);
            }

            if (this.ValidityCheck != null && !this.ValidityCheck(unpooledThing))
            {
                this.Repool(unpooledThing);
                return default(T);
            }

            this._Active.Add(unpooledThing);
            if (this.OnValid != null)
            {
                this.OnValid(unpooledThing);
            }
            return unpooledThing;
        }

        /// <summary>
        /// Places an item back into the pool of available items and cleans it. It does not take
        /// the item out of the active list.
        /// </summary>
        public void Repool(T item)
        {
            this._Pool.Enqueue(item);
            if (this.Cleaner != null)
            {
                this.Cleaner(item);
            }
        }

        /// <summary>
        /// Repools the active item at the given index and removes it; the items after it move
        /// down one place and keep their order.
        /// </summary>
        public void RemoveAt(int index)
        {
            this.Repool(this._Active[index]);
            this._Active.RemoveAt(index);
        }

        /// <summary>
        /// Returns every active item to the pool.
        /// </summary>
        public void Clear()
        {
            for (int i = this._Active.Count - 1; i >= 0; i--)
            {
                this.RemoveAt(i);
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
