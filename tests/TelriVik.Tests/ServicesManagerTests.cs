/*
 * Drives a ServicesManager one PlayerLoop tick at a time and checks four things. Flagged services
 * start in list order, each only after the one before it reports ready. The unflagged service is
 * never started. OnServicesInitialized fires, and Initialized turns true, only once the last
 * flagged service is ready.
 */
using System.Collections.Generic;
using TelriVik.GameServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using TelriVik.Player;
using Xunit;

namespace TelriVik.Tests
{
    public class ServicesManagerTests
    {
        /// <summary>A service that becomes ready only when the test says so.</summary>
        private class ProbeService : GameService
        {
            /// <summary>
            /// Static, so it gathers names from every ProbeService instance and outlives a single
            /// run, which is why the test clears it first.
            /// </summary>
            public static readonly List<string> Started = new List<string>();
            public bool Ready;

            public override void InitializeService() => Started.Add(name);
            /// <summary>
            /// Ready starts false, so the manager waits on this service until the test sets it.
            /// </summary>
            public override bool OnServiceInitialized() => Ready;
        }

        [Fact]
        public void Flagged_services_start_one_after_another_and_unflagged_ones_are_skipped()
        {
            PlayerLoop.Reset();
            ProbeService.Started.Clear();
            ServicesManager manager = null;
            var services = new List<ProbeService>();
            SceneManager.RegisterScene("ServicesTest", () =>
            {
                manager = new GameObject("ServicesManager").AddComponent<ServicesManager>();
                foreach (var (name, flagged) in new[] { ("first", true), ("skipped", false), ("second", true) })
                {
                    var service = new GameObject(name).AddComponent<ProbeService>();
                    service.Set("_serviceName", name);
                    service.Set("initializeOnAwake", flagged);
                    services.Add(service);
                }
                manager.Set("_gameServicesList", new List<GameService>(services));
            });
            SceneManager.LoadScene("ServicesTest");
            PlayerLoop.Tick();
            bool finished = false;
            // Subscribed before InitializeManager is called, so finished records any firing from
            // then on.
            manager.OnServicesInitialized += () => finished = true;

            manager.InitializeManager();
            PlayerLoop.Tick();
            Assert.Equal(new[] { "first" }, ProbeService.Started);

            services[0].Ready = true;
            PlayerLoop.Tick();
            // The unflagged "skipped" service sits between the two in the list and is passed over.
            Assert.Equal(new[] { "first", "second" }, ProbeService.Started);
            Assert.False(finished);

            services[2].Ready = true;
            PlayerLoop.Tick();
            Assert.True(finished);
            Assert.True(manager.Initialized);
            // The last service becoming ready finishes the run without starting anything further.
            Assert.Equal(new[] { "first", "second" }, ProbeService.Started);
        }
    }
}
