/*
 * Plays an episode made of pages, each page split into scenes by breaker times, in response to
 * remote requests and to per-frame updates. Play reads the episode XML once per source. Every page
 * change then follows the same chain: a CheckPageResource request, a screenshot of the outgoing
 * page, loading of the new page's assets, building a fresh page scene, and an animated swap into
 * view. Update advances play time only while both the page state and the asset state are Playing,
 * pauses at each breaker, and queues the next page once the last breaker is reached. All commands
 * share _current_page, _current_scene_index, _play_time, the three page-scene slots and the
 * handler lists, and IsResourceReady blocks most of them while a page load is pending.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Security;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.UI;

public class PlayManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so Instance returns null until this component has started.
    /// </summary>
    private static PlayManager _instance;

    public static PlayManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Replaced by LoadXml for each new source and set to null by _CloseClean; the state setters,
    /// the page count and the page-switch code all dereference it.
    /// </summary>
    public Episode Episode;
    /// <summary>
    /// The page being shown or loaded; DataManage.Instance.PreSelectPageNode keeps the page before
    /// it so a pending switch can be reverted.
    /// </summary>
    private PageNode _current_page;
    private Sprite _null_sprite;
    /// <summary>
    /// Three scene slots: _new_page_scene is built but not promoted yet, _cur_page_scene is the
    /// visible page, and _old_page_scene is the page animating out until SwitchPageDestroy removes
    /// it.
    /// </summary>
    private RectTransform _old_page_scene;
    private RectTransform _new_page_scene;
    private RectTransform _cur_page_scene;
    private GameObject _backMusicObj;
    /// <summary>
    /// When true, the next page is loaded in the background and waits until a "next" or "nextpage"
    /// command promotes it; when false it is shown as soon as it loads.
    /// </summary>
    private bool isSwitchPageNeedPause;
    /// <summary>
    /// Scene n of a page runs from Breakers[n-1] (or 0 when n is 0) to Breakers[n]; Update and
    /// _BreakEnd increment this value as each scene ends.
    /// </summary>
    private int _current_scene_index;
    /// <summary>
    /// Source of the loaded episode; Play reloads the XML only when a request names a different
    /// source.
    /// </summary>
    private string _current_paly_src = string.Empty;
    private PlayState _current_assets_play_state = PlayState.Stopped;
    private PlayState _page_play_state = PlayState.Stopped;

    private Sprite NullSprite
    {
        get
        {
            return _null_sprite;
        }
    }

    /// <summary>
    /// Setting this has side effects: Paused pauses the asset audio, Stopped stops it and notifies
    /// the remote side, and Playing or Loading only notify. Episode must not be null for the
    /// notifying states. Because Paused sends no notification, callers that need one send
    /// ChangePlayState themselves.
    /// </summary>
    public PlayState Assetsplay_state
    {
        get
        {
            return _current_assets_play_state;
        }
        set
        {
            _current_assets_play_state = value;
            switch (_current_assets_play_state)
            {
                case PlayState.Paused:
                    AudioHandler.Pause(_audio_handler_list);
                    break;
                case PlayState.Stopped:
                    AudioHandler.Stop(_audio_handler_list);
                    Communicate.SendRequest(RequestMethod.ChangePlayState, new ChangePlayState(value.ToString(), Episode.Name), null);
                    break;
                case PlayState.Playing:
                case PlayState.Loading:
                    Communicate.SendRequest(RequestMethod.ChangePlayState, new ChangePlayState(value.ToString(), Episode.Name), null);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Outer pause layer above Assetsplay_state, and Update advances only when both are Playing.
    /// Paused pauses back music and asset audio. Playing resumes only the back music; asset audio
    /// picks up again when Update calls AudioHandler.Play each frame. The side effects run before
    /// the new value is stored.
    /// </summary>
    private PlayState PagePlayState
    {
        get
        {
            return _page_play_state;
        }
        set
        {
            switch (value)
            {
                case PlayState.Paused:
                    PauseBackMusic();
                    AudioHandler.Pause(_audio_handler_list);
                    break;
                case PlayState.Playing:
                    ResumeBackMusic();
                    break;
                default:
                    break;
            }
            _page_play_state = value;
        }
    }

    /// <summary>
    /// Registers the singleton, loads shared resources and caps the frame rate at 30.
    /// </summary>
    private void Start()
    {
        _instance = this;
        _backMusicObj = Resources.Load<GameObject>("Prefabs/backMusicAsset");
        _null_sprite = Resources.Load<Sprite>("Sprites/Null");
        Application.targetFrameRate = 30;
    }

    /// <summary>
    /// The first block matches IsResourceReady to the requested page. param must be a PlayParam
    /// whose page is 1-based. Example: ResourceRequestPageIndex is 2 and IsResourceReady is false,
    /// so a request for page 3 is taken as the pending page's resources being ready and the flag is
    /// set to true. A request for any other page marks the resources not ready.
    /// </summary>
    public void Play(RequestData request_data)
    {
        if ((request_data.param as PlayParam).page - 1 != ResourceRequestPageIndex)
        {
            isSwitchPageNeedPause = false;
            IsResourceReady = false;
        }
        else if (IsResourceReady == false)
        {
            IsResourceReady = true;
        }
        else
        {
            isSwitchPageNeedPause = false;
        }

        // A different src means a different episode: earlier state is torn down and the XML is
        // read again before the page is checked.
        bool isNewEpisode = _current_paly_src != (request_data.param as PlayParam).src;
        if (isNewEpisode)
        {
            _CloseClean();
            _current_paly_src = (request_data.param as PlayParam).src;
            LoadXml(request_data, () =>
            {
                _RevertNewPage();
                if (_SwitchPageCheckIndex(request_data))
                {
                    Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "read episode xml succeed");
                    needLoadBackMusic = true;
                    // _CheckPageResource overwrites needLoadBackMusic with its second argument, so
                    // back music resources are loaded only on this new-episode path.
                    _CheckPageResource(request_data, isNewEpisode);
                }
            }, () =>
            {
                // Clearing the source lets a retry with the same src attempt the load again.
                _current_paly_src = string.Empty;
                Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "read episode xml error");
            });
        }
        else
        {
            // Same episode: drop any page that was built but not shown, then request the page
            // directly.
            _RevertNewPage();
            if (_SwitchPageCheckIndex(request_data))
            {
                Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "read episode xml succeed");
                needLoadBackMusic = true;
                _CheckPageResource(request_data, isNewEpisode);
            }
        }
    }

    /// <summary>
    /// failCallback runs only for exceptions that propagate out of the XMLLoader.ReadXml call
    /// itself. On success the callback rebuilds Episode from the root element and registers any
    /// back music before successCallback runs.
    /// </summary>
    private void LoadXml(RequestData requestData, Action successCallback, Action failCallback)
    {
        try
        {
            XMLLoader.ReadXml((requestData.param as PlayParam).src + XMLCommon.EpisodeXMLFileName, () =>
            {
                XmlElement root = XMLLoader.GetRootElement();
                // Enum.Parse throws ArgumentException when the imageFormat attribute is not a name
                // in AssetLoader.ImageFormat.
                AssetLoader.Format = (AssetLoader.ImageFormat)Enum.Parse(typeof(AssetLoader.ImageFormat), root.GetAttribute("imageFormat"));
                Debug.Log("Load success! verstion " + root.GetAttribute("version") + " image format " + AssetLoader.Format);
                // Only the first pages element is parsed, and its page nodes become children of
                // Episode.
                XmlElement pagesElement = root.GetElementsByTagName(XMLCommon.PagesNodeName)[0] as XmlElement;
                Episode = new Episode();
                Episode.ReadNodeData(root);
                Episode.Name = (requestData.param as PlayParam).ep;
                XMLLoader.ParseRecursively(NodeLevel.page, pagesElement, Episode);
                // Back music is optional. Only the first matching element is read, and each parsed
                // child is registered with BackMusicManager as a BackMusicNode.
                XmlNodeList backMusicNodes = root.SelectNodes(XMLCommon.BackMusicNodeName);
                if (backMusicNodes.Count > 0)
                {
                    XmlElement backMusicElement = backMusicNodes[0] as XmlElement;
                    BackMusicManager.Instance.ReadBackMusicData(backMusicElement);
                    DataManage.Instance.BackMusics = new Node();
                    XMLLoader.ParseRecursively(NodeLevel.backMusic, backMusicElement, DataManage.Instance.BackMusics);
                    foreach (Node node in DataManage.Instance.BackMusics.Children)
                    {
                        BackMusicManager.Instance.AddBackMusic(node as BackMusicNode);
                    }
                }
                successCallback();
            });
        }
        catch (Exception)
        {
            failCallback();
        }
    }

    /// <summary>
    /// Dispatches on the cmd string of a Control parameter. A command that matches no case gets no
    /// response. Close runs as a coroutine so it can wait a frame before responding.
    /// </summary>
    public void PlayControl(RequestData request_data)
    {
        switch ((request_data.param as Control).cmd)
        {
            case "pause":
                _AllPauseOrResume(request_data, PlayState.Paused);
                break;
            case "resume":
                _AllPauseOrResume(request_data, PlayState.Playing);
                break;
            case "next":
                _Next(request_data);
                break;
            case "nextpage":
                _NextPage(request_data);
                break;
            case "previous":
                _Previous(request_data);
                break;
            case "previouspage":
                _PreviouPage(request_data);
                break;
            case "replaybreak":
                _RePlayBreak(request_data);
                break;
            case "breakend":
                _BreakEnd(request_data);
                break;
            case "close":
                StartCoroutine(_Close(request_data));
                break;
        }
    }

    /// <summary>
    /// 保存图片Handle的列表
    /// </summary>
    private List<AssetHandler> _Image_handler_list = new List<AssetHandler>();
    /// <summary>
    /// 保存音频Handle的列表
    /// </summary>
    private List<AudioHandler> _audio_handler_list = new List<AudioHandler>();

    /// <summary>
    /// Read by _CoLoadPageResource to decide whether it also loads and waits for the back music
    /// resources.
    /// </summary>
    private bool needLoadBackMusic;

    /// <summary>
    /// True while the page-switch animation plays, and Update does nothing during that time.
    /// SwitchPageDestroy and _CloseClean clear it.
    /// </summary>
    public bool IsPlayingPageSwitch = false;

    /// <summary>
    /// 获取总页数
    /// </summary>
    private int _total_pages
    {
        get
        {
            int _pages = 0;
            foreach (Node node in Episode.Children)
            {
                if (node.Level == NodeLevel.page)
                {
                    _pages++;
                }
            }
            return _pages;
        }
    }
    /// <summary>
    /// 当前页对应的索引
    /// </summary>
    private int _current_page_index
    {
        get
        {
            return _current_page.Index + 1;
        }
    }

    /// <summary>
    /// Replays a scene. If a next page was built but not promoted, it is reverted first. The
    /// restored page's resources were unloaded during that load, so they are loaded again and a new
    /// scene replaces the visible one before the replay.
    /// </summary>
    private void _RePlayBreak(RequestData request_data)
    {
        if (IsResourceReady == false)
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "next: resource is not ready");
            return;
        }

        if (_RevertNewPage())
        {
            _co_load = StartCoroutine(_CoLoadPageResource(AssetLoader.AssetsPath, () =>
            {
                _InstantiateAssets(request_data);

                // _cur_page_scene is nulled before the slot rotation below, so _old_page_scene
                // ends up null and no outgoing page is animated.
                Destroy(_cur_page_scene.gameObject);
                _cur_page_scene = null;

                // Paused makes _RePlayBreakNormal take the step-back branch. Example: with
                // Breakers [5,10,15], reaching the page end left the index at 3, so the replay
                // seeks to 10 with the index set to 2.
                Assetsplay_state = PlayState.Paused;
                _new_page_scene.gameObject.SetActive(true);
                _old_page_scene = _cur_page_scene;
                _cur_page_scene = _new_page_scene;
                _new_page_scene = null;
                _RePlayBreakNormal(request_data);
            }));
        }
        else
        {
            _RePlayBreakNormal(request_data);
        }
    }

    /// <summary>
    /// While Playing, the current scene restarts: index 2 seeks to Breakers[1]. While Paused or
    /// Stopped, the index already points past the scene that just finished, so it steps back one:
    /// index 2 gives replayIndex 1, which seeks to Breakers[0] and sets the index to 1, and
    /// replayIndex 0 seeks to 0.
    /// </summary>
    private void _RePlayBreakNormal(RequestData request_data)
    {
        switch (Assetsplay_state)
        {
            case PlayState.Playing:
                if (_current_scene_index == 0)
                {
                    _play_time = 0;
                }
                else
                {
                    _play_time = _current_page.Breakers[_current_scene_index - 1];
                }
                break;
            case PlayState.Paused:
            case PlayState.Stopped:
                int replayIndex = _current_scene_index - 1;
                if (replayIndex == 0)
                {
                    _play_time = 0;
                    _current_scene_index = 0;
                }
                else
                {
                    _play_time = _current_page.Breakers[replayIndex - 1];
                    _current_scene_index = replayIndex;
                }
                break;
            default:
                break;
        }
        // Moves images and audio to the new time before playback resumes.
        _UpdatePageImageAudioWhileTimeSkip();
        Assetsplay_state = PlayState.Playing;
        Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "replay scene");
    }

    /// <summary>
    /// Ends the current scene at once, as Update does when play time reaches a breaker. It is valid
    /// only while Playing. It snaps to the scene's breaker time and pauses. If that was the last
    /// breaker it ends the episode or preloads the next page to wait for "next"; otherwise it
    /// reports the pause. The scene index is incremented in every Playing case.
    /// </summary>
    private void _BreakEnd(RequestData request_data)
    {
        if (IsResourceReady == false)
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "breakend: resource is not ready");
            return;
        }

        switch (Assetsplay_state)
        {
            case PlayState.Playing:
                RequestData requestData;
                _play_time = _current_page.BreakerTime(_current_scene_index);

                AssetHandler.Play(_Image_handler_list, _play_time);

                Assetsplay_state = PlayState.Paused;
                Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "break end");
                if (_current_scene_index >= _current_page.Breakers.Count - 1)
                {
                    Debug.Log("Page end");
                    loadTime = Time.time;
                    // Example: on page 3 of 3, 3 + 1 = 4 is more than 3, so the episode ends
                    // instead of loading another page.
                    if ((_current_page_index + 1) > _total_pages)
                    {
                        _CurEpPlayEnd();

                    }
                    else
                    {
                        // The next page loads in the background and stays hidden until a "next" or
                        // "nextpage" command promotes it.
                        isSwitchPageNeedPause = true;
                        requestData = new RequestData(string.Empty, string.Empty,
                         new PlayParam(false, 0, Episode.Name, _current_page_index + 1, string.Empty));
                        _CheckPageResource(requestData);
                    }

                }
                else
                {
                    Communicate.SendRequest(RequestMethod.ChangePlayState, new ChangePlayState(Assetsplay_state.ToString(), Episode.Name), null);
                }
                _current_scene_index++;
                break;
            default:
                Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "breakend: Assetsplay_state error");
                break;
        }
    }

    /// <summary>
    /// 资源是否加载完成的标志位
    /// 解决网页端发送过来的多个资源请求中，资源还未加载完成就切页的bug
    /// </summary>
    public bool IsResourceReady = true;
    public int ResourceRequestPageIndex = -1;

    /// <summary>
    /// Continuation of the CheckPageResource request. It turns the reply's ep, page and src into a
    /// PlayParam and starts the screenshot-and-load switch. A non-empty src in the reply becomes
    /// the asset root for the load.
    /// </summary>
    private void _PageResourceReady(RequestData request_data)
    {
        CheckPageResourceParam ret_check_page = request_data.param as CheckPageResourceParam;
        // 切页
        RequestData requestData = new RequestData(request_data.id, request_data.method,
                         new PlayParam(true, 0, ret_check_page.ep, ret_check_page.page, ret_check_page.src));
        _SwitchPage(requestData);
    }

    /// <summary>
    /// Goes back one scene. A built but unshown next page is reverted first, and the restored page
    /// is reloaded and rebuilt, as in _RePlayBreak.
    /// </summary>
    private void _Previous(RequestData request_data)
    {
        if (IsResourceReady == false)
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "next: resource is not ready");
            return;
        }

        if (_RevertNewPage())
        {
            _co_load = StartCoroutine(_CoLoadPageResource(AssetLoader.AssetsPath, () =>
             {
                 _InstantiateAssets(request_data);

                 Destroy(_cur_page_scene.gameObject);
                 _cur_page_scene = null;

                 Assetsplay_state = PlayState.Playing;
                 _new_page_scene.gameObject.SetActive(true);
                 _old_page_scene = _cur_page_scene;
                 _cur_page_scene = _new_page_scene;
                 _new_page_scene = null;
                 _PreviousNormal(request_data);
             }));
        }
        else
        {
            Assetsplay_state = PlayState.Paused;
            _PreviousNormal(request_data);
        }
    }


    /// <summary>
    /// A negative previousIndex on any page after the first moves to the previous page. On the
    /// first page it restarts scene 0 at time 0. Otherwise it seeks to the start of the previous
    /// scene: with Breakers [5,10,15], index 2 gives previousIndex 1, which seeks to 5 and sets the
    /// index to 1.
    /// </summary>
    private void _PreviousNormal(RequestData request_data)
    {
        int previousIndex = _current_scene_index - 1;
        Debug.Log("previousIndex:" + previousIndex);
        if (previousIndex < 0 && _current_page_index > 1)
        {
            isSwitchPageNeedPause = false;
            RequestData requestData = new RequestData(request_data.id, request_data.method,
               new PlayParam(false, 0, Episode.Name, _current_page_index - 1, string.Empty));
            if (_SwitchPageCheckIndex(requestData))
            {
                Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "previous");
                _CheckPageResource(requestData);
            }
        }
        else
        {
            if (previousIndex < 0)
                _play_time = 0;
            else
            {
                if (previousIndex == 0)
                {
                    _play_time = 0;
                }
                else
                {
                    _play_time = _current_page.Breakers[previousIndex - 1];
                }
                _current_scene_index--;
            }

            _UpdatePageImageAudioWhileTimeSkip();
            // Called after the scene index changes, because the back music update reads
            // _current_scene_index.
            UpdateBackMusicPlay_OnPageBreakerChange();
            Assetsplay_state = PlayState.Playing;
            Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "previous");
        }
    }

    /// <summary>
    /// While Playing it skips to the next scene: with Breakers [5,10,15], index 0 becomes 1 and
    /// seeks to 5. Going past the last breaker ends the episode or switches to the next page
    /// without waiting. While Paused it either promotes a waiting next page or resumes the current
    /// scene from the breaker where it stopped.
    /// </summary>
    private void _Next(RequestData request_data)
    {
        if (IsResourceReady == false)
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "next: resource is not ready");
            return;
        }

        switch (Assetsplay_state)
        {
            case PlayState.Playing:
                _current_scene_index++;
                if (_current_scene_index >= _current_page.Breakers.Count)
                {
                    isSwitchPageNeedPause = false;
                    if ((_current_page_index + 1) > _total_pages)
                    {
                        Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "next");
                        _CurEpPlayEnd();
                    }
                    else
                    {
                        // Pauses the outgoing page's audio while the next page is checked and
                        // loaded.
                        Assetsplay_state = PlayState.Paused;
                        RequestData requestData = new RequestData(request_data.id, request_data.method,
                          new PlayParam(false, 0, Episode.Name, _current_page_index + 1, string.Empty));
                        if (_SwitchPageCheckIndex(requestData))
                        {
                            Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "next");
                            _CheckPageResource(requestData);
                        }
                    }
                }
                else
                {
                    // _current_scene_index was already incremented, so index - 1 is the breaker
                    // that starts the new scene.
                    _play_time = _current_page.Breakers[_current_scene_index - 1];
                    _UpdatePageImageAudioWhileTimeSkip();
                    UpdateBackMusicPlay_OnPageBreakerChange();
                    Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "next");
                }
                break;

            case PlayState.Paused:
                if (isSwitchPageNeedPause == true)
                {
                    Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "next");
                    _SwitchPageWithAnimation();
                    isSwitchPageNeedPause = false;
                }
                else
                {
                    UpdateBackMusicPlay_OnPageBreakerChange();
                    Assetsplay_state = PlayState.Playing;
                    Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "next");
                }
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Resets time, scene index and the report timer to the start of a page; called when a new page
    /// is promoted.
    /// </summary>
    private void _PlayReset()
    {
        _play_time = 0;
        _current_scene_index = 0;
        _time = 0;
    }

    /// <summary>
    /// Changes only the outer PagePlayState and leaves Assetsplay_state alone, so resuming returns
    /// to the scene state from before the pause. Pausing is allowed while a load is pending, but
    /// resuming is refused.
    /// </summary>
    private void _AllPauseOrResume(RequestData request_data, PlayState state)
    {
        if (IsResourceReady == false && state == PlayState.Playing)
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "next: resource is not ready");
            return;
        }

        PagePlayState = state;
        Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError,
            null
            );
    }

    /// <summary>
    /// Promotes a next page that is already loaded and waiting; otherwise it bounds-checks current
    /// + 1 and requests that page.
    /// </summary>
    private void _NextPage(RequestData request_data)
    {
        if (IsResourceReady == false)
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "next: resource is not ready");
            return;
        }

        if (isSwitchPageNeedPause == true)
        {
            _SwitchPageWithAnimation();
            isSwitchPageNeedPause = false;
        }
        else
        {
            RequestData requestData = new RequestData(request_data.id, request_data.method,
              new PlayParam(false, 0, Episode.Name, _current_page_index + 1, string.Empty));
            if (_SwitchPageCheckIndex(requestData))
            {
                Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "next page");
                _CheckPageResource(requestData);
            }
        }
    }


    /// <summary>
    /// Goes to the previous page. A pending next page is reverted and rebuilt first, so current - 1
    /// is counted from the restored page: on page 3 with page 4 pending, page 2 is requested.
    /// </summary>
    private void _PreviouPage(RequestData request_data)
    {
        if (IsResourceReady == false)
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "next: resource is not ready");
            return;
        }

        if (_RevertNewPage())
        {
            _co_load = StartCoroutine(_CoLoadPageResource(AssetLoader.AssetsPath, () =>
            {
                _InstantiateAssets(request_data);

                Destroy(_cur_page_scene.gameObject);
                _cur_page_scene = null;

                Assetsplay_state = PlayState.Playing;
                _new_page_scene.gameObject.SetActive(true);
                _old_page_scene = _cur_page_scene;
                _cur_page_scene = _new_page_scene;
                _new_page_scene = null;
                _PreviouPageNormal(request_data);
            }));
        }
        else
        {
            Assetsplay_state = PlayState.Paused;
            _PreviouPageNormal(request_data);
        }
    }

    private void _PreviouPageNormal(RequestData request_data)
    {
        RequestData requestData = new RequestData(request_data.id, request_data.method,
              new PlayParam(false, 0, Episode.Name, _current_page_index - 1, string.Empty));
        if (_SwitchPageCheckIndex(requestData))
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "previous page");
            _CheckPageResource(requestData);
        }
    }

    /// <summary>
    /// Used after any jump of _play_time so that images show that moment and audio restarts from
    /// it.
    /// </summary>
    private void _UpdatePageImageAudioWhileTimeSkip()
    {
        AssetHandler.Play(_Image_handler_list, _play_time);
        AudioHandler.Reset(_audio_handler_list, _play_time);
    }

    // 检查页码有没有出界
    private bool _SwitchPageCheckIndex(RequestData requestData)
    {
        PlayParam curParam = requestData.param as PlayParam;
        if (curParam.page > _total_pages || curParam.page <= 0)
        {
            Communicate.SendResponse(requestData.id, requestData.method, Code.Failed, Error.NotFoundPage, "未找到该页");
            Communicate.SendRequest(RequestMethod.ChangePage, new ChangePageParam(curParam.ep, curParam.page, _total_pages, curParam.src, true), null);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Starts an asynchronous switch. It marks the resources not ready, which also stops Update,
    /// records the requested 0-based page, and asks the remote side to check that page's resources.
    /// The reply continues in _PageResourceReady. The default argument leaves back music unloaded.
    /// </summary>
    private void _CheckPageResource(RequestData requestData, bool isLoadBackMusic = false)
    {
        needLoadBackMusic = isLoadBackMusic;
        IsResourceReady = false;
        PlayParam curParam = requestData.param as PlayParam;
        ResourceRequestPageIndex = curParam.page - 1;
        Communicate.SendRequest(RequestMethod.CheckPageResource, new CheckPageResourceParam(curParam.ep, curParam.page, _total_pages, curParam.src), (RequestData request_data) =>
        {
            _PageResourceReady(request_data);
        });
    }

    /// <summary>
    /// The screenshot is taken before the old page's live assets are destroyed, so a frozen image
    /// of the page can cover the gap while the new page loads.
    /// </summary>
    private void _SwitchPage(RequestData request_data)
    {
        _co_screen_shot = StartCoroutine(_ScreenShot(() =>
        {
            _GetCurrentPage(request_data);
            _GetCurrentPageNeedAssetsWithReload(request_data);
        }));
    }

    /// <summary>
    /// Reused across switches; SwitchPageDestroy and _CloseClean destroy it.
    /// </summary>
    private Texture2D screenShotTexture = null;

    /// <summary>
    /// Skipped before the first page exists, but the callback runs in both cases. ReadPixels reads
    /// the current render target, so it runs after WaitForEndOfFrame. The pixels are copied into
    /// the persistent texture by JPG-encoding and LoadImage, and the temporary texture is
    /// destroyed.
    /// </summary>
    private IEnumerator _ScreenShot(Action callBack)
    {
        if (_current_page != null)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Texture2D tempTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
            tempTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tempTexture.Apply();
            if (null == screenShotTexture)
            {
                screenShotTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
                screenShotTexture.name = "sreenshort";
            }
            screenShotTexture.LoadImage(tempTexture.EncodeToJPG());
            screenShotTexture.Apply();

            Destroy(tempTexture);
        }
        callBack();

    }
    [SerializeField]
    private Transform _back_music_trans;

    /// <summary>
    /// Finishes a page switch. Clearing IsPlayingPageSwitch lets Update run again, and the outgoing
    /// scene and the screenshot are destroyed.
    /// </summary>
    public void SwitchPageDestroy()
    {
        IsPlayingPageSwitch = false;
        if (null != _old_page_scene)
        {
            Destroy(_old_page_scene.gameObject);
            _old_page_scene = null;
        }
        Destroy(screenShotTexture);
        screenShotTexture = null;
    }
    /// <summary>
    /// Promotes _new_page_scene, which must already be built, and starts the new page at time 0.
    /// The outgoing animation comes from the page being left. Move animations add the screen type:
    /// for Page_MoveLeft on a Vertical episode the clips are "Page_MoveLeft_Vertical" and
    /// "Page_MoveLeft_In_Vertical". Any other animation X plays "X" and "X_In". Without an outgoing
    /// scene no animation plays.
    /// </summary>
    private void _SwitchPageWithAnimation()
    {
        _PlayReset();
        _new_page_scene.gameObject.SetActive(true);
        _old_page_scene = _cur_page_scene;
        _cur_page_scene = _new_page_scene;
        _new_page_scene = null;
        // ----------------------------Page animation
        if (null != _old_page_scene && showPageSwitchAnimation)
        {
            // Reports the page being left, as PreSelectPageNode.Index + 1, before the report for
            // the new page below.
            Communicate.SendRequest(RequestMethod.ChangePage, new ChangePageParam(Episode.Name,
                   DataManage.Instance.PreSelectPageNode.Index + 1, _total_pages, string.Empty, true), null);
            switch (DataManage.Instance.PreSelectPageNode.SwitchAnim)
            {
                case PageNode.PageSwitchAnim.Page_MoveLeft:
                case PageNode.PageSwitchAnim.Page_MoveRight:
                case PageNode.PageSwitchAnim.Page_MoveUp:
                case PageNode.PageSwitchAnim.Page_MoveDown:
                    _old_page_scene.GetComponent<Animation>().Play(DataManage.Instance.PreSelectPageNode.SwitchAnim.ToString()
                        + "_" + Episode.TheScreenType.ToString());
                    _cur_page_scene.GetComponent<Animation>().Play(DataManage.Instance.PreSelectPageNode.SwitchAnim.ToString()
                        + "_In_" + Episode.TheScreenType.ToString());
                    break;
                default:
                    _old_page_scene.GetComponent<Animation>().Play(DataManage.Instance.PreSelectPageNode.SwitchAnim.ToString());
                    _cur_page_scene.GetComponent<Animation>().Play(DataManage.Instance.PreSelectPageNode.SwitchAnim.ToString() + "_In");
                    break;
            }
            IsPlayingPageSwitch = true;
        }
        // ----------------------------Page animation

        Communicate.SendRequest(RequestMethod.ChangePage, new ChangePageParam(Episode.Name,
                _current_page_index, _total_pages, string.Empty, false), null);
        _UpdatePageImageAudioWhileTimeSkip();

        UpdateBackMusicPlay_OnPageBreakerChange();
        // Both states are set to Playing so Update starts advancing the new page on the next
        // frame; the time report below announces position 0.
        PagePlayState = PlayState.Playing;
        Assetsplay_state = PlayState.Playing;
        Communicate.SendRequest(RequestMethod.CurrentTime, new CurrentPlayTime(_current_page_index, 0), null);
    }

    /// <summary>
    /// Finds the page node whose 0-based Index equals page - 1 and stores the previous current page
    /// in PreSelectPageNode for reverting and the switch animation. If no node matches, nothing
    /// changes.
    /// </summary>
    private void _GetCurrentPage(RequestData request_data)
    {
        PlayParam playParam = request_data.param as PlayParam;
        foreach (Node node in Episode.Children)
        {
            if (node is PageNode)
            {
                if (node.Index == playParam.page - 1)
                {
                    DataManage.Instance.PreSelectPageNode = _current_page;
                    _current_page = node as PageNode;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Covers the visible page with the screenshot. The "Asset" template is cloned as a top-most
    /// RawImage 750 units wide, with height scaled by screen aspect: a 1080x1920 screen gives 1920
    /// / (1080 / 750) ≈ 1333.3. Then the old handlers are destroyed and the new page loads. The
    /// assets are built and marked ready, and the page is either held paused or shown at once.
    /// </summary>
    private void _GetCurrentPageNeedAssetsWithReload(RequestData request_data)
    {
        if (null != _cur_page_scene)
        {
            GameObject asset = _cur_page_scene.FindChild("Asset").gameObject;
            GameObject go = GameObject.Instantiate(asset);
            go.transform.SetParent(_cur_page_scene.transform);
            go.transform.SetAsLastSibling();
            ((RectTransform)go.transform).anchoredPosition = Vector2.zero;
            go.transform.localScale = Vector3.one;
            ((RectTransform)go.transform).sizeDelta = new Vector2(750, Screen.height / (Screen.width / 750.0f));
            var img = go.AddComponent<RawImage>();
            img.texture = screenShotTexture;
            
        }
        foreach (AssetHandler assetImage in _Image_handler_list)
        {
            Destroy(assetImage.gameObject);
        }

        foreach (AudioHandler audioHandler in _audio_handler_list)
        {
            Destroy(audioHandler.gameObject);
        }

        _Image_handler_list.Clear();
        _audio_handler_list.Clear();

        PlayParam param = request_data.param as PlayParam;
        string tempStr = string.Empty;
        // An empty src keeps the current asset root.
        if (string.IsNullOrEmpty(param.src))
        {
            tempStr = AssetLoader.AssetsPath;

        }
        else
        {
            tempStr = param.src;
        }
        _co_load = StartCoroutine(_CoLoadPageResource(tempStr, () =>
        {
            _InstantiateAssets(request_data);
            IsResourceReady = true;
            if (isSwitchPageNeedPause == true)
            {
                Assetsplay_state = PlayState.Paused;
                Communicate.SendRequest(RequestMethod.ChangePlayState, new ChangePlayState(Assetsplay_state.ToString(), Episode.Name), null);
            }
            else
            {
                _SwitchPageWithAnimation();
            }
        }));
    }

    /// <summary>
    /// Sets Loading, which notifies the remote side. It unloads the previous page's resources,
    /// points the loader at the new root, frees unused assets, then waits two frames before
    /// loading. It polls Loaded once per frame with no time limit; StopCurCoroutines can stop it.
    /// </summary>
    private IEnumerator _CoLoadPageResource(string resourceSrc, Action callback)
    {
        Assetsplay_state = PlayState.Loading;
        if (DataManage.Instance.PreSelectPageNode != null)
        {
            DataManage.Instance.PreSelectPageNode.AssetResources.Unload();
        }
        // The revert paths pass AssetLoader.AssetsPath back in, so they reload from this same
        // root.
        AssetLoader.AssetsPath = resourceSrc;
        AssetLoader.ResourcePath = resourceSrc + "Resources/";
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        _current_page.AssetResources.Load();
        if (needLoadBackMusic == true)
        {
            BackMusicManager.Instance.AssetResources.Load();
        }

        while (!_current_page.AssetResources.Loaded)
        {
            yield return null;
        }
        if (needLoadBackMusic == true)
        {
            while (!BackMusicManager.Instance.AssetResources.Loaded)
            {
                yield return null;
            }
        }
        callback();
    }

    /// <summary>
    /// Destroys the visible and the pending page scenes. The handler objects are inside those
    /// scenes, so clearing the lists is enough. The backing state field is written directly, so no
    /// Stopped notification is sent and no audio is stopped.
    /// </summary>
    private void _ClearCurScene()
    {
        if (null != _cur_page_scene)
        {
            Destroy(_cur_page_scene.gameObject);
            _cur_page_scene = null;
        }

        if (null != _new_page_scene)
        {
            Destroy(_new_page_scene.gameObject);
            _new_page_scene = null;
        }

        _Image_handler_list.Clear();
        _audio_handler_list.Clear();

        _play_time = 0;
        _current_assets_play_state = PlayState.Stopped;
        _current_scene_index = 0;
        _time = 0;
    }

    // 根据节点的类型实例化节点内的资源
    // 资源分为文字、图片、视频三种，每种资源一个预制体，根据节点类型来进行实例
    private void _InstantiateAssets(Node asset, Transform parent = null)
    {
        // Asset的基类是Node，需要转换，否则无法访问其子节点
        AssetNode thisAsset = asset as AssetNode;

        // 获取Asset的克隆模板
        GameObject go_asset_container = _new_page_scene.FindChild("Asset").gameObject;
        // Needs _new_page_scene built by the RequestData overload. Top-level clones sit beside the
        // template inside the page scene, and nested assets go under their parent's clone, so the
        // UI hierarchy mirrors the node tree.
        GameObject asset_clone = GameObject.Instantiate(go_asset_container);


        // 设置Asset克隆的父节点
        if (null == parent)
        {
            asset_clone.transform.SetParent(go_asset_container.transform.parent);
        }
        else
        {
            asset_clone.transform.SetParent(parent);
        }

        // 实例化子节点克隆
        switch (thisAsset.AssetType)
        {
            case AssetType.audio:
                AudioHandler _handler_audio = asset_clone.AddComponent<AudioHandler>();
                AudioClip _audio_clip = thisAsset.AssetResource.Data as AudioClip;

                _handler_audio.AudioSoure.clip = _audio_clip;
                _handler_audio.Data = thisAsset as AssetNodeAudio;

                _audio_handler_list.Add(_handler_audio);
                break;

            case AssetType.sequence:
                asset_clone.AddComponent<RawImage>();
                AssetHandlerImage _live2D = asset_clone.AddComponent<AssetHandlerImage>();
                _live2D.Data = thisAsset as AssetNodeSequence;
                // A sequence starts out showing its first frame.
                _live2D.AssetTexture = (thisAsset.AssetResource as AssetSequence).Data[0];
                _Image_handler_list.Add(_live2D);
                break;
            case AssetType.image:
                AssetTexture _assetTexture = null;

                asset_clone.AddComponent<RawImage>();
                AssetHandlerImage _handler_image = asset_clone.AddComponent<AssetHandlerImage>();

                _assetTexture = (thisAsset.AssetResource as AssetTexture);
                _handler_image.Data = thisAsset as AssetNodeImage;
                _handler_image.AssetTexture = _assetTexture;
                _Image_handler_list.Add(_handler_image);
                break;
            case AssetType.text:
                Text _text_text = asset_clone.AddComponent<Text>();
                // The font is loaded from Resources each time a text asset is built.
                _text_text.font = Resources.Load("Font/msyh") as Font;
                AssetHandlerText _handler_text = asset_clone.AddComponent<AssetHandlerText>();
                _handler_text.Data = thisAsset as AssetNodeImage;
                _Image_handler_list.Add(_handler_text);
                break;
            default:
                break;
        }
        // Depth-first recursion. The foreach casts each child to AssetNode and throws
        // InvalidCastException otherwise; the caller's try block turns such errors into an "asset
        // lost" response.
        foreach (AssetNode assetNode in (asset as AssetNode).Assets)
        {
            _InstantiateAssets(assetNode, asset_clone.transform);
        }
    }

    // 根据页面(_current_page)的子节点实例化节点克隆，因此该方法在切页时才使用，用于实例化页面的资源节点的克隆
    private void _InstantiateAssets(RequestData request_data)
    {
        Debug.Log("start draw obj");

        // 实例化页面资源文件：设置预置体的父节点、颜色、大小等
        GameObject asset_job = GameObject.Instantiate(Resources.Load("Prefabs/Page_Assets") as GameObject);
        _new_page_scene = asset_job.transform as RectTransform;
        _new_page_scene.GetComponent<Image>().color = _current_page.BackgroundColor;
        _new_page_scene.SetParent(transform);
        _new_page_scene.SetAsFirstSibling();
        _new_page_scene.localScale = Vector3.one;
        _new_page_scene.anchoredPosition = Vector2.zero;
        // Sized to the episode's screen dimensions; vertical episodes are rotated -90 degrees
        // about z.
        _new_page_scene.sizeDelta = new Vector2(Episode.ScreenWidth, Episode.ScreenHeight);
        if (Episode.TheScreenType == Episode.ScreenType.Vertical)
        {
            _new_page_scene.Rotate(new Vector3(0, 0, -90));
        }

        // 实例化该页下所有资源
        try
        {
            foreach (Node node in _current_page.Children)
            {
                _InstantiateAssets(node);
            }
        }
        catch (Exception e)
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Failed, Error.AssetsError, "asset lost: " + e);
        }
        // The image list also holds the text handlers, so both are initialised here.
        AssetHandler.InitAssets(_Image_handler_list);
        // loadTime is set only where a page reaches its last breaker, so this shows the time since
        // that moment.
        loadTimeText.text = "load time:" + (Time.time - loadTime).ToString();
        Debug.Log("load time:" + loadTimeText.text);
    }
    /// <summary>
    /// Undoes a page that was built but not promoted. It destroys its scene, which also removes the
    /// handler objects listed, unloads its resources and makes the previous page current again.
    /// Scene index and play time are left as they were. It returns true when it reverted, and
    /// callers then reload and rebuild the restored page.
    /// </summary>
    private bool _RevertNewPage()
    {
        if (null != _new_page_scene)
        {
            Destroy(_new_page_scene.gameObject);
            _new_page_scene = null;
            _Image_handler_list.Clear();
            _audio_handler_list.Clear();
            _current_page.AssetResources.Unload();
            _current_page = DataManage.Instance.PreSelectPageNode;
            DataManage.Instance.PreSelectPageNode = null;
            isSwitchPageNeedPause = false;
            return true;
        }
        return false;
    }
    #region Update

    [SerializeField]
    private Text loadTimeText;
    // 各个段
    private float _play_time = 0;                                  // 当前时间，单位是秒
    private float loadTime;
    private float _time;
	/// <summary>
	/// Does nothing during a switch animation or while a load is pending. Each frame it looks for a
	/// breaker between the current time and the time one frame later (-1 means none). Hitting a
	/// breaker snaps to it and pauses, and the last breaker also ends the page. Otherwise assets
	/// play at the current time, time advances, and every 0.5 s the time is reported rounded down
	/// to 500 ms: 3.74 s gives 3740 / 500 = 7, so 3500.
	/// </summary>
	void Update()
    {
        if (IsPlayingPageSwitch || false == IsResourceReady)
        {
            return;
        }
        switch (PagePlayState)
        {
            case PlayState.Playing:
                switch (Assetsplay_state)
                {
                    case PlayState.Playing:
                        int breakerIndex = _current_page.FindBreakerIndex(_play_time, _play_time + Time.deltaTime);
                        if (breakerIndex != -1)
                        {
                            _play_time = _current_page.BreakerTime(breakerIndex);
                            AssetHandler.Play(_Image_handler_list, _play_time);

                            Assetsplay_state = PlayState.Paused;
                            if (breakerIndex >= _current_page.Breakers.Count - 1)
                            {
                                Debug.Log("Page end");
                                loadTime = Time.time;
                                if ((_current_page_index + 1) > _total_pages)
                                {
                                    _CurEpPlayEnd();

                                }
                                else
                                {
                                    // The next page is preloaded and held until a "next" command;
                                    // false keeps the back music resources from being reloaded.
                                    isSwitchPageNeedPause = true;
                                    RequestData requestData = new RequestData(string.Empty, string.Empty,
                                     new PlayParam(false, 0, Episode.Name, _current_page_index + 1, string.Empty));
                                    _CheckPageResource(requestData, false);
                                }

                            }
                            else {
                                Communicate.SendRequest(RequestMethod.ChangePlayState, new ChangePlayState(Assetsplay_state.ToString(), Episode.Name), null);
                            }

                            _current_scene_index++;
                        }
                        else
                        {
                            AssetHandler.Play(_Image_handler_list, _play_time);
                            AudioHandler.Play(_audio_handler_list, _play_time);

                            _play_time += Time.deltaTime;

                            // Time reports stop once play time passes the page's end time.
                            if (_play_time < _current_page.GetEndTime())
                            {
                                _time += Time.deltaTime;

                                if (_time >= _time_interval)
                                {
                                    _time = 0;
                                    Communicate.SendRequest(RequestMethod.CurrentTime,
                                        new CurrentPlayTime(_current_page_index, (int)(_play_time * 1000f) / 500 * 500), null);
                                }
                            }

                        }
                        break;
                    case PlayState.Paused:
                        break;
                    case PlayState.Stopped:
                        break;
                }
                break;
            case PlayState.Paused:
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Seconds between time reports; _time accumulates frame deltas against it.
    /// </summary>
    private float _time_interval = 0.5f;// The time interval of sending currentTime back to PC
    #endregion
    #region new Update

    /// <summary>
    /// Gates the page-switch animation in _SwitchPageWithAnimation.
    /// </summary>
    private bool showPageSwitchAnimation = true;
    #endregion

    /// <summary>
    /// Responds at once when nothing is loaded. Otherwise it cleans up and waits one frame, since
    /// Unity's Destroy takes effect at the end of the frame, before confirming the close.
    /// </summary>
    private IEnumerator _Close(RequestData request_data)
    {
        if (Episode == null)
        {
            Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "Close play");
            yield break;
        }
        _CloseClean();
        yield return null;
        Communicate.SendResponse(request_data.id, request_data.method, Code.Succeed, Error.NotError, "Close play");
    }

    /// <summary>
    /// The order matters. Coroutines are stopped first so no pending load callback runs against
    /// cleared state. The pending page is reverted while _current_page and PreSelectPageNode still
    /// exist. Setting PagePlayState to Paused silences back music and asset audio before resources
    /// are cleared and the scenes are destroyed.
    /// </summary>
    private void _CloseClean()
    {
        if (Episode == null)
        {
            return;
        }
        StopCurCoroutines();
        _RevertNewPage();
        IsResourceReady = true;
        ResourceRequestPageIndex = -1;
        IsPlayingPageSwitch = false;
        isSwitchPageNeedPause = false;
        PagePlayState = PlayState.Paused;
        foreach (Node node in Episode.Children)
        {
            (node as PageNode).AssetResources.Clear();
        }
        BackMusicManager.Instance.Clear();
        DataManage.Instance.OnClear();
        Episode = null;
        _current_page = null;
        _current_paly_src = string.Empty;
        BackMusiceHandler.ClearBackMusicObjs();
        Destroy(screenShotTexture);
        screenShotTexture = null;
        SwitchPageDestroy();
        _ClearCurScene();
    }

    /// <summary>
    /// Stopped stops asset audio and notifies the remote side, then the final page is reported
    /// through ChangePage.
    /// </summary>
    private void _CurEpPlayEnd()
    {
        Assetsplay_state = PlayState.Stopped;
        Communicate.SendRequest(RequestMethod.ChangePage, new ChangePageParam(Episode.Name,
                _current_page_index, _total_pages, string.Empty, true), null);
    }

    /// <summary>
    /// Pauses every registered back music source, whatever track it is.
    /// </summary>
    public void PauseBackMusic()
    {
        foreach (BackMusiceHandler backMusic in BackMusiceHandler.BackMusicSourceObjs.Values)
        {
            backMusic.AudioSource.Pause();
        }
    }

    /// <summary>
    /// Unpauses only the sources that are not already playing.
    /// </summary>
    public void ResumeBackMusic()
    {
        foreach (BackMusiceHandler backMusic in BackMusiceHandler.BackMusicSourceObjs.Values)
        {
            if (!backMusic.AudioSource.isPlaying)
            {
                backMusic.AudioSource.UnPause();
            }
        }
    }

    /// <summary>
    /// Asks BackMusicManager which tracks end and which start at the current page and scene index,
    /// and passes both lists to BackMusiceHandler. Call it after _current_scene_index has been
    /// updated.
    /// </summary>
    public void UpdateBackMusicPlay_OnPageBreakerChange()
    {
        List<BackMusicNode> deleteMusics = null;
        List<BackMusicNode> newMusics = null;
        BackMusicManager.Instance.OnPageBreakerChange(_current_page.Index, _current_scene_index, out deleteMusics, out newMusics);
        BackMusiceHandler.UpdateDeleteMusics(deleteMusics);
        BackMusiceHandler.UpdateNewMusics(newMusics);
    }

    /// <summary>
    /// Waits BackMusicManager.FadeTime seconds, then invokes the callback.
    /// </summary>
    private static IEnumerator FadeOutOver(Action callback)
    {
        yield return new WaitForSeconds(BackMusicManager.FadeTime);
        callback();
    }

    /// <summary>
    /// Handles of the most recently started load and screenshot coroutines, kept so
    /// StopCurCoroutines can stop them.
    /// </summary>
    private Coroutine _co_load;
    private Coroutine _co_screen_shot;

    /// <summary>
    /// Stops whichever of the two tracked coroutines was started; used by _CloseClean before state
    /// is torn down.
    /// </summary>
    private void StopCurCoroutines()
    {
        if (_co_load != null)
        {
            StopCoroutine(_co_load);
        }
        if (_co_screen_shot != null)
        {
            StopCoroutine(_co_screen_shot);
        }
    }
}
