/*
 * Drives a foreground enemy that slides in from the right edge, slows, turns round and leaves the
 * same way. Show aims it at a target and sets a leftward velocity against a rightward
 * acceleration. Each Update then works out scale, vertical offset and animation frame from the
 * horizontal distance to that target. It sets IsFiring when the sprite is close to the target, and
 * hides the sprite once it is back past the right edge and moving right.
 */
using Rocketgirl;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RighteousRocket {
    public class ForegroundShooterSprite : AnimatedSprite {
        private static float FIRING_FREQUENCY_IN_SECONDS = 1f;

        public bool IsFiring;

        private Vector2 _targetPosition;
        private TimeSpan timeUntilFire;

        public ForegroundShooterSprite(Game game) :
            base(game) {

            int numFrames = 0;
            for (int i = 1; i <= 10; i++) {
                // Loads enemy_shooting_0001 to enemy_shooting_0010, so MaxFrameIndex ends as 9.
                AddFrame("enemy_shooting_" + i.ToString("D4"));
                numFrames++;
            }

            MinFrameIndex = 0;
            MaxFrameIndex = numFrames - 1;
        }

        public override void Initialize() {
            base.Initialize();
        }

        // Displays us right offscreen and shoves us towards our location.
        public void Show(Vector2 targetPosition) {
            _targetPosition = targetPosition;
            IsFiring = false;

            Enabled = true;
            FrameIndex = 0;
            Scale = 3;
            // The start X is the right-edge threshold shifted by the target's offset from centre,
            // so the sprite starts offscreen by the same margin wherever the target sits.
            Position = new Vector2(
                ScreenDimensions.MaxX + Width / 2f + (_targetPosition.X - ScreenDimensions.MidX),
                _targetPosition.Y);

            // Wooooooooooooosh.
            Velocity = new Vector2(-2000, 0);
            Acceleration = new Vector2(1450, 0);

            Visible = true;
            timeUntilFire = TimeSpan.FromSeconds(FIRING_FREQUENCY_IN_SECONDS);
        }

        public override void Update(GameTime gameTime) {
            if (!Enabled) {
                return;
            }

            // Scale up and down.
            Scale = 2 + ((float)Math.PI / 2) * 
                (MathHelper.Distance(Position.X, _targetPosition.X) / (ScreenDimensions.Width / 2f));

            // Y-axis rock.
            Position = new Vector2(
                Position.X,
                _targetPosition.Y + (Height / 4f) * ((float)Math.PI / 2) *
                    (MathHelper.Distance(Position.X, _targetPosition.X) / (ScreenDimensions.Width / 2f)));

            // The frame climbs toward MaxFrameIndex * 9/8 as the distance shrinks. With
            // MaxFrameIndex 9, it reaches 9 once the distance is within one eighteenth of the
            // screen width, which sets IsFiring.
            FrameIndex =
                (MaxFrameIndex - MaxFrameIndex *
                (MathHelper.Distance(Position.X, _targetPosition.X) / (ScreenDimensions.Width / 2)))
                * (9f / 8);

            if ((int) FrameIndex >= MaxFrameIndex) {
                IsFiring = true;
            } else {
                IsFiring = false;
            }

            // Turn off when we cross the threshold. We do this to minimize the
            // amount of placement necessary, because we can simply create a new
            // constructor that plops us in right-off-screen.
            if (Position.X > ScreenDimensions.MaxX + Width / 2f &&
                Velocity.X > 0) {

                // Requiring rightward velocity stops the sprite switching off right after Show,
                // which can place it past this threshold while it is still moving left.
                Enabled = false;
                Visible = false;
            }

            base.Update(gameTime);
        }
    }
}
