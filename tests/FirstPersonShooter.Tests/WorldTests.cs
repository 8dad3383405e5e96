/*
 * Tests that drive a running game through the shared GameFixture on small TestLevel worlds: each
 * test places the player, runs Update for a number of frames with given input, and checks
 * position, inventory, reader or level state. Smaller Z is higher, so falling raises Z and jumping
 * lowers it. The last two tests check Cube geometry and HealthStats clamping directly, without the
 * fixture. Sharing the "game" collection makes xUnit run these tests one after another against the
 * same fixture.
 */
using System.Numerics;
using FirstPersonShooter.Models;
using GameEngine.Input;
using Xunit;

namespace FirstPersonShooter.Tests;

/// <summary>Movement, pickups, notes and teleporters on small levels, then the rules they rest on.</summary>
[Collection("game")]
public class WorldTests
{
    /// <summary>
    /// Shared game fixture; every world test runs its body inside fixture.Do.
    /// </summary>
    private readonly GameFixture fixture;

    public WorldTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void ThePlayerFallsStandsWalksIntoWallsClimbsStepsAndJumps()
    {
        fixture.Do(game =>
        {
            var world = new TestLevel(game);
            // Eight 64-unit boxes from Y 0 to 512 form a wall spanning X 300 to 364, standing up
            // to Z -128.
            for (int y = 0; y < 512; y += 64) { world.Box(300, y, -128, 364, y + 64, 0); }
            // A step whose top is at Z -16, 16 units above the floor level the player rests on.
            world.Box(160, 128, -16, 224, 192, 0);
            world.Ready();
            // Starting at Z -40 puts the player in the air, so the 30 frames below let them fall
            // onto the floor and rest at Z 1.
            world.Player.Position = new Vector3(96, 64, -40);

            world.Update(game, 30);
            Assert.Equal(new Vector3(96, 64, 1), world.Player.Position);
            Assert.True(world.State.Physics.IsOnGround(world.Player));

            // Yaw 0 walks along +X; the wall's face is at X 300 and the player is 8 wide each side.
            world.Update(game, new InputState { Up = true }, 80);
            // The face at X 300 minus the half-width of 8 gives 292; the range allows stopping up
            // to 2 units short.
            Assert.InRange(world.Player.Position.X, 290, 292);
            Assert.Equal(64, world.Player.Position.Y);

            // A step 16 high is climbed on the way.
            world.Player.Position = new Vector3(96, 160, 1);
            world.Update(game, new InputState { Up = true }, 20);
            Assert.True(world.Player.Position.X > 160);
            world.Update(game, 10);
            // Once on the step, ten idle frames settle the player on its top near Z -16.
            Assert.InRange(world.Player.Position.Z, -16, -14);

            world.Player.Position = new Vector3(96, 400, 1);
            world.Update(game, new InputState { Jump = true });
            float highest = world.Player.Position.Z;
            // Min tracks the peak because height grows toward negative Z; the player must rise
            // more than 11 units and land back at Z 1.
            for (int i = 0; i < 20; i++) { highest = MathF.Min(highest, world.Update(game).Player.Position.Z); }
            Assert.True(highest < -10);
            Assert.Equal(1, world.Player.Position.Z);

            // Turning keys and the mouse change the yaw; the mouse's Y changes the pitch.
            world.Update(game, new InputState { TurnLeft = true });
            // One frame of TurnLeft adds 0.1 to the yaw.
            Assert.Equal(0.1f, world.Player.YawAngle, 4);
            world.Update(game, new InputState { MouseMovement = new Vector2(20, 5) });
            // Mouse X of 20 turns by 0.2 the other way, 0.1 - 0.2 = -0.1, which wraps to 2π - 0.1,
            // so the yaw stays in [0, 2π).
            Assert.Equal(2 * MathF.PI - 0.1f, world.Player.YawAngle, 4);
            // Mouse Y of 5 adds 0.05 to a level pitch of π/2.
            Assert.Equal(MathF.PI / 2 + 0.05f, world.Player.PitchAngle, 4);
        });
    }

