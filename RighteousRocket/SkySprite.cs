/*
 * Draws a stretched sky backdrop and manages clouds as pools of disabled child sprites. Each
 * Update tints every enabled child with the sky's Color and disables any child that has moved
 * fully past the left edge. Then, when Randomizer.OneIn(30) is true, it launches one cloud1 sprite
 * from just beyond the right edge, at 25 to 45 % of the screen height.
 */
using Rocketgirl;
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
#endregion

namespace RighteousRocket
{
	public class SkySprite : Sprite
	{
		public float CloudDepth;
		public float WorldSpeedX;

		private static float BUFFER_MULTIPLIER = 1.2f;

		private List<Sprite> clouds1 = new List<Sprite>();
		private List<Sprite> clouds2 = new List<Sprite>();

		public SkySprite(Microsoft.Xna.Framework.Game game) : base(game, "sky_blank")
		{
			DebugName = "sky";
			// BUFFER_MULTIPLIER makes the sky 20 % larger in both directions.
			ScaleX = ScreenDimensions.Width * BUFFER_MULTIPLIER;
			ScaleY = 1f * BUFFER_MULTIPLIER;

			for (int i = 0; i < 10; i++)
			{
				Sprite cloud = new Sprite(game, "cloud1");
				cloud.Enabled = false;
				cloud.Visible = false;
				clouds1.Add(cloud);
				components.Add(cloud);
			}

			for (int i = 0; i < 5; i++)
			{
				Sprite cloud = new Sprite(game, "cloud2");
				cloud.Enabled = false;
				cloud.Visible = false;
				clouds2.Add(cloud);
				components.Add(cloud);
			}
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			foreach (Sprite child in components)
			{
				if (child.Enabled)
				{
					child.Color = Color;

					// A child counts as gone once its right edge, Position.X + Width / 2, is left
					// of MinX.
					if (child.Position.X < ScreenDimensions.MinX - child.Width / 2f)
					{
						child.Enabled = false;
						child.Visible = false;
					}
				}
			}

			Sprite cloud;

			if (Randomizer.OneIn(30))
			{
				cloud = NextSpriteFromArray(clouds1);

				if (cloud != null)
				{
					cloud.Enabled = true;
					cloud.Scale = Randomizer.NextFloat(0.8f, 2.5f);

					cloud.Position = new Vector2(ScreenDimensions.MaxX + cloud.Width / 2f, Randomizer.NextFloat(ScreenDimensions.MinY + ScreenDimensions.Height * 0.25f, ScreenDimensions.MinY + ScreenDimensions.Height * 0.45f));
					// Speed scales with size, so bigger clouds cross faster. For example, a scale
					// of 2 moves at twice WorldSpeedX.
					cloud.Velocity = new Vector2(WorldSpeedX * cloud.Scale, 0);
					// Bigger clouds get a slightly smaller depth (a scale of 2 subtracts 0.0002).
					// The random part, under 0.00009, separates clouds of nearly equal scale.
					cloud.Depth = CloudDepth - cloud.Scale * 0.0001f + Randomizer.NextFloat(0, 0.00009f);
					cloud.Visible = true;
				}
			}

			base.Update(gameTime);
		}
	}
}
