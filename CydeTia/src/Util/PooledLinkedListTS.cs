using System.Collections.Generic;
using System.CodeDom;
using CydeTia.Util.DataStructures;

namespace CydeTia.Util
{
    /// <summary>
    /// A thread-safe linkedlist that contains a pool of pre-allocated link nodes of type T.
    /// This class is most useful when a linked list is needed to store reference types that 
    /// are added and removed frequently, to minimize the chance of memory leaks.
    /// </summary>
    public class PooledLinkedListTS<T>
    {
        #region Fields

        // Containers

        private LinkedList<T> _LinkedList;
        private List<LinkedListNode<T>> _PendingList;
        protected Queue<LinkedListNode<T>> _Pool;

        // Instance methods

        protected Construct<T> Constructor;
        protected InstanceMethod<T> Initialize;
        protected InstanceMethod<T> Cleaner;
        protected InstanceBool<T> ValidityCheck;
        protected InstanceMethod<T> OnValid;
        protected bool ExpandPool;

        #endregion

        #region Properties

        public LinkedList<T> LinkedList { get { return _LinkedList; } }

        #endregion

        /// <summary>
        /// Every pooled node is built up front by calling the constructor poolSize times, so
        /// poolSize zero leaves an empty pool that grows only when expandPool is true.
        /// </summary>
        public PooledLinkedListTS(int poolSize, Construct<T> constructor, bool expandPool = true, InstanceMethod<T> initialize = null, InstanceBool<T> validityCheck = null, InstanceMethod<T> onValid = null, InstanceMethod<T> instanceClean = null)
        {
            ExpandPool = expandPool;
            _LinkedList = new LinkedList<T>();
            _PendingList = new List<LinkedListNode<T>>(poolSize);
            _Pool = new Queue<LinkedListNode<T>>(poolSize);

            Constructor = constructor;
            Initialize = initialize;
            Cleaner = instanceClean;
            ValidityCheck = validityCheck;
            OnValid = onValid;

            for (int a = 0; a < poolSize; a++)
                _Pool.Enqueue(new LinkedListNode<T>(constructor()));
        }

        #region Pooling Logic

        /// <summary>
        /// Hands out a pooled node and puts it on the pending list, not the live list; it shows up
        /// in LinkedList only after the next DoPendingActiveLogic. Returns null when the pool is
        /// empty and expansion is off.
        /// </summary>
        public LinkedListNode<T> Unpool()
        {
            LinkedListNode<T> item;
            lock (_Pool)
            {
                if (_Pool.Count == 0)
                {
                    if (ExpandPool)
                        _Pool.Enqueue(new LinkedListNode<T>(Constructor()));
                    else
                        return null;
                }

                item = _Pool.Dequeue();
                // Initialize runs inside the pool lock, so it must not call back into this list's
                // pooling methods from another thread.
                if (Initialize != null)
                    Initialize(item.Value);
            }
            lock (_PendingList)
                _PendingList.Add(item);

            return item;
        }

        /// <summary>
        /// The node must already be detached from any LinkedList, because a node that still belongs
        /// to a list cannot be added to another one later.
        /// </summary>
        public void Repool(LinkedListNode<T> item)
        {
            lock (_Pool)
            {
                _Pool.Enqueue(item);
                if (Cleaner != null)
                    Cleaner(item.Value);
            }
        }

        /// <summary>
        /// Removes node from its containing list.
        /// (Note: you must know which list the item originated from before calling.
        /// This can be checked with LinkedListNode{T}.List)
        /// </summary>
        public void Remove(LinkedListNode<T> node)
        {
            // Detaching before repooling matters: AddLast throws on a node that still belongs to a
            // list.
            node.List.Remove(node);
            Repool(node);
        }

        /// <summary>
        /// Adds any pending elements to _LinkedList, removes any invalid items
        /// </summary>
        public void DoPendingActiveLogic()
        {
            // The count is taken once, so items unpooled on other threads during this pass wait
            // for the next pass.
            int pendingCount;
            lock (_PendingList)
                pendingCount = _PendingList.Count;

            T val = default(T);
            bool valid = true;

            // Walking backwards keeps indexes below a valid after each RemoveAt. New items are
            // only appended past the captured count, so they never shift these indexes.
            for (int a = pendingCount - 1; a >= 0; a--)
            {
                // Should this item stay in the list
                val = _PendingList[a].Value;
                if (ValidityCheck != null)
                {
                    valid = ValidityCheck(val);
                }

                if (valid)
                {
                    // Add the item to the list, so it can be updated
                    _LinkedList.AddLast(_PendingList[a]);
                    if (OnValid != null)
                        OnValid(val);
                }
                // Remove the item from the pool
                else
                    Repool(_PendingList[a]);

                // The pending list is read above without the lock and only locked here for
                // removal, so other threads may only append to it.
                lock (_PendingList)
                    _PendingList.RemoveAt(a);
            }
        }

        public void Clear()
        {
            // Next is captured before Remove, which detaches the node and clears its links.
            for (var node = _LinkedList.First; node != null; )
            {
                var next = node.Next;
                Remove(node);
                node = next;
            }
            // Pending nodes go back through Repool while the pending list is locked.
            lock (_PendingList)
            {
                for (int a = _PendingList.Count - 1; a >= 0; a--)
                {
                    Repool(_PendingList[a]);
                    _PendingList.RemoveAt(a);
                }
            }
        }

        #endregion
    }
}
