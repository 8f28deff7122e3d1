/*
 * Fixed-capacity cache that evicts the least recently used entry. A dictionary finds each entry's
 * list node directly, and a linked list keeps use order, with the oldest entry at the front and
 * the most recently read or written at the back. Both structures are updated together so they hold
 * the same keys. get and add are Synchronized, locking on the instance; removeFirst takes no lock
 * of its own.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LRUCache {
    public class LRUCache<K,V> {
        
        private int capacity;
        private Dictionary<K, LinkedListNode<LRUCacheItem<K, V>>> cacheMap = new Dictionary<K, LinkedListNode<LRUCacheItem<K, V>>>();
        private LinkedList<LRUCacheItem<K, V>> lruList = new LinkedList<LRUCacheItem<K, V>>();

        public LRUCache(int capacity) {
            this.capacity = capacity;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool get(K key, ref V retVal) {
            LinkedListNode<LRUCacheItem<K, V>> node;
            if (cacheMap.TryGetValue(key, out node)) {

                V value = node.Value.value;
                lruList.Remove(node);
                lruList.AddLast(node);

                retVal = value;
                return true;
            }
            retVal = default(V);
            return false;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void add(K key, V val) {
            LinkedListNode<LRUCacheItem<K, V>> node;
            // Re-adding an existing key first drops its old node, so an update does not evict some
            // other entry.
            if (cacheMap.TryGetValue(key, out node)) {
                lruList.Remove(node);
                cacheMap.Remove(key);
            }
            // With capacity 2 holding A then B, adding C evicts A first.
            if (cacheMap.Count >= this.capacity) {
                removeFirst();
            }

            LRUCacheItem<K, V> cacheItem = new LRUCacheItem<K, V>(key, val);
            LinkedListNode<LRUCacheItem<K, V>> newCacheNode = new LinkedListNode<LRUCacheItem<K, V>>(cacheItem);

            lruList.AddLast(newCacheNode);
            cacheMap.Add(key, newCacheNode);
        }

        /// <summary>
        /// Removes the front (least recently used) node, then its dictionary entry, using the key
        /// stored inside the node.
        /// </summary>
        protected void removeFirst() {
            // Remove from LRUPriority
            LinkedListNode<LRUCacheItem<K, V>> node = lruList.First;
            lruList.RemoveFirst();

            // Remove from cache
            cacheMap.Remove((node.Value).key);
        }
    }

    /// <summary>
    /// The key is stored beside the value so eviction from the list can find the matching
    /// dictionary entry.
    /// </summary>
    class LRUCacheItem<K, V> {
        public LRUCacheItem(K k, V v) {
            key = k;
            value = v;
        }
        public K key;
        public V value;
    }
}