    [Fact]
    public void PickupsAreCollectedUnlessFullAndLeaveTheLevel()
    {
        fixture.Do(game =>
        {
            var world = new TestLevel(game).Ready();
            var player = world.Player;
            world.Player.Position = new Vector3(96, 96, 1);
            // Each drop lands on the player, so the next Update picks it up unless it is refused.
            void Drop(int key) => world.Level.Pickups.Add(game.PickupFactory.GetPickup(key, player.Position)!);

            // At full health and armour 0 of 100: the health pickup is refused, the armour taken.
            Drop(0);
            Drop(1);
            world.Update(game);
            Assert.Equal(PickupTypesLeft(world), new[] { "Health" });
            Assert.Equal((100, 25), (player.HealthStats.Health, player.HealthStats.Armor));

            // With health below the maximum, the health pickup left over from the first drop is
            // taken on the next frame.
            player.HealthStats.SetHealth(90);
            world.Update(game);
            Assert.Empty(world.Level.Pickups);
            Assert.Equal(100, player.HealthStats.Health);

            int pistolAmmo = player.Inventory.GetAmmo(1);
            Drop(2);
            Drop(3);
            Drop(4);
            Drop(5);
            Drop(6);
            world.Update(game);
            Assert.Empty(world.Level.Pickups);
            // Slot 1 ammo grows by exactly 12 from the five drops together.
            Assert.Equal(pistolAmmo + 12, player.Inventory.GetAmmo(1));
            // Picking up the shotgun also makes it the held weapon.
            Assert.Equal("Shotgun", player.ActiveWeapon.Name);

            // After the weapon change pause, a slot key or the wheel switches the held weapon.
            world.Update(game, new InputState { Weapon2 = true });
            // The press is ignored while the pause started by the shotgun pickup still runs; after
            // 10 more frames the same key works.
            Assert.Equal("Shotgun", player.ActiveWeapon.Name);
            world.Update(game, 10);
            world.Update(game, new InputState { Weapon2 = true });
            Assert.Equal("Pistol", player.ActiveWeapon.Name);
            world.Update(game, 10);
            world.Update(game, new InputState { NextWeapon = true });
            // From the pistol, NextWeapon goes on to the shotgun.
            Assert.Equal("Shotgun", player.ActiveWeapon.Name);
            Assert.True(player.Inventory.HasRedKey && player.Inventory.HasBlueKey && player.Inventory.HasGreenKey);

            player.Inventory.AddAmmo(1, 1000);
            // Slot 1 ammo is capped at 200, however much is added.
            Assert.Equal(200, player.Inventory.GetAmmo(1));
            Drop(2);
            world.Update(game);
            // With that ammo full, the new drop is refused and stays in the level.
            Assert.Single(world.Level.Pickups);
        });
    }

    /// <summary>
    /// Names of the pickup types still lying in the level, in list order.
    /// </summary>
    private static string[] PickupTypesLeft(TestLevel world) => world.Level.Pickups.Select(p => p.PickupType.ToString()).ToArray();

    [Fact]
    public void ANoteIsReadWithUseAndClosedWithUseWhileTheWorldWaits()
    {
        fixture.Do(game =>
        {
            var world = new TestLevel(game).Ready();
            world.Player.Position = new Vector3(96, 96, 1);
            // The note sits 20 units ahead of the player and 16 higher, close enough for one
            // Update to make it readable.
            world.Level.TextPoints.Add(new TextPoint(new Vector3(116, 96, -16), "Read me"));
            world.Update(game);
            Assert.True(world.Player.IsTextAvailableToRead);

            world.Update(game, new InputState { Use = true });
            Assert.True(world.State.NodeReader.IsReading);
            Assert.Equal("Read me", world.State.NodeReader.Text);

            // While the note is open the player does not move, and the same press does not close it.
            world.Update(game, new InputState { Use = true, Up = true }, 9);
            Assert.True(world.State.NodeReader.IsReading);
            Assert.Equal(96, world.Player.Position.X);
            // After nine frames of held Use the note is still open; the tenth frame closes it.
            world.Update(game, new InputState { Use = true }, 1);
            Assert.False(world.State.NodeReader.IsReading);
            // The E still held does not open it again at once.
            world.Update(game, new InputState { Use = true }, 5);
            Assert.False(world.State.NodeReader.IsReading);

            // Far from the note, the next Update clears the readable flag.
            world.Player.Position = new Vector3(300, 300, 1);
            world.Update(game);
            Assert.False(world.Player.IsTextAvailableToRead);
        });
    }

