using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Represents a linked list where each node has a reference to the previous
	/// and the next node.
	/// </summary>
	public sealed class LinkedList
	{
		/// <summary>
		/// The head node of this list instance.
		/// </summary>
		private Node _head;
		/// <summary>
		/// The tail node of this list instance.
		/// </summary>
		private Node _tail;
		
		// <summary>
		// The number of nodes contained in the current list.
		// </summary>
		private int _length;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="LinkedList"/> class.
		/// </summary>
		public LinkedList()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="LinkedList"/> class.
		/// </summary>
		/// <param name="data">The object to add as the head node of this linked list.</param>
		public LinkedList(Object data)
		{
			// create a list with an initial node attached to the 
			// list as head and tail node.
			_head = _tail = new Node(data);
			// Keeps the invariant that a list of length 1 has head and tail on the same node.
			_length = 1;
		}
		
		#region Properties

		/// <summary>
		/// Gets the number of nodes in the current linked list. 
		/// </summary>
		public int Length
		{
			get
			{
				return _length;
			}
		}
		
		/// <summary>
		/// Gets the node at the specified position in the list.
		/// </summary>
		/// <value>The node at the specified <paramref name="index"/>.</value>
		public Object this[int index]
		{
			get
			{
				if (index >= 0 && index < _length)
				{
					// Indexes outside 0 to Length-1 give null instead of throwing, which cannot be
					// told apart from a stored null.
					return GetNodeAt(index).Data;
				}
				return null;
			}
			set
			{
				// Writes outside the valid range are silently ignored.
				if (index >= 0 && index < _length)
				{
					GetNodeAt(index).Data = value;
				}
			}
		}
		#endregion
		
		#region Add

		/// <summary>
		/// Adds the specified object at the end of the list.
		/// </summary>
		/// <param name="data">The object to add.</param>
		/// <returns>The number of nodes in the list after the addition.</returns>
		public int Add(object data)
		{
			// check if the list already contains nodes. If not
			// assign _head and _tail to the new node.
			if (_length == 0)
			{
				// On an empty list both ends must point to the one new node so that later Add and
				// Insert can link from them.
				_head = _tail = new Node(data);
			}
			else
			{
				// add the node to the end of the list and let
				// the previous one know of the addition.
				Node node = new Node(data, _tail);
				_tail.Next = node;
				_tail = node;	// and move the tail up...
			}
			// increment the number of nodes kept by this list
			_length++;
			
			// always return the total number of nodes in the list.
			return _length;
		}
		
		/// <summary>
		/// Inserts the specified object at the specified position in the list and 
		/// moves all subsequent nodes down one element.
		/// </summary>
		/// <param name="data">The object to insert.</param>
		/// <param name="index">The position to insert the node at.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">The index is out of range.</exception>
		public void Insert(object data, int index)
		{
			// if no nodes are currently present we just
			// add the supplied object and ignore the index.
			// this is because the list is empty anyway.
			if (_length == 0)
			{
				// The index is ignored on an empty list, so Insert(x, 5) on an empty list succeeds
				// rather than throwing.
				Add(data);
			}
			// if the index is 0 we are inserting at the
			// head of the list.
			else if (index == 0)
			{
				// add the new node before the current head node
                Node node = new Node(data, null, _head);
				// The old head must point back to the new node, or walking backward would stop
				// short.
				_head.Prev = node;
				// assign the new node to be the new head node
				_head = node;
				_length++;
			}
			// if the index is at a valid position we want to 
			// perform an insert.
			else if (index > 0 && index < _length)
			{
				// create the new node for the data
				Node newNode = new Node(data);
				// get the current node for the specified index
				Node currNode = GetNodeAt(index);
				// now we have to redirect all references
				newNode.Prev = currNode.Prev;
				// The new node takes the place of the node at index, which moves one step toward
				// the tail.
				newNode.Next = currNode;
				// Safe because index > 0 means currNode always has a previous node.
				currNode.Prev.Next = newNode;
				currNode.Prev = newNode;
				_length++;
			}
            else
            {
                // Index equal to Length is rejected here; appending at the end goes through Add.
                throw new ArgumentOutOfRangeException("index", index, "Parameter 'index' is out of range.");
            }
        }

		/// <summary>
		/// Removes an object selected at the specified position.
		/// </summary>
		/// <param name="index">The position of the node to be removed.</param>
		public void Remove(int index)
		{
			if (index >= 0 && index < _length)
			{
				// Removing the only node clears both ends so that Add sees an empty list again.
				if (_length == 1)
				{
					// set head and tail null		
					_head = _tail = null;
				}
				else 
				{
					// get the node to remove
					Node node = GetNodeAt(index);
					// is it the first node?
					if (index == 0)
					{
						// assign the node after the current one as
						// new head node
						_head = node.Next;
						// now let the new head node know that there is no
						// previous node anymore.
						_head.Prev = null;
					}
						// is it the last node
					else if (index == _length - 1)
					{
						// make the node before the current one the last node.
						_tail = node.Prev;
						// let the new tail now that there is no next node.
						_tail.Next = null;
					}
					else
					{
						// remove by making the next node be the next node
						// of the node before the node to remove and let 
						// the next node know who's the guy before.
						node.Prev.Next = node.Next;
						// Middle nodes always have both neighbours, so neither reference is null
						// here.
						node.Next.Prev = node.Prev;
					}
				}
				// reduce count since 1 node got removed
				_length--;
			}
			else
			{
				// Unlike the indexer, Remove throws for an index out of range.
				throw new ArgumentOutOfRangeException("index", index, "Parameter 'index' is out of range.");
			}
		}
		
		/// <summary>
		/// Returns the node for the specified index starting from
		/// 0 (head node) to the tail node minus 1.
		/// </summary>
		/// <param name="index">The index of the element to get.</param>
		/// <returns>The node assicated with the specified index.</returns>
		private Node GetNodeAt(int index)
		{
			// Walks from the nearer end; for example with length 10, index 7 starts at the tail
			// and takes two steps back.
			Node node = null;
			if (index == 0)
			{
				node = _head;
			}
			else if (index == _length - 1)
			{
				node = _tail;
			}
			else if (index <= _length / 2)
			{
				node = _head.Next;
				for (int i = 1; i < index; i++)
				{
					node = node.Next;
				}
			}
			else
			{
				node = _tail.Prev;
				// The walk starts at position Length-2, the node before the tail.
				for (int i = _length - 2; i > index; i--)
				{
					node = node.Prev;
				}
			}
			return node;
		}
		#endregion
		
		#region Node definition
		/// <summary>
		/// Represents a node in a linked list where each node contains
		/// a reference to the previous and/or the next node in the list.
		/// </summary>
		public sealed class Node 
		{
			/// <summary>
			/// Links are set directly by LinkedList; Node itself does not keep them consistent.
			/// </summary>
			private Node _prevousNode;
			private Node _nextNode;
			private object _data;
			
			/// <summary>
			/// Initializes a new instance of the <see cref="Node"/> class.
			/// </summary>
			/// <param name="data">The object to attach to the node.</param>
			public Node(object data)
			{
				_data = data;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Node"/> class.
			/// </summary>
			/// <param name="data">The object to attach to the node.</param>
			/// <param name="prev">The node previous of this node.</param>
			public Node(object data, Node prev) : this(data)
			{
				_prevousNode = prev;
			}
				
			/// <summary>
			/// Initializes a new instance of the <see cref="Node"/> class.
			/// </summary>
			/// <param name="data">The object to attach to the node.</param>
			/// <param name="prev">The node previous of this node.</param>
			/// <param name="next">The node next to this node.</param>
			public Node(object data, Node prev, Node next) : this(data, prev)
			{
				_nextNode = next;
			}
			#region Properties
			
			/// <summary>
			/// Gets or sets the object of this node instance.
            /// </summary>
			public object Data
			{
				get
				{
					return _data;
				}
				set
				{
					_data = value;
				}
			}

			/// <summary>
			/// Gets or sets the previous node in the list or null.
			/// </summary>
			public Node Prev
			{
				get
				{
					return _prevousNode;
				}
				set
				{
					_prevousNode = value;
				}
			}
			
			/// <summary>
			/// Gets or sets the next node in the list or null.
			/// </summary>
			public Node Next
			{
				get
				{
					return _nextNode;
				}
				set
				{
					_nextNode = value;
				}
			}
			#endregion
		}
		#endregion
	}
}
