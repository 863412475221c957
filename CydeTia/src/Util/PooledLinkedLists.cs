/*
 * Recycles objects of type T inside LinkedListNode wrappers kept in a queue, and hands them out
 * into per-key linked lists whose keys are fixed at construction. Unpool takes a node (growing the
 * pool by one if allowed), runs Initialize, then the validity check. It either appends the node to
 * the partition after OnValid, or repools it and returns null. Remove and Clear detach nodes and
 * repool them through the Cleaner hook. The TS subclass locks the pool and stages unpooled nodes
 * in per-key pending lists, which DoPendingActiveLogic later validates and moves into the active
 * lists.
 */
using System.Collections.Generic;


using CydeTia.Gameplay;
using CydeTia.Gameplay.Entities;
using CydeTia.Gameplay.Entities.Ships;
using CydeTia.Gameplay.Projectiles;

using CydeTia.Util.DataStructures;

namespace CydeTia.Util
{
	public class PooledLinkedLists<K,T>
	{
		#region Members
		/// <summary>
		/// Keys are fixed at construction; indexing with any other key throws from the dictionary
		/// indexer.
		/// </summary>
		protected Dictionary<K, LinkedList<T>> _LinkedLists;
		public Dictionary<K, LinkedList<T>> LinkedLists { get { return _LinkedLists; } }
		protected Queue<LinkedListNode<T>> _Pool;

		protected Construct<T> Constructor;
		protected InstanceMethod<T> Initialize; // called when pulled from pool
		protected InstanceMethod<T> Cleaner; // called when repooled
		protected InstanceBool<T> ValidityCheck;
		protected InstanceMethod<T> OnValid;
		protected bool ExpandPool;
		#endregion
		#region Constructors
		public PooledLinkedLists(int poolSize, IEqualityComparer<K> keyEqualityCompare, Construct<T> constructor, bool expandPool, InstanceMethod<T> initialize, InstanceBool<T> validityCheck, InstanceMethod<T> onValid, InstanceMethod<T> instanceClean, params K[] partitions)
		{
			ExpandPool = expandPool;
			_LinkedLists = new Dictionary<K, LinkedList<T>>(partitions.Length, keyEqualityCompare);
			for (int i = 0; i < partitions.Length; i++)
			{
				_LinkedLists.Add(partitions[i], new LinkedList<T>());
			}

			_Pool = new Queue<LinkedListNode<T>>(poolSize);
			
			Constructor = constructor;
			Initialize = initialize;
			Cleaner = instanceClean;
			ValidityCheck = validityCheck;
			OnValid = onValid;

			// initializing items
			for (int i = 0; i < poolSize; i++)
			{
				// Preallocates poolSize objects up front.
				_Pool.Enqueue(new LinkedListNode<T>(constructor()));
            }
		}
		#endregion
		public virtual LinkedListNode<T> Unpool(K partitionToPlaceIn)
		{
			if (_Pool.Count == 0)
			{
				// Grows by one node only when the pool is empty; otherwise the caller gets null
				// and must check for it.
				if (ExpandPool) _Pool.Enqueue(new LinkedListNode<T>(Constructor()));
				else return null;
			}
			
			LinkedListNode<T> item = _Pool.Dequeue();
            
            // do initializing logic on unpooled item
            if (Initialize != null) Initialize(item.Value);

			// perform validity test on unpooled item (if not valid, repool it and return null)
			bool isValid = true;
			T test = item.Value;
			if (ValidityCheck != null) isValid = ValidityCheck(test);

			// add item to correct partition
			if (isValid)
			{
				if (OnValid != null) OnValid(test);
				_LinkedLists[partitionToPlaceIn].AddLast(item);
			}
			else
			{
				// A failed node goes back to the queue through Repool, so Cleaner runs on it.
				Repool(item);
				return null;
			}

			// return unpooled item
			return item;
		}
		public virtual void Repool(LinkedListNode<T> item)
		{
			// Does not detach the node from any list; Remove detaches it first.
			_Pool.Enqueue(item);
			if (Cleaner != null) Cleaner(item.Value);
		}
		public virtual void Remove(LinkedListNode<T> node)
		{
			// The node must currently be in a list, since a detached node's List is null.
			node.List.Remove(node);
			Repool(node);
		}
		public virtual void Clear()
		{
			LinkedList<T> list;
			LinkedListNode<T> node, next;

			foreach (K key in _LinkedLists.Keys)
			{
				list = _LinkedLists[key];
				for (node = list.First; node != null; node = next)
				{
					// Next is captured first because removing a node clears its links.
					next = node.Next;
					Remove(node);
				}
			}
		}
		public void UpdateValidity()
		{
			if (ValidityCheck != null)
			{
				LinkedListNode<T> node, next;
				foreach (K key in _LinkedLists.Keys)
				{
					for (node = _LinkedLists[key].First; node != null; node = next)
					{
						next = node.Next;
						if (!ValidityCheck(node.Value)) Remove(node);
					}
				}
			}
		}
		/// <summary>
		/// For each key present in both objects, unpools one copy node per source node and lets
		/// copyLogic fill it. Existing copy contents stay, and refused unpools are skipped, so the
		/// copy may end up shorter.
		/// </summary>
		public void CopyTo(PooledLinkedLists<K,T> copy, DoubleInstanceMethod<LinkedListNode<T>, LinkedListNode<T>> copyLogic)
		{
			LinkedListNode<T> node, unpooled;
			foreach (K key in _LinkedLists.Keys)
			{
				if (copy._LinkedLists.ContainsKey(key))
				{
					for (node = _LinkedLists[key].First; node != null; node = node.Next)
					{
						unpooled = copy.Unpool(key);
						if (unpooled != null) copyLogic(node, unpooled);
					}
				}
			}
		}
		/// <summary>
		/// Counts only nodes in the active lists.
		/// </summary>
		public int TotalCount()
		{
			int count = 0;
			foreach (K key in LinkedLists.Keys)
			{
				count += LinkedLists[key].Count;
			}
			return count;
		}
	}

