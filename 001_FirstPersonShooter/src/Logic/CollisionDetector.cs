using FirstPersonShooter.Models;
using System.Numerics;

namespace FirstPersonShooter.Logic
{
    /// <summary>
    /// Collision queries against the active level: passability, pickups, bullet hits and line of
    /// sight.
    /// </summary>
    public class CollisionDetector
    {
        private readonly GameState gameState;

        /// <summary>
        /// Handles collision detection.
        /// </summary>
        /// <param name="gameState">Current state of the game.</param>
        public CollisionDetector(GameState gameState)
        {
            this.gameState = gameState;
        }

        /// <summary>
        /// Get the passability collision if detected.
        /// </summary>
        /// <param name="entity">Entity that we're checking for collision.</param>
        /// <param name="cube">Collision entitys cube.</param>
        /// <returns>Return the cube that was collided with, if no collision is detected, returns null.</returns>
        public object? GetPassabilityCollisionDetectedWith(IPhysicsEntity entity, Cube cube)
        {
            if (gameState.ActiveLevel == null) { return null; }
            var level = gameState.ActiveLevel;
            //Rough intersection test
            var cubes = GetCubesToCheckForPassability(entity, level, cube);

            foreach (var c in cubes)
            {
                if (cube.Intersects(c))
                {
                    return c;
                }
            }

            return null;
        }

        /// <summary>
        /// Get a list of cubes to check for passability collision.
        /// </summary>
        /// <param name="entity">Entity performing the passability check.</param>
        /// <param name="level">Level that the entity exist within.</param>
        /// <param name="cube">Collision entitys cube.</param>
        /// <returns>List of cubes to check passability against.</returns>
        private List<Cube> GetCubesToCheckForPassability(IPhysicsEntity entity, Level level, Cube cube)
        {
            // The cube's centre and its larger side are truncated to ints. Cache keys within twice
            // the larger side of the centre are checked; for example, a 10x6 cube searches ±20.
            var px = (int)((cube.X2 + cube.X1) / 2);
            var py = (int)((cube.Y2 + cube.Y1) / 2);

            var xSize = (int)(cube.X2 - cube.X1);
            var ySize = (int)(cube.Y2 - cube.Y1);

            var dist = ySize > xSize ? ySize : xSize;
            dist *= 2;

            var cubes = new List<Cube>();

            // With no player, an empty list is returned, so nothing blocks movement, not even
            // walls or doors.
            if (gameState.Player == null) { return cubes; }

            var xPossibilities = level.CacheXKeys.Where(a => a >= px - dist && a <= px + dist);
            var yPossibilities = level.CacheYKeys.Where(a => a >= py - dist && a <= py + dist);

            foreach (var xPossibility in xPossibilities)
            {
                foreach (var yPossibility in yPossibilities)
                {
                    //Get level geometries
                    var levelGeometries = level.GetGeometriesFromCache(xPossibility, yPossibility)?.Where(x => x.BlocksCollision);
                    if (levelGeometries != null)
                    {
                        var geometryBlockCubes = levelGeometries.Select(x => x.Cube);
                        cubes.AddRange(geometryBlockCubes);
                    }
                }
            }

            //Get enemy cubes
            foreach (var enemy in level.Enemies)
            {
                //Don't search for yourself
                if (enemy == entity) { continue; }

                var enemyCube = enemy.GetCollisionCube();
                cubes.Add(enemyCube);

            }

            //Get player cube
            if (gameState.Player != entity)
            {
                cubes.Add(gameState.Player.GetCollisionCube());
            }

            //Get doors cube
            foreach (var door in level.Doors)
            {
                var doorCollisionCube = door.GetCollisionCube();
                cubes.Add(doorCollisionCube);
            }
            return cubes;
        }

        /// <summary>
        /// Detect pickup collisions.
        /// </summary>
        /// <param name="cube">Player collider cube.</param>
        public IList<Pickup> GetPickupCollisionsWith(Cube cube)
        {
            var result = new List<Pickup>();
            if (gameState.ActiveLevel == null) { return result; }

            foreach (var pickup in gameState.ActiveLevel.Pickups)
            {
                if (cube.Intersects((pickup.GetCollisionCube())))
                {
                    result.Add(pickup);
                }
            }
            return result;
        }

