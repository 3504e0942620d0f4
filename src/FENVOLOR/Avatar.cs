/*
 * Loads the avatar description of the gamer signed in on the given controller and builds a
 * renderer for it with the given projection, handing both back through the ref parameters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace FENVOLOR
{
    public static class Avatar
    {
        public static void TryToLoadUserAvatar(ref AvatarRenderer avatarRenderer, ref AvatarDescription avatarDescription,
                                               Matrix projection, PlayerIndex playerIndex)
        {
            avatarDescription = Gamer.SignedInGamers[playerIndex].Avatar;
            avatarRenderer = new AvatarRenderer(avatarDescription);
            avatarRenderer.Projection = projection;
        }
    }
}
