/*
 * Wraps a LightningBolt effect in a Sprite so the bolt draws like any other sprite. LoadContent
 * builds the bolt with a fixed subdivision topology and colors, and Update advances it. Draw
 * renders the bolt into a texture through a fixed orthographic camera and passes that texture to
 * the base Sprite draw. Source and Destination are write-only and forward to the bolt, so they
 * rely on LoadContent having created it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarbebexLib;

namespace Rocketgirl
{
    public class LightningBoltSprite: Sprite
    {   
        LightningBolt lightningBolt;

        /// <summary>
        /// Puts 2D points at z = 0, the plane the camera at z = 10 looks at.
        /// </summary>
        public Vector2 Source {set{lightningBolt.Source = new Vector3(value,0);}}
        public Vector2 Destination {set{lightningBolt.Destination = new Vector3(value,0);}}
        public LightningBoltSprite(Game game) : base(game, "pixel_white")
        {            
        }

        public override void Draw(GameTime gameTime)
        {
            // While disabled or paused, the method returns before both the texture regeneration
            // and the base draw, so nothing is drawn.
            if(!Enabled){
                return;
            }
            if(((MyGame)Game).IsPaused){
                return;
            }
            // lightning bolt desperately wants the view and camera
            Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 10), new Vector3(0, 0, 0), new Vector3(0, 1, 0));                        
            Matrix projection, world;
            Viewport viewport = GraphicsDevice.Viewport;
            // The view volume is the viewport size divided by 20 in integer math; 1280x720 gives
            // 64 by 36 units.
            projection = Matrix.CreateOrthographic(viewport.Width/20, viewport.Height/20, 0.01f, 50.0f);
            world = Matrix.Identity;
            lightningBolt.GenerateTexture(gameTime, world, view, projection);                        
            // Replaces the white-pixel texture given to the base constructor with the bolt's
            // rendered texture.
            texture = lightningBolt.LightningTexture;                
            base.Draw(gameTime);
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        protected override void LoadContent()
        {
            LightningDescriptor ld = new LightningDescriptor();
            // Clears the descriptor's default ops before adding seven: four that jitter and fork
            // and three that only jitter.
            ld.Topology.Clear();
            ld.Topology.Add(LightningSubdivisionOp.JitterAndFork);
            ld.Topology.Add(LightningSubdivisionOp.JitterAndFork);
            ld.Topology.Add(LightningSubdivisionOp.Jitter);
            ld.Topology.Add(LightningSubdivisionOp.Jitter);
            ld.Topology.Add(LightningSubdivisionOp.JitterAndFork);
            ld.Topology.Add(LightningSubdivisionOp.Jitter);
            ld.Topology.Add(LightningSubdivisionOp.JitterAndFork);
            ld.InteriorColor = Color.White;
            ld.ExteriorColor = Color.Yellow;
            ld.AnimationFramerate = 10;
            // Endpoints start at the origin and (1, 1, 1) until Source and Destination set them.
            lightningBolt = new LightningBolt(Game, Vector3.Zero, Vector3.One, ld);
        }
        public override void Update(GameTime gameTime)
        {

            lightningBolt.Update(gameTime);
            base.Update(gameTime);
        }

    }
}
