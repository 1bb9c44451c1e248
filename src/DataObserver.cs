/*
 * Central notification hub between data nodes and whoever displays them. Callers register per-node
 * callbacks through the Listener indexer, data code calls the static facade methods, and
 * DataListener forwards each event only to the callbacks set for that node. It also owns the
 * current selection, applying per-level rules about which selected nodes are dropped when new ones
 * are chosen, and the preview time that is broadcast to every registered node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

public class DataObserver
{
    /// <summary>
    /// Callbacks one node can register; any left null is skipped when its event fires.
    /// </summary>
    public class ListenerGroup
    {
        public Action<Node> OnNew;
        public Action<Node> OnModify;
        public Action<Node> OnRevoke;
        public Action<Node> OnRehierarchy;
        public Action<Node> OnVisible;
        public Action<bool> OnSelect;
        public Action<float> OnPreview;
    }

    public class DataListener
    {
        public Action<List<Node>> OnSelect;

        /// <summary>
        /// Per-node callback groups; a node is only notified once it has an entry here.
        /// </summary>
        private Dictionary<Node, ListenerGroup> _listener = new Dictionary<Node, ListenerGroup>();
        private List<Node> _selection = new List<Node>();
        private float previewTime = 0f;

        public ReadOnlyCollection<Node> Selection
        {
            get
            {
                return _selection.AsReadOnly();
            }
        }

        public ListenerGroup this[Node node]
        {
            // Creates an empty group on first access, so callers can assign callbacks directly
            // through this indexer.
            get
            {
                if (!_listener.ContainsKey(node))
                {
                    _listener.Add(node, new ListenerGroup());
                }
                return _listener[node];
            }
        }

        public float PreviewTime
        {
            get
            {
                return previewTime;
            }
        }

        public void Clear()
        {
            // Drops every registration and the selection list without firing any unselect
            // callbacks.
            _listener.Clear();
            _selection.Clear();
        }

        public void NotifyNew(Node parent, Node child)
        {
            if (_listener.ContainsKey(parent) && _listener[parent].OnNew != null)
            {
                // The event goes to the parent's OnNew, with the new child as argument.
                _listener[parent].OnNew(child);
            }
        }

        public void NotifyModify(Node node)
        {
            if (node == null)
            {
                return;
            }
            if (_listener.ContainsKey(node) && _listener[node].OnModify != null)
            {
                _listener[node].OnModify(node);
            }
        }

        public void NotifyVisible(Node node)
        {
            if (node == null)
            {
                return;
            }
            if (_listener.ContainsKey(node) && _listener[node].OnVisible != null)
            {
                _listener[node].OnVisible(node);
            }
        }

        public void NotifyRevoke(Node node)
        {
            if (_listener.ContainsKey(node) && _listener[node].OnRevoke != null)
            {
                _listener[node].OnRevoke(node);
            }
            // Remove with revoke routes each child through NotifyRevoke, so parents get OnRevoke
            // before their descendants, and every node in the subtree loses its registration.
            Remove(node, true);
        }

        public bool IsSelected(Node node)
        {
            // Compares nodes by reference.
            return _selection.Find(var => var == node) != null;
        }

        public void NotifySelect(List<Node> nodes, bool add)
        {
            // An empty request changes nothing, not even the existing selection.
            if (nodes.Count == 0)
            {
                return;
            }
            //先执行清理工作
            if (add)
            {
                // Additive mode, used by MultiSelect, keeps selected pages and unselects
                // everything else before appending.
                var temp = _selection.Where(var => !(var is PageNode)).ToList();
                foreach (var item in temp)
                {
                    NotifyUnSelect(item);
                }
            }
            else
            {
                // Replace mode clears according to the first node's level; any level not listed
                // here unselects nothing before the new nodes are appended.
                switch (nodes[0].Level)
                {
                    case NodeLevel.page:
                        // Copied because NotifyUnSelect removes from _selection while the loop is
                        // walking it; only pages, assets and actions are unselected here.
                        var deselect_parents = new List<Node>(_selection);
                        foreach (var deselect_node in deselect_parents)
                        {
                            if (deselect_node is PageNode || deselect_node is AssetNode || deselect_node is ActionNode)
                            {
                                NotifyUnSelect(deselect_node);
                            }
                            if (deselect_node is PageNode)
                            {
                                foreach (var item in deselect_node.Children)
                                {
                                    // For each previously selected page, the registrations of its
                                    // children and their descendants are dropped without revoke
                                    // callbacks.
                                    Remove(item);
                                }
                            }
                        }
                        break;
                    case NodeLevel.asset:
                        var deselect_asset_sub_action = _selection.Where(var => var is ActionNode).ToList();
                        foreach (var deselect_node in deselect_asset_sub_action)
                        {
                            NotifyUnSelect(deselect_node);
                        }
                        // Only the first selected asset is unselected.
                        var reselect = _selection.Find(var => var is AssetNode);
                        if (reselect != null)
                        {
                            NotifyUnSelect(reselect);
                        }
                        break;
                    case NodeLevel.action:
                        var deselect_action_asset = _selection.Where(var => var is ActionNode).ToList();
                        foreach (var deselect_node in deselect_action_asset)
                        {
                            NotifyUnSelect(deselect_node);
                        }
                        reselect = _selection.Find(var => var is AssetNode);
                        if (reselect != null)
                        {
                            NotifyUnSelect(reselect);
                        }
                        // The action's parent is put first, so it is selected alongside the action
                        // and appears in the OnSelect list.
                        nodes.Insert(0, nodes[0].Parent);
                        break;
                    case NodeLevel.backMusic:
                        deselect_parents = new List<Node>(_selection);
                        foreach (var item in deselect_parents)
                        {
                            if (item is BackMusicNode)
                            {
                                NotifyUnSelect(item);
                            }
                        }
                        break;
                }
            }
            // Nodes are appended, then each gets OnSelect(true), and then the global OnSelect
            // receives the same list, including any parent inserted above.
            _selection.AddRange(nodes);
            foreach (var node in nodes)
            {
                if (_listener.ContainsKey(node) && _listener[node].OnSelect != null)
                {
                    _listener[node].OnSelect(true);
                }
            }
            if (OnSelect != null)
            {
                OnSelect(nodes);
            }
        }

        public void NotifyUnSelect(Node node)
        {
            // Unselecting a node that is not selected fires nothing.
            if (!IsSelected(node))
            {
                return;
            }
            if (_listener.ContainsKey(node) && _listener[node].OnSelect != null)
            {
                _listener[node].OnSelect(false);
            }
            _selection.Remove(node);
        }

        public void NotifyRehierarchy(Node node)
        {
            if (_listener.ContainsKey(node) && _listener[node].OnRehierarchy != null)
            {
                _listener[node].OnRehierarchy(node);
            }
        }

        public void NotifyPreview(float time, bool audio_off = false)
        {
            previewTime = time;
            foreach (var node in _listener.Keys)
            {
                bool valid = true;
                // When audio_off is set, audio asset nodes are skipped, while every other
                // registered node receives the new time.
                if (node is AssetNode && (node as AssetNode).AssetType == AssetType.audio && audio_off)
                {
                    valid = false;
                }
                if (_listener[node].OnPreview != null && valid)
                {
                    _listener[node].OnPreview(time);
                }
            }
        }

        /// <summary>
        /// Recursively drops registrations for the node and its descendants; with nofity_revoke
        /// true, children go through NotifyRevoke and get OnRevoke first.
        /// </summary>
        public void Remove(Node node, bool nofity_revoke = false)
        {
            foreach (var item in node.Children)
            {
                if (nofity_revoke)
                {
                    NotifyRevoke(item);
                }
                else
                {
                    Remove(item);
                }
            }
            _listener.Remove(node);
        }
    }

    /// <summary>
    /// A single shared listener instance sits behind all the static methods below.
    /// </summary>
    public static DataListener Listener = new DataListener();

    /// <summary>
    /// Holds the last time passed to Preview, as Listener.PreviewTime does.
    /// </summary>
    public static float PreviewTime = 0.0f;

    public static ReadOnlyCollection<Node> Selection
    {
        get
        {
            return Listener.Selection;
        }
    }

    public static void New(Node parent, Node child)
    {
        Listener.NotifyNew(parent, child);
    }

    public static void Modify(Node node)
    {
        Listener.NotifyModify(node);
    }

    public static void Revoke(Node node)
    {
        Listener.NotifyRevoke(node);
    }

    /// <summary>
    /// Replaces the selection with just this node, following the level rules.
    /// </summary>
    public static void Select(Node node)
    {
        var nodes = new List<Node>();
        nodes.Add(node);
        MultipleSelect(nodes);
    }

    public static void UnSelect(Node node)
    {
        Listener.NotifyUnSelect(node);
    }

    public static void Visible(Node node)
    {
        Listener.NotifyVisible(node);
    }

    public static void MultipleSelect(List<Node> nodes)
    {
        Listener.NotifySelect(nodes, false);
    }

    /// <summary>
    /// Adds one node to the selection, keeping selected pages and unselecting other nodes.
    /// </summary>
    public static void MultiSelect(Node node)
    {
        var nodes = new List<Node>();
        nodes.Add(node);
        Listener.NotifySelect(nodes, true);
    }

    public static void Rehierarchy(Node node)
    {
        Listener.NotifyRehierarchy(node);
    }

    public static void Preview(float time, bool audio_off = false)
    {
        PreviewTime = time;
        Listener.NotifyPreview(time, audio_off);
    }

    /// <summary>
    /// Drops registrations for the node's subtree without OnRevoke callbacks, unlike Revoke.
    /// </summary>
    public static void Unobserve(Node node)
    {
        Listener.Remove(node);
    }

    public static bool IsSelected(Node node)
    {
        return Listener.IsSelected(node);
    }
}

public static class NodeEx
{
    /// <summary>
    /// Extension shortcut that queries the shared selection.
    /// </summary>
    public static bool IsSelected(this Node node)
    {
        return DataObserver.IsSelected(node);
    }
}
