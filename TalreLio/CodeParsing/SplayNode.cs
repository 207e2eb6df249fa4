/*
 * Implements the parent, left and right links and the rotations of a splay tree node that holds no
 * key. Callers decide where nodes are attached with SetLeft and SetRight, and Splay then lifts a
 * node to the top through repeated rotations.
 */
namespace CodeParsing
{
	internal class SplayNode
	{
	 	SplayNode parent;

		SplayNode left;

		SplayNode right;

		public SplayNode Left
		{
			get
			{
				return this.left;
			}
		}

		public SplayNode Right
		{
			get
			{
				return this.right;
			}
		}

		/// <summary>
		/// Sets the child link and the child's parent, but the parent pointer of any previous child
		/// is left as it was. The node argument must not be null.
		/// </summary>
		public void SetLeft (SplayNode node)
		{
			node.parent = this;
			this.left = node;
		}

		public void SetRight (SplayNode node)
		{
			node.parent = this;
			this.right = node;
		}

		/// <summary>
		/// Lifts this node above its parent, and the inner child moves across to the old parent.
		/// The grandparent, if any, is relinked to point at this node. This method needs a non-null
		/// parent.
		/// </summary>
		void Rotate ()
		{
			var oldParent = this.parent;
			var grandParent = oldParent.parent;
			if  (this != oldParent.left)
			{
				oldParent.right = this.left;
				if  (oldParent.right != null)
				{
					oldParent.right.parent = oldParent;
				}

				this.left = oldParent;
			}
			else
			{
				oldParent.left = this.right;
				if  (oldParent.left != null)
				{
					oldParent.left.parent = oldParent;
				}
				
				this.right = oldParent;
			}
				
			oldParent.parent = this;
			if  (grandParent != null)
			{
				if (oldParent != grandParent.left)
				{
					grandParent.right = this;
				}
				else
				{
					grandParent.left = this;
				}
			}

			this.parent = grandParent;
		}

		public void Splay ()
		{
			while (this.parent != null)
			{
				// Zig case: the parent is the root, so one rotation finishes the splay.
				if (this.parent.parent == null)
				{
					Rotate ();
				}
				else if  (this == this.parent.left 
					&& this.parent == this.parent.parent.left)
				{
					// Zig-zig case: the parent is rotated above the grandparent first, then this
					// node is rotated above the parent.
					this.parent.Rotate ();
					Rotate ();
				}
				else if  (this == this.parent.right 
					&& this.parent == this.parent.parent.right)
				{
					this.parent.Rotate ();
					Rotate ();
				}
				else
				{
					// Zig-zag case: this node is rotated twice, first over its parent and then
					// over its former grandparent.
					Rotate ();
					Rotate ();
				}
			}
		}

		/// <summary>
		/// Builds a five-node tree by attaching and splaying nodes in turn. It returns nothing and
		/// affects only these local nodes.
		/// </summary>
		public static void RunExample ()
		{
			var node1 = new SplayNode();
			var node2 = new SplayNode();
			var node3 = new SplayNode();
			var node4 = new SplayNode();
			var node5 = new SplayNode();
			node3.SetRight (node4);
			node4.Splay ();
			node4.SetRight (node5);
			node5.Splay ();
			node3.SetLeft (node2);
			node2.Splay ();
			node2.SetLeft (node1);
			node1.Splay ();
			node4.Splay ();
		}
	}
}
