/*
 * Builds a decal for a surface hit. The decal type picks both a texture and a tick limit. Four
 * corner points of a square are placed just off the surface along its normal and wrapped in an
 * unlit Quad with priority 2 inside a Decal. GetDecal returns null when no texture is found for
 * the type.
 */
using FirstPersonShooter.Models;
using GameEngine.Graphics;
using GameEngine.Graphics.Models;
using RawResources;
using System.Numerics;

namespace FirstPersonShooter.Factories
{
    public class DecalFactory
    {
        #region fields

        private readonly IRawContentManager rawContentManager;
        private readonly TextureManager textureManager;

        #endregion

        #region ctor

        public DecalFactory(IRawContentManager rawContentManager, TextureManager textureManager)
        {
            this.rawContentManager = rawContentManager;
            this.textureManager = textureManager;
        }

        #endregion

        #region public

        /// <summary>
        /// The texture lookup comes first, so a missing texture returns null before any geometry is
        /// built.
        /// </summary>
        public Decal? GetDecal(DecalTypes decalType, Vector3 intersectionPoint, Vector3 normal)
        {
            var texture = this.GetTexture(decalType);

            if (texture == null)
                return null;

            var tickLimit = GetTickLimit(decalType);
            var vertices = this.GetPoints(intersectionPoint, normal);
            var lights = new List<Light>();
            var quad = new Quad(vertices, texture, lights, usesLighting: false, sizeToTexture: false)
            {
                Priority = 2.0f,
            };

            return new Decal(quad, tickLimit);
        }

        #endregion

        #region private

        /// <summary>
        /// The centre sits one unit out along the normalized normal so the decal lies just off the
        /// surface. Two cross products then give perpendicular axes of length 2, so the decal is a
        /// 4 by 4 square. For normal (0,0,1): dir is (0,1,0), y is (-2,0,0) and x is (0,-2,0), so
        /// the corners are the point plus or minus 2 in X and Y.
        /// </summary>
        private IList<Vector3> GetPoints(Vector3 intersectionPoint, Vector3 normal)
        {
            var result = new List<Vector3>();

            float distance = 2.0f;

            var normalized = Vector3.Normalize(normal);
            var point = intersectionPoint + normalized;

            Vector3 dir;
            // A normal with no X or Y part points along Z, where crossing with UnitZ would give a
            // zero vector, so UnitX is used instead.
            if (normal.X == 0 && normal.Y == 0)
                dir = Vector3.Cross(normal, Vector3.UnitX);
            else
                dir = Vector3.Cross(normal, Vector3.UnitZ);

            var y = Vector3.Normalize(Vector3.Cross(normal, dir)) * distance;
            var x = Vector3.Normalize(Vector3.Cross(normal, y)) * distance;

            result.Add(point - y - x);
            result.Add(point - y + x);
            result.Add(point + y - x);
            result.Add(point + y + x);

            return result;
        }

        /// <summary>
        /// Any type other than BodyHit or BulletHole looks up an empty name.
        /// </summary>
        private Texture? GetTexture(DecalTypes decalType)
        {
            string name = "";

            if (decalType == DecalTypes.BodyHit)
                name = "graphics/decals/blood-splat.png";
            else if (decalType == DecalTypes.BulletHole)
                name = "graphics/decals/bullet-hole.png";

            return this.textureManager.GetTextureByName(name);
        }

        /// <summary>
        /// BodyHit lasts 3 ticks, BulletHole 60, and any other type 1.
        /// </summary>
        private int GetTickLimit(DecalTypes decalType)
        {
            if (decalType == DecalTypes.BodyHit)
                return 3;
            else if (decalType == DecalTypes.BulletHole)
                return 60;

            return 1;
        }

        #endregion
    }
}
