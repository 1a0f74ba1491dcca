/*
 * Draws an enemy as two child sprites, a board and a girl, carried by a shooter whose own frame is
 * a blank pixel, so the shooter's movement and Rotation drive the visuals. While the girl is
 * alive, time never advances her frame; Update picks it from Rotation each tick. Hit tints both
 * children and Update fades them back, Kill hides the board and plays a death run as the body
 * falls away, and Reset restores the living state. The frame table is: 0-29 aim poses for girl 1,
 * 30-89 her death, 90-144 five entries for each of poses 10-20, 145-174 aim poses for girl 2, and
 * 175-234 her death.
 */
using Rocketgirl;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;

namespace RighteousRocket
{
  class ShooterSprite : AnimatedSprite
  {
    //
    // Sprites
    //

    private Sprite board;
    private Color board_color;
    private AnimatedSprite girl;
    private int _guitarFrameIndex = 0;

    //
    // Tickcounter
    //
    private long tickCounter = 0;

    //
    // Is Boss?
    //
    public bool IsTrexShooter = false;

    public Color ShotColor;

    public bool BoardVisible
    {
      get
      {
        return board.Visible;
      }
      set
      {
        board.Visible = value;
      }
    }

    public int GuitarFrameIndex
    {
      get
      {
        return _guitarFrameIndex;
      }
      set
      {
        _guitarFrameIndex = value;
      }
    }

    public int GirlIndex = 1;

    public override float Scale
    {
      get
      {
        return base.Scale;
      }
      set
      {
        base.Scale = value;
        board.Scale = Scale;
        girl.Scale = Scale;
      }
    }

    public ShooterSprite(Game game) : base(game)
    {
      AddFrame("pixel_blank");
      
      board = new Sprite(Game, "board_shooter");
      board.Depth = GameLevelScreen.DEPTH_ENEMIES + 0.02f;
      components.Add(board);

      girl = new AnimatedSprite(Game);
      girl.Depth = GameLevelScreen.DEPTH_ENEMIES;
      girl.FlipHorizontally = true;
      girl.FrameIndexVelocity = 0.0f;
      girl.MinFrameIndex = 0;
      girl.Enabled = true;
      girl.Visible = true;
      for (int i = 1; i <= 30; ++i)
      {
        girl.AddFrame("shooter1_" + i.ToString("D4"));
      }
      for (int i = 1; i <= 60; ++i)
      {
        girl.AddFrame("shooter1_died_" + i.ToString("D4"));
      }
      // Each pose from 10 to 20 gets five entries, all the same image, and Update steps through
      // them by tick for girl 1.
      for (int i = 10; i <= 20; ++i)
      {
        // Aim pose n is image n + 1, as in frames 0-29.
        for (int j=1; j <= 3; ++j)
        {
          girl.AddFrame("shooter1_" + (i + 1).ToString("D4"));
        }
        for (int j=2; j >= 1; --j)
        {
          girl.AddFrame("shooter1_" + (i + 1).ToString("D4"));
        }
      }

      for (int i = 1; i <= 30; ++i)
      {
        girl.AddFrame("shooter2_" + i.ToString("D4"));
      }
      for (int i = 1; i <= 60; ++i)
      {
        girl.AddFrame("shooter2_died_" + i.ToString("D4"));
      }
      components.Add(girl);
    }

    public void Hit()
    {
      board.Color = Color.White;
      // Update lowers each channel by one per tick, so the red lasts two updates: 255, 254, then
      // 253 snaps to White.
      girl.Color = new Color(255, 0, 0);
    }

    public override void Initialize()
    {
      base.Initialize();
    }

    public void Kill()
    {
      board.Enabled = false;
      board.Visible = false;
      if (GirlIndex == 1)
      {
        girl.FrameIndex = 30;
      }
      else
      {
        // Death starts at the first death frame for the chosen girl; a nonzero MinFrameIndex moves
        // Update into its death branch.
        girl.FrameIndex = 175;
      }
      girl.FrameIndexVelocity = 0.25f;
      girl.MinFrameIndex = 30;
      Acceleration = new Vector2(-600f, 300f);
      IsDead = true;

      if (IsTrexShooter)
      {
        // When IsTrexShooter is set, the board is pushed right and the body's acceleration turns
        // right, replacing the leftward one set above.
        board.Acceleration = new Vector2(1200.0f, 100.0f);
        Acceleration = new Vector2(600.0f, 300.0f);
      }
    }

