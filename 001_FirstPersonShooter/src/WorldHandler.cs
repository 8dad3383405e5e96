/*
 * Builds and drives the static level: LoadContent loads textures, builds a blue wall polyline,
 * places the camera, fills the box list and initializes the player, in that order. Update runs the
 * player and handles keys for exiting, rebuilding boxes and changing crate height; Draw renders
 * the polyline, then every box.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace FirstPersonShooter
{
    class WorldHandler
    {
        /// <summary>
        /// Bound on crate height before rounding, in 60-unit steps; C and V change it by 1, and a
        /// new value takes effect only when crates are next built.
        /// </summary>
        static float max = 3.4f;
        static public VertexPositionColor[] verts;
        static public VertexDeclaration vDec;
        /// <summary>
        /// Polyline points; each consecutive pair becomes one vertical segment in
        /// CreateDeclaration.
        /// </summary>
        static public List<Vector3> walls;
        static public List<Box> boxes;
        static Texture2D wallTexture;
        static Texture2D floorTexture;
        static Texture2D brickTexture;
        static Texture2D crateTexture;
        public static void LoadContent()
        {
            wallTexture = Global.Load("brickWallTex2");
            floorTexture = Global.Load("floor3");
            brickTexture = Global.Load("brickWallTex");
            crateTexture = Global.Load("crate");
            walls = new List<Vector3>();
            walls.Add(new Vector3(0, 0, 0));
            walls.Add(new Vector3(0, 10, 0));
            walls.Add(new Vector3(10, 10, 0));
            WorldHandler.CreateDeclaration();
            // Position is set first because the lookAt setter measures its angles from the current
            // position.
            View.position = new Vector3(50, 0, 10);
            View.lookAt = new Vector3(0, 0f, 0f);
            CreateBoxes();
            Player.Initialize();
        }
        static void CreateBoxes()
        {
            boxes = new List<Box>();
            // Box normalizes corners, so order does not matter. Six wall pieces use repeat 200,
            // and the one from X 100 to 200 starts at Z 140, leaving a gap below it; the ceiling
            // slab spans Z 1000 to 1010 and the floor slab Z 0 to 10.
            boxes.Add(new Box(new Vector3(10f, 2000f, 1000f), new Vector3(0, 0, 0), wallTexture, new Vector3(200f, 200f, 200f)));
            boxes.Add(new Box(new Vector3(100f, 10f, 1000f), new Vector3(0, 0, 0), wallTexture, new Vector3(200f, 200f, 200f)));
            boxes.Add(new Box(new Vector3(200f, 10f, 1000f), new Vector3(100f, 0, 140f), wallTexture, new Vector3(200f, 200f, 200f)));
            boxes.Add(new Box(new Vector3(2000, 10, 1000), new Vector3(200, 0, 0), wallTexture, new Vector3(200f, 200f, 200f)));
            boxes.Add(new Box(new Vector3(2000, 10, 1000), new Vector3(2010, 2000, 0), wallTexture, new Vector3(200f, 200f, 200f)));
            boxes.Add(new Box(new Vector3(10, 2000, 1000), new Vector3(2000, 2010, 0), wallTexture, new Vector3(200f, 200f, 200f)));
            boxes.Add(new Box(new Vector3(2000, 2000, 1010), new Vector3(0, 0, 1000), floorTexture, new Vector3(70f, 70f, 70f)));
            boxes.Add(new Box(new Vector3(2000, 2000, 10), new Vector3(0, 0, 0), floorTexture, new Vector3(70f * 2f, 70f * 2f, 70)));
            // Places 200 crates; each coordinate rounds a value between 0.5 and 32 and multiplies
            // by 60, giving 60 to 1920 on a 60-unit grid, or 0 only when NextDouble returns
            // exactly 0, since Math.Round sends 0.5 to even. Cells are not checked, so two crates
            // can share one; Z 10 is the floor slab's top.
            for (int i = 0; i < 100 * 2; i++)
            {
                Vector2 position = new Vector2((float)Math.Round(MathHelper.Lerp(0.5f, 32, (float)Global.rand.NextDouble())) * 60, (float)Math.Round(MathHelper.Lerp(0.5f, 32, (float)Global.rand.NextDouble())) * 60);
                CreateCrate(new Vector3(position.X, position.Y, 10));
            }
        }
        public static void CreateDeclaration()
        {
            // At least two points are needed for a segment; otherwise verts and vDec keep their
            // previous values.
            if (walls.Count > 1)
            {
                float wallHeight = 10f;
                // Six vertices per segment make two triangles over a 10-unit-high quad; the three
                // points here give 2 segments and 12 vertices.
                verts = new VertexPositionColor[(walls.Count - 1) * 6];
                List<Vector3> vertices = new List<Vector3>(); // Vertices of each face
                for (int i = 1; i < walls.Count; i++)
                {
                    Vector3 one = walls[i - 1];
                    Vector3 two = walls[i];
                    vertices.Add(new Vector3(one.X, one.Y, one.Z));
                    vertices.Add(new Vector3(one.X, one.Y, one.Z + wallHeight));
                    vertices.Add(new Vector3(two.X, two.Y, two.Z + wallHeight));
                    vertices.Add(new Vector3(one.X, one.Y, one.Z));
                    vertices.Add(new Vector3(two.X, two.Y, two.Z + wallHeight));
                    vertices.Add(new Vector3(two.X, two.Y, two.Z));
                }
                for (int i = 0; i < verts.Length; i++)
                {
                    verts[i] = new VertexPositionColor(vertices[i], Color.Blue);
                }
                // The declaration uses the position-plus-colour layout that verts holds.
                vDec = new VertexDeclaration(Global.graphics, VertexPositionColor.VertexElements);

            }
        }
        static private void CreateCrate(Vector3 position)
        {
            // With max 3.4 this rounds to 1 to 3 levels, 2.5 going to 2 and 0 only at exactly 0.5.
            // After three C presses max is 0.4 and every crate has height 0; lower still it can
            // round to -1, and Box's corner normalizing then places a 60-high crate from Z -50 to
            // 10.
            float range = (float)Math.Round(MathHelper.Lerp(0.5f, max, (float)Global.rand.NextDouble()));

            boxes.Add(new Box(position + new Vector3(0, 0, 60f * range), position + new Vector3(60f, 60f, 0f), crateTexture, new Vector3(60f, 60f, 60f)));
        }
        public static void Update()
        {
            Player.Update();
            if (Global.KeyPress(Keys.Escape)) Global.game.Exit();
            // Discards the whole list, walls included, and rebuilds it with fresh random crates
            // using the current max.
            if (Global.KeyPress(Keys.Z)) CreateBoxes();
            if (Global.KeyPress(Keys.C)) max -= 1f;
            if (Global.KeyPress(Keys.V)) max += 1f;
        }

        public static void Draw()
        {
            Global.graphics.Clear(Color.SteelBlue);
            // This culling mode stays set for the Box faces drawn below.
            Global.graphics.RenderState.CullMode = CullMode.CullClockwiseFace;
            Global.bEffect.CurrentTechnique = Global.bEffect.Techniques["Textured"];
            Global.bEffect.Parameters["xView"].SetValue(View.viewMatrix);
            Global.bEffect.Parameters["xProjection"].SetValue(View.projMatrix);
            Global.bEffect.Parameters["xWorld"].SetValue(Matrix.Identity);

            Global.bEffect.Begin();
            foreach (EffectPass pass in Global.bEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                Global.graphics.VertexDeclaration = vDec;
                // One triangle per three vertices, so 12 vertices draw 4 triangles.
                Global.graphics.DrawUserPrimitives(PrimitiveType.TriangleList, verts, 0, verts.Length / 3);

                pass.End();
            }
            Global.bEffect.End();

            foreach (Box box in boxes)
            {
                box.Draw();
            }
        }
    }
}
