using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using BRIRIVO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AvatarRockets.Tests
{
    // Runs the game as Program does, one frame at a time, on one thread that owns the window and GL context.
    static class Harness
    {
        /// <summary>
        /// A single background thread consumes this queue, so every game ever created lives on that
        /// one thread.
        /// </summary>
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static readonly Assembly monoGame = typeof(Game).Assembly;
        /// <summary>
        /// The process id keeps concurrent test processes from sharing saves.
        /// </summary>
        public static readonly string Storage = Path.Combine(Path.GetTempPath(), "ar-tests-" + Environment.ProcessId);
        // The game's storage container, where it keeps its files.
        public static readonly string Saves = Path.Combine(Storage, "storage", "AvatarRockets");

        static Harness()
        {
            // These must be set before the first Main is created, which is why they live in the
            // static constructor.
            Environment.SetEnvironmentVariable("XNA_STORAGE_DIR", Path.Combine(Storage, "storage"));
            Environment.SetEnvironmentVariable("XNA_SESSIONS_DIR", Path.Combine(Storage, "sessions"));
            Environment.SetEnvironmentVariable("GAMERTAG", "Tester");
            // The OpenAL Soft null driver lets sound play with no audio device present.
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            // Content paths are resolved from the test binaries' folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // As a background thread, the game thread never keeps the test process alive.
            new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true, Name = "Game" }.Start();
        }

        // Runs body on the game thread with a fresh Main, disposed after; a new player's saves unless keepSaves.
        // The game's statics start as at a program start; the trial is back in force after.
        public static void Play(Action<Main> body, bool keepSaves = false)
        {
            // Deleting Storage also clears the sessions directory, not only the saves.
            if (!keepSaves && Directory.Exists(Storage)) Directory.Delete(Storage, true);
            GameSettings.isSFXEnabled = GameSettings.isMusicEnabled = GameSettings.isRumbleEnabled = true;
            Main.GameMode = GameMode.NoneSelected;
            Main.hasGameEnded = Main.isStartOfNetworkSession = false;
            Main.SelectedRocketId = 0;
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    Main game = null;
                    try
                    {
                        game = new Main();
                        body(game);
                    }
                    catch (Exception e) { error = e; }
                    finally
                    {
                        // Dispose errors are swallowed, so the body's exception is the one
                        // reported and the rest of the cleanup still runs.
                        try { game?.Dispose(); } catch { }
                        // The static InviteAccepted event would otherwise keep handlers from a
                        // disposed game and fire them in the next test.
                        typeof(NetworkSession).GetField("InviteAccepted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                        HeldKeys?.Clear();
                        Guide.IsTrialMode = true;
                        done.Set();
                    }
                });
                done.Wait();
            }
            // The game thread's exception is kept as the inner exception, so its stack survives.
            if (error != null) throw new Exception("game thread", error);
        }

        public static void Frame(this Main game)
        {
            game.RunOneFrame();
            // On every frame, the Run method of MonoGame's Threading type is invoked on this same
            // thread after RunOneFrame.
            monoGame.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
        }

        public static void Frames(this Main game, int count)
        {
            for (int i = 0; i < count; i++) game.Frame();
        }

        /// <summary>
        /// The condition is checked before each frame. After maxFrames frames it gets one last
        /// check.
        /// </summary>
        public static bool Until(this Main game, Func<bool> condition, int maxFrames = 1200)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                game.Frame();
            }
            return condition();
        }

        /// <summary>
        /// Editing MonoGame's private key list changes the keys the game reads on its next frame.
        /// </summary>
        static List<Keys> HeldKeys => (List<Keys>)monoGame.GetType("Microsoft.Xna.Framework.Input.Keyboard").GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

        public static void Hold(Keys key, bool down)
        {
            // RemoveAll releases the key even if it was added more than once.
            if (down) HeldKeys.Add(key); else HeldKeys.RemoveAll(k => k == key);
        }

        // A press is seen on the frame the key goes down; the release frame lets the next press be new.
        public static void Press(this Main game, Keys key)
        {
            Hold(key, true);
            game.Frame();
            Hold(key, false);
            game.Frame();
        }

        public static T Get<T>(object owner, string field)
        {
            // Passing a Type reads a static field. GetField does not return private fields
            // declared on base types, so the loop walks up the hierarchy.
            Type type = owner as Type ?? owner.GetType();
            for (; type != null; type = type.BaseType)
            {
                FieldInfo f = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(owner is Type ? null : owner);
            }
            throw new MissingFieldException(field);
        }

        // Intro, loading thread, title screen: as a player sees it before pressing Start.
        public static void ToTitle(this Main game)
        {
            // Loading gets up to 3000 frames.
            if (!game.Until(() => Get<bool>(game, "hasLoaded"), 3000)) throw new TimeoutException("loading");
        }

        // Start on the title: controller one's profile, the storage device, then the menu.
        public static void ToMenu(this Main game)
        {
            game.ToTitle();
            game.Press(Keys.Enter);
            // isMainMenu clears once the profile and the storage device have been chosen.
            if (!game.Until(() => !Get<bool>(game, "isMainMenu"), 300)) throw new TimeoutException("menu");
        }

        public static void Press(this Main game, Keys key, int times)
        {
            for (int i = 0; i < times; i++) game.Press(key);
        }
    }
}