    public void Kill(Sprite bullet)
    {
      board.Enabled = false;
      board.Visible = false;
      if (GirlIndex == 1)
      {
        girl.FrameIndex = 30;
      }
      else
      {
        girl.FrameIndex = 175;
      }
      girl.FrameIndexVelocity = 0.25f;
      girl.MinFrameIndex = 30;
      Acceleration = new Vector2(-600f, 300f);
      IsDead = true;
      // Same as Kill(), except the body also starts with half the bullet's velocity.
      Velocity = bullet.Velocity / 2f;

      if (IsTrexShooter)
      {
        board.Acceleration = new Vector2(1200.0f, 100.0f);
        Acceleration = new Vector2(600.0f, 300.0f);
      }
    }

    public override void Reset()
    {
      board.Reset();
      board.Enabled = true;
      board.Visible = true;
      girl.MinFrameIndex = 0;
      girl.FrameIndex = 0;
      girl.FrameIndexVelocity = 0.0f;
      IsDead = false;
      tickCounter = 0;
      base.Reset();
      // Re-runs the Scale setter so board and girl take the shooter's scale again after
      // board.Reset().
      Scale = Scale;
    }

    public void SetColor(Color aColor)
    {
      board.Color = aColor;
      board_color = aColor;
    }

    public void SetDepth(float new_depth)
    {

      girl.Depth = new_depth;
      board.Depth = girl.Depth + 0.02f;
      Depth = new_depth;
    }

    public override void Update(GameTime gameTime)
    {
      tickCounter++;

      if (girl.Color != Color.White)
      {
        girl.Color = new Color(girl.Color.R - 1, girl.Color.G - 1, girl.Color.B - 1);
        if (girl.Color == new Color(253, 0, 0))
        {
          girl.Color = Color.White;
        }
      }

      // Maps Rotation to 0-29 as (4R/π + 1) × 15, clamped, then reversed. Rotation 0 gives 15,
      // reversed to 14; -π/4 gives 0, reversed to 29; π/4 and beyond clamp to 29, reversed to 0.
      // Girl 2 adds 145 to land in her own aim block.
      int guitarFrameIndex = (int)((Rotation * 2f / (Math.PI / 2) + 1) * 15.0);
      if (guitarFrameIndex < 0)
      {
        guitarFrameIndex = 0;
      }
      else if (guitarFrameIndex > 29)
      {
        guitarFrameIndex = 29;
      }
      guitarFrameIndex = 29 - guitarFrameIndex;
      if (GirlIndex == 2)
      {
        guitarFrameIndex += 145;
      }

      if (girl.MinFrameIndex == 0)
      {
        girl.FrameIndex = guitarFrameIndex;
        if ((GirlIndex == 1) && ((girl.FrameIndex >= 10.0f) && (girl.FrameIndex <= 20.0f)))
        {
          // Example: frame 14 at tickCounter 7 gives 90 + 4 × 5 + 3 = 113; the offset moves one
          // step every two ticks and wraps after 4.
          girl.FrameIndex = 90.0f + ((girl.FrameIndex - 10.0f) * 5.0f) + ((tickCounter / 2) % 5);
        }
      }
      else
      {
        // Stops on the last death frame, 89 or 234, so the animation holds instead of running past
        // the block.
        if ((GirlIndex == 1) && (girl.FrameIndex >= 89))
        {
          girl.FrameIndexVelocity = 0.0f;
        }
        if ((GirlIndex == 2) && (girl.FrameIndex >= 234))
        {
          girl.FrameIndexVelocity = 0.0f;
        }
      }


      girl.Position = Position;
      if (!IsDead)
      {
        // The offset (-15, 140) times 256/316 is about (-12.2, 113.4) from the girl; after death
        // the board is left to move on its own.
        board.Position = girl.Position + (new Vector2(-15.0f,140.0f) * 256f / 316f);
      }
      // Tilts with vertical speed: Velocity.Y 200 gives -asin(0.1), about -0.1 radians. The asin
      // argument stays within ±1 only while |Velocity.Y| is at most 2000.
      board.Rotation = -(float)Math.Asin((Velocity.Y / 200.0f) / 10.0f);

      if (board.Color != board_color)
      {
        board.Color = new Color(board.Color.R - 1, board.Color.G - 1, board.Color.B - 1);
        // After Hit the board fades from white down to 250,250,250 over five updates, then takes
        // back the colour from SetColor.
        if (board.Color == new Color(250, 250, 250))
        {
          board.Color = board_color;
        }
      }
      base.Update(gameTime);
    }
  }
}