	public class PooledLinkedListsTS<K,T> : PooledLinkedLists<K,T>
	{
		/// <summary>
		/// Per-key staging for nodes unpooled by any thread, waiting for DoPendingActiveLogic.
		/// </summary>
		protected Dictionary<K, List<LinkedListNode<T>>> _PendingLists;
		public PooledLinkedListsTS(int poolSize, IEqualityComparer<K> keyEqualityCompare, Construct<T> constructor, bool expandPool, InstanceMethod<T> initialize, InstanceBool<T> validityCheck, InstanceMethod<T> onValid, InstanceMethod<T> instanceClean, params K[] partitions)
			: base(poolSize, keyEqualityCompare, constructor, expandPool, initialize, validityCheck, onValid, instanceClean, partitions)
		{
			// This only sets initial capacity, e.g. 100 over 3 partitions rounds 33.33 to 33.
			int singleSize = (int)(((float)poolSize / (float)partitions.Length) + 0.5f);
			_PendingLists = new Dictionary<K, List<LinkedListNode<T>>>(partitions.Length, keyEqualityCompare);
			for (int i = 0; i < partitions.Length; i++)
			{
				_PendingLists.Add(partitions[i], new List<LinkedListNode<T>>(singleSize));
			}
		}
		public override LinkedListNode<T> Unpool(K partitionToPlaceIn)
		{
			LinkedListNode<T> item;
			lock(_Pool)
			{
				if (_Pool.Count == 0)
				{
					if (ExpandPool) _Pool.Enqueue(new LinkedListNode<T>(Constructor()));
					else return null;
				}

				item = _Pool.Dequeue();
				// Validity is not checked here; it is deferred to DoPendingActiveLogic.
				if (Initialize != null) Initialize(item.Value);
			}

			// add item to pending list
			lock (_PendingLists[partitionToPlaceIn])
			{
				_PendingLists[partitionToPlaceIn].Add(item);
			}

			// return unpooled item
			return item;
		}
		public override void Repool(LinkedListNode<T> item)
		{
			lock(_Pool)
			{
				_Pool.Enqueue(item);
				if (Cleaner != null) Cleaner(item.Value);
			}
		}
		public override void Remove(LinkedListNode<T> node)
		{
			node.List.Remove(node);
			Repool(node);
		}
		/// <summary>
		/// Run periodically, on one thread, to promote staged nodes.
		/// </summary>
		public void DoPendingActiveLogic()
		{
			List<LinkedListNode<T>> pendingList;
			int pendingCount = 0;
			LinkedList<T> activeList;
			T item = default(T);
			bool isValid;
			foreach (K key in _LinkedLists.Keys)
			{
				pendingList = _PendingLists[key];

				lock(pendingList)
				{
					// The count is snapshotted under the lock; nodes added later sit above it and
					// wait for the next call.
					pendingCount = pendingList.Count;
				}

				activeList = _LinkedLists[key];
				isValid = true;
				// Walks backward so RemoveAt(i) never shifts unprocessed indices; as a result,
				// nodes enter the active list in reverse order of unpooling.
				for (int i = pendingCount - 1; i >= 0; i--)
				{
					item = pendingList[i].Value;
					if (ValidityCheck != null)
					{
						isValid = ValidityCheck(item);
					}

					if (isValid)
					{
						activeList.AddLast(pendingList[i]);
						// Unlike the base Unpool, OnValid runs after the node is appended.
						if (OnValid != null) OnValid(item);
					}
					else Repool(pendingList[i]);

					lock(pendingList) { pendingList.RemoveAt(i); }
				}
			}
		}
		public override void Clear()
		{
			LinkedList<T> activeList;
			List<LinkedListNode<T>> pendingList;
			LinkedListNode<T> node, next;
			int count;
			foreach (K key in _LinkedLists.Keys)
			{
				activeList = _LinkedLists[key];
				pendingList = _PendingLists[key];

				// clear active list
				for (node = activeList.First; node != null; node = next)
				{
					next = node.Next;
					Remove(node);
				}

				// clear pending list
				lock(pendingList)
				{
					count = pendingList.Count;
					for (int i = count - 1; i >= 0; i--)
					{
						// Pending nodes go straight back to the queue without the Cleaner hook,
						// unlike Remove.
						lock(_Pool) { _Pool.Enqueue(pendingList[i]); }
						pendingList.RemoveAt(i);
					}
				}
			}
		}
	}
}
