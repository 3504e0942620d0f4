using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace BRIRIVO
{
    public static class GameSounds
    {
        public static void UpdateSound(Vector2 position, float layer, SoundEffectInstance instance, int left, int right, float radius)
        {
           instance.Pan = MathHelper.SmoothStep(-1, 1,
                            (position.X + left * -1) / (right - left));

            float V;
            if ((position.Y * -1) > ((Main.ScrollY + 385) * layer * -1))
                V = (position.Y * -1) - ((Main.ScrollY + 385) * layer * -1);
            else
                V = ((Main.ScrollY + 385) * layer * -1) -  (position.Y * -1);

            float PanSpeed = 0;
            if (position.X > 640)
            {
                PanSpeed = MathHelper.SmoothStep(1, 0, (position.X - 640) / (right - 640));
            }
            else
            {
                PanSpeed = MathHelper.SmoothStep(1, 0, (640 - position.X) / (640 - left));
            }
            if (PanSpeed > 1)
                PanSpeed = 1;

            if (V < radius)
            {
                instance.Volume = MathHelper.SmoothStep(1, 0, (V) / radius) * PanSpeed;
            }
            else
            {
                 instance.Volume = 0;
            }
        }
    }
}
