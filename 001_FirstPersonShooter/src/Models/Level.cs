/*
 * Holds the contents of one level: geometry, lights, pickups, enemies, bullets, decals, effects,
 * doors, teleporters, text points, the sky box texture and background music. Update advances them
 * once per call. SetCaches files every quad of the geometry into grid cells named by the truncated
 * X and Y of its centroid. Quads go into one grid for textures without alpha and another for
 * textures with alpha, alongside a grid of the geometries that own quads in each cell.
 * GetQuadsFromCache and GetGeometriesFromCache read those grids back. SetCaches has to run after
 * Geometry is filled, because nothing else writes to the caches.
 */
using GameEngine.Audio;
using GameEngine.Graphics;
using GameEngine.Graphics.Models;
using System.Collections.Generic;
using System.Numerics;

namespace FirstPersonShooter.Models
{
    public class Level
    {
        public int Key { get; set; }

        public IList<Geometry> Geometry { get; private set; }
        public IList<Light> Lights { get; private set; }

        public IList<Pickup> Pickups { get; private set; }

        public IList<Enemy> Enemies { get; private set; }
        public IList<Bullet> Bullets { get; private set; }
        public IList<Decal> Decals { get; private set; }
        public IList<Effect> Effects { get; private set; }

        public IList<TextPoint> TextPoints { get; private set; }

        public Light AmbientLight { get; set; }

        public Vector3 StartPosition { get; set; }

        public Sound BackgroundMusic { get; set; }

        public IList<Door> Doors { get; private set; }

        public IList<Teleporter> Teleporters { get; private set; }

        public Texture SkyBoxTexture { get; set; }

        /// <summary>
        /// Indexed [x][y] by truncated quad centroid; the first-pass grid holds quads whose texture
        /// has no alpha, and the second-pass grid holds quads whose texture has alpha.
        /// </summary>
        public IDictionary<int, IDictionary<int, IList<Quad>>> Quad1stPassCache { get; private set; }
        public IDictionary<int, IDictionary<int, IList<Quad>>> Quad2ndPassCache { get; private set; }
        public IDictionary<int, IDictionary<int, IList<Geometry>>> GeometryCache { get; private set; }
        /// <summary>
        /// Every distinct truncated centroid X or Y that SetCaches has seen, listed in first-seen
        /// order and not sorted.
        /// </summary>
        public IList<int> CacheXKeys { get; set; }
        public IList<int> CacheYKeys { get; set; }

        public Level()
        {
            Geometry = new List<Geometry>();
            Lights = new List<Light>();
            Pickups = new List<Pickup>();
            AmbientLight = new Light();
            Enemies = new List<Enemy>();
            Bullets = new List<Bullet>();
            Decals  = new List<Decal>();
            StartPosition = new Vector3(0, 0, 0);
            Doors = new List<Door>();
            Effects = new List<Effect>();
            Teleporters = new List<Teleporter>();
            TextPoints = new List<TextPoint>();
            BackgroundMusic = null;


            Quad1stPassCache = new Dictionary<int, IDictionary<int, IList<Quad>>>();
            Quad2ndPassCache = new Dictionary<int, IDictionary<int, IList<Quad>>>();
            GeometryCache = new Dictionary<int, IDictionary<int, IList<Geometry>>>();
            CacheXKeys = new List<int>();
            CacheYKeys = new List<int>();

            Key = -1;
        }

