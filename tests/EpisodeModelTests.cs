using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EpisodeModelTests
{
    [Fact]
    public void ParsePutsPagesInIndexOrderWithTheirBreakersAndAssets()
    {
        var document = new XmlDocument();
        document.LoadXml(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "episode", "Episode.xml"))
            .Replace("index=\"1\"", "index=\"X\"").Replace("index=\"2\"", "index=\"1\"").Replace("index=\"X\"", "index=\"2\""));
        var episode = new Episode();
        XMLLoader.ParseRecursively(NodeLevel.page, document.DocumentElement["pages"], episode);

        var pages = episode.Children.Cast<PageNode>().ToList();
        Assert.Equal(new[] { "end" }, pages[0].Children.Cast<AssetNode>().Select(var => var.AssetTitle));
        Assert.Equal(new[] { "pic.png", "title", "effect.wav" }, pages[1].Children.Cast<AssetNode>().Select(var => var.AssetTitle));
        Assert.Equal(new[] { 1f, 2f }, pages[1].Breakers);
        Assert.Equal(PageNode.PageSwitchAnim.Page_MoveLeft, pages[1].SwitchAnim);
        Assert.Equal(ActionType.transfer, (pages[1].Children[0] as AssetNode).Actions[0].Type);
        Assert.NotNull(pages[1].AssetResources["effect.wav"]);
    }
}
