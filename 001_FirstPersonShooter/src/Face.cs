/*
 * Holds one textured quad as two triangles in a six-vertex list and draws it with the shared
 * effect in Global.bEffect, using the camera matrices View.Update last stored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace FirstPersonShooter
{
    class Face
    {
        public Texture2D texture;
        /// <summary>
        /// Six vertices in TriangleList order: slots 0 to 2 form the first triangle, slots 3 to 5
        /// the second.
        /// </summary>
        public VertexPositionTexture[] vertices;

        public Face(Texture2D texture)
        {
            this.texture = texture;
            vertices = new VertexPositionTexture[6];
        }
        /// <summary>
        /// Copies into a fresh six-slot array, so the caller may reuse its array; fewer than six
        /// inputs leave the rest at default values, more than six throw IndexOutOfRangeException.
        /// </summary>
        public Face(Texture2D texture, VertexPositionTexture[] vertices)
        {
            this.texture = texture;
            this.vertices = new VertexPositionTexture[6];
            for (int i = 0; i < vertices.Length; i++)
            {
                this.vertices[i] = vertices[i];
            }
        }

        /// <summary>
        /// Sets a triangle in the array 
        /// </summary>
        /// <param name="ver1">First point of the triangle 0*3</param>
        /// <param name="ver2">Second point of the triangle 1 + (0*3)</param>
        /// <param name="ver3">Third point of the triangle 2 + (0 * 3)</param>
        /// <param name="index">The location the data is stored</param>
        public void SetTriangle(VertexPositionTexture ver1, VertexPositionTexture ver2, VertexPositionTexture ver3, int index)
        {
            // index 0 fills slots 0 to 2 and index 1 fills slots 3 to 5; any other index lands
            // outside the six-slot array and throws.
            vertices[index * 3 + 0] = ver1;
            vertices[1 + index * 3] = ver2;
            vertices[2 + index * 3] = ver3;
        }

        public void Draw()
        {
            // World is identity because the vertices are already in world space, as Box bakes
            // them.
            Global.bEffect.CurrentTechnique = Global.bEffect.Techniques["Textured"];
            Global.bEffect.Parameters["xView"].SetValue(View.viewMatrix);
            Global.bEffect.Parameters["xProjection"].SetValue(View.projMatrix);
            Global.bEffect.Parameters["xWorld"].SetValue(Matrix.Identity);
            Global.bEffect.Parameters["xTexture"].SetValue(texture);

            Global.bEffect.Begin();
            foreach (EffectPass pass in Global.bEffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                // Draws exactly two triangles starting at slot 0, so only the first six vertices
                // are used.
                Global.graphics.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, 2);

                pass.End();
            }
            Global.bEffect.End();
        }
    }
}
