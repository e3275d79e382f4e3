/*
 * Generic doubly linked list with head and tail references and a running count, so appending,
 * prepending and reading either end take constant time, while Remove and Contains scan from the
 * head. It enumerates head to tail, and through BackEnumerator, tail to head.
 */
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.System.Tools
{
    public class DoublyLinkedList<T> : IEnumerable<T>
    {
        private DoublyNode<T> head;
        private DoublyNode<T> tail;

        private int count;

        /// <summary>
        /// On an empty list head and tail are null, so reading First or Last throws
        /// NullReferenceException.
        /// </summary>
        public T First
        {
            get { return head.Data; }
        }
        
        public T Last
        {
            get { return tail.Data; }
        }

        public void Add(T data)
        {
            var node = new DoublyNode<T>(data);
            if (head == null)
                head = node;
            else
            { 
                tail.Next = node; 
                node.Previous = tail;
            }

            tail = node;
            count++;
        }

        /// <summary>
        /// When the list was empty, the new node is also the tail; otherwise the old head links
        /// back to it.
        /// </summary>
        public void AddFirst(T data)
        {
            DoublyNode<T> node = new DoublyNode<T>(data);
            DoublyNode<T> temp = head;
            node.Next = temp;
            head = node;
            if (count == 0)
            {
                tail = head;
            }

            else
                temp.Previous = node;
            count++;
        }

        /// <summary>
        /// Unlinks the first node from the head whose Data equals the argument and returns whether
        /// one was found. Example: removing B from A, B, C sets C.Previous to A and A.Next to C;
        /// removing the only element sets head and tail to null. Equals is called on each stored
        /// value, so a null stored value throws.
        /// </summary>
        public bool Remove(T data)
        {
            var current = head;

            while (current != null)
            {
                if (current.Data.Equals(data))
                    break;
                current = current.Next;
            }
            if (current != null)
            {

                if (current.Next != null)
                    current.Next.Previous = current.Previous;
                else{
                    tail = current.Previous;
                }
                if (current.Previous != null)
                    current.Previous.Next = current.Next;
                else{
                    head = current.Next;
                }

                count--; 
                return true;
            }
            return false;
        }

        public int Count { get => count; }

        public bool IsEmpty { get { return count == 0; } }

        /// <summary>
        /// Only the head and tail references and the count are reset; the nodes are not unlinked
        /// from each other.
        /// </summary>
        public void Clear()
        {
            head = null;
            tail = null;
            count = 0;
        }

        public bool Contains(T data)
        {
            DoublyNode<T> current = head;

            while (current != null)
            {
                if (current.Data.Equals(data))
                    return true;
                current = current.Next;
            }
            return false;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<T>)this).GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            DoublyNode<T> current = head;
            while (current != null)
            {
                yield return current.Data;
                current = current.Next;
            }
        }

        /// <summary>
        /// Walks Previous links from the tail lazily, so each item is read when it is requested.
        /// </summary>
        public IEnumerable<T> BackEnumerator()
        {
            DoublyNode<T> current = tail;
            while (current != null)
            {
                yield return current.Data;
                current = current.Previous;
            }
        }

        /// <summary>
        /// Copies the elements in head-to-tail order into a new List.
        /// </summary>
        public List<T> ToList()
        {
            var list = new List<T>();
            var current = head;
            while (current != null)
            {
                list.Add(current.Data);
                current = current.Next;
            }

            return list;
        }

        private class DoublyNode<T1>
        {
            public DoublyNode(T1 data)
            {
                Data = data;
            }

            public T1 Data { get; set; }
            
            public DoublyNode<T1> Previous { get; set; } 
            
            public DoublyNode<T1> Next { get; set; }
        }
    }
}
