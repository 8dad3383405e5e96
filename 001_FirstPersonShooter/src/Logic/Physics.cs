/*
 * Moves entities by their force vector while avoiding collisions. It tries every offset on a
 * 0.5-unit grid inside the force's box, largest first, and takes the first free one. For grounded
 * horizontal moves it also tries the same move from 17 units higher, which lets entities climb
 * steps. +Z points down here: gravity adds to Z and the ground check looks one unit further along
 * +Z.
 */
using FirstPersonShooter.Models;
using System.Numerics;

namespace FirstPersonShooter.Logic;

public class Physics
{
    private readonly GameState gameState;
    /// <summary>
    /// Adds 2.25 per call, capped at 5: from rest the Z force goes 2.25, 4.5, then 5.
    /// </summary>
    private readonly Vector3 gravityForce = new (0, 0, 2.25f);
    private readonly float maxFallSpeed = 5f;
    private readonly CollisionDetector collisionDetector;
    
    public Physics(GameState gameState)
    {
        this.gameState = gameState;
        collisionDetector = this.gameState.CollisionDetector;
    }

    public Vector3 GetNewPosition(IPhysicsEntity entity, bool applyGravity)
    {
        if (applyGravity) ApplyGravity(entity);
        
        Vector3? newPosition = null;
        // Example: a force of (3, 0, 0) gives offsets 0 to 3 in 0.5 steps, so 7 candidates are
        // tried from 3 down to 0. The zero offset is never taken, so with no free cell the entity
        // stays put.
        var positions = GetListOfPossiblePositions(entity.Position, entity.Force, increment: 0.5f);
        var searchResult = SearchForNewPosition(entity, positions);
        if (searchResult != null) newPosition = searchResult;
        else newPosition = entity.Position;
        
        // A zero Z force after gravity means the entity is on the ground, so only then is the
        // step-up attempt made.
        if ((entity.Force.X != 0 || entity.Force.Y != 0) && entity.Force.Z == 0)
        {
            Vector3 startPosition = entity.Position + new Vector3(0, 0, -17f);
            Vector3 force = new (entity.Force.X, entity.Force.Y, 0);
            positions = GetListOfPossiblePositions(startPosition, force, increment: 0.5f);
            searchResult = SearchForNewPosition(entity, positions);
            
            // The raised result is used only if it carries the entity further horizontally than
            // the normal result, so flat ground keeps the normal move.
            if(searchResult != null && IsSecondPointFurtherAwayOnFlatGrid(entity.Position, newPosition.Value, searchResult.Value)) 
                return searchResult.Value;
        }
        
        if (newPosition != null) return newPosition.Value;

        return entity.Position;
    }

    private bool IsSecondPointFurtherAwayOnFlatGrid(Vector3 start, Vector3 first, Vector3 second)
    {
        Vector2 flatStart = new (start.X, start.Y);
        Vector2 flatFirst = new (first.X, first.Y);
        Vector2 flatSecond = new (second.X, second.Y);

        float distanceStartFirst = Vector2.Distance(flatStart, flatFirst);
        float distanceStartSecond = Vector2.Distance(flatStart, flatSecond);

        if(distanceStartSecond > distanceStartFirst) return true;
        return false;
    }

    private Vector3? SearchForNewPosition(IPhysicsEntity entity, IEnumerable<Vector3> positions)
    {
        for (int i = 0; i < positions.Count(); i++)
        {
            Vector3 position = positions.ElementAt(i);
            // Skips the current position itself; only an exact match is skipped.
            if (ArePositionsDifferentEnough(position, entity.Position))
            {
                Cube cube = entity.GetCollisionCubeAtPosition(position);
                object? collisionItem = gameState.CollisionDetector.GetPassabilityCollisionDetectedWith(entity, cube);
                if (collisionItem == null) return position;
            }
        }

        return null;
    }

    private bool ArePositionsDifferentEnough(Vector3 p1, Vector3 p2)
    {
        if (p1 == p2) return false;
        return true;
    }

    private void ApplyGravity(IPhysicsEntity entity)
    {
        Vector3 newForce = entity.Force + gravityForce;
        if (newForce.Z > maxFallSpeed)
        {
            newForce = new Vector3(newForce.X, newForce.Y, maxFallSpeed);
        }
        
        // Standing entities lose downward force, so gravity never accumulates while grounded;
        // upward (negative) force is kept.
        if (IsOnGround(entity) && newForce.Z > 0) newForce = new Vector3(newForce.X, newForce.Y, 0);
        entity.Force = newForce;
    }

    public bool IsOnGround(IPhysicsEntity entity)
    {
        // Probes one unit along +Z, which is downward here.
        Vector3 positionToCheck = entity.Position + new Vector3(0, 0, 1);
        Cube cube = entity.GetCollisionCubeAtPosition(positionToCheck);
        return collisionDetector.GetPassabilityCollisionDetectedWith(entity, cube) != null;
    }
    
    private IEnumerable<Vector3> GetListOfPossiblePositions(Vector3 position, Vector3 force, float increment)
    {
        List<Vector3> positions = new ();
        // The sign of each axis is applied after stepping over absolute values, so negative forces
        // produce negative offsets.
        float xMultiplier = MathF.CopySign(1, force.X);
        float yMultiplier = MathF.CopySign(1, force.Y);
        float zMultiplier = MathF.CopySign(1, force.Z);
        
        for(float xc = 0; xc <= MathF.Abs(force.X); xc += increment)
        {
            for(float yc = 0; yc <= MathF.Abs(force.Y); yc += increment)
            {
                for(float zc= 0; zc <= MathF.Abs(force.Z); zc += increment)
                {
                    float x = xc * xMultiplier;
                    float y = yc * yMultiplier;
                    float z = zc * zMultiplier;
                    positions.Add(new Vector3(x, y, z));
                }
            }
        }

        // nejdříve se budou prohledávat ty s největší velikostí
        List<Vector3> sortedPositions = positions.OrderByDescending(x => x.LengthSquared()).ToList();

        // je potřeba je posunout z třeba 0,0,0 na pozici entity.Position
        for (int i = 0; i < sortedPositions.Count; i++)
        {
            sortedPositions[i] = position + sortedPositions[i];
        }
        
        return sortedPositions;
    }
}
