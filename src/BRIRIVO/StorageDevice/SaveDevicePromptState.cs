namespace BRIRIVO
{
    /// <summary>
    /// Without an access modifier this enum is internal to its assembly.
    /// </summary>
    enum SaveDevicePromptState
    {
        /// <summary>
        /// Zero and default value, meaning no selector or prompt is currently shown.
        /// </summary>
        None,

        // We are asking the user to select a device from the standard device selector.
        ShowSelector,

        // User action was canceled without choosing a file,
        // we are asking the user if it is OK to force the user to choose a device.
        PromptForCanceled,

        // User has refused the cancel prompt,
        // We are going to force them to reselect the device because we
        // really really need a place to save that file.
        ForceCanceledReselection,

        // The storage device was disconnected,
        // we are asking the user if it is OK to force the user to choose a device.
        PromptForDisconnected,

        // User has refused the disconnect prompt,
        // We are going to force them to reselect the device because we
        // really really need a place to save that file.
        ForceDisconnectedReselection,
    }
}
