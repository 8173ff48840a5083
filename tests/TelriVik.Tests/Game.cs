using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Runtime.CompilerServices;
using System.Threading;
using TelriVik.Player;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelriVik.Tests
{
    /// <summary>
    /// The game as the Player starts it (same scene builders, same console actions), against the server stand-in started
    /// as a process on a free loopback port.
    /// </summary>
    internal sealed class Game
    {
        private static Process _server;
        private static bool _killOnExit;
        private readonly StringWriter _output = new StringWriter();
        private readonly ConsoleActions _actions;

        /// <summary>Points the game at this machine before any game code reads the settings.</summary>
        [ModuleInitializer]
        internal static void Settings()
        {
            // Below Linux's ephemeral range (32768-60999), so that no outgoing connection takes the port between restarts.
            var random = new System.Random();
            int port;
            while (true)
            {
                port = random.Next(20000, 32000);
                try
                {
                    var listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    break;
                }
                catch (SocketException)
                {
                }
            }
            Environment.SetEnvironmentVariable("TELRIVIK_SERVER", $"http://127.0.0.1:{port}/");
            Environment.SetEnvironmentVariable("TELRIVIK_DATA", Path.Combine(Path.GetTempPath(), "telrivik-tests-" + Environment.ProcessId));
        }

        private Game()
        {
            _actions = new ConsoleActions(_output);
        }

        /// <summary>A fresh start of the game (and of the server, from its seed): scene 0 loaded and run until the login screen shows.</summary>
        public static Game Start(bool withServer = true)
        {
            if (withServer) FreshServer();
            return StartAgain();
        }

        /// <summary>The game started again against the server as it stands (what an earlier start left there stays).</summary>
        public static Game StartAgain()
        {
            PlayerLoop.Reset();
            Scenes.RegisterAll();
            SceneManager.LoadScene(0);
            var game = new Game();
            game.TickUntil(() => SceneManager.GetActiveScene().name == "Login", 10);
            return game;
        }

        /// <summary>The server stand-in started anew from its seed, so no test sees what another changed.</summary>
        public static void FreshServer()
        {
            if (_server != null)
            {
                _server.Kill();
                _server.WaitForExit();
            }
            string dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
            _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            });
            _server.OutputDataReceived += (_, _) => { };
            _server.ErrorDataReceived += (_, _) => { };
            _server.BeginOutputReadLine();
            _server.BeginErrorReadLine();
            if (!_killOnExit)
            {
                AppDomain.CurrentDomain.ProcessExit += (_, _) => _server.Kill();
                _killOnExit = true;
            }
            var uri = new Uri(Environment.GetEnvironmentVariable("TELRIVIK_SERVER"));
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", uri.Port);
                    return;
                }
                catch (SocketException) when (DateTime.UtcNow < deadline && !_server.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>The server stand-in asked directly, logged in as the seed's account (another client of the same account).</summary>
        public static HttpClient Server()
        {
            var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("TELRIVIK_SERVER")) };
            var login = new StringContent("{\"email\":\"raider@telrivik.test\",\"password\":\"telrivik\",\"returnSecureToken\":true}",
                Encoding.UTF8, "application/json");
            string token = (string)JsonNode.Parse(http.PostAsync("api/auth/login", login).Result.Content.ReadAsStringAsync().Result)["idToken"];
            http.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            return http;
        }

        /// <summary>Runs console actions (as the Player reads them), a few frames after each.</summary>
        public Game Do(params string[] lines)
        {
            foreach (string line in lines)
            {
                float wait = _actions.Run(line);
                Ticks(3);
                // Opening the raider menu starts its downloads (the raider, the leaderboard): they land before the next
                // action, as they would before a user's next click.
                if (line == "click Canvas/RaiderSelector/EquipmentButton") TickFor(1);
                if (wait > 0) TickFor(wait);
            }
            return this;
        }

        /// <summary>What the `list` action prints now.</summary>
        public string List()
        {
            _output.GetStringBuilder().Clear();
            _actions.Run("list");
            return _output.ToString();
        }

        public void Ticks(int count)
        {
            for (int i = 0; i < count; i++) PlayerLoop.Tick();
        }

        public void TickFor(float seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                PlayerLoop.Tick();
                Thread.Sleep(5);
            }
        }

        /// <summary>Runs frames until the condition holds; fails after the timeout.</summary>
        public void TickUntil(Func<bool> condition, float timeoutSeconds)
        {
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("the game did not get there in time:\n" + List());
                PlayerLoop.Tick();
                Thread.Sleep(5);
            }
        }

        public Game LogIn(string password = "telrivik") => Do(
            "type Canvas/LoginPanel/_emailInput raider@telrivik.test",
            $"type Canvas/LoginPanel/_passwordInput {password}",
            "click Canvas/LoginPanel/_loginButton");
    }
}
