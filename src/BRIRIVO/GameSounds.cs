/*
 * Sets the stereo pan and volume of a sound instance from where its source sits on screen.
 * Loudness falls off with horizontal distance from x 640 and with vertical distance from a line
 * that follows the scroll position and layer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace BRIRIVO
{
    public static class GameSounds
    {
        public static void UpdateSound(Vector2 position, float layer, SoundEffectInstance instance, int left, int right, float radius)
        {
           // Maps x from [left, right] to 0..1, then smooth-steps it to a pan in -1..1; e.g. left
           // 0, right 1280 and x 640 give 0.5 and pan 0.
           instance.Pan = MathHelper.SmoothStep(-1, 1,
                            (position.X + left * -1) / (right - left));

            float verticalDistance;
            // Both branches give the absolute gap between position.Y and (ScrollY + 385) * layer;
            // the sign flips cancel out.
            if ((position.Y * -1) > ((Main.ScrollY + 385) * layer * -1))
                verticalDistance = (position.Y * -1) - ((Main.ScrollY + 385) * layer * -1);
            else
                verticalDistance = ((Main.ScrollY + 385) * layer * -1) -  (position.Y * -1);

            float horizontalVolume = 0;
            // Horizontal factor is 1 at x 640 and fades smoothly to 0 at the right or left bound.
            if (position.X > 640)
            {
                horizontalVolume = MathHelper.SmoothStep(1, 0, (position.X - 640) / (right - 640));
            }
            else
            {
                horizontalVolume = MathHelper.SmoothStep(1, 0, (640 - position.X) / (640 - left));
            }
            if (horizontalVolume > 1)
                horizontalVolume = 1;

            // At or beyond radius the sound is muted; inside it, volume falls smoothly with
            // vertical distance and is scaled by the horizontal factor.
            if (verticalDistance < radius)
            {
                instance.Volume = MathHelper.SmoothStep(1, 0, (verticalDistance) / radius) * horizontalVolume;
            }
            else
            {
                 instance.Volume = 0;
            }
        }
    }
}
