/*
 * Builds an axis-aligned textured box from two opposite corners and draws it as six Face objects
 * of two triangles each. The constructors reduce the corners to a minimum corner and a size, then
 * SetUpFaces bakes world-space vertex positions and tiled texture coordinates into the faces once.
 * Intersects compares boxes by their stored position and size, while Draw hands each face to
 * Face.Draw, which takes the camera matrices from View.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace FirstPersonShooter
{
    /// <summary>
    /// Makes a cube shaped game entity
    /// </summary>
    class Box
    {
        /// <summary>
        /// Minimum corner of the box, also reached through X, Y and Z. Changing it after
        /// construction moves what Intersects tests but not the drawn vertices, which SetUpFaces
        /// baked from the earlier value.
        /// </summary>
        public Vector3 position;
        /// <summary>
        /// Extent along each axis, the high corner minus the low corner, so no component is
        /// negative.
        /// </summary>
        public Vector3 size;
        public Face[] faces;
        public VertexPositionTexture[] vertices;
        public Texture2D texture;
        /// <summary>
        /// World units covered by one copy of the texture on each axis; every texture coordinate is
        /// scaled by size divided by repeat.
        /// </summary>
        public Vector3 repeat;

        public float X
        {
            get { return position.X; }
            set { position.X = value; }
        }
        public float Y
        {
            get { return position.Y; }
            set { position.Y = value; }
        }
        public float Z
        {
            get { return position.Z; }
            set { position.Z = value; }
        }

        /// <summary>
        /// Takes the corners in any order: per-axis Min and Max give the low and high corner, so
        /// (10, 2000, 1000) and (0, 0, 0) yield position (0, 0, 0) and size (10, 2000, 1000).
        /// Repeat defaults to size, which makes each scale factor exactly 1, so every face shows
        /// the texture once; an axis of zero thickness then divides 0 by 0 and gives NaN
        /// coordinates on the faces that use it.
        /// </summary>
        public Box(Vector3 position1, Vector3 position2, Texture2D tex)
        {
            Vector3 finalPos = new Vector3(MathHelper.Min(position1.X, position2.X), MathHelper.Min(position1.Y, position2.Y), MathHelper.Min(position1.Z, position2.Z));
            Vector3 finalSize = new Vector3(MathHelper.Max(position1.X, position2.X), MathHelper.Max(position1.Y, position2.Y), MathHelper.Max(position1.Z, position2.Z));
            position = finalPos;
            size = finalSize - finalPos;
            texture = tex;
            repeat = size;
            SetUpFaces();
        }
        /// <summary>
        /// Same corner handling, but the caller chooses the tile size; a wall 2000 long with repeat
        /// 200 gets coordinates running from 0 to 10 along that edge.
        /// </summary>
        public Box(Vector3 position1, Vector3 position2, Texture2D tex, Vector3 repeat)
        {
            Vector3 finalPos = new Vector3(MathHelper.Min(position1.X, position2.X), MathHelper.Min(position1.Y, position2.Y), MathHelper.Min(position1.Z, position2.Z));
            Vector3 finalSize = new Vector3(MathHelper.Max(position1.X, position2.X), MathHelper.Max(position1.Y, position2.Y), MathHelper.Max(position1.Z, position2.Z));
            position = finalPos;
            size = finalSize - finalPos;
            texture = tex;
            this.repeat = repeat;
            SetUpFaces(); 
        }

        /// <summary>
        /// A single six-element vertexPositions array is refilled for each side; this works because
        /// the Face constructor copies each vertex struct into its own array, so later writes never
        /// reach earlier faces. Each unit corner coordinate is multiplied by the side's two extents
        /// over repeat, e.g. a 60 by 60 crate side with repeat 60 runs from 0 to 1.
        /// </summary>
        private void SetUpFaces()
        {
            // Stores the coordinates for the different corners of the shape.
            Vector3 botLeftBack = new Vector3(position.X, position.Y, position.Z + size.Z);
            // Back corners lie on the plane z = position.Z + size.Z and Front corners on z =
            // position.Z; top and bottom differ in Y, left and right in X.
            Vector3 botRightBack = new Vector3(position.X + size.X, position.Y, position.Z + size.Z);
            Vector3 topRightBack = new Vector3(position.X + size.X, position.Y + size.Y, position.Z + size.Z);
            Vector3 topLeftBack = new Vector3(position.X, position.Y + size.Y, position.Z + size.Z);

            Vector3 botLeftFront = new Vector3(position.X, position.Y, position.Z);
            Vector3 botRightFront = new Vector3(position.X + size.X, position.Y, position.Z);
            Vector3 topRightFront = new Vector3(position.X + size.X, position.Y + size.Y, position.Z);
            Vector3 topLeftFront = new Vector3(position.X, position.Y + size.Y, position.Z);
            
            // Texture Cordinates
            Vector2 baseTextureCoordinates = new Vector2(0, 0);
            Vector2 bottomRightTexture = new Vector2(1, 0);
            Vector2 topRightTexture = new Vector2(1, 1);
            Vector2 topLeftTexture = new Vector2(0, 1);

            faces = new Face[6];

            vertices = new VertexPositionTexture[36];

            // First Texture (Back)
            VertexPositionTexture[] vertexPositions = new VertexPositionTexture[6];
            // Back side, the high-Z plane, scaled by the X and Y extents. Vertex order fixes the
            // winding, which decides visibility because WorldHandler.Draw sets clockwise culling
            // before the boxes are drawn.
            vertexPositions[0].Position = botLeftBack;
            vertexPositions[0].TextureCoordinate = baseTextureCoordinates * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            vertexPositions[1].Position = botRightBack;
            vertexPositions[1].TextureCoordinate = bottomRightTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            vertexPositions[2].Position = topLeftBack;
            vertexPositions[2].TextureCoordinate = topLeftTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            
            vertexPositions[3].Position = botRightBack;
            vertexPositions[3].TextureCoordinate = bottomRightTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            vertexPositions[4].Position = topRightBack;
            vertexPositions[4].TextureCoordinate = topRightTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            vertexPositions[5].Position = topLeftBack;
            vertexPositions[5].TextureCoordinate = topLeftTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            faces[0] = new Face(texture, vertexPositions);

            // Second Texture (Front)
            vertexPositions[0].Position = topLeftFront;
            // Front side, the low-Z plane with the same scale; seen from the same direction its
            // triangles wind opposite to the back side's, so both sides have the same winding when
            // viewed from outside the box.
            vertexPositions[0].TextureCoordinate = topLeftTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            vertexPositions[1].Position = botRightFront;
            vertexPositions[1].TextureCoordinate = bottomRightTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            vertexPositions[2].Position = botLeftFront;
            vertexPositions[2].TextureCoordinate = baseTextureCoordinates * new Vector2(size.X / repeat.X, size.Y / repeat.Y);

            vertexPositions[3].Position = topLeftFront;
            vertexPositions[3].TextureCoordinate = topLeftTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            vertexPositions[4].Position = topRightFront;
            vertexPositions[4].TextureCoordinate = topRightTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            vertexPositions[5].Position = botRightFront;
            vertexPositions[5].TextureCoordinate = bottomRightTexture * new Vector2(size.X / repeat.X, size.Y / repeat.Y);
            faces[1] = new Face(texture, vertexPositions);

            // Third Texture (Top)
            vertexPositions[0].Position = topLeftBack;
            // Top side, the high-Y plane, so the scale uses the X and Z extents instead of Y.
            vertexPositions[0].TextureCoordinate = baseTextureCoordinates * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            vertexPositions[1].Position = topRightBack;
            vertexPositions[1].TextureCoordinate = bottomRightTexture * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            vertexPositions[2].Position = topLeftFront;
            vertexPositions[2].TextureCoordinate = topLeftTexture * new Vector2(size.X / repeat.X, size.Z / repeat.Z);

            vertexPositions[3].Position = topRightBack;
            vertexPositions[3].TextureCoordinate = bottomRightTexture * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            vertexPositions[4].Position = topRightFront;
            vertexPositions[4].TextureCoordinate = topRightTexture * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            vertexPositions[5].Position = topLeftFront;
            vertexPositions[5].TextureCoordinate = topLeftTexture * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            faces[2] = new Face(texture, vertexPositions);

            // Fourth Texture (Bottom)
            vertexPositions[0].Position = botLeftFront;
            // Bottom side, the low-Y plane; both texture axes are flipped relative to the top,
            // e.g. u runs from the full scale at the low-X edge down to 0 at the high-X edge.
            vertexPositions[0].TextureCoordinate = topRightTexture * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            vertexPositions[1].Position = botRightBack;
            vertexPositions[1].TextureCoordinate = baseTextureCoordinates * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            vertexPositions[2].Position = botLeftBack;
            vertexPositions[2].TextureCoordinate = bottomRightTexture * new Vector2(size.X / repeat.X, size.Z / repeat.Z);

            vertexPositions[3].Position = botLeftFront;
            vertexPositions[3].TextureCoordinate = topRightTexture * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            vertexPositions[4].Position = botRightFront;
            vertexPositions[4].TextureCoordinate = topLeftTexture * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            vertexPositions[5].Position = botRightBack;
            vertexPositions[5].TextureCoordinate = baseTextureCoordinates * new Vector2(size.X / repeat.X, size.Z / repeat.Z);
            faces[3] = new Face(texture, vertexPositions);

            // Fifth Texture (Left)
            vertexPositions[0].Position = botLeftBack;
            // Left side, the low-X plane, scaled by the Y and Z extents; u grows with Y, while v
            // runs from 0 at the high-Z edge to the full scale at the low-Z edge.
            vertexPositions[0].TextureCoordinate = baseTextureCoordinates * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            vertexPositions[1].Position = topLeftBack;
            vertexPositions[1].TextureCoordinate = bottomRightTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            vertexPositions[2].Position = botLeftFront;
            vertexPositions[2].TextureCoordinate = topLeftTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);

            vertexPositions[3].Position = topLeftBack;
            vertexPositions[3].TextureCoordinate = bottomRightTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            vertexPositions[4].Position = topLeftFront;
            vertexPositions[4].TextureCoordinate = topRightTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            vertexPositions[5].Position = botLeftFront;
            vertexPositions[5].TextureCoordinate = topLeftTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            faces[4] = new Face(texture, vertexPositions);

            // Sixth (Right)
            vertexPositions[0].Position = topRightBack;
            // Right side, the high-X plane with the same scale as the left, but here u grows
            // toward low Y.
            vertexPositions[0].TextureCoordinate = baseTextureCoordinates * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            vertexPositions[1].Position = botRightBack;
            vertexPositions[1].TextureCoordinate = bottomRightTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            vertexPositions[2].Position = topRightFront;
            vertexPositions[2].TextureCoordinate = topLeftTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);

            vertexPositions[3].Position = botRightBack;
            vertexPositions[3].TextureCoordinate = bottomRightTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            vertexPositions[4].Position = botRightFront;
            vertexPositions[4].TextureCoordinate = topRightTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            vertexPositions[5].Position = topRightFront;
            vertexPositions[5].TextureCoordinate = topLeftTexture * new Vector2(size.Y / repeat.Y, size.Z / repeat.Z);
            faces[5] = new Face(texture, vertexPositions);
        }

        /// <summary>
        /// Projects both boxes onto the XY and XZ planes as integer Rectangles and reports a hit
        /// only when both pairs overlap; together the two planes cover X, Y and Z, so this is a 3D
        /// overlap test. The int casts drop fractions, so position 0.9 with size 9.9 becomes 0 and
        /// 9.
        /// </summary>
        public bool Intersects(Box box)
        {
            Rectangle xRect1 = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);
            Rectangle yRect1 = new Rectangle((int)position.X, (int)position.Z, (int)size.X, (int)size.Z);

            Rectangle xRect2 = new Rectangle((int)box.position.X, (int)box.position.Y, (int)box.size.X, (int)box.size.Y);
            Rectangle yRect2 = new Rectangle((int)box.position.X, (int)box.position.Z, (int)box.size.X, (int)box.size.Z);

            // Rectangle.Intersects compares strictly, so boxes that only touch along a face do not
            // count as intersecting.
            return xRect1.Intersects(xRect2) && yRect1.Intersects(yRect2);
        }

        /// <summary>
        /// Each Face.Draw sets the shared effect and runs its own begin and end, so one box costs
        /// six draw calls of two triangles each.
        /// </summary>
        public void Draw()
        {
            foreach (Face face in faces)
            {
                face.Draw();
            }
        }
    }
}
