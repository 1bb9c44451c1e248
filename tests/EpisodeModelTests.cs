/*
 * Tests the episode model: parsing episode XML into a tree of pages, assets and actions; the
 * timing limits on actions and breakers; background-music ranges kept in step with breaker and
 * page edits; deep cloning, tree editing and selection; saving nodes and reading them back; and
 * the XML file, XMLNode, AssetList and unique-ID helpers. NewPage and NewAction are internal and
 * static so AnimationTests can build trees with them too. The constructor switches the culture to
 * de-DE and Dispose restores it. The assembly attribute runs tests one at a time, since tests here
 * change shared static state such as BackMusicManager.Instance, DataObserver and
 * DataManage.Instance.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EpisodeModelTests : System.IDisposable
{
    /// <summary>
    /// The culture in effect at construction, put back by Dispose.
    /// </summary>
    private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

    // Episode files use a dot for decimals: the model tests run where the culture writes a comma.
    public EpisodeModelTests()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
    }

    public void Dispose()
    {
        CultureInfo.CurrentCulture = _culture;
    }

    /// <summary>
    /// Placement attributes for an image asset with no move, a scale of 1, a rotate axis of z, no
    /// rotation and full opacity; they are spliced into hand-written asset and action XML.
    /// </summary>
    private const string Image = "transferX='0' transferY='0' transferZ='0' scaleX='1' scaleY='1' scaleZ='1' rotateAxisX='0' rotateAxisY='0' rotateAxisZ='1' rotateDegree='0' transparency='1'";

    private static XmlElement Xml(string text)
    {
        var document = new XmlDocument();
        document.LoadXml(text);
        return document.DocumentElement;
    }

    /// <summary>
    /// Parses the pages element of the test episode's Episode.xml into a new Episode.
    /// </summary>
    private static Episode EpisodeFile()
    {
        var episode = new Episode();
        XMLLoader.ParseRecursively(NodeLevel.page, Xml(File.ReadAllText(PlayerScene.EpisodePath + "Episode.xml"))["pages"], episode);
        return episode;
    }

    /// <summary>
    /// Adds the page to the episode at page level, then adds each breaker in the order given.
    /// </summary>
    internal static PageNode NewPage(Node episode, params float[] breakers)
    {
        var page = new PageNode();
        episode.AddChild(page, NodeLevel.page);
        foreach (float breaker in breakers)
        {
            page.AddBreaker(breaker);
        }
        return page;
    }

    /// <summary>
    /// Adds the action under the asset before setting its timing; the Duration and Start setters
    /// can change the values they are given, as the timing test shows.
    /// </summary>
    internal static ActionNode NewAction(AssetNode asset, ActionType type, float start, float duration, EaseType ease = EaseType.linear)
    {
        var action = new ActionNode(type);
        asset.AddChild(action);
        action.Duration = duration;
        action.Start = start;
        action.EaseType = ease;
        return action;
    }

    /// <summary>
    /// Builds two pages with a breaker at 1 each, and on the first page an image asset with one
    /// scale action.
    /// </summary>
    private static (PageNode first, PageNode second, AssetNodeImage asset, ActionNode action) Tree(Node episode)
    {
        PageNode first = NewPage(episode, 1);
        PageNode second = NewPage(episode, 1);
        var asset = new AssetNodeImage();
        first.AddChild(asset);
        var action = new ActionNode(ActionType.scale);
        asset.AddChild(action);
        return (first, second, asset, action);
    }

    [Fact]
    public void ParsePutsPagesInIndexOrderWithTheirBreakersAndAssets()
    {
        var episode = new Episode();
        // Swaps index 1 and index 2 through the placeholder X, so the pages in the file no longer
        // appear in index order; parsing still puts index 1 first.
        XMLLoader.ParseRecursively(NodeLevel.page, Xml(File.ReadAllText(PlayerScene.EpisodePath + "Episode.xml")
            .Replace("index=\"1\"", "index=\"X\"").Replace("index=\"2\"", "index=\"1\"").Replace("index=\"X\"", "index=\"2\""))["pages"], episode);

        var pages = episode.Children.Cast<PageNode>().ToList();
        Assert.Equal(new[] { "end" }, pages[0].Children.Cast<AssetNode>().Select(var => var.AssetTitle));
        Assert.Equal(new[] { "pic.png", "title", "effect.wav" }, pages[1].Children.Cast<AssetNode>().Select(var => var.AssetTitle));
        Assert.Equal(new[] { 1f, 2f }, pages[1].Breakers);
        Assert.Equal(PageNode.PageSwitchAnim.Page_MoveLeft, pages[1].SwitchAnim);
        Assert.Equal(new Vector3(100, 50, 0), ((AssetNode)pages[1].Children[0]).Actions[0].ImageParams.Position);
    }

    [Fact]
    public void ParseReadsNestedAssetsEachActionsParametersAndBackgroundMusic()
    {
        XmlElement root = Xml("<episode><pages><page index='1' screenShotPoint='0.8'><breakers><breaker point='0.5' /><breaker point='3' /></breakers><assets>"
            + "<asset type='sequence' uniqueName='seq' isVisible='false' " + Image + "><asset type='image' uniqueName='inner' " + Image + " /><actions>"
            + "<action type='sequence' start='0' duration='1' easeType='inquad' loop='false' fps='12' />"
            + "<action type='flipin' start='1' duration='0.5' easeType='linear' />"
            + "<action type='fold' start='1.5' duration='0.5' easeType='linear' />"
            + "<action type='shake' start='2' duration='0.5' easeType='linear' />"
            + "<action type='unfold' start='2.5' duration='0.5' easeType='linear' />"
            + "<action type='transparent' start='0' duration='3.5' easeType='outquad' " + Image.Replace("transparency='1'", "transparency='0.5'") + " />"
            + "</actions></asset><asset type='audio' uniqueName='a.wav'><actions>"
            + "<action type='audio' start='0' duration='1' easeType='linear' audioType='dialogue' volume='0.5' startTime='0.25' /></actions></asset>"
            + "</assets></page></pages><backMusics><backMusic type='audio' uniqueName='m.wav'>"
            + "<action type='backmusic' start='0' duration='1' easeType='linear' audioType='background' volume='1' startPageNum='0' startBreakerNum='1' endPageNum='2' endBreakerNum='0' />"
            + "</backMusic></backMusics></episode>");
        var episode = new Episode();
        XMLLoader.ParseRecursively(NodeLevel.page, root["pages"], episode);
        var page = (PageNode)episode.Children.Single();
        var sequence = (AssetNode)page.Children[0];

        // The page has only two children, because the nested "inner" image belongs to the
        // sequence's Assets, not to the page.
        Assert.Equal(2, page.Children.Count);
        Assert.Equal(("inner", false), (sequence.Assets.Single().AssetTitle, sequence.IsVisible));
        // Each action type gets its own params class; the file's "transparent" becomes
        // ActionType.transparency with image params.
        Assert.Equal(new[] { typeof(SequenceActionParams), typeof(FlipActionParams), typeof(FoldActionParams), typeof(ShakeActionParams), typeof(UnfoldActionParams), typeof(ImageActionParams) },
            sequence.Actions.Select(var => var.ActionParams.GetType()));
        Assert.Equal((false, 12f), (sequence.Actions[0].SequenceParams.Loop, sequence.Actions[0].SequenceParams.FPS));
        Assert.Equal((ActionType.transparency, 0.5f), (sequence.Actions[5].Type, sequence.Actions[5].ImageParams.Transparency));
        AudioActionParams audio = ((AssetNode)page.Children[1]).Actions[0].AudioParams;
        Assert.Equal((AudioType.dialogue, 0.5f, 0.25f), (audio.AudioType, audio.Volumn, audio.StartTime));
        // The file lists breakers 0.5 and 3, but the transparent action runs from 0 to 3.5, so the
        // last breaker comes out at 3.5.
        Assert.Equal(new[] { 0.5f, 3.5f }, page.Breakers);

        var musics = new Node();
        // Background music is parsed from its own element at backMusic level, into a plain Node.
        XMLLoader.ParseRecursively(NodeLevel.backMusic, root["backMusics"], musics);
        var music = (BackMusicNode)musics.Children.Single();
        MusicActionParams range = music.Actions.Single().MusicActionParams;
        Assert.Equal(("m.wav", NodeLevel.backMusic, NodeLevel.action), (music.AssetTitle, music.Level, music.Actions[0].Level));
        Assert.Equal((0, 1, 2, 0), (range.StartPageNum, range.StartBreakerNum, range.EndPageNum, range.EndBreakerNum));
    }

    [Fact]
    public void ActionsStayBetweenTheirNeighboursOnTheTimeScaleAndThePageEndFollowsTheLast()
    {
        PageNode page = NewPage(new Episode(), 1, 2);
        var asset = new AssetNodeImage();
        page.AddChild(asset);
        ActionNode first = NewAction(asset, ActionType.transfer, 0, 1);
        // The second transfer on the same asset asks to start at 0.3 while the first runs from 0
        // to 1, so it is moved to start at 1, and the page ends when it ends, at 1.5.
        ActionNode second = NewAction(asset, ActionType.transfer, 0.3f, 0.5f);
        Assert.Equal(1f, second.Start);
        Assert.Equal(1.5f, page.GetEndTime());

        // A duration of 5 would run past the second action's start at 1, so it is capped at 1.
        first.Duration = 5;
        Assert.Equal(1f, first.Duration);
        // Starting at 0.87 with a duration of 1 would end at 1.87, past the second action's start,
        // so the start comes back at 0.
        first.Start = 0.87f;
        Assert.Equal(0f, first.Start);
        // 1.33 comes back as 1.35, and the page end moves to 1.35 + 0.5 = 1.85.
        second.Start = 1.33f;
        Assert.Equal(1.35f, second.Start, 4);
        Assert.Equal(1.85f, page.GetEndTime(), 4);

        // Moving breaker 0 to 5 leaves it at 1.8, inside the page end of 1.85; an index with no
        // breaker, such as 7, gives 0.
        page.ModifyBreaker(0, 5);
        Assert.Equal(1.8f, page.BreakerTime(0), 4);
        Assert.Equal(0f, page.BreakerTime(7));
    }

    [Fact]
    public void BreakersAndPagesAddedOrDeletedKeepBackgroundMusicRangesInStep()
    {
        // The singleton keeps its music across tests, so it is cleared at the start and again at
        // the end.
        BackMusicManager.Instance.Clear();
        var episode = new Episode();
        PageNode first = NewPage(episode, 1, 2);
        PageNode second = NewPage(episode, 1, 2);
        // The range starts at page 0, breaker 1, and ends at page 1, breaker 1.
        var music = new BackMusicNode("m.wav");
        music.AddChild(new ActionNode(ActionType.backmusic));
        MusicActionParams range = music.Actions[0].MusicActionParams;
        range.StartBreakerNum = 1;
        range.EndPageNum = 1;
        range.EndBreakerNum = 1;
        BackMusicManager.Instance.AddBackMusic(music);

        // A breaker at 0.5 on page 0 lands before the one at 1, so the start breaker index moves
        // from 1 to 2. Deleting breaker 0 on page 1 moves the end index from 1 to 0, and adding it
        // back moves it to 1 again.
        first.AddBreaker(0.5f);
        Assert.Equal(2, range.StartBreakerNum);
        second.DelBreaker(0);
        Assert.Equal(0, range.EndBreakerNum);
        second.AddBreaker(0.5f);
        Assert.Equal(1, range.EndBreakerNum);
        // A page inserted at index 0 moves both page numbers up by one (0 to 1, 1 to 2) and leaves
        // the breaker numbers as they were.
        BackMusicManager.Instance.PageAdded(0);
        Assert.Equal((1, 2, 2, 1), (range.StartPageNum, range.StartBreakerNum, range.EndPageNum, range.EndBreakerNum));
        // Deleting page 2, the end page, moves the end to page 1, breaker 0.
        BackMusicManager.Instance.PageDeleted(2);
        Assert.Equal((1, 2, 1, 0), (range.StartPageNum, range.StartBreakerNum, range.EndPageNum, range.EndBreakerNum));
        // Moving page 0 to index 2 moves the pages after it down by one, so both the start and the
        // end page go from 1 to 0.
        BackMusicManager.Instance.PageIndexChanged(0, 2);
        Assert.Equal((0, 2, 0, 0), (range.StartPageNum, range.StartBreakerNum, range.EndPageNum, range.EndBreakerNum));

        // An open-ended range (end page -1) keeps its end when pages move before its start.
        range.EndPageNum = -1;
        // The start moves from 0 to 1 while the end stays -1; deleting page 0 then moves the start
        // back to 0.
        BackMusicManager.Instance.PageAdded(0);
        Assert.Equal((1, 2, -1), (range.StartPageNum, range.StartBreakerNum, range.EndPageNum));
        BackMusicManager.Instance.PageDeleted(0);
        Assert.Equal((0, 2), (range.StartPageNum, range.StartBreakerNum));
        BackMusicManager.Instance.Clear();
    }

    [Fact]
    public void DeepCloneCopiesAPageWithItsAssetsAndActionsIndependently()
    {
        var page = (PageNode)EpisodeFile().Children[0];
        // The clone is taken from the ShearPlate's current data, which is set to the parsed page.
        ShearPlate.Instance.CurData = page;
        var copy = (PageNode)ShearPlate.Instance.CurData.DeepCloneNode();

        Assert.NotSame(page, copy);
        // The clone gets its own PageUniqueID while keeping the breakers, switch animation and
        // background color.
        Assert.NotEqual(page.PageUniqueID, copy.PageUniqueID);
        Assert.Equal(page.Breakers, copy.Breakers);
        Assert.Equal((PageNode.PageSwitchAnim.Page_MoveLeft, Color.black), (copy.SwitchAnim, copy.BackgroundColor));
        Assert.Equal(new[] { "pic.png", "title", "effect.wav" }, copy.Children.Cast<AssetNode>().Select(var => var.AssetTitle));
        Assert.Equal("Hello", ((AssetNodeText)copy.Children[1]).Text);
        Assert.Equal(new Vector2(1, 1), ((AssetNode)copy.Children[0]).AssetResource.Resolution);
        ActionNode action = ((AssetNode)copy.Children[0]).Actions.Single();
        Assert.Equal((2f, new Vector3(100, 50, 0)), (action.Duration, action.ImageParams.Position));
        // The cloned action's parent is the cloned asset, not the one on the original page.
        Assert.Same(copy.Children[0], action.Parent);

        // Moving the cloned action leaves the original at (100, 50, 0), so the clone does not
        // share its params with the original.
        action.ImageParams.Position = Vector3.zero;
        Assert.Equal(new Vector3(100, 50, 0), ((AssetNode)page.Children[0]).Actions[0].ImageParams.Position);
        // A node cloned on its own has no parent, and its actions come with it.
        var asset = (AssetNodeImage)page.Children[0].DeepCloneNode();
        Assert.Null(asset.Parent);
        Assert.Equal(ActionType.transfer, asset.Actions.Single().Type);
        // Cloning the episode keeps its two children at page level.
        Assert.Equal(new[] { NodeLevel.page, NodeLevel.page }, page.Parent.DeepCloneNode().Children.Select(var => var.Level));
    }

    [Fact]
    public void TreeEditingSetsLevelsMovesAndDeletesNodes()
    {
        var episode = new Episode();
        var (first, second, asset, action) = Tree(episode);
        PageNode third = NewPage(episode, 1);
        Assert.Equal((NodeLevel.page, NodeLevel.asset, NodeLevel.action), (first.Level, asset.Level, action.Level));
        // The action sits under episode, page and asset, at depth 4.
        Assert.Equal(4, action.Depth);
        Assert.True(first.IsParentOf(action));
        Assert.Same(first, asset.ParentPage);

        // Moving the third page to index 0 reorders the episode's children, and NextPage and
        // PreviousPage follow that order.
        third.ChangeIndex(0);
        Assert.Equal(new Node[] { third, first, second }, episode.Children);
        Assert.Same(second, first.NextPage());
        Assert.Same(third, first.PreviousPage());
        // Deleting the second page leaves the first page last, so it has no next page.
        second.Delete();
        Assert.Equal(new Node[] { third, first }, episode.Children);
        Assert.Null(first.NextPage());
    }

    [Fact]
    public void SelectionFollowsTheNodesLevelAndSelectingAPageMakesItCurrent()
    {
        // Listeners are static and are cleared so the listeners of earlier tests do not fire.
        DataObserver.Listener.Clear();
        var project = new Node();
        var episode = new Episode();
        project.AddChild(episode);
        DataManage.Instance.Project = project;
        var (first, second, asset, action) = Tree(episode);

        // With nothing selected yet, the first page built becomes the current page.
        Assert.Same(first, DataManage.Instance.CurrentPage);
        // Selecting an action selects its asset along with it.
        DataObserver.Select(action);
        Assert.Equal(new Node[] { asset, action }, DataObserver.Selection);
        DataObserver.Select(first);
        Assert.Equal(new Node[] { first }, DataObserver.Selection);
        DataObserver.Select(asset);
        // Selecting a page replaces the selection and makes that page current; the page that was
        // current before is kept as PreSelectPageNode.
        DataObserver.Select(second);
        Assert.Equal(new Node[] { second }, DataObserver.Selection);
        Assert.Same(second, DataManage.Instance.CurrentPage);
        Assert.Same(first, DataManage.Instance.PreSelectPageNode);
        Assert.False(asset.IsSelected());
        DataObserver.Select(first);
        // Multi-selecting a page adds it to the selected pages and makes it the current page.
        DataObserver.MultiSelect(second);
        Assert.Equal(new Node[] { first, second }, DataObserver.Selection);
        Assert.Same(second, DataManage.Instance.CurrentPage);
        DataObserver.Select(first);
        DataObserver.Select(asset);
        // With an asset selected, multi-selecting a page drops the asset and keeps its page, so
        // the selection is first then second.
        DataObserver.MultiSelect(second);
        Assert.Equal(new Node[] { first, second }, DataObserver.Selection);

        var modified = new List<Node>();
        // The asset's listener gets the asset when a child is added; Distinct allows it to fire
        // more than once.
        DataObserver.Listener[asset].OnModify = modified.Add;
        asset.AddChild(new AssetNodeImage());
        Assert.Equal(new Node[] { asset }, modified.Distinct());
        // OnClear empties the selection.
        DataManage.Instance.OnClear();
        Assert.Empty(DataObserver.Selection);
    }

    [Fact]
    public void SavedNodesWriteWhatParsingReads()
    {
        var page = (PageNode)EpisodeFile().Children[0];
        var image = (AssetNodeImage)page.Children[0];
        var text = (AssetNodeText)page.Children[1];
        image.Position = new Vector3(10, 20, 30);
        image.Scale = new Vector3(2, 3, 4);
        image.RotateAxis = new Vector3(1, 0, 0);
        image.RotateDegree = 45;
        image.Transparency = 0.5f;
        text.IsVisible = false;
        // The fadein action starts at 2, the time the existing 2-second transfer ends.
        NewAction(image, ActionType.fadein, 2, 0.5f);
        var document = new XmlDocument();
        XmlElement assets = document.CreateElement("assets");
        foreach (AssetNode asset in new AssetNode[] { image, text })
        {
            // Each asset is written as an asset element holding an actions element, the layout
            // that parsing at asset level reads.
            XmlElement saved = XmlNodeOperate.CreateParamNode(assets, document, "asset");
            asset.SaveNodeData(saved, document);
            XmlElement actions = XmlNodeOperate.CreateParamNode(saved, document, "actions");
            foreach (ActionNode action in asset.Actions)
            {
                action.SaveNodeData(XmlNodeOperate.CreateParamNode(actions, document, "action"), document);
            }
        }
        PageNode copy = NewPage(new Episode(), 1, 2);
        // The saved XML is parsed at asset level into a fresh page, and the round trip must give
        // back every saved field.
        XMLLoader.ParseRecursively(NodeLevel.asset, assets, copy);
        var (image2, text2) = ((AssetNodeImage)copy.Children[0], (AssetNodeText)copy.Children[1]);
        // The same placement tuple is compared for the image and the text asset.
        static object Placement(AssetNodeImage a) => (a.AssetType, a.AssetTitle, a.IsVisible, a.Position, a.Scale, a.RotateAxis, a.RotateDegree, a.Transparency);
        Assert.Equal(Placement(image), Placement(image2));
        Assert.Equal(Placement(text), Placement(text2));
        Assert.Equal((text.Text, text.Width, text.TheFontStyle, text.Alignment, text.TheHorizontalOverflow, text.TheColor), (text2.Text, text2.Width, text2.TheFontStyle, text2.Alignment, text2.TheHorizontalOverflow, text2.TheColor));
        ActionNode action2 = image2.Actions[0];
        Assert.Equal((ActionType.transfer, 2f, EaseType.linear, new Vector3(100, 50, 0)), (action2.Type, action2.Duration, action2.EaseType, action2.ImageParams.Position));
        Assert.Equal((ActionType.fadein, 2f, 0.5f), (image2.Actions[1].Type, image2.Actions[1].Start, image2.Actions[1].Duration));

        // When the same attribute name is given twice, the later value, "2", is the one kept; the
        // element is added under the given parent with an attributeName of "scale".
        XmlElement param = XmlNodeOperate.CreateParamNode(assets, document, "Param", "scale", new Attribute("x", "1"), new Attribute("x", "2"));
        Assert.Equal((assets, "scale", "2"), (param.ParentNode, param.GetAttribute("attributeName"), param.GetAttribute("x")));
    }

    [Fact]
    public void GetXmlReadsAFileAndCreatesAMissingOneButKeepsABrokenOne()
    {
        // A GUID in the file name keeps the test clear of any file already in the temporary
        // folder.
        string path = Path.Combine(Path.GetTempPath(), "list-" + System.Guid.NewGuid().ToString("N") + ".xml");
        // A missing file is created with the given root name and version 0.9.0.
        XmlDocument created = XMLCommon.GetXml(path, XMLCommon.EpisodeListXMLRootName);
        Assert.Equal(("EpisodeList", "0.9.0"), (created.DocumentElement.Name, created.DocumentElement.GetAttribute("version")));
        created.DocumentElement.AppendChild(created.CreateElement(XMLCommon.EpiposeListXMLNodeName));
        created.Save(path);
        // An existing file is read as it is: the root name "Other" is not applied and the saved
        // child is still there.
        Assert.Equal(1, XMLCommon.GetXml(path, "Other").DocumentElement.ChildNodes.Count);

        File.WriteAllText(path, "<broken");
        // A file that does not parse throws XmlException and is not overwritten.
        Assert.Throws<XmlException>(() => XMLCommon.GetXml(path, "Other"));
        Assert.Equal("<broken", File.ReadAllText(path));
        File.Delete(path);
    }

    [Fact]
    public void XmlNodePathsAssetListViewsAndUniqueIds()
    {
        var pages = new XMLNodeList();
        pages.Push(new XMLNode { ["title"] = "One" });
        // Push returns the count after the push, so the second push gives 2.
        Assert.Equal(2, pages.Push(new XMLNode { ["title"] = "Two" }));
        var root = new XMLNode { ["pages"] = pages, ["name"] = "ep" };
        // A path is split on '>', and number parts index into lists: "pages>1>title" is the title
        // of the second page; a missing key gives null.
        Assert.Equal("Two", root.GetValue("pages>1>title"));
        Assert.Same(pages[0], root.GetNode("pages>0"));
        Assert.Same(pages, root.GetNodeList("pages"));
        Assert.Equal("ep", root.GetValue("name"));
        Assert.Null(root.GetValue("missing"));
        // Pop removes the last node and returns it.
        Assert.Equal("Two", pages.Pop().GetValue("title"));
        Assert.Single(pages);

        var texture = new AssetTexture();
        var assets = new AssetList();
        assets.Add(texture);
        assets.Add(new AssetAudio());
        assets.Add(new AssetSequence());
        // Textures, Audios and Sequences each show only the list's entries of their own kind.
        Assert.Same(texture, assets.Textures[0]);
        Assert.IsType<AssetAudio>(assets.Audios[0]);
        Assert.IsType<AssetSequence>(assets.Sequences[0]);
        assets.Textures.Add(new AssetTexture());
        assets.Remove(texture);
        // Once the first texture is removed, the audio sits at index 0 of the list.
        Assert.IsType<AssetAudio>(assets[0]);

        // Two calls in a row give different IDs, for both the number and the string form.
        Assert.NotEqual(CreateUniqueID.NumUniqueId(), CreateUniqueID.NumUniqueId());
        Assert.NotEqual(CreateUniqueID.StrUniqueId(), CreateUniqueID.StrUniqueId());
    }
}
