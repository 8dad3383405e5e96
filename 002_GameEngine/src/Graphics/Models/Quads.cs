/*
 * Collects quads that can be drawn in one batch and flattens their data into single arrays.
 * Callers test each quad with CanQuadBeIncluded before Add, so every member shares the first
 * quad's texture, lighting flag and lights. Texture, UsesLighting and Lights therefore read only
 * the first quad.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Numerics;

namespace GameEngine.Graphics.Models
{
    public class Quads
    {
        private List<Quad> quads;

        public Quads()
        {
            quads = new List<Quad>();
        }

        public void Add(Quad quad)
        {
            quads.Add(quad);
        }

        /// <summary>
        /// Clear keeps the list for reuse; the next quad added after it becomes the new reference
        /// for CanQuadBeIncluded.
        /// </summary>
        public void Clear()
        {
            quads.Clear();
        }

        public int Count
        {
            get
            {
                return quads.Count;
            }
        }

        /// <summary>
        /// Reading this, UsesLighting or Lights on an empty collection throws
        /// ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public Texture Texture
        {
            get
            {
                return quads[0].Texture;
            }
        }

        public bool UsesLighting
        {
            get
            {
                return quads[0].UsesLighting;
            }
        }

        public IList<Light> Lights
        {
            get
            {
                return quads[0].Lights;
            }
        }

        /// <summary>
        /// Builds a new array on every read, with 18 floats per quad: six vertices of three
        /// coordinates each. With three quads the result holds 54 floats and the third quad starts
        /// at index 36.
        /// </summary>
        public float[] Vertices
        {
            get
            {
                int quadsCount = quads.Count;
                int vertexPointsCountPerQuad = 18;

                float[] vertices = new float[quadsCount * vertexPointsCountPerQuad];
                for (int quadIndex = 0; quadIndex < quadsCount; quadIndex++)
                {
                    for (int i = 0; i < vertexPointsCountPerQuad; i++)
                    {
                        vertices[(quadIndex * vertexPointsCountPerQuad) + i] = quads[quadIndex].Vertices[i];
                    }
                }

                return vertices;
            }
        }

        public float[] ColorMask
        {
            get
            {
                int quadsCount = quads.Count;
                // One RGB triple for each of the six vertices, so also 18 per quad.
                int colorPointsCountPerQuad = 18;

                float[] colorMask = new float[quadsCount * colorPointsCountPerQuad];
                for (int quadIndex = 0; quadIndex < quadsCount; quadIndex++)
                {
                    for (int i = 0; i < colorPointsCountPerQuad; i++)
                    {
                        colorMask[(quadIndex * colorPointsCountPerQuad) + i] = quads[quadIndex].ColorMask[i];
                    }
                }

                return colorMask;
            }
        }

        public float[] TexturePoints
        {
            get
            {
                int quadsCount = quads.Count;
                // One u,v pair for each of the six vertices.
                int texturePointsCountPerQuad = 12;

                float[] texturePoints = new float[quadsCount * texturePointsCountPerQuad];
                for (int quadIndex = 0; quadIndex < quadsCount; quadIndex++)
                {
                    for (int i = 0; i < texturePointsCountPerQuad; i++)
                    {
                        texturePoints[(quadIndex * texturePointsCountPerQuad) + i] = quads[quadIndex].TexturePoints[i];
                    }
                }

                return texturePoints;
            }
        }

        public bool CanQuadBeIncluded(Quad quad)
        {
            // An empty collection accepts any quad, which then sets the texture and lights the
            // rest must match.
            if (quads.Count == 0) return true;

            // Texture must be the same
            if (Texture.Key != quad.Texture.Key) return false;

            // Lighting must be calculated in the same way
            if (UsesLighting != quad.UsesLighting) return false;

            // The number of lights must be the same
            if (Lights.Count != quad.Lights.Count) return false;

            // The lights must be the same, (object references)
            for (int i = 0; i < Lights.Count; i++)
            {
                // Order matters as well as identity: the same lights listed in another order fail
                // this test.
                if (Lights[i] != quad.Lights[i]) return false;
            }

            return true;
        }
    }
}
