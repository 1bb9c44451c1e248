/*
 * Tree node with a name, display name and level, linked to a parent and an ordered child list.
 * Structural changes go through InsertChild or DetachFromParent, which report Modify to
 * DataObserver for the affected nodes, and AddChild also assigns a level and reports New. Parent
 * and children are left out of binary serialization, so DeepCloneNode copies each node alone and
 * rebuilds the tree with AddChild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;

[Serializable]
public class Node : IComparable<Node>
{
    private string _name;
    private string _ShowName;
    private NodeLevel _level;
    //data serialization
    [NonSerialized]
    private Node _parent;
    [NonSerialized]
    private List<Node> _children;

    public SaveXmlMode SaveMode = SaveXmlMode.Normal;

    public Node()
    {
        Name = this.GetType().ToString();
        _children = new List<Node>();
    }

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    public string ShowName
    {
        get { return _ShowName; }
        set { _ShowName = value; }
    }

    public virtual Node Parent
    {
        get
        {
            return _parent;
        }
        set
        {
            // Assigning a parent detaches the node first and then appends it through InsertChild,
            // so unlike AddChild it keeps the current level and sends no New notification.
            DetachFromParent();
            if (value != null)
            {
                value.InsertChild(this);
            }
        }
    }

    public ReadOnlyCollection<Node> Children
    {
        get
        {
            return _children.AsReadOnly();
        }
    }

    public int Index
    {
        get
        {
            // Linear search by reference through the parent's children; it needs a parent, and
            // gives -1 only if the node is missing from that list.
            for (int i = 0; i < Parent.Children.Count; i++)
            {
                if (this == Parent.Children[i])
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public NodeLevel Level
    {
        get { return _level; }
        set { _level = value; }
    }

    public int Depth
    {
        get
        {
            // A root counts as 1, so a child of a root has depth 2.
            int depth = 1;
            Node node = Parent;
            while (node != null)
            {
                node = node.Parent;
                depth++;
            }
            return depth;
        }
    }

    public virtual void Init()
    {
        _children = new List<Node>();
    }

    public virtual void AddChild(Node child, NodeLevel theLevel = NodeLevel.max)
    {
        // The level defaults to one above the parent's; any child of a back-music node is forced
        // to action level, overriding an explicit level.
        child._level = (theLevel == NodeLevel.max ? _level + 1 : theLevel);
        if (_level == NodeLevel.backMusic)
        {
            child._level = NodeLevel.action;
        }
        InsertChild(child);
        // InsertChild has already sent its Modify notifications, so the parent's OnNew sees the
        // child attached.
        DataObserver.New(this, child);
    }

    public virtual void InsertChild(Node child, int index = -1)
    {
        // -1 appends at the end; any other value inserts before that position.
        index = index == -1 ? _children.Count : index;
        child._parent = this;
        _children.Insert(index, child);
        DataObserver.Modify(this);
        DataObserver.Modify(child);
    }

    public virtual void Delete()
    {
        // Revoke runs first, while the node is still attached, and it also revokes and unregisters
        // all descendants before the node leaves its parent.
        DataObserver.Revoke(this);
        DetachFromParent();
    }

    public virtual void DetachFromParent()
    {
        if (_parent != null)
        {
            _parent._children.Remove(this);
            // Siblings are notified because their Index values may have shifted.
            foreach (var item in _parent._children)
            {
                DataObserver.Modify(item);
            }
        }
        // With no parent this passes null, which NotifyModify ignores.
        DataObserver.Modify(_parent);
        _parent = null;
    }

    public virtual void Replace(Node target, Node source)
    {
    }

    public virtual void ChangeIndex(int destIndex)
    {
        // destIndex counts positions before this node is removed; detaching shifts later siblings
        // down by one, so a node at index 1 moved to 4 is reinserted at 3.
        if (destIndex > Index)
        {
            destIndex--;
        }

        var dest_parent = _parent;
        DetachFromParent();
        dest_parent.InsertChild(this, destIndex);
    }

    public virtual bool IsParentOf(Node node)
    {
        for (Node temp = node.Parent; temp != null; temp = temp.Parent)
        {
            if (temp == this)
                return true;
        }
        return false;
    }

    public virtual Node Clone
    {
        get
        {
            // Shallow copy that shares the child list and the parent reference with the original.
            return MemberwiseClone() as Node;
        }
    }

    public virtual int CompareTo(Node other)
    {
        return Index - other.Index;
    }

    public virtual void BackFromBackUpData(Node node)
    {
        // Restores only the plain fields; parent and children stay as they are.
        _name = node._name;
        _ShowName = node._ShowName;
        _level = node._level;
        SaveMode = node.SaveMode;
    }

    public virtual void SaveNodeData(XmlElement xmlnode, XmlDocument doc_)
    {
    }

    public virtual void ReadNodeData(XmlElement xml_node)
    {
        Name = xml_node.GetAttribute("name");
    }

    /// <summary>
    /// 当前节点进行深拷贝，并生成该节点的子节点完全与原节点保持一致
    /// </summary>
    /// <returns></returns>
    public Node DeepCloneNode()
    {
        //对节点本身进行深拷贝
        Node node = ObjectCopier.DeepClone<Node>(this);
        // The deserialized copy has no child list, so Init gives it an empty one before the
        // children are rebuilt.
        node.Init();

        //对节点的子节点进行深拷贝
        node.DeepCloneChildren(this);
        return node;
    }

    /// <summary>
    /// 用于对Node进行深拷贝，类如PageNode，AssetNode,ActionNode,EventNode等
    /// </summary>
    /// <param name="srcNode"></param>
    public void DeepCloneChildren(Node srcNode)
    {
        foreach (Node node in srcNode.Children)
        {
            Node clone = ObjectCopier.DeepClone<Node>(node);
            clone.Init();
            // Passing the source's level keeps each clone's level, except under back-music nodes,
            // and fires New and Modify notifications for every rebuilt child.
            this.AddChild(clone, node.Level);
            clone.DeepCloneChildren(node);
        }
    }
}
