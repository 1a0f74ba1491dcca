/*
 * Animates a pursuing car sprite that springs toward a moving target position and scale while
 * firing random shots. Reset launches it from off the bottom-left at scale 5 and plays the siren,
 * so LoadContent must already have loaded the sounds. Update applies damped spring forces scaled
 * to the frame time and sometimes picks a new target in the left third of the screen. It flashes a
 * child muzzle-flash sprite with the gunshot sound. Exit sends it far off the left edge, where
 * Update disables it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System;


namespace Rocketgirl
{
    public class PoliceCarSprite : AnimatedSprite
    {

        public PoliceCarSprite(Game game)
            : base(game)
        {
            for (int i = 1; i <= 10; i++)
            {
                // Ten frames are added by name, and MaxFrameIndex comes from numTextures, which
                // AddFrame is expected to have counted.
                base.AddFrame("copgirl_" + i.ToString("D4"));
            }

            base.MinFrameIndex = 0;
            base.MaxFrameIndex = this.numTextures - 1;
            DebugName = "policeCar";
            Enabled = false;

            this.muzzleFlash = new Sprite(game, "police_car_girl_muzzle_flash");
            this.muzzleFlash.Visible = false;

            // Both flags start off, so the car stays inactive until Reset turns it on.
            this.ShouldDisableAutomatically = true;
            Visible = false;

            this.components.Add(this.muzzleFlash);
        }


        public override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// Calling Exit again has no effect; only Reset clears isExiting.
        /// </summary>
        public void Exit()
        {
            if (this.isExiting)
            {
                return;
            }


            this.isExiting = true;
            // The exit target lies a full screen width left of the left edge, and Update disables
            // the car once it is 256 units past that edge.
            this.TargetPosition = new Vector2(ScreenDimensions.LeftEdge - 1f * ScreenDimensions.RightEdge, 2000f);
        }


        protected override void LoadContent()
        {
            this.soundEffectBaretta = Game.Content.Load<SoundEffect>("barreta_m9");
            this.soundEffectSiren = Game.Content.Load<SoundEffect>("siren");

            base.LoadContent();
        }


        public override void Reset()
        {
            base.Reset();

            this.isExiting = false;


            // Initialize sprite values

            Alpha = 1f;
            Enabled = true;
            Visible = true;
            Scale = 5f;
            // The car starts half its width off the left edge and below the bottom, then springs
            // toward a point a third of the way across at the bottom.
            Position = new Vector2(ScreenDimensions.LeftEdge - Width / 2f, ScreenDimensions.BottomEdge + Height / 2f);
            TargetScale = 1f;
            TargetPosition = new Vector2(ScreenDimensions.RightEdge / 3f, ScreenDimensions.BottomEdge);


            // Start sirens
            this.soundEffectSiren.Play(0.5f, 0f, 0f);
        }


        public override void Update(GameTime gameTime)
        {
            // Nothing runs while the car is disabled or hidden, including the spring motion.
            if (!Enabled || !Visible)
            {
                return;
            }


            // Deactivate once we reach destination
            if (this.isExiting)
            {
                if (Position.X < ScreenDimensions.LeftEdge - 256f)
                {
                    Enabled = false;
                    Visible = false;
                }
            }


            // Handle gunfire
            if (Randomizer.OneIn(60) && !isExiting)
            {
                this.soundEffectBaretta.Play();

                this.muzzleFlash.Enabled = true;
                this.muzzleFlash.Visible = true;
                this.muzzleFlash.Alpha = 1f;
                this.muzzleFlash.FadeOut(TimeSpan.FromSeconds(0.5));
            }


            // The flash copies the car's position and scale only while visible.
            if (this.muzzleFlash.Visible)
            {
                this.muzzleFlash.Position = Position;
                this.muzzleFlash.Scale = Scale;
            }


            if (Randomizer.OneIn(30))
            {
                // Animation frames drift forward or backward at a random rate, changed at random
                // moments.
                FrameIndexVelocity = Randomizer.NextFloat(-0.45f, 0.45f);
            }


            // normalized_ms is 1.0 at 60 updates per second and 2.0 at 30, so the spring forces
            // keep the same strength per unit of real time.
            float normalized_ms = (float)gameTime.ElapsedGameTime.TotalSeconds / 0.0166666675f;


            // Update velocity
            Acceleration = new Vector2(Velocity.X * -2f, Velocity.Y * -3f) * normalized_ms;
            Velocity += new Vector2((this.TargetPosition.X - Position.X) / 3f, (this.TargetPosition.Y - Position.Y) / 3f) * normalized_ms;


            // Scale follows the same damped-spring rule toward TargetScale.
            ScaleAcceleration = ScaleVelocity * -2f * normalized_ms;
            ScaleVelocity += (this.TargetScale - Scale) / 3f * normalized_ms;


            // Randomly alter targeting
            if (Randomizer.OneIn(60) && !this.isExiting)
            {
                TargetScale = Randomizer.NextFloat(1f, 2.5f);
                // New targets stay in the left third of the screen; larger target scales allow
                // targets up to 144 units per unit of scale above the bottom edge.
                TargetPosition = new Vector2(ScreenDimensions.LeftEdge + Randomizer.NextFloat(0f, 0.33333334f * ScreenDimensions.RightEdge), ScreenDimensions.BottomEdge - Randomizer.NextFloat(0f, 144f * TargetScale));
            }


            base.Update(gameTime);


            // Additional checks
            if (Scale < 0.8f)
            {
                Scale = 0.8f;
            }


            if (Position.Y > ScreenDimensions.BottomEdge - Height * 0.25f)
            {
                Position = new Vector2(Position.X, ScreenDimensions.BottomEdge - Height * 0.25f);
            }
        }


        public Vector2 TargetPosition;
        public float TargetScale;
        private bool isExiting;
        private Sprite muzzleFlash;
        private SoundEffect soundEffectBaretta;
        private SoundEffect soundEffectSiren;
    }

}
