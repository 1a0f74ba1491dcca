/*
 * Holds a 2D view position, rotation and zoom, eases them toward the target fields in Update and
 * builds a world-to-screen matrix from them in get_transformation. Update clamps Pos so that the
 * zoomed view stays inside the 0..Width by 0..Height area. With JitterEnabled set, every
 * get_transformation call adds a new random screen offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rocketgirl
{
    public class Camera2d
    {

        public Vector2 PositionTarget;
        public float RotationTarget;
        /// <summary>
        /// Starts at 0, so Update eases Zoom down to the 0.1 floor until this is assigned.
        /// </summary>
        public float ZoomTarget;

        private Vector3 jitter;

        public Vector2 Jitter
        {
            get { return new Vector2(jitter.X, jitter.Y); }
            set { jitter = new Vector3(value.X, value.Y, 0); }
        }

        protected float _zoom;
        public Matrix _transform;
        public Vector2 _pos;
        public bool JitterEnabled = false;
        protected float _rotation;

        public Camera2d()
        {
            _zoom = 1f;
            _rotation = 0.0f;
            _pos = Vector2.Zero;
        }

        public float Zoom {
            get { return _zoom; }
            set { _zoom = value; if (_zoom < 0.1f) _zoom = 0.1f; } // Negative zoom will flip image
        }
        
        public float Rotation {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public void Move(Vector2 amount)
        {
            _pos += amount;
        }
        
        public Vector2 Pos {
            get { return _pos; }
            set { _pos = value; }
        }
        
        public Matrix get_transformation(GraphicsDevice graphicsDevice)
        {
            Vector3 theJitter = JitterEnabled ? new Vector3(jitter.X * Randomizer.NextFloat(-1f, 1f), jitter.Y * Randomizer.NextFloat(-1f, 1f), 0) : Vector3.Zero;
            // Translate Pos to the origin, rotate and zoom about it, then shift to the screen
            // centre, so Pos lands mid-screen.
            _transform =
              Matrix.CreateTranslation(new Vector3(-_pos.X, -_pos.Y, 0)) *
                                        Matrix.CreateRotationZ(Rotation) *
                                        Matrix.CreateScale(new Vector3(Zoom, Zoom, 1)) *
                                        Matrix.CreateTranslation(new Vector3(ScreenDimensions.Width * 0.5f, ScreenDimensions.Height * 0.5f, 0) + theJitter);
            return _transform;
        }

        public void Update(GameTime gameTime)
        {
            // Each call closes 1/20 of the position gap and 1/40 of the rotation and zoom gaps:
            // Pos.X going from 0 toward 100 moves to 5, then 9.75.
            Pos += (PositionTarget - Pos) / 20;
            Rotation += (RotationTarget - Rotation) / 40;
            Zoom += (ZoomTarget - Zoom) / 40;

            // MidX / Zoom is the allowed half-extent; with MidX 640 and Zoom 2 that is 320, so
            // Pos.X below 320 becomes 320. If both edge checks fire, the later right and bottom
            // checks win.
            if (Pos.X - ScreenDimensions.MidX / Zoom < 0)
            {
                Pos = new Vector2((0 + ScreenDimensions.MidX / Zoom), Pos.Y);
            }

            if (Pos.X + ScreenDimensions.MidX / Zoom > ScreenDimensions.Width)
            {
                Pos = new Vector2((ScreenDimensions.Width - ScreenDimensions.MidX / Zoom), Pos.Y);
            }

            if (Pos.Y - ScreenDimensions.MidY / Zoom < 0)
            {
                Pos = new Vector2(Pos.X, (0 + ScreenDimensions.MidY / Zoom));
            }

            if (Pos.Y + ScreenDimensions.MidY / Zoom > ScreenDimensions.Height)
            {
                Pos = new Vector2(Pos.X, (ScreenDimensions.Height - ScreenDimensions.MidY / Zoom));
            }
        }
    }
}
