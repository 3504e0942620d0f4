using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace BRIRIVO
{
    /// <summary>
    /// Event argument which includes the chosen action for the Guide user interface.
    /// </summary>
    public sealed class SaveDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the response from the user interface.
        /// </summary>
        /// <returns>The response from the Guide user interface.</returns>
        public SaveDeviceEventResponse Response { get; set; }

        /// <summary>
        /// Gets the index of the player for which to display a modal UI.
        /// </summary>
        /// <returns>The index of the player for which to prompt.</returns>
        public PlayerIndex PlayerToPrompt { get; set; }
    }

    /// <summary>
    /// Event argument used to determine whether the device selector is displayed.
    /// </summary>
    public sealed class SaveDevicePromptEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets whether the device selector is to be displayed.
        /// </summary>
        /// <returns>True if the selector will be displayed; otherwise, false.</returns>
        public bool ShowDeviceSelector { get; internal set; }
    }
}
