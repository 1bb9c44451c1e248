/*
 * Builds the player scene (a root GameObject with PlayManager and Communicate) and runs it a frame
 * at a time. player.PlayerUtility takes the player's place on the host side: it records each JSON
 * request and response, and while AnswerPageReady is true it queues an is_page_ready answer with
 * code 1 for each CheckPageResource request. Frames hands the queued answers to
 * Communicate.NativeResponse before running each frame. PlayerScene filters the recorded requests
 * by method and reads PlayManager's private fields by reflection to expose play time, scene index
 * and current page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace player
{
    /// <summary>Test double of the host's Java side: records what the player sends and answers is_page_ready.</summary>
    public static class PlayerUtility
    {
        /// <summary>
        /// These lists are static and shared by every scene; the PlayerScene constructor clears
        /// them.
        /// </summary>
        public static readonly List<Dictionary<string, object>> Requests = new List<Dictionary<string, object>>();
        public static readonly List<Dictionary<string, object>> Responses = new List<Dictionary<string, object>>();
        public static readonly Queue<string> Answers = new Queue<string>();
        public static bool AnswerPageReady = true;

        public static void playerCmd(string json)
        {
            var request = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
            Requests.Add(request);
            if (AnswerPageReady && (string)request["method"] == RequestMethod.CheckPageResource)
            {
                // The answer is queued rather than sent, so the player gets it at the start of the
                // next frame.
                Answers.Enqueue(PlayerScene.Answer((string)request["id"], 1));
            }
        }

        public static void playerResponse(string json)
        {
            Responses.Add((Dictionary<string, object>)MiniJSON.Json.Deserialize(json));
        }
    }
}

/// <summary>The scene as the example builds it, run frame by frame.</summary>
public sealed class PlayerScene : IDisposable
{
    /// <summary>
    /// Ends in "/" because callers add file names straight onto it, as in EpisodePath +
    /// "Episode.xml".
    /// </summary>
    public static readonly string EpisodePath = Path.Combine(AppContext.BaseDirectory, "episode") + "/";
    public readonly GameObject Root = new GameObject("Player");
    public readonly PlayManager Manager;
    public readonly Communicate Communicate;
    public readonly Text LoadTime = new GameObject("LoadTime").AddComponent<Text>();

    public PlayerScene()
    {
        player.PlayerUtility.Requests.Clear();
        player.PlayerUtility.Responses.Clear();
        player.PlayerUtility.Answers.Clear();
        player.PlayerUtility.AnswerPageReady = true;
        Manager = Root.AddComponent<PlayManager>();
        Communicate = Root.AddComponent<Communicate>();
        // The private loadTimeText field gets a Text on its own GameObject through reflection.
        typeof(PlayManager).GetField("loadTimeText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Manager, LoadTime);
        // One frame is run before any test step.
        Frames(1);
    }

    public static string Answer(string id, int code)
    {
        // The id echoes the request being answered; code is the value under test.
        return "{\"id\":\"" + id + "\",\"method\":\"is_page_ready\",\"code\":" + code + ",\"error\":0,\"result\":\"\"}";
    }

    public void Play(int page = 1, string src = null, string id = "play")
    {
        // Sends a play request for the given page, reading from EpisodePath unless src is given.
        Communicate.InvokeNative("{\"id\":\"" + id + "\",\"method\":\"play\",\"param\":{\"animation\":true,\"cell\":0,\"ep\":\"demo\",\"page\":" + page + ",\"src\":\"" + (src ?? EpisodePath) + "\"}}");
    }

    public void Control(string cmd)
    {
        Communicate.control(cmd);
    }

    /// <summary>Runs frames, handing the host's answers in before each, as UnitySendMessage does.</summary>
    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            while (player.PlayerUtility.Answers.Count > 0)
            {
                Communicate.NativeResponse(player.PlayerUtility.Answers.Dequeue());
            }
            EngineLoop.RunFrame();
        }
    }

    public void Seconds(float seconds)
    {
        // Rounds to whole frames: for example, at a target of 30 frames per second, 1.5 s is 45
        // frames.
        Frames((int)Math.Round(seconds * Application.targetFrameRate));
    }

    /// <summary>Plays page 1 until its assets are built and it plays.</summary>
    public void Started()
    {
        Play();
        Frames(10);
        // Drops the startup requests and responses, so a test sees only what follows.
        Clear();
    }

    /// <summary>Plays on to page 1's last breaker and returns the is_page_ready request, left unanswered.</summary>
    public Dictionary<string, object> ToPageEndUnanswered()
    {
        // With answers off, the CheckPageResource request stays unanswered; Single throws unless
        // exactly one was sent.
        player.PlayerUtility.AnswerPageReady = false;
        Control("breakend");
        Frames(2);
        Control("next");
        Seconds(1.5f);
        return Requests(RequestMethod.CheckPageResource).Single();
    }

    public void Clear()
    {
        player.PlayerUtility.Requests.Clear();
        player.PlayerUtility.Responses.Clear();
    }

    public List<Dictionary<string, object>> Requests(string method)
    {
        return player.PlayerUtility.Requests.Where(var => (string)var["method"] == method).ToList();
    }

    public List<object> Results()
    {
        return player.PlayerUtility.Responses.Select(var => var["result"]).ToList();
    }

    public static object Param(Dictionary<string, object> request, string name)
    {
        return ((Dictionary<string, object>)request["param"])[name];
    }

    public List<long> Pages()
    {
        // Keeps ChangePage requests whose end flag is false; MiniJSON gives whole numbers back as
        // long.
        return Requests(RequestMethod.ChangePage).Where(var => !(bool)Param(var, "end")).Select(var => (long)Param(var, "page")).ToList();
    }

    public List<string> States()
    {
        return Requests(RequestMethod.ChangePlayState).Select(var => (string)Param(var, "PlayState")).ToList();
    }

    public T Get<T>(string field)
    {
        // Reads a private instance field of PlayManager by name; a wrong name makes GetField
        // return null and the call throw.
        return (T)typeof(PlayManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Manager);
    }

    public float PlayTime
    {
        get { return Get<float>("_play_time"); }
    }

    public int SceneIndex
    {
        get { return Get<int>("_current_scene_index"); }
    }

    public int PageIndex
    {
        get { return Get<PageNode>("_current_page").Index; }
    }

    public void Dispose()
    {
        // A close that comes while assets load is answered "wait": send it again.
        for (int i = 0; i < 10 && !Results().Contains("Close play"); i++)
        {
            Control("close");
            Frames(5);
        }
        // LoadTime is not under Root, so both objects are destroyed.
        UnityEngine.Object.Destroy(Root);
        UnityEngine.Object.Destroy(LoadTime.gameObject);
    }
}
