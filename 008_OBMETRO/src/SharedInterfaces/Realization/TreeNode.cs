/*
 * Generic tree node holding a key, a string value, its parent and an ordered child list. Only
 * AddChild sets Parent, so nodes put straight into Children keep a null Parent, and RemoveChild
 * unlinks a child but leaves its Parent pointing here.
 */
using System.Collections.Generic;

namespace SharedInterfaces.Realization
{
    //Тривиальная реализация дерева
    public class TreeNode<T>
    {
        private readonly T _key;
        private readonly List<TreeNode<T>> _children = new List<TreeNode<T>>();

        public TreeNode(T key, string value = "")
        {
            _key = key;
            Value = value;
        }

        public TreeNode<T> this[int i]
        {
            get { return _children[i]; }
        }

        public TreeNode<T> Parent { get; private set; }

        public T Key { get { return _key; } }

        public string Value { get; set; }

        public List<TreeNode<T>> Children
        {
            get { return _children; }
        }

        public TreeNode<T> AddChild(T key, string value = "")
        {
            var node = new TreeNode<T>(key, value) { Parent = this };
            _children.Add(node);
            return node;
        }

        public bool RemoveChild(TreeNode<T> node)
        {
            var result = _children.Remove(node);
            return result;
        }
    }
}
