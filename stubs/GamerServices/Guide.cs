// Stands in for XNA's Guide: no Xbox Guide screens here; each prints to the console what it would show and completes at once.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Alert,
        Error
    }

    public static class Guide
    {
        public static bool IsTrialMode { get; internal set; } = true;

        public static bool SimulateTrialMode { get; set; }

        /// <summary>
        /// Always false here, as no Guide screen opens; in XNA it is true while the Guide is shown.
        /// </summary>
        public static bool IsVisible => false;

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return Show("message box " + icon + " \"" + title + "\": " + text + " [" + string.Join(", ", buttons) + "]", callback, state);
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return BeginShowMessageBox(PlayerIndex.One, title, text, buttons, focusButton, icon, callback, state);
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Show("sign-in, " + paneCount + " pane(s)" + (onlineOnly ? ", LIVE profiles only" : ""), null, null);
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Show("marketplace offer for " + player + " (the game stays the trial)", null, null);
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Show("compose message from " + player + ": " + text, null, null);
        }

        public static void ShowPartySessions(PlayerIndex player)
        {
            Show("party sessions for " + player, null, null);
        }

        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            Show("game invite from " + player, null, null);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Show("storage device selector for " + player, callback, state);
        }

        /// <summary>
        /// Always a new device here, ignoring the result; XNA gives null when the player cancels.
        /// </summary>
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        /// <summary>
        /// Completes at once and calls the callback before returning.
        /// </summary>
        static IAsyncResult Show(string screen, AsyncCallback callback, object state)
        {
            Console.WriteLine("Guide: " + screen);
            TaskCompletionSource<object> done = new TaskCompletionSource<object>(state);
            done.SetResult(null);
            if (callback != null) callback(done.Task);
            return done.Task;
        }
    }
}
