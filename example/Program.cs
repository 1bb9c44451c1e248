/*
 * The start: does the host's part and no more. It builds the scene as the Unity scene holds it,
 * runs the engine's frames in real time, and hands each line of standard input to
 * Communicate.InvokeNative, as the phone app sends it. It ends when standard input ends.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace player
{
    /// <summary>
    /// The Java side: prints each JSON that the player sends, and answers each is_page_ready
    /// request with its id and code 1 on a later frame, as UnitySendMessage delivers it.
    /// </summary>
    public static class PlayerUtility
    {
        internal static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();

        public static void playerCmd(string json)
        {
            System.Console.WriteLine("playerCmd: " + json);
            var request = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
            if ((string)request["method"] == RequestMethod.CheckPageResource)
            {
                Answers.Enqueue("{\"id\":\"" + request["id"] + "\",\"method\":\"" + RequestMethod.CheckPageResource + "\",\"code\":1,\"error\":0,\"result\":\"\"}");
            }
        }

        public static void playerResponse(string json)
        {
            System.Console.WriteLine("playerResponse: " + json);
        }
    }

    public static class Program
    {
        public static void Main()
        {
            var scene = new GameObject("Player");
            PlayManager playManager = scene.AddComponent<PlayManager>();
            Communicate communicate = scene.AddComponent<Communicate>();
            Text loadTimeText = new GameObject("LoadTime").AddComponent<Text>();
            typeof(PlayManager).GetField("loadTimeText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(playManager, loadTimeText);

            var lines = new ConcurrentQueue<string>();
            bool ended = false;
            new Thread(() =>
            {
                string line;
                while ((line = System.Console.ReadLine()) != null)
                {
                    lines.Enqueue(line);
                }
                ended = true;
            }) { IsBackground = true }.Start();

            while (!ended || !lines.IsEmpty)
            {
                string text;
                while (PlayerUtility.Answers.TryDequeue(out text))
                {
                    communicate.NativeResponse(text);
                }
                while (lines.TryDequeue(out text))
                {
                    if (text.Trim().Length > 0)
                    {
                        communicate.InvokeNative(text);
                    }
                }
                EngineLoop.RunFrame();
                Thread.Sleep(1000 / Application.targetFrameRate);
            }
        }
    }
}
