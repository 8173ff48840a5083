using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelriVik.Player
{
    /// <summary>
    /// Starts the game as a player build would: registers the scene builders, loads scene 0 and runs the player loop
    /// until Application.Quit. Each line read (from the console, or from the file given with --script) is one action on
    /// the running game, applied between frames.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int scriptAt = Array.IndexOf(args, "--script");
            string script = scriptAt >= 0 && scriptAt + 1 < args.Length ? args[scriptAt + 1] : null;

            Scenes.RegisterAll();
            SceneManager.LoadScene(0);

            var lines = new BlockingCollection<string>();
            if (script != null)
            {
                foreach (string line in File.ReadAllLines(script)) lines.Add(line);
                lines.CompleteAdding();
            }
            else
            {
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null) lines.Add(line);
                    lines.CompleteAdding();
                }) { IsBackground = true }.Start();
            }

            var actions = new ConsoleActions(Console.Out);
            DateTime resumeAt = DateTime.MinValue;
            while (!Application.QuitRequested)
            {
                PlayerLoop.Tick();
                if (DateTime.UtcNow >= resumeAt)
                {
                    if (lines.TryTake(out string line))
                    {
                        float wait = actions.Run(line);
                        resumeAt = DateTime.UtcNow.AddSeconds(wait);
                    }
                    else if (lines.IsCompleted)
                    {
                        break;
                    }
                }
                Thread.Sleep(15);
            }
            PlayerLoop.Quit();
            return 0;
        }
    }
}
