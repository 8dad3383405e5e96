/*
 * Holds the static camera: a position, heading xRot and elevation zRot in degrees, and the view
 * and projection matrices Update rebuilds from them with Z as up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace FirstPersonShooter
{
    class View
    {
        static public float zRot = 0f;
        static public float xRot = 0f;
        /// <summary>
        /// The getter returns a point 30 units from position along the angles; the setter keeps
        /// only the direction to its target. For position (50, 0, 10) and target (0, 0, 0), hyp is
        /// 50, zRot is about -11.3 and xRot 180 degrees.
        /// </summary>
        static public Vector3 lookAt
        {
            get { return position + Calc.dirVec(xRot, zRot, 30f, true); }
            set
            {
                float hyp = Vector2.Distance(new Vector2(value.X, value.Y), new Vector2(position.X, position.Y));
                zRot = MathHelper.ToDegrees((float)Math.Atan2(value.Z - position.Z, hyp));
                xRot = MathHelper.ToDegrees((float)Math.Atan2(value.Y - position.Y, value.X - position.X));
            }
        }
        static public Matrix viewMatrix;
        static public Matrix projMatrix;
        static public Matrix worldMatrix;
        static public Vector3 position;

        public static void Initialize()
        {
            worldMatrix = Matrix.Identity;
        }
        public static void Update()
        {
            viewMatrix = Matrix.CreateLookAt(position, lookAt, new Vector3(0f, 0f, 1f));
            // 45 degree field of view with near plane 1 and far plane 5000, so anything farther
            // than 5000 units is clipped.
            projMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45), Global.graphics.Viewport.AspectRatio, 1f, 5000f);
        }
    }
}
