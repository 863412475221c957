using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using CydeTia.Gameplay;
using CydeTia.Util.DataStructures;
using CydeTia.Util;
using System.Collections;

namespace CydeTia.Graphics
{
    /// <summary>
    /// A DynamicVertexBuffer that wraps over its data.
    /// Keys are used to partition the space of elements into pieces that can be accessed quickly.
    /// </summary>
    public class CircularBuffer<K,T>
    where T : struct, IVertexType
    {
        int VertexStride;

        DynamicVertexBuffer _Buffer;
        public DynamicVertexBuffer Buffer
        {
            get { return _Buffer; }
        }

        SetDataOptions _SetDataOptions;
        /// <summary>
        /// BufferLength is the GPU capacity in vertices; it can exceed the staging array length
        /// because of redundancy.
        /// </summary>
        int BufferLength;
        /// <summary>
        /// BufferPosition is the GPU write cursor for this frame's batch, and NumElements is how
        /// many vertices that batch holds. The batch starts at BufferPosition minus NumElements.
        /// </summary>
        int BufferPosition;
        int NumElements;

        /// <summary>
        /// Most likely to be read.  Holds data consistent withing a single frame.
        /// </summary>
        Dictionary<K, BufferData> _CurrentBufferData;

        /// <summary>
        /// Used to hold data from in between the updating of one frame 
        /// and the rendering of the next.  Changes must be committeded by
        /// calling CommitChanges(), thereby copying the pending 
        /// BufferData into the current BufferData.
        /// </summary>
        Dictionary<K, BufferData> _PendingBufferData;

        /// <summary>
        /// A data structure holding the value false for all keys 
        /// that have not had any elements added since the last
        /// call to CommitChanges.  Used to check that every key 
        /// has been used at least once.  Keys can be added circumstantially
        /// and so the committing thread cannot know whether or not
        /// every key has been accessed until after all updates are over.
        /// </summary>
        Dictionary<K, bool> _KeyHasBeenAddedSinceLastCommit;

        public Dictionary<K, BufferData> BufferData
        {
            get { return _CurrentBufferData; }
        }
        T[] _InstanceData;

        /// <summary>
        /// InstanceIndex is the write position in the staging array. It resets to zero on every
        /// commit, so the array only ever holds the current frame's batch.
        /// </summary>
        int InstanceIndex;

        InstanceBool<T> ValidCheck;

        public InstanceInt<ICollection> GetElementsInDataStructure = new InstanceInt<ICollection>((ICollection i) => { return i.Count; });

        // Array the length of two of the above.
        VertexBufferBinding[] BufferBindings = new VertexBufferBinding[2];

        public int DataCount
        {
            get { return _InstanceData.Length; }
        }

        // How much excess space this should have.
        public float Redundancy;

        /// <summary>
        /// Construct a new CircularBuffer.
        /// </summary>
        public CircularBuffer(
            int maxElements,
            float redundancy,
            IEqualityComparer<K> keyEqualityCompare,
            InstanceBool<T> validCheck,
            params K[] partitionKeys)
        {
            _InstanceData = new T[maxElements];

            // Redundancy below one is raised to one, so the GPU buffer is never smaller than the
            // staging array. For example, 1000 elements at 1.5 gives a buffer of 1500 vertices.
            redundancy = Math.Max(1.0f, redundancy);
            Redundancy = redundancy;
            BufferLength = (int)(maxElements * redundancy + 0.5f); // aka rounding
            _Buffer = new DynamicVertexBuffer(ClientManager.Device, typeof(T), BufferLength, BufferUsage.WriteOnly);
            
            _CurrentBufferData = new Dictionary<K,BufferData>(partitionKeys.Length, keyEqualityCompare);
            _PendingBufferData = new Dictionary<K,BufferData>(partitionKeys.Length, keyEqualityCompare);
            _KeyHasBeenAddedSinceLastCommit = new Dictionary<K, bool>(partitionKeys.Length, keyEqualityCompare);

            for (int i = 0; i < partitionKeys.Length; i++)
            {
                _CurrentBufferData.Add(partitionKeys[i], new BufferData());
                _PendingBufferData.Add(partitionKeys[i], new BufferData());
                _KeyHasBeenAddedSinceLastCommit.Add(partitionKeys[i], false);
            }

            VertexStride = new T().VertexDeclaration.VertexStride;
            ValidCheck = validCheck;
        }

        #region Add

        /// <summary>
        /// Adds all elements to the key's pending buffer data, starting at the current position.
        /// Invalid elements are removed from the linked lists.
        /// </summary>
        public void Add(PooledLinkedLists<K,T> linkedLists, K key)
        {
            LinkedList<T> llist = linkedLists.LinkedLists[key];

            // The key is marked as visited even when the list is empty, so AllPartitionsAdded can
            // tell a skipped key from an empty one.
            _KeyHasBeenAddedSinceLastCommit[key] = true;

            if (llist.Count == 0)
            {
                return;
            }

            BufferData data = _PendingBufferData[key];

            // If not enough space exists, wrap.
            if (BufferPosition + llist.Count > BufferLength)
            {
                // Wrapping moves this frame's pending partitions to the start of the buffer, and
                // the new data is then placed right after them.
                CorrectBufferDataForWrap();
            }

            LinkedListNode<T> node;
            LinkedListNode<T> nextNode;
            T vertex;

            int startIndex = InstanceIndex;

            // Valid check version.
            for (node = llist.First;
                 node != null;
                 node = nextNode)
            {
                vertex = node.Value;
                nextNode = node.Next;
                if (ValidCheck == null || ValidCheck.Invoke(vertex))
                {
                    _InstanceData[InstanceIndex] = vertex;
                    InstanceIndex++;
                }
                else
                {
                    // The next node is saved before removal because removing a node clears its
                    // links.
                    linkedLists.Remove(node);
                }
            }
            
            // Set the data in the buffer.
            int count = InstanceIndex - startIndex;
            if (count >= 1)
            {
                // This overload replaces the partition's position and count, so adding the same
                // key twice in one frame keeps only the last batch.
                data.Position = BufferPosition;
                data.Count = count;
                data.HasBeenSet = true;

                BufferPosition += count;
                NumElements += count;
            }
        }

        /// <summary>
        /// Adds all elements to the key's pending buffer data, starting at the current position.
        /// Invalid elements are removed from the linked lists.
        /// </summary>
        public void Add<R>(PooledLinkedLists<K,R> linkedLists, K key)
            where R : IVertexTransfer<T>, IValidCheck
        {
            LinkedList<R> llist = linkedLists.LinkedLists[key];

            _KeyHasBeenAddedSinceLastCommit[key] = true;

            if (llist.Count == 0)
            {
                return;
            }

            BufferData data = _PendingBufferData[key];

            // If not enough space exists, wrap.
            if (BufferPosition + GetElementsInDataStructure(llist) > BufferLength)
            {
                CorrectBufferDataForWrap();
            }

            LinkedListNode<R> node;
            LinkedListNode<R> nextNode;
            R vertex;

            int startIndex = InstanceIndex;

            for (node = llist.First;
                 node != null;
                 node = nextNode)
            {
                vertex = node.Value;
                nextNode = node.Next;
                if (vertex.ValidCheck())
                {
                    // TransferVertexData advances InstanceIndex by however many vertices it
                    // writes; the count below is taken from the change.
                    vertex.TransferVertexData(_InstanceData, ref InstanceIndex);
                }
                else
                {
                    linkedLists.Remove(node);
                }
            }

            // Set the data in the buffer.
            int count = InstanceIndex - startIndex;
            if (count >= 1)
            {
                data.Position = BufferPosition;
                data.Count = count;
                data.HasBeenSet = true;

                BufferPosition += count;
                NumElements += count;
            }
        }

        /// <summary>
        /// Adds all elements to the pending buffer data, starting at the current position.
        /// </summary>
        public void Add(PooledLinkedLists<K,T> linkedLists)
        {
            foreach (K key in linkedLists.LinkedLists.Keys)
            {
                Add(linkedLists, key);
            }
        }

        /// <summary>
        /// Adds all elements to the pending buffer data, starting at the current position.
        /// </summary>
        public void Add<R>(PooledLinkedLists<K,R> linkedLists)
            where R : IVertexTransfer<T>, IValidCheck
        {
            foreach (K key in linkedLists.LinkedLists.Keys)
            {
                Add<R>(linkedLists, key);
            }
        }

        /// <summary>
        /// Adds all elements to the pending buffer data, starting at the current position, and
        /// assigning them the given key.
        /// </summary>
        public void Add<R>(LinkedList<R> linkedList, K key)
            where R : IVertexTransfer<T>
        {
            LinkedList<R> llist = linkedList;

            _KeyHasBeenAddedSinceLastCommit[key] = true;

            if (llist.Count == 0)
            {
                return;
            }

            BufferData data = _PendingBufferData[key];

            // If not enough space exists, wrap.
            if (BufferPosition + GetElementsInDataStructure(llist) > BufferLength)
            {
                CorrectBufferDataForWrap();
            }

            LinkedListNode<R> node;
            R vertex;

            int startIndex = InstanceIndex;
            for (node = llist.First;
                 node != null;
                 node = node.Next)
            {
                vertex = node.Value;
                vertex.TransferVertexData(_InstanceData, ref InstanceIndex);
            }

            // Set the data in the buffer.
            int count = InstanceIndex - startIndex;
            if (count >= 1)
            {
                // Unlike the linked-list overloads, these overloads append: the first add sets the
                // start and later adds only extend the count. This relies on nothing else being
                // written between calls for the same key.
                if (!data.HasBeenSet)
                {
                    data.Position = BufferPosition;
                }

                data.Count += count;
                data.HasBeenSet = true;

                BufferPosition += count;
                NumElements += count;
            }
        }

        /// <summary>
        /// Adds all elements to the pending buffer data, starting at the current position,
        /// and assigning them the correct key.
        /// </summary>
        public void Add<R>(List<R> list, K key)
            where R : IVertexTransfer<T>
        {
            _KeyHasBeenAddedSinceLastCommit[key] = true;

            if (list.Count == 0)
            {
                return;
            }

            BufferData data = _PendingBufferData[key];

            // If not enough space exists, wrap.
            if (BufferPosition + GetElementsInDataStructure(list) > BufferLength)
            {
                CorrectBufferDataForWrap();
            }

            R vertex;

            int startIndex = InstanceIndex;
            for (int i = 0; i < list.Count; i++)
            {
                vertex = list[i];
                vertex.TransferVertexData(_InstanceData, ref InstanceIndex);
            }

            // Set the data in the buffer.
            int count = InstanceIndex - startIndex;
            if (count >= 1)
            {
                if (!data.HasBeenSet)
                {
                    data.Position = BufferPosition;
                }

                data.Count += count;
                data.HasBeenSet = true;

                BufferPosition += count;
                NumElements += count;
            }
        }

        public void Add(K key, T[] data, int startIndex, int numElements)
        {
            _KeyHasBeenAddedSinceLastCommit[key] = true;

            if (numElements == 0)
            {
                return;
            }

            BufferData bufData = _PendingBufferData[key];

            // If not enough space exists, wrap.
            if (BufferPosition + numElements > BufferLength)
            {
                CorrectBufferDataForWrap();
            }

            int preVirtPos = InstanceIndex;

            for (int i = startIndex; i < startIndex + numElements; i++)
            {
                // Elements past the staging array's capacity are silently dropped instead of
                // throwing.
                if (InstanceIndex < _InstanceData.Length)
                {
                    _InstanceData[InstanceIndex] = data[i];
                    InstanceIndex++;
                }
            }

            int count = InstanceIndex - preVirtPos;
            if (count >= 1)
            {
                if (!bufData.HasBeenSet)
                {
                    bufData.Position = BufferPosition;
                }

                bufData.Count += count;
                bufData.HasBeenSet = true;

                BufferPosition += count;
                NumElements += count;
            }
        }

        #endregion

        public BufferData PartitionShouldDraw(K partition)
        {
            // Reads the committed data, so drawing sees the last committed frame and not additions
            // still pending.
            BufferData data = _CurrentBufferData[partition];
            // Check if the data was set.
            return data.HasBeenSet ? data : null;
        }

        public int GetPartitionCount(K partition)
        {
            return _CurrentBufferData[partition].Count;
        }

        /// <summary>
        /// This frame's pending partitions are shifted so the earliest one starts at zero. This
        /// works because this frame's data is contiguous in the buffer, ending at BufferPosition.
        /// For example, partitions at 900 and 950 with 80 elements in total move to 0 and 50, and
        /// writing resumes at 80.
        /// </summary>
        public void CorrectBufferDataForWrap()
        {
            // Calculate this frame's minimum position.
            int minPosition = BufferPosition;
            BufferData data;
            foreach (K key in _PendingBufferData.Keys)
            {
                data = _PendingBufferData[key];
                if (data.HasBeenSet && data.Position < minPosition)
                {
                    minPosition = data.Position;
                }
            }

            // Subtract it from all positions.
            foreach (K key in _PendingBufferData.Keys)
            {
                data = _PendingBufferData[key];
                if (data.HasBeenSet)
                {
                    data.Position -= minPosition;
                }
            }

            BufferPosition = NumElements;

            // Once wrapped, the next upload writes at the start of the buffer with discard, so the
            // GPU can keep reading the previous frame's data while the new data is written.
            _SetDataOptions = SetDataOptions.Discard;
        }

        #region Drawing

        public void DrawInstancedPartition(VertexBuffer meshBuffer, K partition)
        {
            BufferData bufData = PartitionShouldDraw(partition);

            if (bufData == null)
            {
                return;
            }

            int instanceCount = bufData.Count;

            if (instanceCount > 0)
            {
                BufferBindings[0] = new VertexBufferBinding(meshBuffer);
                // Stream 1 advances once per instance and starts at the partition's offset. Stream
                // 0 holds the shared mesh.
                BufferBindings[1] = new VertexBufferBinding(Buffer, bufData.Position, 1);

                ClientManager.Device.SetVertexBuffers(BufferBindings);

                // Buffer.VertexCount has to be 4 hard coded in other words.

                // The call parameterization is quite weird, just remember that
                // the first 0 to the PrimitiveCount parameter must be 0 for the BillboardBatch
                // to draw correctly, and the next 0 and Buffer.VertexCount
                // are quite set in stone too.
                ClientManager.Device.DrawInstancedPrimitives(
                    PrimitiveType.TriangleList,
                    0,
                    0,
                    4,
                    0,
                    2,
                    instanceCount);
            }
        }

        public void DrawPartition(K partition, PrimitiveType primType, int primCount)
        {
            BufferData data = PartitionShouldDraw(partition);
            if (data != null && data.Count > 0)
            {
                // Setting to a vertex buffer sets the data in a way 
                // correct for the currently set Effect.
                ClientManager.Device.SetVertexBuffer(Buffer);

                // Draw.
                ClientManager.Device.DrawPrimitives(primType, data.Position, primCount);
            }
        }
        #endregion

        public bool AllPartitionsAdded()
        {
            foreach (K key in _KeyHasBeenAddedSinceLastCommit.Keys)
            {
                if (!_KeyHasBeenAddedSinceLastCommit[key])
                {
                    return false;
                }
            }
            return true;
        }

        public int GetTotalCount()
        {
            int count = 0;
            foreach (K key in _CurrentBufferData.Keys)
            {
                count += GetPartitionCount(key);
            }

            return count;
        }

        #region Partition
        public void ShowCounts(string name)
        {
            // The loop body is empty, so this method has no effect.
            foreach (K partition in _CurrentBufferData.Keys)
            {
            }
        }

        /// <summary>
        /// Throws if the key already exists. A new key reads as not added until its first Add.
        /// </summary>
        public void AddPartition(K key)
        {
            _CurrentBufferData.Add(key, new BufferData());
            _PendingBufferData.Add(key, new BufferData());

            _KeyHasBeenAddedSinceLastCommit.Add(key, false);
        }

        public void RemovePartition(K key)
        {
            // Removing a key also removes its pending data, so anything already added for it this
            // frame is not drawn.
            _CurrentBufferData.Remove(key);
            _PendingBufferData.Remove(key);

            _KeyHasBeenAddedSinceLastCommit.Remove(key);
        }

        public bool HasPartition(K key)
        {
            // This is a linear search over the keys.
            return _CurrentBufferData.Keys.Contains(key);
        }

        public List<K> GetPartitionKeys()
        {
            List<K> keys = new List<K>();

            foreach (K key in _CurrentBufferData.Keys)
            {
                keys.Add(key);
            }

            return keys;
        }
        #endregion

        public string GetSizeString()
        {
            return "Data Count: " + DataCount + ", Redundancy: " + Redundancy + ", MB: " +
                MathUtil.RoundToNearestMultipleOf(DataCount * Redundancy * VertexStride * 1e-6f, 0.01f);
        }

        /// <summary>
        /// Clears all buffer data, setting it to their
        /// respective initialized values.
        /// </summary>
        public void Clear()
        {
            // The keys are copied first because assigning to a dictionary entry while enumerating
            // its keys throws.
            K[] keys = _CurrentBufferData.Keys.ToArray();
            foreach (K key in keys)
            {
                _CurrentBufferData[key] = new BufferData();
                _PendingBufferData[key] = new BufferData();
                _KeyHasBeenAddedSinceLastCommit[key] = false;
            }
            NumElements = 0;
            // BufferPosition is kept, so writing resumes where the last batch ended.
            InstanceIndex = 0;
        }

        /// <summary>
        /// Changes the pending data to be the new current data, and clears the
        /// new pending data.
        /// </summary>
        public void CommitChanges()
        {
            #region Set Data To The Buffer
            if (NumElements > 0)
            {
                // The staging array always holds this frame's vertices from index 0. They are
                // uploaded contiguously so they end at the write cursor.
                _Buffer.SetData<T>(
                    (BufferPosition - NumElements) * VertexStride,
                    _InstanceData,
                    0,
                    NumElements,
                    VertexStride,
                    _SetDataOptions);
            }
            #endregion

            #region Handle Buffer Offset Data
            BufferData curData;
            BufferData newData;
            foreach (K key in _CurrentBufferData.Keys)
            {
                curData = _CurrentBufferData[key];
                newData = _PendingBufferData[key];

                if (newData.HasBeenSet)
                {
                    // Values are copied into the current BufferData objects rather than swapping
                    // references, so anything holding a current entry sees the update.
                    curData.Position = newData.Position;
                    curData.Count = newData.Count;
                    curData.HasBeenSet = true;
                }
                else
                {
                    // A key that was not added this frame draws nothing next frame instead of
                    // reusing stale data.
                    curData.Position = 0;
                    curData.Count = 0;
                    curData.HasBeenSet = false;
                }

                // Pending position is left as is. It is overwritten before use, because the append
                // overloads set it whenever HasBeenSet is false.
                newData.HasBeenSet = false;
                newData.Count = 0;

                // Reset validity.
                _KeyHasBeenAddedSinceLastCommit[key] = false;
            }
            #endregion

            _SetDataOptions = SetDataOptions.NoOverwrite;
            NumElements = 0;
            InstanceIndex = 0;
        }
    }
}