    [Fact]
    public void TeleportersMoveThePlayerWithinALevelToAnotherLevelOrToVictory()
    {
        fixture.Do(game =>
        {
            var world = new TestLevel(game).Ready();
            world.Player.Position = new Vector3(96, 96, 1);
            // A target level key of 0 with a cube around the player moves them within the current
            // level on the next Update.
            world.Level.Teleporters.Add(new Teleporter { TargetLevelKey = 0, TargetPosition = new Vector3(400, 400, 0), Cube = new Cube(new Vector3(80, 80, -64), new Vector3(112, 112, 0)) });
            world.Update(game);
            Assert.Equal(new Vector3(400, 400, 0), world.Player.Position);

            world.Player.Inventory.HasRedKey = true;
            // This cube surrounds the position the first teleporter sent the player to, so the
            // next Update takes level 1.
            world.Level.Teleporters.Add(new Teleporter { TargetLevelKey = 1, TargetPosition = new Vector3(160, 160, 0), Cube = new Cube(new Vector3(384, 384, -64), new Vector3(416, 416, 0)) });
            world.Update(game);
            Assert.Equal(1, world.State.ActiveLevel!.Key);
            // The red key is taken away on the level change, and the game's music becomes the new
            // level's.
            Assert.False(world.Player.Inventory.HasRedKey);
            Assert.Same(world.State.ActiveLevel.BackgroundMusic, game.BackgroundMusic);

            // Single requires level 1 to hold exactly one victory teleporter.
            var victory = world.State.ActiveLevel.Teleporters.Single(t => t.IsVictory);
            world.Player.Position = victory.Cube.Centroid;
            world.Update(game);
            Assert.True(world.Player.IsVictorious);
        });
    }

    [Fact]
    public void CubesOverlapOnlyWhenTheyShareSpaceAndSegmentsEnterByAFace()
    {
        var cube = new Cube(new Vector3(0, 0, 0), new Vector3(10, 20, 30));
        Assert.Equal((0f, 10f, 0f, 20f, 0f, 30f), (cube.X1, cube.X2, cube.Y1, cube.Y2, cube.Z1, cube.Z2));
        Assert.Equal(new Vector3(5, 10, 15), cube.Centroid);
        Assert.True(cube.Intersects(new Cube(new Vector3(9, 19, 29), new Vector3(12, 22, 32))));
        // Sharing only the face at X 10 does not count; the cubes must overlap in volume.
        Assert.False(cube.Intersects(new Cube(new Vector3(10, 0, 0), new Vector3(12, 5, 5))));

        Assert.True(cube.Intersects(new Vector3(-5, 5, 5), new Vector3(5, 5, 5)));
        Assert.False(cube.Intersects(new Vector3(-5, 5, 5), new Vector3(-1, 5, 5)));
        // A segment wholly inside the cube counts as intersecting.
        Assert.True(cube.Intersects(new Vector3(2, 2, 2), new Vector3(3, 3, 3)));

        cube.GetExactLineSegmentIntersection(new Vector3(-5, 5, 5), new Vector3(5, 5, 5), out var normal, out var point);
        // Entering from -X reports the outward normal of the X 0 face and the point where the
        // segment crosses it.
        Assert.Equal((new Vector3(-1, 0, 0), new Vector3(0, 5, 5)), (normal, point));
        cube.GetExactLineSegmentIntersection(new Vector3(5, 10, 40), new Vector3(5, 10, 20), out normal, out point);
        // Coming down from Z 40, the segment enters through the Z 30 face, whose normal is +Z.
        Assert.Equal((new Vector3(0, 0, 1), new Vector3(5, 10, 30)), (normal, point));
        cube.GetExactLineSegmentIntersection(new Vector3(-5, 5, 5), new Vector3(-1, 5, 5), out normal, out point);
        // A segment that stops short of the cube yields null for both outputs.
        Assert.Null(normal);
        Assert.Null(point);

        // LevelFactory fills the points of an empty cube; the bounds follow them.
        var filled = new Cube();
        // The other points stay at zero, so the bounds run from Z 0 to 128.
        filled.Points[7] = new Vector3(64, 64, 128);
        Assert.Equal(128, filled.Z2 - filled.Z1);
    }

    [Fact]
    public void HealthAndArmourStayWithinZeroAndTheirMaximum()
    {
        var stats = new HealthStats();
        stats.SetAll(95, 100, 10, 50);
        // From 95, adding 25 stops at the maximum of 100, and armour 10 minus 30 stops at 0.
        stats.AddHealth(25);
        stats.AddArmor(-30);
        Assert.Equal((100, 0), (stats.Health, stats.Armor));
        Assert.False(stats.IsDead());
        // Health stops at 0 instead of -50, and zero health counts as dead.
        stats.AddHealth(-150);
        Assert.Equal(0, stats.Health);
        Assert.True(stats.IsDead());
    }
}
