/*
 * A menu entry that, while selected, draws an exit picture and the current frame of a looping
 * video before the base item draws. The caller drives playback through StartVideo and PauseVideo,
 * and a paused video resumes where it was rather than restarting. Draw only shows whatever frame
 * the player currently holds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace BRIRIVO
{
    class MenuExit : MenuItem
    {
        Texture2D exit;
        Texture2D video;
        VideoStandIn videoPlayer;

        public MenuExit(Game game) : base(game, "Exit", new Vector2(0, 300))
        {
            exit = game.Content.Load<Texture2D>("Menu/Exit");
            video = game.Content.Load<Texture2D>("Menu/ExitVideo");
            videoPlayer = new VideoStandIn();
            videoPlayer.IsLooped = true;
        }

        public void StartVideo()
        {
            if (videoPlayer.State == MediaState.Stopped)
                videoPlayer.Play(video);
            else if (videoPlayer.State == MediaState.Paused)
                videoPlayer.Resume();
        }

        public void PauseVideo()
        {
            if (videoPlayer.State == MediaState.Playing)
                videoPlayer.Pause();
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, SpriteFont font, Vector2 position)
        {
            if (isSelected)
            {
                spriteBatch.Draw(exit, new Vector2(150, 130), Color.White);

                Texture2D frame = videoPlayer.GetTexture();
                // A null frame is skipped, so the video area stays empty while the exit picture
                // and base item still draw.
                if (frame != null)
                    spriteBatch.Draw(frame, new Rectangle(470, 180, 640, 360), Color.White);
            }

            base.Draw(gameTime, spriteBatch, font, position);
        }
    }
}