        /// <summary>
        /// Geometry, doors and pickups are updated but never removed here. Effects, enemies,
        /// bullets and decals are each updated once and dropped in the same call if they end up
        /// inactive.
        /// </summary>
        public void Update(MyGame game, GameState gameState)
        {
            foreach (var geometry in Geometry)
            {
                geometry.Update();
            }

            foreach (var door in Doors)
            {
                door.Update();
            }

            foreach (var p in Pickups)
            {
                p.Update();
            }

            // After RemoveAt(i), the next item shifts into index i, and stepping i back keeps it
            // from being skipped. A foreach over the list could not remove items while iterating.
            for (var i = 0; i < Effects.Count; i++)
            {
                var effect = Effects[i];
                // Effects, enemies and bullets receive the game and state objects, while decals
                // and the static items are updated with no arguments.
                effect.Update(game, gameState);

                if (!effect.IsActive)
                {
                    Effects.RemoveAt(i);
                    i--;
                }
            }

            for (var i = 0; i < Enemies.Count; i++)
            {
                var enemy = Enemies[i];
                enemy.Update(game, gameState);

                if (!enemy.IsActive)
                {
                    Enemies.RemoveAt(i);
                    i--;
                }
            }

            for (var i = 0; i < Bullets.Count; i++)
            {
                var bullet = Bullets[i];
                bullet.Update(game, gameState);

                if (!bullet.IsActive)
                {
                    Bullets.RemoveAt(i);
                    i--;
                }
            }

            for (var i = 0; i < Decals.Count; i++)
            {
                var decal = Decals[i];
                decal.Update();

                if (!decal.IsActive)
                {
                    Decals.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Each call appends every quad again: a second call doubles the quad caches, while the
        /// geometry cache and key lists skip entries they already hold.
        /// </summary>
        public void SetCaches()
        {
            foreach (var geometry in this.Geometry)
            {
                foreach (var quad in geometry.Quads)
                {
                    var hasAlpha = quad.Texture.HasAlpha;

                    // The (int) cast truncates toward zero, so centroids at X 12.7 and -0.4 land
                    // in cells 12 and 0. Cells are one unit wide except cell 0, which spans -1 to
                    // 1.
                    var x = (int)quad.Centroid.X;
                    var y = (int)quad.Centroid.Y;

                    // List.Contains makes each check a linear scan over the keys gathered so far.
                    if (!CacheXKeys.Contains(x))
                    {
                        CacheXKeys.Add(x);
                    }

                    if(!CacheYKeys.Contains(y))
                    {
                        CacheYKeys.Add(y);
                    }

                    if (!GeometryCache.ContainsKey(x))
                    {
                        GeometryCache.Add(x, new Dictionary<int, IList<Geometry>>());
                    }

                    if (!GeometryCache[x].ContainsKey(y))
                    {
                        GeometryCache[x].Add(y, new List<Geometry>());
                    }

                    // A geometry with several quads in the same cell is listed there only once.
                    if(!GeometryCache[x][y].Contains(geometry))
                    {
                        GeometryCache[x][y].Add(geometry);
                    }

                    // The texture's HasAlpha alone decides which pass grid receives the quad.
                    if (!hasAlpha)
                    {
                        if (!Quad1stPassCache.ContainsKey(x))
                        {
                            Quad1stPassCache.Add(x, new Dictionary<int, IList<Quad>>());
                        }

                        if (!Quad1stPassCache[x].ContainsKey(y))
                        {
                            Quad1stPassCache[x].Add(y, new List<Quad>());
                        }

                        Quad1stPassCache[x][y].Add(quad);

                    }
                    else
                    {
                        if (!Quad2ndPassCache.ContainsKey(x))
                        {
                            Quad2ndPassCache.Add(x, new Dictionary<int, IList<Quad>>());
                        }

                        if (!Quad2ndPassCache[x].ContainsKey(y))
                        {
                            Quad2ndPassCache[x].Add(y, new List<Quad>());
                        }

                        Quad2ndPassCache[x][y].Add(quad);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for any pass other than 1 or 2, and for a cell that holds no quads of that
        /// pass. A hit returns the cached list itself, so changing it changes the cache.
        /// </summary>
        public IList<Quad>? GetQuadsFromCache(int x, int y, int pass)
        {
            if(pass == 1)
            {
                if (!Quad1stPassCache.ContainsKey(x))
                {
                    return null;
                }

                if (!Quad1stPassCache[x].ContainsKey(y))
                {
                    return null;
                }

                return Quad1stPassCache[x][y];
            }

            if (pass == 2)
            {
                if (!Quad2ndPassCache.ContainsKey(x))
                {
                    return null;
                }

                if (!Quad2ndPassCache[x].ContainsKey(y))
                {
                    return null;
                }

                return Quad2ndPassCache[x][y];
            }

            return null;
        }

        /// <summary>
        /// Returns null when no quad centroid fell in the cell, even if a geometry from a
        /// neighbouring cell extends into it.
        /// </summary>
        public IList<Geometry>? GetGeometriesFromCache(int x, int y)
        {
            if (!GeometryCache.ContainsKey(x))
            {
                return null;
            }

            if (!GeometryCache[x].ContainsKey(y))
            {
                return null;
            }

            return GeometryCache[x][y];
        }
    }
}
