/*
 * Two option sets: which kind of online session to start, and how a save-device event is answered.
 */
namespace BRIRIVO
{
    public enum SessionType
    {
        FindGame,
        PrivateGame
    }

    public enum SaveDeviceEventResponse
    {
        Nothing,
        Prompt,
        Force
    }
}
