/*
 * A game component that opens the storage device selector on request and keeps the chosen device.
 * PromptForDevice only sets a flag. The next Update with the Guide hidden and no selector open
 * starts the selector for PlayerToPrompt. A later Update that finds it complete stores the device
 * and raises DeviceSelected.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using BRIRIVO;
using FENVOLOR.Helpers;

namespace FENVOLOR
{
    public class StorageDeviceManager : GameComponent
    {
        #region Fields

        PlayerIndex? playerToPrompt;
        SaveDevicePromptState state = SaveDevicePromptState.None;
        IAsyncResult selectorResult;

        public StorageDevice Device { get; private set; }

        public PlayerIndex PlayerToPrompt
        {
            // Without an explicit player it uses GameHelper.ControllingPlayer, which must then
            // have a value.
            get { return playerToPrompt ?? GameHelper.ControllingPlayer.Value; }
            set { playerToPrompt = value; }
        }

        public event EventHandler DeviceSelected;

        #endregion

        #region Methods

        public StorageDeviceManager(Game game)
            : base(game)
        {
        }

        public void PromptForDevice()
        {
            state = SaveDevicePromptState.ShowSelector;
        }

        public override void Update(GameTime gameTime)
        {
            // While the Guide is shown or a selector is open the flag stays set, so the request
            // waits for a later frame.
            if (state == SaveDevicePromptState.ShowSelector && selectorResult == null && !Guide.IsVisible)
            {
                state = SaveDevicePromptState.None;
                selectorResult = Guide.BeginShowStorageDeviceSelector(PlayerToPrompt, null, null);
            }

            if (selectorResult != null && selectorResult.IsCompleted)
            {
                StorageDevice device = Guide.EndShowStorageDeviceSelector(selectorResult);
                selectorResult = null;

                if (device != null)
                {
                    Device = device;

                    if (DeviceSelected != null)
                        DeviceSelected(this, EventArgs.Empty);
                }
            }

            base.Update(gameTime);
        }

        #endregion
    }
}
