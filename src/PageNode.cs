/*
 * Page node that owns its asset resources, a switch animation, a background color, a screenshot
 * point and a sorted list of breaker times on its timeline. Breaker edits notify BackMusicManager
 * with the page's index and send DataObserver a Modify, and ModifyBreaker keeps each breaker 0.05
 * away from its neighbours. ReadNodeData restores these values from XML, moves the page to its
 * stored index among its siblings, and loads the imported-asset list. Selecting a page makes it
 * DataManage's current page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;

using System.Linq;
using UnityEngine;

[Serializable]
public class PageNode : Node
{
    /// <summary>
    /// page时间轴页长度
    /// </summary>
    public static int MAX_TIME_LENGTH = 30;
    public static readonly int BreakerMaxNum = 3;
    /// <summary>
    /// Used as the end time when AdjustEndTime finds no positive time.
    /// </summary>
    public static float BreakerDefaultValue = 1f;

    //page switch animation
    public enum PageSwitchAnim
    {
        Page_None,
        Page_MoveLeft,
        Page_MoveRight,
        Page_MoveUp,
        Page_MoveDown,
        Page_FadeOut
    }

    float _scene_total;
    private List<float> breakers = new List<float>();
    float _screen_shot_pt = 0.8f;
    Color backgroundColor = Color.black;
    PageSwitchAnim switchAnim;

    /// <summary>
    /// Excluded from binary serialization, so deep copies get a fresh value from Init.
    /// </summary>
    [NonSerialized]
    public long PageUniqueID;

    public AssetManager AssetResources = new AssetManager();

    public PageNode()
    {
        PageUniqueID = CreateUniqueID.NumUniqueId();
        // Registering through the indexer makes selecting this page set it as the current page.
        DataObserver.Listener[this].OnSelect = var => { if (var) { DataManage.Instance.CurrentPage = this; } };
    }

    public ReadOnlyCollection<float> Breakers
    {
        get { return breakers.AsReadOnly(); }
    }

    public float ScreenShotPoint
    {
        get
        {
            // Rounded to two decimals by formatting and parsing, so 0.8333 reads back as 0.83.
            return float.Parse(_screen_shot_pt.ToString("F2"));
        }
        set
        {
            _screen_shot_pt = value;
            DataObserver.Modify(this);
        }
    }

    public Color BackgroundColor
    {
        get { return backgroundColor; }
        set { backgroundColor = value; }
    }

    public float Current_Scene
    {
        get
        {
            // _scene_total is set to the breaker count when read from XML, so this starts at 0 and
            // falls by one for each breaker added afterwards.
            return _scene_total - Breakers.Count;
        }
    }

    public PageSwitchAnim SwitchAnim
    {
        get { return switchAnim; }
        set { switchAnim = value; }
    }

    public int AssetHandlerCount
    {
        get
        {
            return Children.Count;
        }
    }

    public override void Init()
    {
        base.Init();
        PageUniqueID = CreateUniqueID.NumUniqueId();
    }

    public bool AssetImported
    {
        get
        {
            // True only when the page has no children.
            return AssetHandlerCount == 0;
        }
    }

    public override void AddChild(Node child, NodeLevel theLevel = NodeLevel.max)
    {
        base.AddChild(child, theLevel);
        DataObserver.Rehierarchy(this);
    }

    //scene
    public void AddBreaker(float time)
    {
        breakers.Add(time);
        // After sorting, the first entry equal to the new time gives its position: adding 2 to [1,
        // 3] yields [1, 2, 3] and reports position 1.
        breakers.Sort();
        for (int i = 0; i < breakers.Count; i++)
        {
            if (breakers[i] == time)
            {
                BackMusicManager.Instance.BreakerAdded(Index, i);
                break;
            }
        }
        DataObserver.Modify(this);
    }

    public void DelBreaker(int index)
    {
        breakers.RemoveAt(index);
        breakers.Sort();
        // Reports the removed position together with the page's own index.
        BackMusicManager.Instance.BreakerDeleted(Index, index);
        DataObserver.Modify(this);
    }

    public int BreakerCount()
    {
        return breakers.Count;
    }

    public float BreakerTime(int index)
    {
        if (index < 0 || index > breakers.Count - 1)
        {
            // Out-of-range indexes return 0 instead of throwing.
            return 0f;
        }
        return breakers[index];
    }

    public int FindBreakerIndex(float min, float max)
    {
        return breakers.FindIndex(var => var > min && var < max);
    }

    public void ModifyBreaker(int index, float value)
    {
        if (index < 0 || index > breakers.Count - 1)
        {
            return;
        }
        // Each breaker stays at least 0.05 from its neighbours, with the first at least 0.05 and
        // the last at most MAX_TIME_LENGTH: with [1, 2, 3], setting index 1 to 5 stores 2.95.
        var min = index == 0 ? 0.05f : breakers[index - 1] + 0.05f;
        var max = index == breakers.Count - 1 ? MAX_TIME_LENGTH : breakers[index + 1] - 0.05f;
        breakers[index] = Mathf.Clamp(value, min, max);
        DataObserver.Modify(this);
    }

    public void AdjustEndTime()
    {
        float timeMax = 0f;
        float time = 0f;
        // Every child is cast to AssetNode, and the latest action end time among them becomes the
        // starting end time.
        foreach (AssetNode item in Children)
        {
            time = item.GetActionEndTime();
            if (time > timeMax)
            {
                timeMax = time;
            }
        }

        // Breakers before the last one can push the end later, to 0.5 past a breaker beyond it:
        // assets ending at 4 with breakers [2, 6, 10] give 6.5.
        for (int i = 0; i < breakers.Count - 1; i++)
        {
            if (i >= breakers.Count - 1)
            {
                break;
            }
            time = breakers[i];
            if (time > timeMax)
            {
                timeMax = time + 0.5f;
            }
        }

        if (timeMax <= 0)
            timeMax = BreakerDefaultValue;

        // Needs at least one breaker. The last one becomes the end time, clamped by ModifyBreaker,
        // and the screenshot point is set to 80% of the unclamped value, which is 5.2 in the
        // example above.
        if (breakers[breakers.Count - 1] != timeMax)
        {
            ModifyBreaker(breakers.Count - 1, timeMax);
            ScreenShotPoint = timeMax * 0.8f;
        }
    }

    public float GetEndTime()
    {
        // The last breaker marks the page end; this needs at least one breaker.
        return breakers[breakers.Count - 1];
    }

    public override int CompareTo(Node other)
    {
        if (!(other is PageNode))
        {
            // A page sorts before any non-page node; pages compare by sibling position.
            return -1;
        }
        return Index - other.Index;
    }

    public PageNode NextPage()
    {
        if (Index >= Parent.Children.Count - 1)
        {
            return null;
        }
        // Returns null at either end, or when the neighbour is not a page.
        return Parent.Children[Index + 1] as PageNode;
    }

    public PageNode PreviousPage()
    {
        if (Index <= 0)
        {
            return null;
        }
        return Parent.Children[Index - 1] as PageNode;
    }

    public override void BackFromBackUpData(Node node)
    {
        base.BackFromBackUpData(node);
        var info = node as PageNode;
        // Copies the list so that the page and the backup do not share it.
        breakers = new List<float>(info.breakers);
        _scene_total = info._scene_total;
        _screen_shot_pt = info._screen_shot_pt;
        BackgroundColor = info.BackgroundColor;
    }

    public override void ReadNodeData(XmlElement xml_node)
    {
        base.ReadNodeData(xml_node);
        ScreenShotPoint = XmlDataParse.FloatDataParaseValue(xml_node, "screenShotPoint");
        PageUniqueID = XmlDataParse.LongDataParaseValue(xml_node, "uniqueID");

        //page switch anim
        try
        {
            // Matches the name case-insensitively; any exception falls back to Page_None.
            SwitchAnim = (PageSwitchAnim)System.Enum.Parse(typeof(PageSwitchAnim), XmlDataParse.StringDataParaseValue(xml_node, "transition"), true);
        }
        catch (Exception)
        {
            SwitchAnim = PageSwitchAnim.Page_None;
        }

        //背景颜色
        try
        {
            // Any parse failure falls back to black.
            BackgroundColor = new Color(XmlDataParse.FloatDataParaseValue(xml_node, "colorR"), XmlDataParse.FloatDataParaseValue(xml_node, "colorG")
            , XmlDataParse.FloatDataParaseValue(xml_node, "colorB"), XmlDataParse.FloatDataParaseValue(xml_node, "colorA"));
        }
        catch (Exception)
        {
            BackgroundColor = Color.black;
        }

        try
        {
            // The stored index is reduced by one before ChangeIndex; failures, such as a page
            // without a parent, are only logged.
            int dest_index = XmlDataParse.IntDataParaseValue(xml_node, "index") - 1;
            ChangeIndex(dest_index);
        }
        catch (Exception e)
        {
            Debug.Log("页的数据错误" + e);
        }

        var pageBreakersNode = xml_node.SelectNodes(XMLCommon.PagesBreakName);
        if (pageBreakersNode.Count > 0)
        {
            var breakersNode = (pageBreakersNode[0] as XmlElement).SelectNodes("breaker");
            foreach (XmlElement item in breakersNode)
            {
                string timeStr = XmlDataParse.StringDataParaseValue(item, "point");
                // Only positive points are kept, parsed with the invariant culture so a dot is
                // always the decimal separator.
                if (float.Parse(timeStr, CultureInfo.InvariantCulture) > 0)
                {
                    breakers.Add(float.Parse(timeStr, CultureInfo.InvariantCulture));
                }
            }
        }

        _scene_total = Breakers.Count;

        var assetNodes = xml_node.SelectNodes(XMLCommon.ImportAssetsNodeName);
        // Without an imported-asset element, AssetResources is left untouched.
        if (assetNodes.Count < 1)
            return;

        AssetResources.Load(assetNodes[0] as XmlElement);
    }
}