        /// <summary>
        /// Detect a bullet collision possibility
        /// </summary>
        /// <param name="shooter">Who is shooting</param>
        /// <param name="bulletStart">Start point of bullet</param>
        /// <param name="bulletEnd">End point of bullet</param>
        /// <param name="collisionPoint">Where was the collision detected</param>
        /// <param name="collisionObject">What we hit</param>
        public bool IsBulletCollisionDetected(ICollisionObject shooter, Vector3 bulletStart, Vector3 bulletEnd, out Vector3? collisionPoint, out Vector3? collisionNormal, out ICollisionObject? collisionObject)
        {
            collisionPoint = null;
            collisionObject = default;
            collisionNormal = default;

            if(gameState.ActiveLevel == null) { return false; }
            if(gameState.Player == null) { return false; }

            var activeLevel = gameState.ActiveLevel;

            var potentialBulletCollisions = new List<ICollisionObject>();

            // Cache keys within 32 units of the segment's bounding box in X and Y are gathered,
            // which catches geometry whose cell key lies just outside the segment.
            var tolerance = 32;
            var xPossibilities = activeLevel.CacheXKeys.Where(a => a >= (MathF.Min(bulletStart.X, bulletEnd.X) - tolerance) && a <= (MathF.Max(bulletStart.X, bulletEnd.X) + tolerance));
            var yPossibilities = activeLevel.CacheYKeys.Where(a => a >= (MathF.Min(bulletStart.Y, bulletEnd.Y) - tolerance) && a <= (MathF.Max(bulletStart.Y, bulletEnd.Y) + tolerance));

            foreach (var xPossibility in xPossibilities)
            {
                foreach (var yPossibility in yPossibilities)
                {
                    //Get level geometries
                    var levelGeometries = activeLevel.GetGeometriesFromCache(xPossibility, yPossibility)?.Where(x => x.BlocksCollision);
                    if (levelGeometries != null)
                    {
                        potentialBulletCollisions.AddRange(levelGeometries);
                    }
                }
            }

            //DOORS SHOULD BLOCK BULLETS
            for(int i = 0; i < activeLevel.Doors.Count; i++)
            {
                var door = activeLevel.Doors[i];
                potentialBulletCollisions.Add(door);
            }

            //Look to see if we hit anything real
            for (var i = 0; i < activeLevel.Enemies.Count; i++)
            {
                var enemy = activeLevel.Enemies[i];
                if (shooter == enemy) { continue; }
                potentialBulletCollisions.Add(enemy);
            }

            // Shooters never hit themselves: the shooting enemy and a shooting player are both
            // excluded.
            if (shooter != gameState.Player) { potentialBulletCollisions.Add(gameState.Player); }
            
            
            //Make it so we only detect the first one thats relevant: the nearest place the segment
            //enters a box, a box it starts inside coming first.
            potentialBulletCollisions = potentialBulletCollisions.OrderBy(x =>
            {
                x.GetCollisionCube().GetExactLineSegmentIntersection(bulletStart, bulletEnd, out _, out Vector3? entry);
                return entry == null ? 0 : Vector3.Distance(entry.Value, bulletStart);
            }).ToList();

            Vector3? colPoint = default;
            Vector3? normal = default;
            for(var i = 0; i < potentialBulletCollisions.Count; i++)
            {
                var col = potentialBulletCollisions[i];
                var cube = col.GetCollisionCube();
                if (cube.Intersects(bulletStart, bulletEnd))
                {
                    // Normal and point come from the exact test and may be null even when
                    // Intersects was true.
                    cube.GetExactLineSegmentIntersection(bulletStart, bulletEnd, out normal, out colPoint);
                    collisionObject = col;
                    collisionNormal = normal;
                    collisionPoint = colPoint;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Is a point visible to a start point using line collision.
        /// </summary>
        /// <param name="start">Line segment start.</param>
        /// <param name="end">Line segment end.</param>
        public bool IsPointVisible(Vector3 start, Vector3 end)
        {
            if (gameState.ActiveLevel == null) { return false; }
            if (gameState.Player == null) { return false; }

            var activeLevel = gameState.ActiveLevel;

            // Only geometry and doors block sight; enemies and the player do not.
            var potentialCollisions = new List<ICollisionObject>();

            var tolerance = 32;
            var xPossibilities = activeLevel.CacheXKeys.Where(a => a >= (MathF.Min(start.X, end.X) - tolerance) && a <= (MathF.Max(start.X, end.X) + tolerance));
            var yPossibilities = activeLevel.CacheYKeys.Where(a => a >= (MathF.Min(start.Y, end.Y) - tolerance) && a <= (MathF.Max(start.Y, end.Y) + tolerance));

            foreach (var xPossibility in xPossibilities)
            {
                foreach (var yPossibility in yPossibilities)
                {
                    //Get level geometries
                    var levelGeometries = activeLevel.GetGeometriesFromCache(xPossibility, yPossibility)?.Where(x => x.BlocksCollision);
                    if (levelGeometries != null)
                    {
                        potentialCollisions.AddRange(levelGeometries);
                    }
                }
            }

            //DOORS SHOULD BLOCK VISION
            for (int i = 0; i < activeLevel.Doors.Count; i++)
            {
                var door = activeLevel.Doors[i];
                potentialCollisions.Add(door);
            }

            for (int i = 0; i < potentialCollisions.Count; i++)
            {
                var col = potentialCollisions[i];
                var cube = col.GetCollisionCube();

                if (cube.Intersects(start, end))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
