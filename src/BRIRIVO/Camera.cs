/*
 * Moves a 2D position toward a settable target using a damped spring, stepped once per Update from
 * the elapsed frame time. Callers set DesiredPosition and the tuning values, call Update each
 * frame, and then read Position and Velocity, which only Update changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace BRIRIVO
{
    class Camera2D
    {
        float stiffness = 1800f;
        float damping = 600f;
        float mass = 50f;

        Vector2 desiredPosition;
        Vector2 position;
        Vector2 velocity;

        public Vector2 DesiredPosition
        {
            get { return desiredPosition; }
            set { desiredPosition = value; }
        }

        public float Stiffness
        {
            get { return stiffness; }
            set { stiffness = value; }
        }

        public float Damping
        {
            get { return damping; }
            set { damping = value; }
        }

        public float Mass
        {
            get { return mass; }
            set { mass = value; }
        }

        public Vector2 Position
        {
            get { return position; }
        }

        public Vector2 Velocity
        {
            get { return velocity; }
        }

        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 x = position - desiredPosition;
            // The spring force pulls against the offset x from the target and against the current
            // velocity. With the defaults, an offset of 10 gives a pull of -18000, or an
            // acceleration of -360 after dividing by a mass of 50.
            Vector2 force = -stiffness * x - damping * velocity;
            Vector2 acceleration = force / mass;


            // Velocity is updated first and the new velocity then moves the position. Mass must be
            // nonzero for the division above.
            velocity += acceleration * dt;

            position += velocity * dt;
        }
    }
}
