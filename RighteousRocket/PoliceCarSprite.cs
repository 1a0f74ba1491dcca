using Rocketgirl;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RighteousRocket {
    public class PoliceCarSprite : Sprite {
        public Vector2 TargetPosition;
        public float TargetScale;

        private bool isExiting;
        private Sprite muzzleFlash;
        private SoundEffect soundEffectBaretta;
        private SoundEffect soundEffectSiren;

        public PoliceCarSprite(Game game) :
            base(game, "police_car_girl") {

            DebugName = "policeCar";

            // Disable us until the next level warrants our presence.
            Enabled = false;

            // Create our muzzle flash, which will float over the police girl's
            // hand.
            muzzleFlash = new Sprite(game, "police_car_girl_muzzle_flash");
            muzzleFlash.Visible = false;

            // Automatically disable police cars once they go off screen.
            ShouldDisableAutomatically = true;
            Visible = false;

            // Make sure to hook up the muzzle flash!
            components.Add(muzzleFlash);
        }

        public override void Initialize() {
            base.Initialize();
        }

        public void Exit() {
            // Prevent this from firing a second time, because it starts second
            // star from the right and straight on till morning.
            if (isExiting) {
                return;
            }

            isExiting = true;

            // Aim far below and left of the screen so the spring in Update carries the car past
            // the MinX - 256 cutoff. The Y clamp at the bottom keeps it from sinking, so it mostly
            // slides left.
            TargetPosition = new Vector2(
                ScreenDimensions.MinX - 1280,
                ScreenDimensions.MaxY + 1280);
        }

        protected override void LoadContent() {
            soundEffectBaretta = Game.Content.Load<SoundEffect>("barreta_m9");
            soundEffectSiren = Game.Content.Load<SoundEffect>("siren");

            base.LoadContent();
        }

        public override void Reset() {
            base.Reset();

            isExiting = false;
            
            // Recover this flag in case the player rocket crashed into this
            // police car.
            Alpha = 1;

            Enabled = true;
            Visible = true;

            // Enter at five times size, centred on the bottom-left corner, then spring down to
            // scale 1 a third of the way across.
            Scale = 5;
            Position = new Vector2(
                ScreenDimensions.MinX - Width / 2f,
                ScreenDimensions.MaxY + Height / 2f);

            TargetScale = 1;
            TargetPosition = new Vector2(
                ScreenDimensions.MinX + ScreenDimensions.Width / 3f,
                ScreenDimensions.MaxY);

            // The siren plays on every Reset, once per appearance.
            soundEffectSiren.Play(0.5f, 0.0f, 0.0f);
        }

        public override void Update(GameTime gameTime) {
            // While disabled or hidden nothing moves, including the muzzle flash tracking below.
            if (!Enabled || !Visible) {
                return;
            }

            // Very, VERY simple check to see if we're off screen. If so, return
            // us to inactive.
            if (isExiting && Position.X < ScreenDimensions.MinX - 256) {
                Enabled = false;
                Visible = false;
            }

            // Randomly fire.
            if (Randomizer.OneIn(60) && !isExiting) {
                soundEffectBaretta.Play();

                muzzleFlash.Enabled = true;
                muzzleFlash.Visible = true;
                muzzleFlash.Alpha = 1;
                muzzleFlash.FadeOut(TimeSpan.FromSeconds(0.5));
            }

            // The flash uses the car's own position and scale, so the flash texture must line up
            // at the same origin.
            if (muzzleFlash.Visible) {
                muzzleFlash.Position = Position;
                muzzleFlash.Scale = Scale;
            }

            // Elapsed time in 60 fps frames: at 30 fps one update is 1/30 s, giving 2.
            float framesElapse = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f);
            // Damping that opposes velocity, stronger on Y. The pull adds a third of the remaining
            // distance each frame: a target 300 px away adds 100 to velocity.
            Acceleration = new Vector2(
                Velocity.X * -2,
                Velocity.Y * -3) * framesElapse;
            Velocity += new Vector2(
                (TargetPosition.X - Position.X) / 3,
                (TargetPosition.Y - Position.Y) / 3) * framesElapse;

            ScaleAcceleration = ScaleVelocity * -2 * framesElapse;
            ScaleVelocity += (TargetScale - Scale) / 3 * framesElapse;

            // New random target while not exiting: scale 1 to 2.5, X in the left third, Y up to
            // 20% of screen height times scale above the bottom. At scale 2 on a 720-high screen
            // that is up to 288 px.
            if (Randomizer.OneIn(60) && !isExiting) {
                TargetScale = Randomizer.NextFloat(1, 2.5F);
                TargetPosition = new Vector2(
                    ScreenDimensions.MinX +
                    Randomizer.NextFloat(0, ScreenDimensions.Width / 3f),
                    ScreenDimensions.MaxY -
                    Randomizer.NextFloat(0, ScreenDimensions.Height * 0.2f * TargetScale));
            }

            base.Update(gameTime);

            // Keep our scale regulated. This should never trigger on isExiting,
            // so we don't have to worry about it. (Don't want to trigger with
            // isExiting's off screen check!)
            if (Scale < 0.8) {
                Scale = 0.8F;
            }

            // Keep up from getting too low. If we get 25% out of bounds, snap
            // up into place.
            if (Position.Y > ScreenDimensions.MaxY - (Height * 0.25f)) {
                Position = new Vector2(
                    Position.X,
                    ScreenDimensions.MaxY - (Height * 0.25f));
            }
        }
    }
}
