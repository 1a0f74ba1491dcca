/*
 * A full-screen black overlay made by stretching the one-pixel "pixel_white" texture by 1920×1080,
 * placed at the screen centre. Both fade methods enable and show it before passing the duration in
 * seconds to the Sprite fade.
 */
using System;
using Microsoft.Xna.Framework;

namespace Rocketgirl
{
    class ScreenFader : Sprite
    {
        public ScreenFader(Game game)
            : base(game, "pixel_white")
        {
            this.Enabled = false;
            this.Visible = false;
            this.Color = Color.Black;
            this.Depth = 0;
            this.Position = new Vector2(ScreenDimensions.MidX, ScreenDimensions.MidY);
            this.ScaleX = 1920;
            this.ScaleY = 1080;
        }

        public void FadeIn(float seconds)
        {
            this.Enabled = true;
            this.Visible = true;
            base.FadeIn(TimeSpan.FromSeconds(seconds));
        }

        public void FadeOut(float seconds)
        {
            this.Enabled = true;
            this.Visible = true;
            base.FadeOut(TimeSpan.FromSeconds(seconds));
        }
    }
}
