/*
 * Drives the player end to end through a PlayerScene fixture. Each test opens a scene in a using
 * block, starts it, sends host-style control commands, and steps it by frames or seconds. It then
 * checks the recorded results, the requests sent to the host, the pages loaded, the state changes
 * and internal lists looked up by name. Most tests begin from Started() on page 1. The assertions
 * pin the episode's timing: a breaker at play time 1 ends scene 0, and page 2 is the last page.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PlayerScene;

/// <summary>
/// Every test disposes its scene at the end of the using block, so no scene outlives its test.
/// </summary>
public class PlayerTests
{
    [Fact]
    public void PlayAnswersAsksForThePageAndPlaysItOnTheHostsAnswer()
    {
        using (var scene = new PlayerScene())
        {
            scene.Play();
            scene.Frames(10);

            Assert.Equal("read episode xml succeed", scene.Results()[0]);
            // The page number is compared as 1L because Param yields it as a boxed long, and a
            // boxed int 1 would not equal it.
            Assert.Equal(1L, Param(scene.Requests(RequestMethod.CheckPageResource).Single(), "page"));
            Assert.Equal(new long[] { 1 }, scene.Pages());
            Assert.Equal(new[] { "Loading", "Playing" }, scene.States());
            // The image handler and the text handler share one list, image first, so indexes 0 and
            // 1 depend on that order.
            List<AssetHandler> handlers = scene.Get<List<AssetHandler>>("_Image_handler_list");
            Assert.Equal("pic.png", handlers[0].GetComponent<RawImage>().texture.name);
            Assert.Equal("Hello", handlers[1].GetComponent<Text>().text);
            Assert.Equal("effect.wav", scene.Get<List<AudioHandler>>("_audio_handler_list").Single().AudioSoure.clip.name);
            Assert.StartsWith("load time:", scene.LoadTime.text);
        }
    }

    [Fact]
    public void PlayAnswersAPageOutOfRangeAnUnreadableEpisodeAndACommandWhileAssetsLoad()
    {
        using (var scene = new PlayerScene())
        {
            scene.Play(3);
            scene.Frames(3);
            // The response field holds a long, so the enum is cast to long before comparing.
            Assert.Equal((long)Error.NotFoundPage, player.PlayerUtility.Responses.Single()["error"]);
            Assert.True((bool)Param(scene.Requests(RequestMethod.ChangePage).Single(), "end"));

            // Recorded output is cleared between cases, so the exact-match result checks below see
            // only the case that follows.
            scene.Clear();
            // This folder is expected not to exist under the temp path, so reading the episode
            // fails and nothing else is reported.
            scene.Play(1, Path.Combine(Path.GetTempPath(), "no-episode") + "/");
            scene.Frames(3);
            Assert.Equal(new object[] { "read episode xml error" }, scene.Results());

            scene.Clear();
            scene.Play();
            // The pause arrives while assets are still loading and is answered with "wait" rather
            // than acted on.
            scene.Control("pause");
            scene.Frames(3);
            Assert.Equal(new object[] { "read episode xml succeed", "wait" }, scene.Results());
            scene.Communicate.InvokeNative("play");
            // The queue is private and static, so it is read through reflection with a null
            // target.
            Assert.Empty((Queue<RequestData>)typeof(Communicate).GetField("nativeRequestPlayerQueue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
        }
    }

    [Fact]
    public void PlaybackAnimatesAssetsReportsTimeAndPausesAtABreaker()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            AudioSource effect = scene.Get<List<AudioHandler>>("_audio_handler_list").Single().AudioSoure;
            // The effect must still be silent before half a second and must start once 0.6 s have
            // passed.
            Assert.True(scene.PlayTime < 0.5f);
            Assert.False(effect.isPlaying);
            scene.Seconds(0.6f);
            Assert.True(effect.isPlaying);

            scene.Seconds(0.6f);
            // After 1.2 s in total, play time stops at the breaker value 1 instead of running on
            // to 1.2.
            Assert.Equal(1f, scene.PlayTime);
            Assert.Equal(1, scene.SceneIndex);
            Assert.Equal("Paused", scene.States().Last());
            Assert.False(effect.isPlaying);
            Transform image = scene.Get<List<AssetHandler>>("_Image_handler_list")[0].transform;
            // Positions are checked to 3 decimal places, so small float drift from the animation
            // still passes.
            Assert.Equal(50f, image.localPosition.x, 3);
            Assert.Equal(25f, image.localPosition.y, 3);
            Assert.Contains(500L, scene.Requests(RequestMethod.CurrentTime).Select(var => (long)Param(var, "time")));
            int reports = scene.Requests(RequestMethod.CurrentTime).Count;
            // While paused, a further second must change neither the play time nor the number of
            // time reports.
            scene.Seconds(1);
            Assert.Equal(1f, scene.PlayTime);
            Assert.Equal(reports, scene.Requests(RequestMethod.CurrentTime).Count);
        }
    }

    [Fact]
    public void AtThePagesLastBreakerTheNextPageIsPreparedAndTheLastPageEndsTheEpisode()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            Dictionary<string, object> ready = scene.ToPageEndUnanswered();
            Assert.Equal(2L, Param(ready, "page"));
            // A next that comes with the host's answer, before the page's assets are built, is refused.
            player.PlayerUtility.Answers.Enqueue(Answer((string)ready["id"], 1));
            scene.Control("next");
            scene.Frames(10);
            Assert.Equal("next: resource is not ready", scene.Results().Last());
            Assert.Equal("Paused", scene.States().Last());
            Assert.Empty(scene.Pages());

            // The queued answer has been handled by now, so this next proceeds. Breakend and next
            // then carry page 2, the last page, to its end.
            scene.Control("next");
            scene.Frames(3);
            scene.Control("breakend");
            scene.Frames(2);
            scene.Control("next");
            scene.Seconds(1.5f);
            Assert.Equal("Stopped", scene.States().Last());
            Dictionary<string, object> end = scene.Requests(RequestMethod.ChangePage).Last();
            Assert.Equal(2L, Param(end, "page"));
            Assert.True((bool)Param(end, "end"));
        }
    }

    [Fact]
    public void PauseHoldsThePageAndItsMusicAndResumeGoesOn()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            AudioSource music = BackMusiceHandler.BackMusicSourceObjs.Values.Single().AudioSource;
            scene.Control("pause");
            scene.Frames(2);
            // Time is sampled two frames after the pause, once the pause has taken effect.
            float time = scene.PlayTime;
            scene.Frames(5);
            Assert.Equal(time, scene.PlayTime);
            Assert.False(music.isPlaying);

            scene.Control("resume");
            scene.Frames(5);
            Assert.True(scene.PlayTime > time);
            Assert.True(music.isPlaying);
            // Exactly one result is expected per command: one for pause, one for resume.
            Assert.Equal(2, scene.Results().Count);
        }
    }

    [Fact]
    public void NextSkipsToTheNextSceneThenSwitchesPageWithItsAnimation()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            scene.Control("next");
            scene.Frames(1);
            // From scene 0, next jumps straight to the breaker, so play time is 1 after a single
            // frame.
            Assert.Equal(1f, scene.PlayTime);
            Assert.Equal(1, scene.SceneIndex);

            scene.Control("next");
            bool switching = false;
            // The switch flag is sampled every frame because the switch lasts only some of these
            // frames and is over by the last one.
            for (int i = 0; i < 12; i++)
            {
                scene.Frames(1);
                switching |= scene.Manager.IsPlayingPageSwitch;
            }
            Assert.True(switching);
            Assert.False(scene.Manager.IsPlayingPageSwitch);
            // The outgoing page's root must be gone once the switch ends.
            Assert.Null(scene.Get<RectTransform>("_old_page_scene"));
            Assert.Equal(new long[] { 2 }, scene.Pages());
            Assert.Equal(1, scene.PageIndex);
            Assert.Equal(new object[] { "next", "next" }, scene.Results());
        }
    }

    [Fact]
    public void PreviousGoesBackOneSceneAndFromTheFirstSceneToThePreviousPage()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            scene.Control("nextpage");
            scene.Frames(12);
            scene.Control("next");
            scene.Frames(2);
            Assert.Equal(1, scene.SceneIndex);

            // From scene 1, previous restarts scene 0 on the same page, near time 0.
            scene.Control("previous");
            scene.Frames(2);
            Assert.Equal(0, scene.SceneIndex);
            Assert.True(scene.PlayTime < 0.1f);
            // From scene 0 there is no earlier scene, so previous switches to page 1. Pages
            // records page 2, then page 1.
            scene.Control("previous");
            scene.Frames(12);
            Assert.Equal(0, scene.PageIndex);
            Assert.Equal(new long[] { 2, 1 }, scene.Pages());
        }
    }

    [Fact]
    public void NextPageAndPreviousPageSwitchPages()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            scene.Control("nextpage");
            scene.Frames(12);
            Assert.Equal(1, scene.PageIndex);
            scene.Control("previouspage");
            scene.Frames(12);
            Assert.Equal(0, scene.PageIndex);
            Assert.Equal(new long[] { 2, 1 }, scene.Pages());
            Assert.Equal(new object[] { "next page", "previous page" }, scene.Results());
        }
    }

    [Fact]
    public void ReplayBreakReplaysTheCurrentSceneOrWhenPausedAtABreakerTheOneBefore()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            // After 1.2 s the player is paused at the breaker with scene index 1, so replaybreak
            // goes back to scene 0 and playing resumes.
            scene.Seconds(1.2f);
            Assert.Equal(1, scene.SceneIndex);
            scene.Control("replaybreak");
            scene.Frames(2);
            Assert.Equal(0, scene.SceneIndex);
            Assert.True(scene.PlayTime < 0.1f);
            Assert.Equal("Playing", scene.States().Last());

            scene.Control("next");
            scene.Seconds(0.3f);
            // This time the player is 0.3 s into scene 1 and not paused, so replaybreak restarts
            // scene 1 at its start time of 1.
            scene.Control("replaybreak");
            scene.Frames(2);
            Assert.Equal(1, scene.SceneIndex);
            Assert.True(scene.PlayTime - 1f < 0.05f);
            Assert.Equal(new object[] { "replay scene", "next", "replay scene" }, scene.Results());
        }
    }

    [Fact]
    public void BreakEndJumpsToTheScenesBreakerAndPauses()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            scene.Control("breakend");
            scene.Frames(2);
            Assert.Equal(1f, scene.PlayTime);
            Assert.Equal(1, scene.SceneIndex);
            Assert.Equal("Paused", scene.States().Last());

            // A second breakend while already paused at the breaker is refused with an error
            // result.
            scene.Control("breakend");
            scene.Frames(2);
            Assert.Equal(new object[] { "break end", "breakend: Assetsplay_state error" }, scene.Results());
        }
    }

    [Fact]
    public void CloseEndsTheEpisodeAndClearsTheScene()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            Dictionary<string, object> ready = scene.ToPageEndUnanswered();
            // A close that comes with the host's answer stops the page switch that the answer starts.
            player.PlayerUtility.Answers.Enqueue(Answer((string)ready["id"], 1));
            scene.Clear();
            scene.Control("close");
            scene.Frames(3);
            Assert.Equal(new object[] { "Close play" }, scene.Results());
            Assert.Null(scene.Get<Texture2D>("screenShotTexture"));
            Assert.Null(scene.Manager.Episode);
            Assert.Null(scene.Get<RectTransform>("_cur_page_scene"));
            Assert.Empty(BackMusiceHandler.BackMusicSourceObjs);
            Assert.Empty(BackMusicManager.Instance.BackMusics);
        }
    }

    [Fact]
    public void BackgroundMusicFadesInOverItsRangeAndFadesOutAfterIt()
    {
        using (var scene = new PlayerScene())
        {
            scene.Started();
            BackMusiceHandler music = BackMusiceHandler.BackMusicSourceObjs.Values.Single();
            Assert.Equal("bgm.wav", music.AudioSource.clip.name);
            Assert.True(music.AudioSource.loop);
            // After 2.2 s the music has reached volume 0.8, checked to 3 decimals.
            scene.Seconds(2.2f);
            Assert.Equal(0.8f, music.AudioSource.volume, 3);

            List<BackMusicNode> ended, started;
            // Moving to breaker 0 of page 2 ends this music and starts none. UpdateDeleteMusics
            // then fades out and removes what ended.
            BackMusicManager.Instance.OnPageBreakerChange(2, 0, out ended, out started);
            Assert.Empty(started);
            BackMusiceHandler.UpdateDeleteMusics(ended);
            scene.Seconds(2.2f);
            Assert.Empty(BackMusiceHandler.BackMusicSourceObjs);
            // The Unity == operator is used rather than Assert.Null, because a destroyed component
            // compares equal to null while the reference itself is not null.
            Assert.True(music == null);
        }
    }

    [Fact]
    public void NativeResponseWithCodeZeroOrAnUnknownIdRunsNoCallback()
    {
        using (var scene = new PlayerScene())
        {
            // Automatic answers are turned off, so the only responses the player gets are the
            // three sent below.
            player.PlayerUtility.AnswerPageReady = false;
            scene.Play();
            scene.Frames(2);
            string id = (string)scene.Requests(RequestMethod.CheckPageResource).Single()["id"];
            scene.Communicate.NativeResponse(Answer("unknown", 1));
            scene.Communicate.NativeResponse(Answer(id, 0));
            // Even this code-1 answer for the right id must change nothing once the code-0 answer
            // for that id has arrived.
            scene.Communicate.NativeResponse(Answer(id, 1));
            scene.Frames(5);
            Assert.Empty(scene.States());
            Assert.False(scene.Manager.IsResourceReady);
        }
    }

    [Fact]
    public void DebugPanelPlaysTheConfigFolderJumpsToATypedPageAndPrintsOutput()
    {
        // The episode files are copied into Config0 beside the data folder, keeping their
        // subfolders. Overwrite is true so that reruns succeed when the files already exist.
        string config = Path.Combine(Application.dataPath, "..", "Config0");
        foreach (string file in Directory.GetFiles(EpisodePath, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(config, Path.GetRelativePath(EpisodePath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
        using (var scene = new PlayerScene())
        {
            // Play without arguments is expected to load this copied folder. Typing "2" into the
            // page field then switches to page 2.
            scene.Communicate.Play();
            scene.Frames(10);
            scene.Communicate.PageIndexInputText_EditEnd("2");
            scene.Frames(12);
            Assert.Equal(new long[] { 1, 2 }, scene.Pages());

            var output = new GameObject("Output");
            output.AddComponent<Text>();
            output.AddComponent<Output>();
            // One frame passes so the new Output component can initialise before Debug writes to
            // it.
            scene.Frames(1);
            Output.Debug("hello");
            // Each printed message is expected to be preceded by a newline.
            Assert.Equal("\nhello", output.GetComponent<Text>().text);
            // Object here is UnityEngine.Object, since System is not imported.
            Object.Destroy(output);
        }
    }
}
