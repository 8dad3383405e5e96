/*
 * Converts angles and a length into direction vectors, with heading measured in the XY plane and,
 * in 3D, elevation toward Z.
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
    class Calc
    {
        /// <summary>
        /// Applies elevation first: Z gets distance times sin(zRot), and the remaining horizontal
        /// length is split by heading. In degrees, xRotation 90, zRotation 0 and distance 30 give
        /// about (0, 30, 0); zRotation 90 gives about (0, 0, 30).
        /// </summary>
        public static Vector3 dirVec(float xRotation, float zRotation, float distance, bool degrees)
        {
            float xRot, zRot;
            if (degrees)
            {
                xRot = MathHelper.ToRadians(xRotation);
                zRot = MathHelper.ToRadians(zRotation);
            }
            else
            {
                xRot = xRotation;
                zRot = zRotation;
            }

            float zOne = distance * (float)Math.Sin(zRot);
            distance *= (float)Math.Cos(zRot);
            
            float xOne = distance * (float)Math.Cos(xRot);
            float yOne = distance * (float)Math.Sin(xRot);

            return new Vector3(xOne, yOne, zOne);
        }
        /// <summary>
        /// Polar to Cartesian in the XY plane; dir 0 points along +X.
        /// </summary>
        public static Vector2 dirVec(float dir, float distance, bool degrees)
        {
            dir = degrees ? MathHelper.ToRadians(dir) : dir;
            return new Vector2(distance * (float)Math.Cos(dir), distance * (float)Math.Sin(dir));
        }
    }
}
