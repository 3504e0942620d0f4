/*
 * The online game modes; NoneSelected has value 0, and MenuLiveParty cycles only through the other
 * three.
 */
namespace BRIRIVO
{
    public enum GameMode
    {
        NoneSelected,
        BestOfFive,
        ToTheMoon,
        Stars
    }
}
