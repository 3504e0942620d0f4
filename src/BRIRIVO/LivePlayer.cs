/*
 * A plain data holder for one player's name, height figures, score, star count and avatar bytes.
 * Only the name and height are set by the constructor.
 */
using System;

namespace BRIRIVO
{
    public class LivePlayer
    {
        public String Gamer { get; set; }

        public int Height { get; set; }

        public int Attempts { get; set; }

        public int MaxHeight { get; set; }

        public int Score { get; set; }

        public int Stars { get; set; }

        public int TotalHeight { get; set; }

        public byte[] AvatarDescription { get; set; }

        public LivePlayer(String gamer, int height)
        {
            Gamer = gamer;
            Height = height;
        }
    }
}
