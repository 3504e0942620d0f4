/*
 * The main menu entries, declared in order from Restart to Exit.
 */
namespace BRIRIVO
{
    public enum MainMenu
    {
        Restart,
        LiveParty,
        TopScores,
        RocketPaint,
        Options,
        Credits,
        Exit
    }
}
