/*
 * Holds one podium place: an avatar, the renderer that draws it, and an animation picked by
 * placing. The constructor builds a random or given avatar and sets Celebrate for first, Clap for
 * second and a laugh matched to body type for third. ChangeAvatar swaps the look later. Update
 * sets a fixed camera and the world matrix from Position, and Draw moves the animation on and
 * renders.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace BRIRIVO
{
    class PodiumAvatar
    {
        public AvatarDescription avatarDesc;
        private AvatarRenderer avatarRenderer;
        private AvatarAnimation avatarAnimation;
        private Int32 iPosition;

        public bool isVisible { get; set; }

        /// <summary>
        /// The old renderer is disposed before the new one is built; only third place picks its
        /// animation again, since its laugh depends on the new body type.
        /// </summary>
        public void ChangeAvatar(Byte[] description)
        {
            avatarDesc = new AvatarDescription(description);
            avatarRenderer.Dispose();
            avatarRenderer = new AvatarRenderer(avatarDesc, true);

            if (iPosition == 3)
            {
                avatarAnimation = new AvatarAnimation(avatarDesc.BodyType == AvatarBodyType.Male ? AvatarAnimationPreset.MaleLaugh : AvatarAnimationPreset.FemaleLaugh);
            }
        }


        /// <summary>
        /// A null description gives a random avatar; an iPosition other than 1, 2 or 3 leaves
        /// avatarAnimation unset.
        /// </summary>
        public PodiumAvatar(Byte[] avatarDescription, Int32 iPosition)
        {
            isVisible = true;
            this.iPosition = iPosition;

            if (avatarDescription != null)
            {
                avatarDesc = new AvatarDescription(avatarDescription);
            }
            else
                avatarDesc = AvatarDescription.CreateRandom();

            avatarRenderer = new AvatarRenderer(avatarDesc, true);

            if (iPosition == 1)
            {
                avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
            }

            if (iPosition == 2)
            {
                avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Clap);
            }

            if (iPosition == 3)
            {
                if (avatarDesc.BodyType == AvatarBodyType.Male)
                {
                    avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.MaleLaugh);
                }
                else
                {
                    avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.FemaleLaugh);
                }
            }
        }

        public Vector3 Position { get; set; }

        public void Update()
        {
            // Turns the avatar half a turn about Y, then moves it to Position.
            avatarRenderer.World = Matrix.CreateRotationY(MathHelper.ToRadians(180)) * Matrix.CreateTranslation(Position);

            // A 45 degree field of view for a 16:9 screen, drawing from 0.01 to 200 units away.
            avatarRenderer.Projection =
                Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians(45),
                    16.0f / 9.0f,
                    0.01f, 200);

            // The camera sits 9 units along Z at x -1.4 and looks straight back along Z, the same
            // for every place.
            avatarRenderer.View = Matrix.CreateLookAt(
                new Vector3(-1.4f, 0.2f, 9.0f), new Vector3(
                    -1.4f, 0.2f, 0.0f), Vector3.Up);
        }

        public void Draw(GameTime gameTime)
        {
            if (isVisible)
            {
                // The animation only moves on, looping, once the renderer has loaded; the draw
                // call is made either way.
                if (avatarRenderer.IsLoaded)
                {
                    avatarAnimation.Update(gameTime.ElapsedGameTime, true);
                }
                avatarRenderer.Draw(avatarAnimation.BoneTransforms,
                              avatarAnimation.Expression);
            }
        }
    }
}
