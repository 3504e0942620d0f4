/*
 * The kinds of powerup, from Star to Monkey.
 */
namespace BRIRIVO
{
    public enum PowerupType
    {
        Star,
        Health,
        JetFuel,
        JetUpgrade,
        Monkey
    }
}
