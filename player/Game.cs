using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using CinemaServer;
using UnityEngine.SceneManagement;

namespace Player
{
    // Boots the engine stand-in the way Unity starts the game: registers a builder per scene, loads Main,
    // and prints each state machine's state change.
    public static class Game
    {
        /// <summary>
        /// The last state recorded per machine, so that a state is printed once when it is entered
        /// and not on every frame. Boot clears it.
        /// </summary>
        static readonly Dictionary<MPStateMachine, Enum> lastStates = new Dictionary<MPStateMachine, Enum>();

        public static void Boot(string prefsPath, int seed)
        {
            // The resets and the seed come before any scene is registered or loaded, so that scene
            // builders and Awake calls see a clean host and a fixed random sequence.
            EngineHost.Reset();
            ResetStatics();
            EngineHost.PrefsPath = prefsPath;
            EngineHost.Seed(seed);
            // The game's own shuffles (MPUtilities) draw from a System.Random of their own; the seed fixes them too.
            typeof(MPUtilities).GetField("rng", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new System.Random(seed));
            LocalServer.Reset();
            EngineHost.UrlHostOverride = LocalServer.Host;
            lastStates.Clear();
            // Removing the handler before adding it keeps exactly one subscription however many
            // times Boot runs, so each change is printed once.
            EngineHost.FrameEnded -= ReportStates;
            EngineHost.FrameEnded += ReportStates;
            // The name is the key that SceneManager.LoadScene later looks up; each builder runs
            // when its scene is loaded.
            EngineHost.RegisterScene("Main", MainScene.Build);
            EngineHost.RegisterScene("LoadScene", LoadScene.Build);
            EngineHost.RegisterScene("Football", FootballScene.Build);
            EngineHost.RegisterScene("Party", PartyScene.Build);
            EngineHost.RegisterScene("Performance", PerformanceScene.Build);
            EngineHost.RegisterScene("Rocket", RocketScene.Build);
            EngineHost.RegisterScene("Science", ScienceScene.Build);
            EngineHost.RegisterScene("Ship", ShipScene.Build);
            EngineHost.RegisterScene("Cinema", CinemaScene.Build);
            EngineHost.RegisterScene("TestPipes", TestScenes.Pipes);
            EngineHost.RegisterScene("TestCutGrass3D", TestScenes.CutGrass3D);
            EngineHost.RegisterScene("TestPaintCube", TestScenes.PaintCube);
            EngineHost.RegisterScene("TestSpinBoard", TestScenes.SpinBoard);
            EngineHost.RegisterScene("TestPieTopping", TestScenes.PieTopping);
            EngineHost.RegisterScene("TestRCVehicles", TestScenes.RCVehicles);
            EngineHost.RegisterScene("TestPartyCutscene", TestScenes.PartyCutscene);
            EngineHost.RegisterScene("TestTextShake", TestScenes.TextShake);
            EngineHost.RegisterScene("TestRocketFlying", TestScenes.RocketFlying);
            SceneManager.LoadScene("Main");
            // One frame is stepped after Main is requested, so Boot returns with the Main scene
            // already built.
            EngineHost.Step();
        }

        // Unity starts each run with fresh statics; a second boot in one process (the tests) does the same.
        static void ResetStatics()
        {
            // Forces each non-generic type's static constructor to run. On the first boot this
            // happens before the snapshot below is taken, so the snapshot holds the values those
            // constructors set.
            foreach (Type type in typeof(ScreenManager).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition)
                {
                    continue;
                }
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
            // Writes the snapshot back over every captured field, so a later boot starts from the
            // same values as the first.
            foreach (var (type, field, value) in initialStatics.Value)
            {
                field.SetValue(null, value);
            }
        }

        /// <summary>
        /// Lazy, so the snapshot is taken once, on the first ResetStatics call, and reused by every
        /// later boot. Constants and readonly statics are left out and are not restored.
        /// </summary>
        static readonly Lazy<List<(Type, FieldInfo, object)>> initialStatics = new Lazy<List<(Type, FieldInfo, object)>>(() =>
        {
            var list = new List<(Type, FieldInfo, object)>();
            foreach (Type type in typeof(ScreenManager).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        list.Add((type, f, f.GetValue(null)));
                    }
                }
            }
            return list;
        });

        static void ReportStates()
        {
            foreach (MPStateMachine machine in UnityEngine.Object.FindObjectsOfType<MPStateMachine>())
            {
                // For a machine not seen before, last stays null, so its first non-null state is
                // always recorded.
                lastStates.TryGetValue(machine, out Enum last);
                Enum now = machine.CurrentState;
                // A null state is neither recorded nor stored, so the last real state is kept for
                // comparison. Equals on the boxed enums compares both the enum type and its value.
                if (now != null && !now.Equals(last))
                {
                    lastStates[machine] = now;
                    EngineHost.Record("state", machine.GetType().Name + " " + now);
                }
            }
        }
    }
}
