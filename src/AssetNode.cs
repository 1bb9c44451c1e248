/*
 * Base for nodes placed on a page, whose children are nested asset nodes and action nodes kept in
 * one ordered child list. It finds its page by walking up the parents, fetches its resource from
 * that page by title, and lists child assets and actions. For actions of one type taken in child
 * order, it finds the previous and next action and derives the start and duration limits that
 * ActionNode's setters clamp to. This keeps same-type actions from overlapping and within
 * PageNode.MAX_TIME_LENGTH. Title, type and visibility are saved to and read from XML attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
[System.Serializable]
public abstract class AssetNode : Node
{
    public string AssetTitle;
    protected AssetType _asset_type;
    private bool _is_visible;

    public AssetNode() { _is_visible = true; }
    /// <summary>
    /// New asset nodes are visible; this constructor defaults the type to image.
    /// </summary>
    public AssetNode(AssetType asset_type = AssetType.image) { _asset_type = asset_type; _is_visible = true; }


    public Asset AssetResource
    {
        get
        {
            return ParentPage.AssetResources[AssetTitle];
        }
    }
    public AssetType AssetType
    {
        get
        {
            return _asset_type;
        }
    }
    public  bool IsVisible
    {
        get
        {
            return _is_visible;
        }
        set
        {
            _is_visible = value;
        }
    }
    /// <summary>
    /// True only when the node and each AssetNode above it are visible, recursing upward until it
    /// reaches the node whose parent is a page.
    /// </summary>
    public bool ParentVisible(Node node)
    {
        if (node.Parent is PageNode)
        {
            return (node as AssetNode).IsVisible;
        }
        if (!(node as AssetNode).IsVisible)
            return false;
        return ParentVisible(node.Parent);
    }
    /// <summary>
    /// 获取元件所包含动作的结束时间
    /// </summary>
    /// <returns></returns>
    public float GetActionEndTime()
    {
        // The latest End among this node's actions and, recursively, its nested assets; 0 when
        // there are none.
        float endTime = 0;
        float endtime_ = 0;
        foreach (var asset in Assets)
        {
            endtime_ = asset.GetActionEndTime();
            if (endtime_ > endTime)
            {
                endTime = endtime_;
            }
        }
        foreach (var action in Actions)
        {
            endtime_ = action.End;
            if (endtime_ > endTime)
            {
                endTime = endtime_;
            }
        }
        return endTime;
    }

    public override void BackFromBackUpData(Node node)
    {
        base.BackFromBackUpData(node);
        AssetNode asset = node as AssetNode;
        // The base restore runs first, then the asset type and visibility are copied from the
        // backup.
        _asset_type = asset._asset_type;
        _is_visible = asset._is_visible;
    }
    public override void SaveNodeData(XmlElement xmlnode, XmlDocument doc_)
    {
        base.SaveNodeData(xmlnode, doc_);
        // The title is saved as uniqueName and visibility as bool text; ReadNodeData reads the
        // same names.
        XmlNodeOperate.AddAttributeName(xmlnode,
            new Attribute("uniqueName", AssetTitle),
            new Attribute("type", _asset_type.ToString()),
            new Attribute("isVisible", IsVisible.ToString()));
    }
    public override void ReadNodeData(XmlElement xml_node)
    {
        base.ReadNodeData(xml_node);
        AssetTitle = XmlDataParse.StringDataParaseValue(xml_node, "uniqueName");
        _asset_type = XmlDataParse.AssetTypeDataParaseValue(xml_node, "type");
        IsVisible = XmlDataParse.BoolDataParaseValue(xml_node, "isVisible");
    }

    /// <summary>
    /// 元件在当前页面中的线性下标
    /// </summary>
    public int LinearIndex
    {
        get
        {
            List<Node> linear_nodes = new List<Node>();
            // Preorder list of the page's asset nodes, excluding actions. For page children A
            // (holding B) and C, the list is A, B, C and C gets index 2.
            ParentPage.Children.Select(var => var as AssetNode)
                                .ToList()
                                    .ForEach(var => var._ToLinear(linear_nodes));
            return linear_nodes.IndexOf(this);
        }
    }
    /// <summary>
    /// 此动作中进行设置的元件节点
    /// </summary>
    public List<AssetNode> Assets
    {
        get
        {
            return Children.Where(var => var is AssetNode)
                        .Select(var => var as AssetNode)
                            .ToList();
        }
    }
    /// <summary>
    /// 所包含的动作
    /// </summary>
    public List<ActionNode> Actions
    {
        get
        {
            return Children.Where(var => var is ActionNode)
                        .Select(var => var as ActionNode)
                            .ToList();
        }
    }
    /// <summary>
    /// 获取所在页面
    /// </summary>
    public PageNode ParentPage
    {
        get
        {
            // A detached node has no page. Otherwise the walk climbs parents until it meets a
            // PageNode.
            if (Parent == null)
                return null;
            Node ptr = Parent;
            while (!(ptr is PageNode))
            {
                ptr = ptr.Parent;
            }
            return ptr as PageNode;
        }
    }

    /// <summary>
    /// 插入一个元件动作，如果非动作节点则插入在动作的前面
    /// </summary>
    /// <param name="child">元件或者动作</param>
    public override void AddChild(Node child, NodeLevel theLevel = NodeLevel.max)
    {
        if (child is ActionNode)
        {
            // Actions are appended to the end of the children and return without the hierarchy
            // notifications that other children trigger.
            base.AddChild(child, NodeLevel.max);
            return;
        }
        InsertChild(child,-1);
        if (ParentPage != null)
        {
            // Notifications are sent only when the node is already on a page.
            DataObserver.Rehierarchy(ParentPage);
            DataObserver.Modify(this);
        }
    }
    public override void InsertChild(Node child,int index = -1)
    {
        base.InsertChild(child, index );
    }

    /// <summary>
    /// 将节点和子树按先序遍历顺序加入列表
    /// </summary>
    /// <param name="linear_nodes"></param>
    void _ToLinear(List<Node> linear_nodes)
    {
        linear_nodes.Add(this);
        foreach (var list_item in Assets)
        {
            list_item._ToLinear(linear_nodes);
        }
    }

    public List<ActionNode> ActionList(ActionType type)
    {
        // Keeps child order, which is the sequence that PreActionOf, NextActionOf and the
        // animation code rely on.
        return Children.Where(var => var is ActionNode && (var as ActionNode).Type == type)
            .Select(var => var as ActionNode)
                .ToList();
    }
    /// <summary>
    /// 获取对此action进行赋值的先前动作，如果不存在，说明action 的参数是文件中所保存的初始值
    /// </summary>
    /// <param name="action">当前动作</param>
    /// <returns>参数赋值动作</returns>
    public ActionNode PreActionOf(ActionNode action)
    {
        // The last same-type action before the given one in child order, or null when it is the
        // first.
        ActionNode action__ = null;
        foreach (var action_ in ActionList(action.Type))
        {
            if (action_ != action)
                action__ = action_;
            else
                break;
        }
        return action__;
    }
    public ActionNode NextActionOf(ActionNode action)
    {
        // The same-type action right after the given one, or null when it is last.
        ActionNode action__ = null;
        List<ActionNode> actions = ActionList(action.Type);
        for (int i = 0; i < actions.Count; i++)
        {
            if (action == actions[i] && i < actions.Count-1)
                action__ = actions[i+1];
        }
        return action__;
    }

    public float ActionStartTimeLimitMin(ActionNode action)
    {
        var pre = PreActionOf(action);
        if (pre == null)
            return 0;
        // An action may start no earlier than its predecessor of the same type ends.
        return pre.Start + pre.Duration;
    }
    public float ActionStartTimeLimitMax(ActionNode action)
    {
        var next = NextActionOf(action);
        if (next == null)
            return PageNode.MAX_TIME_LENGTH - action.Duration;
        // An action must end by the time the next same-type action starts. If the previous one
        // ends at 1.0, the next starts at 3.0 and the duration is 0.5, the start lies between 1.0
        // and 2.5.
        return next.Start - action.Duration;
    }
    public float ActionDurationLimitMax(ActionNode action)
    {
        var next = NextActionOf(action);
        if (next == null)
            return PageNode.MAX_TIME_LENGTH - action.Start;
        // The duration may stretch only up to the next same-type action's start, or to the page
        // maximum.
        return next.Start - action.Start;
    }
}
