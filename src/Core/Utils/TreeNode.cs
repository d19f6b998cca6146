using System.Collections;
using System.Collections.Generic;

namespace Core.Utils
{
    /// <summary>
    /// Tree node whose direct children are held in a dictionary keyed by id; enumerating a node
    /// yields those children.
    /// </summary>
    class TreeNode : IEnumerable<TreeNode>
    {
        public TreeNode(string id)
        {
            m_ID = id;
        }

        public TreeNode Parent { get; private set; }

        public TreeNode GetChild(string id)
        {
            // Throws KeyNotFoundException for an unknown id, so check ContainsChild first.
            return m_children[id];
        }

        public string GetID()
        {
            return m_ID;
        }

        public bool ContainsChild(string id)
        {
            return m_children.ContainsKey(id);
        }

        public bool HasAnyChildren()
        {
            return m_children.Count > 0;
        }

        /// <summary>
        /// Detaches the item from its old parent before attaching it here. A duplicate id makes
        /// Dictionary.Add throw after that detach.
        /// </summary>
        public void Add(TreeNode item)
        {
            if (item.Parent != null)
            {
                item.Parent.m_children.Remove(item.m_ID);
            }

            item.Parent = this;
            m_children.Add(item.m_ID, item);
        }

        public IEnumerator<TreeNode> GetEnumerator()
        {
            return m_children.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get { return m_children.Count; }
        }
        string m_ID;
        Dictionary<string, TreeNode> m_children = new Dictionary<string, TreeNode>();
    }
}
