/*
 * Lists the nodes of a tree view breadth first and lazily through a queue: top-level nodes first,
 * then each level's children in order.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Extensions
{
	/// <summary>
	/// Extensions for <see cref="TreeView"/> collections.
	/// </summary>
	public static class TreeViewExtensions
	{
		public static IEnumerable<TreeNode> FlattenNodes(this TreeView tree)
		{
			Queue<TreeNode> nodeStack = new Queue<TreeNode>();

			//Initial queueing
			foreach (TreeNode node in tree.Nodes)
			{
				nodeStack.Enqueue(node);
			}

			while (nodeStack.Count > 0)
			{
				TreeNode node = nodeStack.Dequeue();

				if (node != null)
				{
					// Children are queued only after the caller resumes, so the sequence reflects
					// the tree as it is during iteration.
					yield return node;

					if (node.Nodes.Count > 0)
					{
						//Queue children
						foreach (TreeNode childNode in node.Nodes)
						{
							nodeStack.Enqueue(childNode);
						}
					}
				}
			}
		}
	}
}
