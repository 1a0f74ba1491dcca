/*
 * Flies a close-up jet sprite through a chain of modes. Each update, most modes steer it with a
 * damped spring toward a target position and scale that are rerolled at random, and pick its
 * animation frame from the animation's progress or from the jet's tilt. Show brings it in from
 * below the screen, and Update runs the mode machine. Exit, Jump and the private Untilt are the
 * calls that send it down other branches. The jet's current frame range decides which child
 * overlay is drawn on top, and the jump branch launches a separate girl sprite that arcs onto the
 * player and then rides along. The public flags and the gun, missile and firing-mode properties
 * expose that state to the rest of the game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Rocketgirl
{
    public class F14CloseupSprite : AnimatedSprite
    {
        /// <summary>
        /// Tells callers which way shots from GunPosition travel; only the Tilted mode reports
        /// TowardCamera.
        /// </summary>
        public enum F14CloseupSpriteFiringMode
        {
            Forward,
            TowardCamera
        }

        /// <summary>
        /// SPRITE_SIZE_X is the width every frame texture is stretched to in Update.
        /// SPRITE_SIZE_Y_NOGIRL is the distance, along the jet's rotation and times Scale, from the
        /// jet's position to where both overlays are placed.
        /// </summary>
        const float SPRITE_SIZE_X = 2048f;
        const float SPRITE_SIZE_Y = 2048f;
        const float SPRITE_SIZE_Y_NOGIRL = 768f;
        /// <summary>
        /// Mount point on the player. The jump aims the girl at the player position plus this
        /// offset unrotated; on landing she is placed at the offset rotated by the player's
        /// rotation and multiplied by her 0.7 scale.
        /// </summary>
        const float GIRL_MOUNT_OFFSET_X = 4f;
        const float GIRL_MOUNT_OFFSET_Y = -45f;

        /// <summary>
        /// Show starts Entering, which becomes Chasing. Chasing may run Tilting, Tilted, Untilting
        /// and back to Chasing. Exit from Chasing runs Exiting then Exiting2, after which the
        /// sprite disables itself. Jump leads through Jumping and JumpingGirl to PiggyBack.
        /// </summary>
        enum F14CloseupSpriteMode
        {
            Entering,
            Chasing,
            Jumping,
            JumpingGirl,
            PiggyBack,
            Tilting,
            Tilted,
            Untilting,
            Exiting,
            Exiting2
        }

        /// <summary>
        /// Ranges in the jet's own frame list: 0-29 entry, 30-49 chasing, 50-69 tilting, 70-89
        /// tilted. The constructor adds exactly 30, 20, 20 and 20 frames in that order, so these
        /// constants line up with them.
        /// </summary>
        const int FRAME_CHASING_START = 30;
        const int FRAME_CHASING_END = 49;
        const int FRAME_TILTING_START = 50;
        const int FRAME_TILTED_START = 70;
        /// <summary>
        /// Taken from numTextures while the constructor adds frames, so they mark the 90-frame jump
        /// range and the single hold frame added after it.
        /// </summary>
        int FRAME_JUMPING_START;
        int FRAME_JUMPING_END;
        int FRAME_JUMPING_NOGIRL;

        /// <summary>
        /// Animation cycle for F14 girl overlay when chasing.
        /// Chasing overlay animation is 41-60, whereas the sprite is 30-49.
        /// </summary>
        AnimatedSprite girl_overlay;

        /// <summary>
        /// Animation cycle for F14 girl overlay when jumping.
        /// Jumping overlay animation is 0-89, whereas the jumping sprite is separate.
        /// </summary>
        AnimatedSprite jump_overlay;

        /// <summary>
        /// Animation cycle for F14 jumping girl
        /// </summary>
        JumpingGirlSprite jumpingGirl;

        /// <summary>
        /// Leads the jumping girl along to provide some delay for her catches
        /// </summary>
        Sprite jumpingGirlGuide;

        /// <summary>
        /// Player position seen on the previous JumpingGirl update, so the guide can be shifted by
        /// however far the player has moved since then.
        /// </summary>
        Vector2 oldPlayerPosition;

        SoundEffect soundEffectBaretta;
        SoundEffect soundEffectF14Roar;

        F14CloseupSpriteMode mode;
        /// <summary>
        /// Reset on entering Chasing or Tilting and advanced only in the Chasing and Tilted
        /// updates, so in Tilted it counts the time since the tilt began.
        /// </summary>
        TimeSpan modeTime;

        public float DepthBack;
        public float DepthFront;
        /// <summary>
        /// Must be true for Chasing to switch to Tilting; Update reads it but never sets it.
        /// </summary>
        public bool CanTilt;

        /// <summary>
        /// Set true whenever a shot sound plays in Chasing or Tilted; only Show and the switch to
        /// Exiting2 set it back to false.
        /// </summary>
        public bool IsFiringThisFrame;

        /// <summary>
        /// Set true on each Chasing update once the frame animation has stopped, and when an untilt
        /// finishes; set false by Show, Exit, Jump, the start of a tilt and the switch to Exiting2.
        /// </summary>
        public bool IsGeneratingObstaclesThisFrame;

        /// <summary>
        /// The offset is in unscaled texture units, multiplied by Scale and ScaleY. The lerp amount
        /// reduces to (1 + Rotation/π)/2, so at Rotation 0 it is 0.5 and the muzzle sits at (707,
        /// -127) when chasing and (367, -80.5) when tilted; other modes report Position itself.
        /// </summary>
        public Vector2 GunPosition
        {
            get
            {
                switch (mode)
                {
                    case F14CloseupSpriteMode.Chasing: return Position + new Vector2(707, MathHelper.Lerp(-188, -66, (1f + (Rotation / (float)(Math.PI / 4) / 4f)) * 0.5f)) * Scale * ScaleY;
                    case F14CloseupSpriteMode.Tilted: return Position + new Vector2(367, MathHelper.Lerp(-127, -34, (1f + (Rotation / (float)(Math.PI / 4) / 4f)) * 0.5f)) * Scale * ScaleY;
                    default: return Position;
                }
            }
        }

        public F14CloseupSpriteFiringMode FiringMode
        {
            get
            {
                switch (mode)
                {
                    case F14CloseupSpriteMode.Chasing: return F14CloseupSpriteFiringMode.Forward;
                    case F14CloseupSpriteMode.Tilted: return F14CloseupSpriteFiringMode.TowardCamera;
                    default: return F14CloseupSpriteFiringMode.Forward;
                }
            }
        }

        public Vector2 TargetPosition;
        public float TargetScale;

        /// <summary>
        /// True in the flying modes. In JumpingGirl it stays true only while the girl's animation
        /// is still running, which makes it the exact complement of IsPiggyback in that mode.
        /// </summary>
        public bool IsChasing
        {
            get
            {
                switch (mode)
                {
                    case F14CloseupSpriteMode.Entering:
                    case F14CloseupSpriteMode.Chasing:
                    case F14CloseupSpriteMode.Jumping:
                    case F14CloseupSpriteMode.Tilting:
                    case F14CloseupSpriteMode.Untilting: return true;
                    case F14CloseupSpriteMode.JumpingGirl: return jumpingGirl.FrameIndexVelocity != 0;
                    default: return false;
                }
            }
        }

        public bool IsGeneratingObstacles
        {
            get
            {
                switch (mode)
                {
                    case F14CloseupSpriteMode.Chasing: return true;
                    default: return false;
                }
            }
        }

        public bool IsPiggyback
        {
            get
            {
                return mode == F14CloseupSpriteMode.JumpingGirl && jumpingGirl.FrameIndexVelocity == 0
                    || mode == F14CloseupSpriteMode.PiggyBack;
            }
        }

        /// <summary>
        /// A fixed offset scaled like GunPosition, but it depends on neither rotation nor mode.
        /// </summary>
        public Vector2 MissilePosition
        {
            get
            {
                return Position + new Vector2(324, 133) * Scale * ScaleY;
            }
        }

        public F14CloseupSprite(Game game) : base(game)
        {
            // Frames 0-29 are the entry animation, played forward by Entering and backward by
            // Exiting2.
            for (int i = 1; i <= FRAME_CHASING_START; ++i)
                AddFrame("f14_closeup_" + i.ToString("D4"));
            // Frames 30-49 all use one image. The changing chasing picture comes from
            // girl_overlay, whose 20 frames match these one to one.
            for (int i = 41; i <= 60; ++i)
                AddFrame("f14_closeup_jump_nogirl");
            // Frames 50-69 are the tilt animation, played forward by Tilting and backward by
            // Untilting.
            for (int i = 71; i <= 90; ++i)
                AddFrame("f14_closeup_" + i.ToString("D4"));
            // Frames 70-89 are the tilted poses, which Tilted picks from the jet's rotation.
            for (int i = 101; i <= 120; ++i)
                AddFrame("f14_closeup_" + (i).ToString("D4"));
            // Recorded before the loop adds them, so this is the index of the first of the 90 jump
            // frames.
            FRAME_JUMPING_START = numTextures;
            for (int i = 0; i <= 89; ++i)
                AddFrame("f14_closeup_jump_nogirl");
            FRAME_JUMPING_END = numTextures - 1;
            // One extra frame, held by JumpingGirl while the girl is in flight. It lies outside
            // the jump range, so neither overlay is drawn over it.
            AddFrame("f14_closeup_jump_nogirl");
            FRAME_JUMPING_NOGIRL = numTextures - 1;

            // Shown only while the jet frame is in 30-49, with its own frame set to the jet frame
            // minus 30.
            girl_overlay = new AnimatedSprite(game);
            for (int i = 41; i <= 60; ++i)
                girl_overlay.AddFrame("f14_closeup_girl_" + i.ToString("D4"));
            girl_overlay.MinFrameIndex = 0;
            girl_overlay.MaxFrameIndex = 19;
            components.Add(girl_overlay);

            // Frames 0-89 follow jet frames 90-179 in the same way.
            jump_overlay = new AnimatedSprite(game);
            for (int i = 0; i <= 89; ++i)
                jump_overlay.AddFrame("f14_closeup_jump_overlay_" + i.ToString("D4"));
            jump_overlay.MinFrameIndex = 0;
            jump_overlay.MaxFrameIndex = 89;
            components.Add(jump_overlay);

            // Playback is limited to indices 0-54, and her FrameIndexVelocity reaching zero is
            // what ends the JumpingGirl mode.
            jumpingGirl = new JumpingGirlSprite(game);
            for (int i = 160; i <= 215; ++i)
                jumpingGirl.AddFrame("f14_closeup_jump_girl_" + i.ToString("D4"));
            jumpingGirl.MinFrameIndex = 0;
            jumpingGirl.MaxFrameIndex = 54;
            jumpingGirl.Scale = 0.7f;
            components.Add(jumpingGirl);

            // Helper sprite that only carries the girl's ballistic path; JumpingGirl pulls her
            // toward it.
            jumpingGirlGuide = new Sprite(game, "pixel_blank");
            components.Add(jumpingGirlGuide);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            soundEffectBaretta = Game.Content.Load<SoundEffect>("barreta_m9");
            soundEffectF14Roar = Game.Content.Load<SoundEffect>("f14_roar");

            base.LoadContent();

            // Computed after base.LoadContent. Update recomputes ScaleX and ScaleY from the
            // current frame on every update.
            ScaleX = SPRITE_SIZE_X / textures[0].Width;
            ScaleY = SPRITE_SIZE_Y / textures[0].Height;
        }

        /// <summary>
        /// Ignored while already exiting or untilting. From Chasing it starts the exit flight; from
        /// any other mode it calls Untilt. From Tilted that only leads back to Chasing, so a later
        /// Exit is needed to leave, and from Tilting it does nothing at all.
        /// </summary>
        public void Exit()
        {
            if (mode == F14CloseupSpriteMode.Exiting
                || mode == F14CloseupSpriteMode.Exiting2
                || mode == F14CloseupSpriteMode.Untilting)
                return;

            if (mode == F14CloseupSpriteMode.Chasing)
            {
                IsGeneratingObstaclesThisFrame = false;
                TargetPosition = new Vector2(512, 464);
                TargetScale = 1f;
                mode = F14CloseupSpriteMode.Exiting;

                // Stereo pan follows the jet's distance from screen centre: 320 units right of
                // centre gives 0.5, and anything beyond 640 clamps to ±1.
                soundEffectF14Roar.Play(0.4f, Randomizer.NextFloat(-0.2f, 0.2f), MathHelper.Clamp((Position.X - ScreenDimensions.MidX) / 640f, -1f, 1f));
            }
            else
                Untilt();
        }

        public void Jump()
        {
            // Repeat calls during a jump are ignored, so the jump animation is not restarted.
            if (mode == F14CloseupSpriteMode.Jumping || mode == F14CloseupSpriteMode.JumpingGirl)
                return;

            IsGeneratingObstaclesThisFrame = false;
            mode = F14CloseupSpriteMode.Jumping;
            // Target off the left edge: the spring in the Jumping update drags the jet off-screen
            // while the girl leaps.
            TargetPosition = new Vector2(-256f, ScreenDimensions.MidY);
            TargetScale = 0.95f;
            MinFrameIndex = FRAME_JUMPING_START;
            MaxFrameIndex = FRAME_JUMPING_END;
            FrameIndex = FRAME_JUMPING_START;
            // Plays the 90 jump frames at half a frame per update. Update treats
            // FrameIndexVelocity reaching zero as the end of this animation.
            FrameIndexVelocity = 0.5f;
        }

        public override void Reset()
        {
            Enabled = false;
            Visible = false;
            // Deactivates the girl so a new Show does not start with a girl left over from an
            // earlier jump.
            jumpingGirl.IsActive = false;

            base.Reset();
        }

        public void Show()
        {
            const float TIME_TO_MOVE_INTO_POSITION = 3f;

            // Reset hides and disables the sprite first; the flags below set it up again in a
            // known state.
            Reset();

            mode = F14CloseupSpriteMode.Entering;

            Acceleration = Vector2.Zero;
            Enabled = true;
            MinFrameIndex = 0;
            MaxFrameIndex = FRAME_CHASING_START - 1;
            FrameIndex = 0f;
            // Frame 0 is held still until Entering switches the entry animation on.
            FrameIndexVelocity = 0f;

            IsFiringThisFrame = false;

            IsGeneratingObstaclesThisFrame = false;

            Rotation = 0f;
            RotationVelocity = 0f;

            Scale = 2f;
            TargetScale = 1f;
            // (1 - 2) / 3 gives -1/3 per second. Entering switches to Chasing once Scale reaches
            // 1, which is after about 3 s.
            ScaleVelocity = (TargetScale - Scale) / TIME_TO_MOVE_INTO_POSITION;

            // Starts half a sprite height below the bottom edge. The velocity is a straight line
            // reaching (512, 464) in the same 3 s the scale takes to reach 1.
            Position = new Vector2(0f + Height / 2, ScreenDimensions.Height + Height / 2);
            TargetPosition = new Vector2(512, 464);
            Velocity = (TargetPosition - Position) / TIME_TO_MOVE_INTO_POSITION;
            Visible = true;
        }

        void Untilt()
        {
            // A tilt already in progress is left to finish before any untilt.
            if (mode == F14CloseupSpriteMode.Tilting)
                return;

            mode = F14CloseupSpriteMode.Untilting;
            MinFrameIndex = FRAME_TILTING_START;
            MaxFrameIndex = FRAME_TILTED_START - 1;
            // Starts at 68 and plays backward at a quarter frame per update toward 50, where the
            // Untilting update hands back to Chasing.
            FrameIndex = MaxFrameIndex - 1;
            FrameIndexVelocity = -0.25f;
            TargetScale = 1f;

            soundEffectF14Roar.Play(0.4f, Randomizer.NextFloat(-0.2f, 0.2f), MathHelper.Clamp((Position.X - ScreenDimensions.MidX) / 640f, -1f, 1f));
        }

        public override void Update(GameTime gameTime)
        {
            switch (mode)
            {
                case F14CloseupSpriteMode.Entering:
                    // No spring runs during Entering; the constant velocities set by Show carry
                    // the jet in until the scale check passes.
                    if (Scale <= 1f)
                    {
                        Rotation = 0f;
                        RotationVelocity = 0f;
                        Scale = 1f;
                        ScaleVelocity = 0f;
                        Velocity = Vector2.Zero;
                        // Plays entry frames 0-29 forward. When they run out, Chasing sees
                        // FrameIndexVelocity at zero and moves to the chasing range.
                        FrameIndexVelocity = 0.25f;

                        mode = F14CloseupSpriteMode.Chasing;
                        modeTime = TimeSpan.Zero;

                        soundEffectF14Roar.Play(0.5f, Randomizer.NextFloat(-0.2f, 0.2f), MathHelper.Clamp((Position.X - ScreenDimensions.MidX) / 640f, -1f, 1f));
                    }
                    break;

                case F14CloseupSpriteMode.Chasing:
                    modeTime += gameTime.ElapsedGameTime;
                    // Zero FrameIndexVelocity means the entry or untilt playback has finished, so
                    // from then on frames come from rotation instead of playback.
                    if (FrameIndexVelocity == 0)
                    {
                        // Return from tilt frame
                        MinFrameIndex = FRAME_CHASING_START;
                        MaxFrameIndex = FRAME_CHASING_END;
                        // A frame left in 0-29 by the entry animation jumps to the level pose 40.
                        // A frame left at 50 by an untilt is instead walked toward the rotation
                        // pose by the step below.
                        if (FrameIndex < MinFrameIndex)
                            FrameIndex = 40;
                    }

                    // Scales per-update amounts to a 60 Hz frame: 1 at 60 fps, 2 at 30 fps.
                    float timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f);
                    // Damping opposes velocity, five times per unit on X and twice on Y, while the
                    // next line adds a sixth of the remaining distance to the target, making a
                    // damped spring. Scale gets the same treatment with its own constants.
                    Acceleration = new Vector2(Velocity.X * -5f, Velocity.Y * -2f) * timeStep;
                    Velocity += new Vector2((TargetPosition.X - Position.X) / 6f, (TargetPosition.Y - Position.Y) / 6f) * timeStep;
                    ScaleAcceleration = ScaleVelocity * -3f * timeStep;
                    ScaleVelocity += (TargetScale - Scale) / 5f * timeStep;
                    // Tilt follows vertical speed: a Vy of 3000 gives atan2(3000, 30000) ≈ 0.0997
                    // rad, and the clamp limits any change to 0.1 rad per 60 Hz step.
                    Rotation = MathHelper.Clamp((float)Math.Atan2(Velocity.Y, 30000), Rotation - timeStep * 0.1f, Rotation + timeStep * 0.1f);
                    if (FrameIndexVelocity == 0)
                    {
                        float oldFrameIndex = FrameIndex;
                        // π/120 ≈ 0.0262 rad moves the pose by 10 frames: Rotation 0 gives 40, and
                        // +0.0262 gives 30. The clamp then lets the frame move at most one frame
                        // per 60 Hz step.
                        FrameIndex = 40 - 10 * (Rotation / (float)(Math.PI / 120));
                        FrameIndex = MathHelper.Clamp(FrameIndex, oldFrameIndex - timeStep, oldFrameIndex + timeStep);
                    }

                    if (FrameIndexVelocity == 0)
                    {
                        IsGeneratingObstaclesThisFrame = true;
                        // A 1-in-60 chance per update gives roughly one shot a second at 60 fps.
                        if (Randomizer.OneIn(60))
                        {
                            soundEffectBaretta.Play();
                            IsFiringThisFrame = true;
                        }
                    }
                    // Rerolls on every update while the target X is above -512. A pick at or below
                    // -512, possible only when TargetScale is above 1, holds until the 1-in-30
                    // reroll.
                    if (TargetPosition.X > -512)
                    {
                        TargetScale = Randomizer.NextFloat(0.5f, 1.5f);
                        TargetPosition = new Vector2(0f + Randomizer.NextFloat(-512 * TargetScale, 512 * TargetScale), // This line prevents camera on player for first part of level
                            ScreenDimensions.MidY + Randomizer.NextFloat(-256 * Scale, 256 * Scale));
                    }
                    // A 1-in-30 chance per frame of a fresh target.
                    if (Randomizer.OneIn(30))
                    {
                        TargetScale = Randomizer.NextFloat(0.75f, 1.5f);
                        TargetPosition = new Vector2(0f + Randomizer.NextFloat(-512 * TargetScale, 512 * TargetScale), // This line prevents camera on player for first part of level
                            ScreenDimensions.MidY + Randomizer.NextFloat(-256 * Scale, 256 * Scale));
                    }

                    // After 5 s of chasing a tilt has a 1-in-300 chance per update, and after 10 s
                    // it is certain, but only while CanTilt is true.
                    if (modeTime > TimeSpan.FromSeconds(5) && CanTilt && Randomizer.OneIn(300)
                        || modeTime > TimeSpan.FromSeconds(10) && CanTilt)
                    {
                        mode = F14CloseupSpriteMode.Tilting;
                        modeTime = TimeSpan.Zero;
                        IsGeneratingObstaclesThisFrame = false;
                        MinFrameIndex = FRAME_TILTING_START;
                        MaxFrameIndex = FRAME_TILTED_START - 1;
                        FrameIndex = MinFrameIndex;
                        FrameIndexVelocity = 0.25f;

                        // A positive ScaleVelocity makes the jet swell briefly before the spring
                        // pulls it down toward 0.5.
                        ScaleVelocity = 0.5f;
                        TargetScale = 0.5f;

                        soundEffectF14Roar.Play(0.5f, Randomizer.NextFloat(-0.2f, 0.2f), MathHelper.Clamp((Position.X - ScreenDimensions.MidX) / 640f, -1f, 1f));
                    }

                    break;

                case F14CloseupSpriteMode.Jumping:
                {
                    // Holds the no-girl frame and launches the girl from a fixed offset of the jet
                    // toward the player's mount point.
                    if (FrameIndexVelocity == 0) // Finished jumping aniimation
                    {
                        mode = F14CloseupSpriteMode.JumpingGirl;
                        MinFrameIndex = FRAME_JUMPING_NOGIRL;
                        MaxFrameIndex = FRAME_JUMPING_NOGIRL;
                        FrameIndex = FRAME_JUMPING_NOGIRL;
                        jumpingGirl.Position = Position + new Vector2(934, -64);
                        // With upward velocity 370 and downward acceleration 370, the vertical
                        // terms cancel after 2 s: -370·2 + ½·370·2² = 0. So, under constant
                        // acceleration, she lands on the mount point taken at launch exactly 2 s
                        // later.
                        jumpingGirl.Velocity = (GameLevelScreen.PlayerPosition + new Vector2(GIRL_MOUNT_OFFSET_X, GIRL_MOUNT_OFFSET_Y) - jumpingGirl.Position) / 2 + new Vector2(0, -370);
                        jumpingGirl.Acceleration = new Vector2(0, 370);
                        jumpingGirl.IsActive = true;
                        jumpingGirl.FrameIndex = jumpingGirl.MinFrameIndex;
                        jumpingGirl.FrameIndexVelocity = 0.5f;

                        // The guide follows the same arc, which JumpingGirl then shifts with the
                        // player's movement.
                        jumpingGirlGuide.Position = jumpingGirl.Position;
                        jumpingGirlGuide.Velocity = jumpingGirl.Velocity;
                        jumpingGirlGuide.Acceleration = jumpingGirl.Acceleration;

                        oldPlayerPosition = GameLevelScreen.PlayerPosition;
                    }

                    // The spring keeps pulling the jet toward the off-screen target set by Jump.
                    timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f);
                    Acceleration = new Vector2(Velocity.X * -5f, Velocity.Y * -2f) * timeStep;
                    Velocity += new Vector2((TargetPosition.X - Position.X) / 6f, (TargetPosition.Y - Position.Y) / 6f) * timeStep;
                    ScaleAcceleration = ScaleVelocity * -3f * timeStep;
                    ScaleVelocity += (TargetScale - Scale) / 5f * timeStep;
                    Rotation = MathHelper.Clamp((float)Math.Atan2(Velocity.Y, 30000), Rotation - timeStep * 0.1f, Rotation + timeStep * 0.1f);

                    break;
                }

                case F14CloseupSpriteMode.JumpingGirl:
                {
                    // Shifts the guide by the player's movement since the last update, so the arc
                    // ends where the player is now.
                    jumpingGirlGuide.Position += GameLevelScreen.PlayerPosition - oldPlayerPosition;
                    oldPlayerPosition = GameLevelScreen.PlayerPosition;

                    // Closes a fraction of the gap: 1/55 at girl frame 0 and the whole gap at
                    // frame 54, so she lags at first and sits on the guide by the last frame.
                    jumpingGirl.Position += (jumpingGirlGuide.Position - jumpingGirl.Position) / (1 + jumpingGirl.MaxFrameIndex - jumpingGirl.FrameIndex);

                    if (jumpingGirl.FrameIndexVelocity == 0)
                    {
                        jumpingGirl.IsActive = false;
                        jumpingGirl.Velocity = Vector2.Zero;
                        // Mount offset rotated by the player's rotation and scaled by 0.7: at
                        // rotation 0 this is (2.8, -31.5).
                        jumpingGirl.Position = GameLevelScreen.PlayerPosition + new Vector2(
                            (float)(Math.Cos(GameLevelScreen.PlayerRotation) * GIRL_MOUNT_OFFSET_X - Math.Sin(GameLevelScreen.PlayerRotation) * GIRL_MOUNT_OFFSET_Y) * jumpingGirl.Scale,
                            (float)(Math.Sin(GameLevelScreen.PlayerRotation) * GIRL_MOUNT_OFFSET_X + Math.Cos(GameLevelScreen.PlayerRotation) * GIRL_MOUNT_OFFSET_Y) * jumpingGirl.Scale);
                        jumpingGirl.Rotation = GameLevelScreen.PlayerRotation;
                        mode = F14CloseupSpriteMode.PiggyBack;
                    }

                    timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f);
                    Acceleration = new Vector2(Velocity.X * -5f, Velocity.Y * -2f) * timeStep;
                    Velocity += new Vector2((TargetPosition.X - Position.X) / 6f, (TargetPosition.Y - Position.Y) / 6f) * timeStep;
                    ScaleAcceleration = ScaleVelocity * -3f * timeStep;
                    ScaleVelocity += (TargetScale - Scale) / 5f * timeStep;
                    Rotation = MathHelper.Clamp((float)Math.Atan2(Velocity.Y, 30000), Rotation - timeStep * 0.1f, Rotation + timeStep * 0.1f);

                    break;
                }

                case F14CloseupSpriteMode.PiggyBack:
                {
                    timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f);
                    // Softer settings than the other modes, and the 10000 in atan2 makes the jet
                    // tilt three times as readily for the same vertical speed.
                    Acceleration = new Vector2(Velocity.X * -3f, Velocity.Y * -2f) * timeStep;
                    Velocity += new Vector2((TargetPosition.X - Position.X) / 4f, (TargetPosition.Y - Position.Y) / 4f) * timeStep;
                    ScaleAcceleration = ScaleVelocity * -5f * timeStep;
                    ScaleVelocity += (TargetScale - Scale) / 10f * timeStep;
                    Rotation = MathHelper.Clamp((float)Math.Atan2(Velocity.Y, 10000), Rotation - timeStep * 0.1f, Rotation + timeStep * 0.1f);

                    // Rerolled on every update across the full screen width, so the spring chases
                    // a jittering goal.
                    TargetScale = Randomizer.NextFloat(0.4f, 0.6f);
                    TargetPosition = new Vector2(0f + Randomizer.NextFloat(0, ScreenDimensions.Width),
                        ScreenDimensions.MidY + Randomizer.NextFloat(-256 * Scale, 256 * Scale));

                    break;
                }

                case F14CloseupSpriteMode.Tilting:
                {
                    // The tilt ends only when playback stops on frame 69. If it stopped anywhere
                    // else, the else branch restarts it.
                    if (FrameIndexVelocity == 0 && FrameIndex == MaxFrameIndex) // Finished tilting aniimation
                    {
                        // Tilt animation has completed; switch to "tilted" mode
                        mode = F14CloseupSpriteMode.Tilted;
                        // Frame 80 is the level pose in the middle of 70-89.
                        FrameIndex = FRAME_TILTED_START + 10;
                        MinFrameIndex = FRAME_TILTED_START;
                        MaxFrameIndex = FRAME_TILTED_START + 19;
                    }
                    else
                        FrameIndexVelocity = 0.25f;

                    timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f);
                    Acceleration = new Vector2(Velocity.X * -5f, Velocity.Y * -2f) * timeStep;
                    Velocity += new Vector2((TargetPosition.X - Position.X) / 6f, (TargetPosition.Y - Position.Y) / 6f) * timeStep;
                    ScaleAcceleration = ScaleVelocity * -5f * timeStep;
                    ScaleVelocity += (TargetScale - Scale) / 20f * timeStep;
                    Rotation = MathHelper.Clamp((float)Math.Atan2(Velocity.Y, 30000), Rotation - timeStep * 0.1f, Rotation + timeStep * 0.1f);

                    // Rerolled on every update, keeping the jet at 0.4-0.6 scale over the left 960
                    // units.
                    TargetScale = Randomizer.NextFloat(0.4f, 0.6f);
                    TargetPosition = new Vector2(0f + Randomizer.NextFloat(0, 960),
                        ScreenDimensions.MidY + Randomizer.NextFloat(-256 * Scale, 256 * Scale));
                    break;
                }
                case F14CloseupSpriteMode.Tilted:
                {
                    modeTime+= gameTime.ElapsedGameTime;
                    timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f);
                    Acceleration = new Vector2(Velocity.X * -5f, Velocity.Y * -2f) * timeStep;
                    Velocity += new Vector2((TargetPosition.X - Position.X) / 6f, (TargetPosition.Y - Position.Y) / 6f) * timeStep;
                    ScaleAcceleration = ScaleVelocity * -2f * timeStep;
                    ScaleVelocity += (TargetScale - Scale) / 3f * timeStep;
                    Rotation = MathHelper.Clamp((float)Math.Atan2(Velocity.Y, 10000), Rotation - timeStep * 0.1f, Rotation + timeStep * 0.1f);
                    if (FrameIndexVelocity == 0)
                    {
                        float oldFrameIndex = FrameIndex;
                        // Tilted pose from rotation: with Rotation at zero this gives the level pose
                        // 80, and the change per radian has the opposite sign to chasing.
                        FrameIndex = FRAME_TILTED_START + 10 + 10 * (Rotation / (float)(Math.PI / 120));
                        FrameIndex = MathHelper.Clamp(FrameIndex, oldFrameIndex - timeStep, oldFrameIndex + timeStep);
                        if (Randomizer.OneIn(60))
                        {
                            soundEffectBaretta.Play();
                            IsFiringThisFrame = true;
                        }
                    }

                    // Keeps the tilted poses small even if TargetScale was larger on entry.
                    if (TargetScale > 0.6f)
                        TargetScale = 0.6f; // limit to existing picture size

                    if (Randomizer.OneIn(30))
                    {
                        TargetScale = Randomizer.NextFloat(0.4f, 0.6f);
                        TargetPosition = new Vector2(0f + Randomizer.NextFloat(0, 960),
                            ScreenDimensions.MidY + Randomizer.NextFloat(-256 * Scale, 256 * Scale));
                    }

                    // After 5 s tilted, a 1-in-300 chance per update starts the untilt.
                    if (modeTime > TimeSpan.FromSeconds(5) && Randomizer.OneIn(300))
                    {
                        Untilt();
                    }
                    // Losing CanTilt cuts the tilted phase short.
                    else if (!CanTilt)
                        Untilt();

                    break;
                }
                case F14CloseupSpriteMode.Untilting:
                {
                    // The untilt ends only when playback stops on frame 50; Chasing then takes
                    // over the frame choice from there.
                    if (FrameIndexVelocity == 0 && FrameIndex == MinFrameIndex) // Finished untilt aniimation
                    {
                        mode = F14CloseupSpriteMode.Chasing;
                        modeTime = TimeSpan.Zero;
                        IsGeneratingObstaclesThisFrame = true;
                    }
                    else
                    {
                        // Keeps the backward playback going in case it stopped before reaching 50.
                        FrameIndexVelocity = -0.25f;
                        MinFrameIndex = FRAME_TILTING_START;
                        MaxFrameIndex = FRAME_TILTED_START - 1;
                    }

                    timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f);
                    Acceleration = new Vector2(Velocity.X * -5f, Velocity.Y * -2f) * timeStep;
                    Velocity += new Vector2((TargetPosition.X - Position.X) / 6f, (TargetPosition.Y - Position.Y) / 6f) * timeStep;
                    ScaleAcceleration = ScaleVelocity * -2f * timeStep;
                    ScaleVelocity += (TargetScale - Scale) / 3f * timeStep;
                    Rotation = MathHelper.Clamp((float)Math.Atan2(Velocity.Y, 30000), Rotation - timeStep * 0.1f, Rotation + timeStep * 0.1f);
                    break;
                }
                
                case F14CloseupSpriteMode.Exiting:
                {
                    timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds / (1f / 60f); // correct speed for 60Hz frequency
                    Acceleration = new Vector2(Velocity.X * -5f, Velocity.Y * -2f) * timeStep;
                    Velocity += new Vector2((TargetPosition.X - Position.X) / 6f, (TargetPosition.Y - Position.Y) / 6f) * timeStep;
                    ScaleAcceleration = ScaleVelocity * -2f * timeStep;
                    ScaleVelocity += (TargetScale - Scale) / 3f * timeStep;
                    // The 6000 in atan2 tilts the jet five times as readily as the 30000 used in
                    // Chasing.
                    Rotation = MathHelper.Clamp((float)Math.Atan2(Velocity.Y, 6000), Rotation - timeStep * 0.1f, Rotation + timeStep * 0.1f);
                    if (FrameIndexVelocity == 0)
                    {
                        float oldFrameIndex = FrameIndex;
                        // π/32 ≈ 0.098 rad moves the pose by 10 frames, so the exit poses change
                        // far less per radian than in Chasing.
                        FrameIndex = 40 - 10 * (Rotation / (float)(Math.PI / 32));
                        FrameIndex = MathHelper.Clamp(FrameIndex, oldFrameIndex - timeStep, oldFrameIndex + timeStep);
                    }
                    // Once vertical speed drops below 50, the jet counts as settled and leaves.
                    if (Math.Abs(Velocity.Y) < 50)
                    {
                        float timeToTarget = 2f;
                        mode = F14CloseupSpriteMode.Exiting2;
                        Acceleration = Vector2.Zero;
                        MinFrameIndex = 0;
                        MaxFrameIndex = 29;
                        // Plays the entry frames backward from 29, reversing the Show sequence.
                        FrameIndex = MaxFrameIndex;
                        FrameIndexVelocity = -0.25f;

                        IsFiringThisFrame = false;

                        IsGeneratingObstaclesThisFrame = false;

                        Rotation = 0f;
                        RotationVelocity = 0f;

                        TargetScale = 2f;
                        Scale = 1f;
                        ScaleVelocity = (TargetScale - Scale) / timeToTarget;

                        // Y 1232 lies below the screen, so the jet grows as it drops out of view.
                        TargetPosition = new Vector2(512, 1232);
                        // Constant velocity that reaches TargetPosition in timeToTarget = 2 s, with no
                        // spring pull; the scale reaches TargetScale in the same time.
                        Velocity = (TargetPosition - Position) / timeToTarget;
                        Visible = true;
                    }
                    break;
                }

                case F14CloseupSpriteMode.Exiting2:
                    // Once the scale has grown past 2 it is held there, and a downward
                    // acceleration of 100 carries the jet on down.
                    if (Scale > 2f)
                    {
                        Scale = 2f;
                        Acceleration = new Vector2(0, 100);
                    }
                    // Below the bottom edge by half a height, the jet disables and hides itself;
                    // only Show brings it back.
                    if (Position.Y > ScreenDimensions.Height + Height / 2)
                    {
                        Enabled = false;
                        Visible = false;
                    }
                    break;
            }

            // Below full size the jet flies behind; at full size and above it comes to the front.
            if (Scale < 1f)
                Depth = DepthBack;
            else
                Depth = DepthFront;

            // Frames and motion advance in base.Update, so the scale and overlays below match the
            // frame that will be drawn.
            base.Update(gameTime);

            // Every branch maps the current texture's width to 2048 units, divided by
            // TextureScaleFactor, with the same scale on Y. For example, a 1024-wide texture at
            // factor 1 gives 2.
            if (FrameIndex == FRAME_JUMPING_NOGIRL)
            {
                ScaleX = SPRITE_SIZE_X / textures[(int)FrameIndex].Width / ScreenDimensions.TextureScaleFactor;
                ScaleY = ScaleX;
            }
            else if (FrameIndex >= FRAME_JUMPING_START && FrameIndex <= FRAME_JUMPING_END)
            {
                ScaleX = SPRITE_SIZE_X / textures[(int)FrameIndex].Width / ScreenDimensions.TextureScaleFactor;
                ScaleY = ScaleX;
            }
            else if (FrameIndex >= FRAME_CHASING_START && FrameIndex <= FRAME_CHASING_END)
            {
                ScaleX = SPRITE_SIZE_X / textures[(int)FrameIndex].Width / ScreenDimensions.TextureScaleFactor;
                ScaleY = ScaleX;
            }
            else
            {
                ScaleX = SPRITE_SIZE_X / textures[(int)FrameIndex].Width / ScreenDimensions.TextureScaleFactor;
                ScaleY = ScaleX;
            }

            if (FrameIndex >= FRAME_CHASING_START && FrameIndex <= FRAME_CHASING_END)
            {
                // Offset by 0.0001 from the jet's depth so the overlay is ordered against the jet
                // rather than tied with it.
                girl_overlay.Depth = Depth - 0.0001f;
                girl_overlay.FrameIndex = FrameIndex - FRAME_CHASING_START;
                girl_overlay.IsActive = true;
                // Placed 768 units along the jet's heading, times Scale: at Rotation 0 and Scale 1
                // that is 768 to the right.
                girl_overlay.Position = Position + new Vector2((float)Math.Cos(Rotation) * SPRITE_SIZE_Y_NOGIRL, (float)Math.Sin(Rotation) * SPRITE_SIZE_Y_NOGIRL) * Scale;
                girl_overlay.Rotation = Rotation;
                girl_overlay.Scale = this.Scale;
            }
            else
                girl_overlay.IsActive = false;

            // Jet frames 90-179 drive overlay frames 0-89 in the same way as the chasing overlay.
            if (FrameIndex >= FRAME_JUMPING_START && FrameIndex <= FRAME_JUMPING_END)
            {
                jump_overlay.Depth = Depth - 0.0001f;
                jump_overlay.FrameIndex = FrameIndex - FRAME_JUMPING_START;
                jump_overlay.IsActive = true;
                jump_overlay.Position = Position + new Vector2((float)Math.Cos(Rotation) * SPRITE_SIZE_Y_NOGIRL, (float)Math.Sin(Rotation) * SPRITE_SIZE_Y_NOGIRL) * Scale;
                jump_overlay.Rotation = Rotation;
                jump_overlay.Scale = this.Scale;
            }
            else
                jump_overlay.IsActive = false;
        }
    }
}
