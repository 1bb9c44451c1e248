/*
 * Checks what AnimationController.DuringAction reports for an asset node at a given time: eased
 * values while an action runs, end values held after it ends, and sequence frames chosen by time,
 * either looping or stopping on the last frame. Both tests build their pages and actions with the
 * NewPage and NewAction helpers from EpisodeModelTests, brought in by the static using.
 */
using System.Xml;
using UnityEngine;
using Xunit;
using static EpisodeModelTests;

public class AnimationTests
{
    /// <summary>
    /// Gathers the five out values into one tuple so a test can assert on single fields.
    /// </summary>
    private static (Asset asset, Vector3 position, Vector3 scale, Quaternion rotation, float alpha) At(AssetNodeImage image, float time)
    {
        Asset asset;
        Vector3 position, scale;
        Quaternion rotation;
        float alpha;
        AnimationController.DuringAction(image, time, out asset, out position, out scale, out rotation, out alpha);
        return (asset, position, scale, rotation, alpha);
    }

    [Fact]
    public void ActionsEaseFromThePreviousValueAndHoldTheirEndValue()
    {
        var image = new AssetNodeImage();
        NewPage(new Episode(), 5).AddChild(image);
        NewAction(image, ActionType.scale, 0, 1, EaseType.inquad).ImageParams.Scale = new Vector3(2, 2, 1);
        NewAction(image, ActionType.rotate, 0, 1, EaseType.outquad).ImageParams.RotateDegree = 90;
        NewAction(image, ActionType.transparency, 0, 1, EaseType.linear).ImageParams.Transparency = 0;
        NewAction(image, ActionType.transfer, 0, 1, EaseType.inoutquad).ImageParams.Position = new Vector3(100, 0, 0);
        NewAction(image, ActionType.transfer, 1, 1, EaseType.linear).ImageParams.Position = new Vector3(100, 100, 0);

        // At 0.5 s into the 1 s actions: inquad gives 0.25 progress, so scale is 1 + (2 − 1)·0.25
        // = 1.25; outquad gives 0.75 of 90°, which is 67.5°; linear transparency from 1 to 0 gives
        // 0.5; inoutquad at its midpoint gives half of 100, which is 50.
        var during = At(image, 0.5f);
        Assert.Equal(1.25f, during.scale.x, 4);
        Assert.Equal(Quaternion.AngleAxis(67.5f, new Vector3(0, 0, 1)).z, during.rotation.z, 4);
        Assert.Equal(0.5f, during.alpha, 4);
        Assert.Equal(50f, during.position.x, 3);

        // At 1.5 s the first four actions have ended and keep their end values, while the second
        // transfer is halfway from y 0 to y 100, so y is 50; at 3 s it has also ended and holds
        // (100, 100, 0).
        var after = At(image, 1.5f);
        Assert.Equal((2f, 0f), (after.scale.x, after.alpha));
        Assert.Equal(Quaternion.AngleAxis(90, new Vector3(0, 0, 1)).z, after.rotation.z, 4);
        Assert.Equal(new Vector3(100, 50, 0), after.position);
        Assert.Equal(new Vector3(100, 100, 0), At(image, 3).position);
    }

    [Fact]
    public void SequenceFramesFollowTheFpsAndLoopOrHoldTheLastFrame()
    {
        PageNode page = NewPage(new Episode(), 5);
        var document = new XmlDocument();
        // The three frames go into the page's asset resources, so the sequence node titled "seq"
        // can resolve its frames a, b and c.
        document.LoadXml("<importAssets><asset type='sequence' uniqueName='seq'><frame uniqueName='a' width='1' height='1' />"
            + "<frame uniqueName='b' width='1' height='1' /><frame uniqueName='c' width='1' height='1' /></asset></importAssets>");
        page.AssetResources.Load(document.DocumentElement);
        var sequence = new AssetNodeSequence { AssetTitle = "seq" };
        page.AddChild(sequence);
        ActionNode action = NewAction(sequence, ActionType.sequence, 1, 1, EaseType.linear);

        // At 0.5 s the action (1 s to 2 s) has not started and the first frame shows; at 1.25 s
        // the third frame shows; at 1.35 s the frame count has passed the last frame, so a looping
        // action wraps to "a" and a non-looping one stays on "c".
        Assert.Equal("a", At(sequence, 0.5f).asset.Title);
        Assert.Equal("c", At(sequence, 1.25f).asset.Title);
        Assert.Equal("a", At(sequence, 1.35f).asset.Title);
        action.SequenceParams.Loop = false;
        Assert.Equal("c", At(sequence, 1.35f).asset.Title);
        Assert.Equal("c", At(sequence, 2.5f).asset.Title);
    }
}
