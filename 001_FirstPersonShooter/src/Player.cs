/*
 * Drives a first-person player held in static fields, with Z as the up axis. Initialize sets the
 * starting state and takes the starting angles from View. Update, called once per frame, turns
 * mouse offsets into angles and keys into a velocity, then moves the player through MoveIfFree.
 * Collision tests a box around position against WorldHandler.boxes and against a floor at Z = 0.
 * Update ends by placing View at the top of the box with the player's angles.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FirstPersonShooter
{
    class Player
    {
        /// <summary>
        /// Centre of the body, not the feet; MoveIfFree rebuilds it from the collision box after
        /// each move.
        /// </summary>
        public static Vector3 position;
        public static Vector3 size;
        /// <summary>
        /// Units moved per Update call, since Update applies it once per frame; MoveIfFree zeroes
        /// any part of it that runs into a box.
        /// </summary>
        public static Vector3 velocity;
        /// <summary>
        /// Heading in degrees in the X-Y plane: cos(xRot) is the forward X and sin(xRot) the
        /// forward Y. Horizontal mouse motion changes it.
        /// </summary>
        public static float xRot;
        /// <summary>
        /// Changed only by vertical mouse motion, and otherwise just passed on to View.
        /// </summary>
        public static float zRot;
        public static float groundHeight = 0;
        static float speed = 7;
        static float jumpHeight = 8;
        /// <summary>
        /// Taken from velocity.Z each frame; Up and Down rescale it while the game runs, and the
        /// new value persists.
        /// </summary>
        static float gravity = 0.5f;
        /// <summary>
        /// The box is centred on position, so position is the middle of the body and not the feet.
        /// It is never drawn, so it carries no texture.
        /// </summary>
        public static Box ColBox
        {
            get
            {
                return new Box(position - size/2, position + size/2, null);
            }
        }
        public static void Initialize()
        {
            // With a half-height of 35, the feet start at Z = -25, below the floor; the clamp in
            // the first Update lifts the centre to Z = 35.
            position = new Vector3(-50, 0, 10);
            velocity = Vector3.Zero;
            View.position = position;
            View.lookAt = new Vector3(0, 0, 0);
            size = new Vector3(50, 50, 70);
            // The player's angles start from the view's, so the camera does not jump on the first
            // frame.
            xRot = View.xRot;
            zRot = View.zRot;
            // Update measures mouse motion as offsets from this same point.
            Mouse.SetPosition(400, 300);
        }
        public static void Update()
        {
            Vector2 mp = new Vector2(Global.mouse.X, Global.mouse.Y);
            Vector2 mlp = new Vector2(Global.mouseLast.X, Global.mouseLast.Y);
            {
                // Each pixel away from the centre point turns 0.1 degree: 50 pixels to the right
                // lowers xRot by 5.
                xRot -= (mp.X - 400) / 10;
                zRot -= (mp.Y - 300) / 10;
                
                
                // Re-centring keeps the next frame's offset small and stops the pointer from
                // reaching the screen edge.
                Mouse.SetPosition(400, 300);
            }
            // The box is lowered by one unit, so a box directly under the feet counts as ground
            // even when the two only touch.
            Box colB = ColBox;
            colB.Z -= 1;
            bool collides = false;
            foreach (Box p in WorldHandler.boxes)
            {
                if (p.Intersects(colB))
                {
                    collides = true;
                    break;
                }
            }
            if (!collides)
                collides = position.Z - size.Z / 2 <= 0;
                // Only this line belongs to the if above, so gravity is applied every frame,
                // standing or not; a floor hit in MoveIfFree or the Z = 0 clamp then zeroes it
                // again.
                velocity.Z -= gravity;
            if (collides)
            {
                // On the ground, sideways speed does not carry over: only the keys held this frame
                // set it. W plus D together gives about 9.9, which is 7 times the square root of
                // two.
                velocity.X = 0;
                velocity.Y = 0;
                if (Global.keyboard.IsKeyDown(Keys.W))
                {
                    velocity.X += speed * (float)Math.Cos(MathHelper.ToRadians(xRot));
                    velocity.Y += speed * (float)Math.Sin(MathHelper.ToRadians(xRot));
                }
                if (Global.keyboard.IsKeyDown(Keys.S))
                {
                    velocity.X +=  -speed * (float)Math.Cos(MathHelper.ToRadians(xRot));
                    velocity.Y += -speed * (float)Math.Sin(MathHelper.ToRadians(xRot));
                }
                if (Global.keyboard.IsKeyDown(Keys.D))
                {
                    // xRot - 90 points to the right of the heading and xRot + 90 to the left.
                    velocity.X += speed * (float)Math.Cos(MathHelper.ToRadians(xRot - 90));
                    velocity.Y += speed * (float)Math.Sin(MathHelper.ToRadians(xRot - 90));
                }
                if (Global.keyboard.IsKeyDown(Keys.A))
                {
                    velocity.X += speed * (float)Math.Cos(MathHelper.ToRadians(xRot + 90));
                    velocity.Y += speed * (float)Math.Sin(MathHelper.ToRadians(xRot + 90));
                }
            }
            else
            {
                if (Global.keyboard.IsKeyDown(Keys.W))
                {
                    velocity.X += .5f * (float)Math.Cos(MathHelper.ToRadians(xRot));
                    velocity.Y += .5f * (float)Math.Sin(MathHelper.ToRadians(xRot));
                }
                if (Global.keyboard.IsKeyDown(Keys.S))
                {
                    velocity.X += -.5f * (float)Math.Cos(MathHelper.ToRadians(xRot));
                    velocity.Y += -.5f * (float)Math.Sin(MathHelper.ToRadians(xRot));
                }
                if (Global.keyboard.IsKeyDown(Keys.D))
                {
                    velocity.X += .5f * (float)Math.Cos(MathHelper.ToRadians(xRot - 90));
                    velocity.Y += .5f * (float)Math.Sin(MathHelper.ToRadians(xRot - 90));
                }
                if (Global.keyboard.IsKeyDown(Keys.A))
                {
                    velocity.X += .5f * (float)Math.Cos(MathHelper.ToRadians(xRot + 90));
                    velocity.Y += .5f * (float)Math.Sin(MathHelper.ToRadians(xRot + 90));
                }
                // In the air, keys only nudge by 0.5 per frame. The result is capped to speed, or
                // it decays by 0.1 per frame down to a stop, which keeps the direction.
                float ang = (float)Math.Atan2(velocity.Y, velocity.X);
                float dist = Vector2.Distance(new Vector2(velocity.X, velocity.Y), Vector2.Zero);
                if (dist > speed)
                {
                    velocity.X = speed * (float)Math.Cos(ang);
                    velocity.Y = speed * (float)Math.Sin(ang);
                }
                else
                {
                    velocity.X = Math.Max(dist - .1f, 0) * (float)Math.Cos(ang);
                    velocity.Y = Math.Max(dist - .1f, 0) * (float)Math.Sin(ang);
                }
            }
            if (Global.KeyPress(Keys.Up))
            {
                gravity *= 1.2f;
            }
            if (Global.KeyPress(Keys.Down))
            {
                gravity /= 1.2f;
            }
            if (Global.keyboard.IsKeyDown(Keys.X))
            {
                // Climbs while held: each frame adds 1 after gravity's 0.5 was removed, a net rise
                // of 0.5 per frame up to 5.
                velocity.Z = Math.Min(velocity.Z + 1, 5);
            }
            if (Global.KeyPress(Keys.LeftControl))
                size.Z /= 2;
            else if (Global.KeyRelease(Keys.LeftControl))
            {
                size.Z *= 2;
                // The box grows around its centre. Raising the centre by a quarter of the new
                // height keeps the feet level, for example 17.5 when going from 35 back to 70.
                position.Z += size.Z / 4;
            }
            // The Z <= 0 test also allows a jump from the bare floor.
            if (Global.KeyPress(Keys.Space) && (collides || position.Z - size.Z / 2 <= 0))
            {
                    velocity.Z = jumpHeight;
            }
            MoveIfFree(velocity);
            if (position.Z - size.Z / 2 < 0)
            {
                // The floor plane is not among the boxes, so this puts the feet back on Z = 0
                // after a move that went below it.
                position.Z = 0 + size.Z / 2;
                velocity.Z = 0;
            }
            // The eye sits at the top of the collision box, so crouching lowers it too.
            View.position = position + new Vector3(0, 0, size.Z / 2);
            View.xRot = xRot;
            View.zRot = zRot;
        }
        public static void MoveIfFree(Vector3 amount)
        {
            Box colB = ColBox;
            // Runs ceil of the largest component times. Each pass moves every axis that still has
            // distance left by one unit, or by its remainder: X = 2.5 moves 1, 1 and then 0.5.
            for (int i = 0; i < Math.Max(Math.Max(Math.Abs(amount.X), Math.Abs(amount.Y)), Math.Abs(amount.Z)); i++)
            {
                // The axes take turns within each pass, so diagonal movement slides along a wall
                // instead of stopping whole.
                if (i < Math.Abs(amount.X))
                {
                    float tempAmt = 0;
                    if (Math.Abs(amount.X) - i > 1)
                        tempAmt = 1;
                    else
                        tempAmt = Math.Abs(amount.X) - i;
                    if (amount.X > 0)
                        colB.X += tempAmt;
                    else
                        colB.X -= tempAmt;
                    bool collides = false;
                    foreach (Box p in WorldHandler.boxes)
                    {
                        if (p.Intersects(colB))
                        {
                            collides = true;
                            break;
                        }
                    }
                    // A blocked step is undone and the rest of the steps on that axis are still
                    // tried. The static velocity is zeroed, but the loop keeps using amount.
                    if (collides)
                    {
                        velocity.X = 0;
                        if (amount.X > 0)
                            colB.X -= tempAmt;
                        else
                            colB.X += tempAmt;
                    }
                }
                if (i < Math.Abs(amount.Y))
                {
                    float tempAmt = 0;
                    if (Math.Abs(amount.Y) - i > 1)
                        tempAmt = 1;
                    else
                        tempAmt = Math.Abs(amount.Y) - i;
                    if (amount.Y > 0)
                        colB.Y += tempAmt;
                    else
                        colB.Y -= tempAmt;
                    bool collides = false;
                    foreach (Box p in WorldHandler.boxes)
                    {
                        if (p.Intersects(colB))
                        {
                            collides = true;
                            break;
                        }
                    }
                    if (collides)
                    {
                        velocity.Y = 0;
                        if (amount.Y > 0)
                            colB.Y -= tempAmt;
                        else
                            colB.Y += tempAmt;
                    }
                }
                if (i < Math.Abs(amount.Z))
                {
                    float tempAmt = 0;
                    if (Math.Abs(amount.Z) - i > 1)
                        tempAmt = 1;
                    else
                        tempAmt = Math.Abs(amount.Z) - i;
                    if (amount.Z > 0)
                        colB.Z += tempAmt;
                    else
                        colB.Z -= tempAmt;
                    bool collides = false;
                    foreach (Box p in WorldHandler.boxes)
                    {
                        if (p.Intersects(colB))
                        {
                            collides = true;
                            break;
                        }
                    }
                    if (collides)
                    {
                        velocity.Z = 0;
                        if (amount.Z > 0)
                            colB.Z -= tempAmt;
                        else
                            colB.Z += tempAmt;
                    }
                }
            }
            // Adds half the box size to its X, Y and Z to get back to the centre, reversing the
            // offset used in ColBox.
            position = new Vector3(colB.X + colB.size.X / 2, colB.Y + colB.size.Y / 2, colB.Z + colB.size.Z / 2);
        }
        public static void Draw()
        {

        }
    }
}
