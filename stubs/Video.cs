// Stands in for XNA's VideoPlayer (MonoGame DesktopGL has no video): "plays" a still frame, with the player's states.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public class VideoStandIn
    {
        Texture2D frame;

        public MediaState State { get; private set; }

        public bool IsLooped { get; set; }

        public void Play(Texture2D blankFrame)
        {
            frame = blankFrame;
            State = MediaState.Playing;
        }

        public void Pause()
        {
            if (State == MediaState.Playing) State = MediaState.Paused;
        }

        public void Resume()
        {
            if (State == MediaState.Paused) State = MediaState.Playing;
        }

        public void Stop()
        {
            State = MediaState.Stopped;
        }

        public Texture2D GetTexture()
        {
            return State == MediaState.Stopped ? null : frame;
        }
    }
}
