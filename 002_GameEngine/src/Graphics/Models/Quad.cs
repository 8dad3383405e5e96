/*
 * Builds the render data for one four-cornered face: six vertices forming two triangles, a
 * matching per-vertex white color mask and texture coordinates, plus a centroid and a batch
 * identifier. Update cycles through several textures as a simple animation. AddHeight moves the
 * face along Z, and SortingPoint gives a distance for ordering. Quads merges quads into a batch
 * when their texture, lighting flag and lights agree, reading these arrays in their fixed sizes of
 * 18, 18 and 12 floats.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace GameEngine.Graphics.Models
{
    public class Quad
    {
        /// <summary>
        /// Number of Update calls each texture stays shown before the next one.
        /// </summary>
        private readonly int MAX_TICKS_TO_UPDATE = 30;
        private Texture[] textures;
        private int ticksToUpdate;
        private int currentTextureIndex;

        public float[] Vertices { get; private set; }
        public float[] TexturePoints { get; private set; }
        public float[] ColorMask { get; private set; }
        public Texture Texture { get; private set; }
        public Vector3 Centroid { get; private set; }
        public bool UsesLighting { get; private set; }
        public IList<Light> Lights { get; private set; }
        public Vector3[] Points { get; private set; }
        public string BatchIdentifier { get; private set; }
        public float Priority { get; set; }

        public Quad(IList<Vector3> points, Texture[] textures, IList<Light> lights, bool usesLighting, bool sizeToTexture)
        {
            this.textures = textures;
            Texture = textures[0];
            Lights = lights;
            // Only the first four points are copied, into a new array, so later changes to the
            // caller's list do not reach this quad.
            Points = new Vector3[] { points[0], points[1], points[2], points[3] };

            UsesLighting = usesLighting;

            Vertices = GenerateVertices(Points[0], Points[1], Points[2], Points[3]);
            TexturePoints = GenerateTexturePoints(sizeToTexture);
            ColorMask = GenerateColorMask();
            Centroid = CalculateCentroid(Points[0], Points[1], Points[2], Points[3]);

            // Computed once from the first texture and the lights; Update and AddHeight do not
            // recompute it.
            BatchIdentifier = CreateBatchIdentifier();
            Priority = 1.0f;

            ticksToUpdate = 0;
            currentTextureIndex = 0;
        }

        public Quad(IList<Vector3> points, Texture texture, IList<Light> lights, bool usesLighting, bool sizeToTexture) : this(points, new Texture[] { texture }, lights, usesLighting, sizeToTexture)
        {
        }

        public void Update()
        {
            if (textures.Length == 1) return;

            // Example with three textures: calls 30, 60 and 90 switch to index 1, then 2, then
            // back to 0.
            ticksToUpdate += 1;
            if (ticksToUpdate < MAX_TICKS_TO_UPDATE) return;

            currentTextureIndex += 1;
            if (currentTextureIndex >= textures.Length)
            {
                currentTextureIndex = 0;
            }

            Texture = textures[currentTextureIndex];

            ticksToUpdate = 0;
        }

        /// <summary>
        /// Shifts every corner along Z and rebuilds the vertices and centroid; the texture points
        /// are left as they were.
        /// </summary>
        public void AddHeight(float height)
        {
            Points[0] = new Vector3(Points[0].X, Points[0].Y, Points[0].Z + height);
            Points[1] = new Vector3(Points[1].X, Points[1].Y, Points[1].Z + height);
            Points[2] = new Vector3(Points[2].X, Points[2].Y, Points[2].Z + height);
            Points[3] = new Vector3(Points[3].X, Points[3].Y, Points[3].Z + height);

            Vertices = GenerateVertices(Points[0], Points[1], Points[2], Points[3]);
            Centroid = CalculateCentroid(Points[0], Points[1], Points[2], Points[3]);
        }

        private Vector3 CalculateCentroid(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            float x = (p1.X + p2.X + p3.X + p4.X) / 4;
            float y = (p1.Y + p2.Y + p3.Y + p4.Y) / 4;
            float z = (p1.Z + p2.Z + p3.Z + p4.Z) / 4;

            return new Vector3(x, y, z);
        }

        public float SortingPoint(Vector3 comparisonPoint)
        {
            // Priority pulls a quad closer by 16 units per step: at distance 100, priority 1 gives
            // 84 and priority 2 gives 68.
            return Vector3.Distance(Centroid, comparisonPoint) - (Priority * 16);
        }

        private float[] GenerateColorMask()
        {
            float red = 1.0f;
            float green = 1.0f;
            float blue = 1.0f;

            return new float[]
            {
                red, green, blue,
                red, green, blue,
                red, green, blue,

                red, green, blue,
                red, green, blue,
                red, green, blue,
            };
        }

        /// <summary>
        /// Returns 12 floats, a u,v pair for each of the six vertices, in the order
        /// GenerateVertices emits them.
        /// </summary>
        private float[] GenerateTexturePoints(bool sizeToTexture)
        {
            float l = 0.0f;
            float r = 1.0f;
            float b = 0.0f;
            float t = 1.0f;

            if (!sizeToTexture)
            {
                return new float[]
                {
                    l, t,
                    r, t,
                    l, b,

                    r, t,
                    l, b,
                    r, b,
                };
            }

            // Otherwise the face is mapped onto a 32-unit texture tile. The flat axis is found,
            // points 0 and 3 give the corners on the other two axes, and each corner becomes a
            // fraction of the tile that holds corner 0.
            int chunkSize = 32;

            int minimumX;
            int minimumY;
            int maximumX;
            int maximumY;
            if (IsXAxisEqual())
            {
                // for north and south
                minimumX = (int)Points[0].Y;
                minimumY = (int)Points[0].Z;
                maximumX = (int)Points[3].Y;
                maximumY = (int)Points[3].Z;
            }
            else if (IsYAxisEqual())
            {
                // for east and west
                minimumX = (int)Points[0].X;
                minimumY = (int)Points[0].Z;
                maximumX = (int)Points[3].X;
                maximumY = (int)Points[3].Z;
            }
            else
            {
                // for top and bottom
                minimumX = (int)Points[0].Y;
                minimumY = (int)Points[0].X;
                maximumX = (int)Points[3].Y;
                maximumY = (int)Points[3].X;
            }

            // Example on a face with equal X: Y from 40 to 64 and Z from 0 to 32 give tile origins
            // 32 and 0, so r = 8/32 = 0.25, l = 32/32 = 1, t = 0 and b = 1.
            int minimumChunkIndexX = (int)MathF.Floor(minimumX / chunkSize) * chunkSize;
            int minimumChunkIndexY = (int)MathF.Floor(minimumY / chunkSize) * chunkSize;

            int minRelativeX = minimumX - minimumChunkIndexX;
            int minRelativeY = minimumY - minimumChunkIndexY;

            int maxRelativeX = maximumX - minimumChunkIndexX;
            int maxRelativeY = maximumY - minimumChunkIndexY;

            r = (float)minRelativeX / chunkSize;
            t = (float)minRelativeY / chunkSize;
            l = (float)maxRelativeX / chunkSize;
            b = (float)maxRelativeY / chunkSize;

            return new float[]
            {
                l, t,
                r, t,
                l, b,

                r, t,
                l, b,
                r, b,
            };
        }

        /// <summary>
        /// Splits the face into triangles p1,p2,p3 and p2,p3,p4, so p1 and p4 must be opposite
        /// corners for the two to cover it; the result is 18 floats in all.
        /// </summary>
        private float[] GenerateVertices(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            return new float[]
            {
                p1.X, p1.Y, p1.Z,
                p2.X, p2.Y, p2.Z,
                p3.X, p3.Y, p3.Z,
                p2.X, p2.Y, p2.Z,
                p3.X, p3.Y, p3.Z,
                p4.X, p4.Y, p4.Z
            };
        }

        /// <summary>
        /// Uses exact float comparison: all four corners must share the same X, which marks a face
        /// lying in a plane of constant X.
        /// </summary>
        public bool IsXAxisEqual()
        {
            float a = Points[0].X;
            float b = Points[1].X;
            float c = Points[2].X;
            float d = Points[3].X;

            return a == b && b == c && c == d;
        }

        public bool IsYAxisEqual()
        {
            float a = Points[0].Y;
            float b = Points[1].Y;
            float c = Points[2].Y;
            float d = Points[3].Y;

            return a == b && b == c && c == d;
        }

        public bool IsZAxisEqual()
        {
            float a = Points[0].Z;
            float b = Points[1].Z;
            float c = Points[2].Z;
            float d = Points[3].Z;

            return a == b && b == c && c == d;
        }

        /// <summary>
        /// The hashed string lists the texture key, the lighting flag, the light count and each
        /// light key, so quads with the same values get the same identifier.
        /// </summary>
        private string CreateBatchIdentifier()
        {
            string stringToHash = Texture.Key.ToString() + "|" + UsesLighting.ToString() + "|" + Lights.Count.ToString() + "|";
            for (int i = 0; i < Lights.Count; i++)
            {
                stringToHash += Lights[i].Key.ToString() + "|";
            }

            using var sha256 = SHA256.Create();
            var bytes = Encoding.UTF8.GetBytes(stringToHash);
            var hash = sha256.ComputeHash(bytes);
            var hashString = Encoding.UTF8.GetString(hash);
            return hashString;
        }
    }
}
