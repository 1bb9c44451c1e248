/*
 * Singleton list of background music entries. The first child of each entry must be an ActionNode
 * with MusicActionParams, which mark a span from a start page and breaker to an end page and
 * breaker. When pages or breakers are inserted, deleted or moved, the matching method shifts those
 * indices so each span stays with the same content. OnPageBreakerChange compares the current page
 * and breaker with each visible span, keeps _curPlayList as the set now playing and reports which
 * entries to start and stop.
 */
using System;
using System.Collections.Generic;
using System.Xml;

// 背景音乐管理类（单例）
public class BackMusicManager
{
    public static readonly float FadeTime = 2;         // 事件播放的淡入淡出时间

    private static BackMusicManager _instance = null;
    /// <summary>
    /// Created on the first read of Instance and never replaced, since _instance is assigned only
    /// here.
    /// </summary>
    public static BackMusicManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BackMusicManager();
            }
            return _instance;
        }
    }

    private List<BackMusicNode> _backMusics = new List<BackMusicNode>();
    /// <summary>
    /// The wrapper is read-only, so entries are added and removed only through AddBackMusic,
    /// DeleteBackMusic and Clear.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<BackMusicNode> BackMusics
    {
        get
        {
            return _backMusics.AsReadOnly();
        }
    }
    public AssetManager AssetResources = new AssetManager();
    private List<BackMusicNode> _curPlayList = new List<BackMusicNode>();          // 当前需要播放的背景音乐的集合
    /// <summary>
    /// Returns the live list, so changes made by callers affect what OnPageBreakerChange treats as
    /// already playing.
    /// </summary>
    public List<BackMusicNode> CurPlayList
    {
        get
        {
            return _curPlayList;
        }
    }

    #region 方法
    /// <summary>
    /// 添加一个背景音乐 
    /// </summary>
    /// <param name="node"></param>
    public void AddBackMusic(BackMusicNode node)
    {
        // There is no duplicate check: a node added twice is visited twice, so the index-shift
        // methods adjust its span twice.
        _backMusics.Add(node);
    }

    /// <summary>
    /// 删除背景音乐节点 
    /// </summary>
    /// <param name="node"></param>
    public void DeleteBackMusic(BackMusicNode node)
    {
        // Remove drops only the first match, and Delete runs on the node even if it was not in the
        // list.
        _backMusics.Remove(node);
        node.Delete();
    }

    // 当删除了一个节拍的时候
    public void BreakerDeleted(int pageIndex, int sceneIndex)
    {
        foreach (BackMusicNode backMusic in _backMusics)
        {
            ActionNode actionNode = backMusic.Children[0] as ActionNode;
            MusicActionParams actionParams = actionNode.ActionParams as MusicActionParams;
            // Same-page span: a deleted breaker inside the span shortens it unless the span is a
            // single breaker, and one before it shifts both ends down. For example, with span 2..5
            // on page 3, deleting breaker 4 gives 2..4, deleting breaker 1 gives 1..4, and
            // deleting breaker 6 changes nothing.
            if (actionParams.StartPageNum == actionParams.EndPageNum)
            {
                if (pageIndex == actionParams.StartPageNum)
                {
                    if ((sceneIndex >= actionParams.StartBreakerNum) && (sceneIndex <= actionParams.EndBreakerNum))
                    {
                        if (actionParams.StartBreakerNum != actionParams.EndBreakerNum)
                        {
                            actionParams.EndBreakerNum -= 1;
                        }
                        else
                        {
                            // do nothing
                        }
                    }
                    else if (sceneIndex < actionParams.StartBreakerNum)
                    {
                        actionParams.StartBreakerNum -= 1;
                        actionParams.EndBreakerNum -= 1;
                    }
                    else
                    {
                        //do nothing
                    }
                }
                else
                {
                    // do nothing
                }
            }
            else
            {
                // Multi-page span: pages strictly between the ends hold neither end, so they are
                // skipped. On the start page only breakers before StartBreakerNum shift the start,
                // and on the end page breakers up to EndBreakerNum shift the end. Deleting the
                // start breaker itself keeps StartBreakerNum, so the span begins at whichever
                // breaker moves into that index.
                if ((pageIndex > actionParams.StartPageNum) && (pageIndex < actionParams.EndPageNum))
                {
                }
                else if (pageIndex == actionParams.StartPageNum)
                {
                    if (sceneIndex < actionParams.StartBreakerNum)
                    {
                        actionParams.StartBreakerNum -= 1;
                    }
                    else
                    {
                        // do nothing
                    }
                }
                else if (pageIndex == actionParams.EndPageNum)
                {
                    if (sceneIndex <= actionParams.EndBreakerNum)
                    {
                        actionParams.EndBreakerNum -= 1;
                    }
                    else
                    {
                        // do nothing
                    }
                }
                else
                {
                    // do nothing
                }
            }
        }
    }

    // 当删除了一个页的时候
    public void PageDeleted(int pageIndex)
    {
        foreach (BackMusicNode backMusic in _backMusics)
        {
            ActionNode actionNode = backMusic.Children[0] as ActionNode;
            MusicActionParams actionParams = actionNode.ActionParams as MusicActionParams;
            // Single-page span: deleting its own page or an earlier one moves it back one page,
            // and deleting its own page also resets it to breakers 0..0. For example, a span on
            // page 3 moves to page 2.
            if (actionParams.StartPageNum == actionParams.EndPageNum)
            {
                if (pageIndex <= actionParams.StartPageNum)
                {
                    if (pageIndex == actionParams.StartPageNum)
                    {
                        actionParams.StartBreakerNum = 0;
                        actionParams.EndBreakerNum = 0;
                    }
                    actionParams.StartPageNum -= 1;
                    actionParams.EndPageNum -= 1;
                }
                else
                {
                    // do nothing
                    continue;
                }
            }
            else
            {
                // Multi-page span: deleting any page from start to end pulls the end back one page
                // and resets the end breaker to 0, while the start stays. For example, pages 2..5
                // with page 3 deleted become 2..4, ending at breaker 0.
                if ((pageIndex >= actionParams.StartPageNum) && (pageIndex <= actionParams.EndPageNum))
                {
                    actionParams.EndPageNum -= 1;
                    actionParams.EndBreakerNum = 0;
                }
                else if (pageIndex < actionParams.StartPageNum)
                {
                    actionParams.StartPageNum -= 1;
                    actionParams.EndPageNum -= 1;
                }
                else
                {
                    // do nothing
                    continue;
                }
            }
        }
    }

    // 当插入了一个节拍的时候
    public void BreakerAdded(int pageIndex, int sceneIndex)
    {
        foreach (BackMusicNode backMusic in _backMusics)
        {
            ActionNode actionNode = backMusic.Children[0] as ActionNode;
            MusicActionParams actionParams = actionNode.ActionParams as MusicActionParams;
            // Same-page span: an insertion after the start and up to the end grows the span, and
            // one at or before the start shifts it. For example, with span 2..4, inserting at 3
            // gives 2..5, inserting at 2 gives 3..5, and inserting at 5 changes nothing.
            if (actionParams.StartPageNum == actionParams.EndPageNum)
            {
                if (pageIndex == actionParams.StartPageNum)
                {
                    if ((sceneIndex > actionParams.StartBreakerNum) && (sceneIndex <= actionParams.EndBreakerNum))
                    {
                        actionParams.EndBreakerNum += 1;
                    }
                    else if (sceneIndex <= actionParams.StartBreakerNum)
                    {
                        actionParams.StartBreakerNum += 1;
                        actionParams.EndBreakerNum += 1;
                    }
                    else
                    {
                        // do nothing
                    }
                }
                else
                {
                    // do nothing
                }
            }
            else
            {
                // Multi-page span: only the start and end pages matter, and an insertion at or
                // before either end's breaker pushes that end up by one.
                if ((pageIndex > actionParams.StartPageNum) && (pageIndex < actionParams.EndPageNum))
                {
                }
                else if (pageIndex == actionParams.StartPageNum)
                {
                    if (sceneIndex <= actionParams.StartBreakerNum)
                    {
                        actionParams.StartBreakerNum += 1;
                    }
                    else
                    {
                        // do nothing
                    }
                }
                else if (pageIndex == actionParams.EndPageNum)
                {
                    if (sceneIndex <= actionParams.EndBreakerNum)
                    {
                        actionParams.EndBreakerNum += 1;
                    }
                    else
                    {
                        // do nothing
                    }
                }
                else
                {
                    // do nothing
                }
            }
        }
    }

    // 当添加了一个页的时候
    public void PageAdded(int pageIndex)
    {
        foreach (BackMusicNode backMusic in _backMusics)
        {
            ActionNode actionNode = backMusic.Children[0] as ActionNode;
            MusicActionParams actionParams = actionNode.ActionParams as MusicActionParams;
            if (actionParams.StartPageNum == actionParams.EndPageNum)
            {
                // A page inserted at or before the span's page moves the span forward one page.
                if (pageIndex <= actionParams.StartPageNum)
                {
                    actionParams.StartPageNum += 1;
                    actionParams.EndPageNum += 1;
                }
                else
                {
                    // do nothing
                    continue;
                }
            }
            else
            {
                // An EndPageNum of -1 is read by OnPageBreakerChange as PageMaxValue, so it stays
                // -1 here. An insertion after the start page and up to the end page extends the
                // end and resets the end breaker to 0; for example, pages 2..4 with a page
                // inserted at 3 become 2..5.
                if (pageIndex <= actionParams.StartPageNum)
                {
                    actionParams.StartPageNum += 1;
                    if (actionParams.EndPageNum > -1)
                    {
                        actionParams.EndPageNum += 1;
                    }
                }
                else if ((pageIndex > actionParams.StartPageNum) && (pageIndex <= actionParams.EndPageNum))
                {
                    actionParams.EndPageNum += 1;
                    actionParams.EndBreakerNum = 0;
                }
                else
                {
                    // do nothing
                    continue;
                }
            }
        }
    }

    public void PageIndexChanged(int srcIndex, int destIndex)
    {
        // A move is a deletion at srcIndex followed by an insertion at destIndex, applied to the
        // indices left by the deletion. For example, a span on page 4 with page 1 moved to 6 goes
        // to page 3 and stays there.
        PageDeleted(srcIndex);
        PageAdded(destIndex);
    }

    /// <summary>
    /// 清除所有节点 
    /// </summary>
    public void Clear()
    {
        // Assets and the play list are emptied first; then Delete runs on every node before the
        // list itself is cleared.
        AssetResources.Clear();
        _curPlayList.Clear();
        for (int i = 0; i < _backMusics.Count; i++)
        {
            _backMusics[i].Delete();
        }
		_backMusics.Clear();
	}

    public void VisibleBackMusic(BackMusicNode node)
    {
        // OnPageBreakerChange skips hidden entries, so hiding one that is playing leaves it in
        // _curPlayList.
        node.IsVisible = !node.IsVisible;
    }

    public void ClearCurPlayList()
    {
        _curPlayList.Clear();
    }

    /// <summary>
    /// 当页面改变的时候，检查哪些音乐需要播放、中断
    /// </summary>
    /// <param name="pageIndex"> --当前打开的Page的index</param>
    /// <param name="sceneIndex"> --当前激活节拍的index</param>
    public void OnPageBreakerChange(int pageIndex , int sceneIndex , out List<BackMusicNode> deleteList , out List<BackMusicNode> newPlayList)
    {
        // Both out lists are new on each call. This method adds a node to _curPlayList only when
        // Find reports it absent, and removes it only when Find reports it present.
        deleteList = new List<BackMusicNode>();
        newPlayList = new List<BackMusicNode>();

        foreach (BackMusicNode backMusic in _backMusics)
        {
            if (!backMusic.IsVisible)
            {
                continue;
            }
            ActionNode actionNode = backMusic.Children[0] as ActionNode;
            MusicActionParams actionParams = actionNode.ActionParams as MusicActionParams;
            int endpageIndex = actionParams.EndPageNum;
            // An EndPageNum of -1 or less makes the span run to PageMaxValue; for example, start
            // page 2 with end -1 covers pages 2 through 20.
            if (endpageIndex <= -1)
            {
                endpageIndex = DataManage.Instance.PageMaxValue;
            }
            // Single-page span: it plays only on its page with the breaker between StartBreakerNum
            // and EndBreakerNum, and it is stopped anywhere else if it was playing.
            if (actionParams.StartPageNum == endpageIndex)
            {
                if (pageIndex == actionParams.StartPageNum)
                {
                    if ((sceneIndex >= actionParams.StartBreakerNum) && (sceneIndex <= actionParams.EndBreakerNum))
                    {
                        if (_curPlayList.Find(var => 
                        {
                            return var == backMusic;
                        }) == null)
                        {
                            newPlayList.Add(backMusic);
                            _curPlayList.Add(backMusic);
                        }
                    }
                    else
                    {
                        if (_curPlayList.Find(var => 
                        {
                            return var == backMusic;
                        }) != null)
                        {
                            deleteList.Add(backMusic);
                            _curPlayList.Remove(backMusic);
                        }
                    }
                }
                else
                {
                    if (_curPlayList.Find(var => 
                    {
                        return var == backMusic;
                    }) != null)
                    {
                        deleteList.Add(backMusic);
                        _curPlayList.Remove(backMusic);
                    }
                }
            }
            else
            {
                // Multi-page span from (1,2) to (3,0): at page 1, breaker 1 nothing starts; at
                // (1,2) it starts; at (2,5) nothing changes; at (3,1) it stops.
                if ((pageIndex > actionParams.StartPageNum) && (pageIndex < endpageIndex))
                {
                    if (_curPlayList.Find(var => 
                    {
                        return var == backMusic;
                    }) == null)
                    {
                        newPlayList.Add(backMusic);
                        _curPlayList.Add(backMusic);
                    }
                }
                else if ((pageIndex == actionParams.StartPageNum) && (sceneIndex >= actionParams.StartBreakerNum))
                {
                    if (_curPlayList.Find(var => 
                    {
                        return var == backMusic;
                    }) == null)
                    {
                        newPlayList.Add(backMusic);
                        _curPlayList.Add(backMusic);
                    }
                }
                else if ((pageIndex == endpageIndex) && (sceneIndex <= actionParams.EndBreakerNum))
                {
                    if (_curPlayList.Find(var => 
                    {
                        return var == backMusic;
                    }) == null)
                    {
                        newPlayList.Add(backMusic);
                        _curPlayList.Add(backMusic);
                    }
                }
                else
                {
                    if (_curPlayList.Find(var => 
                    {
                        return var == backMusic;
                    }) != null)
                    {
                        deleteList.Add(backMusic);
                        _curPlayList.Remove(backMusic);
                    }
                    else
                    {
                        //do  nothing
                    }
                }
            }
        }
    }
    public void ReadBackMusicData(XmlElement xml_node)
    {
        // The name is used as an XPath relative to xml_node. Only the first match is loaded, and
        // no match loads nothing.
        XmlNodeList nodeList = xml_node.SelectNodes(XMLCommon.ImportAssetsNodeName);
        if (nodeList.Count <= 0)
        {
            return;
        }
        AssetResources.Load(nodeList[0] as XmlElement);
    }
    #endregion
}
