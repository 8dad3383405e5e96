/*
 * Plays combat through the shared game fixture. Each test builds a TestLevel inside fixture.Do and
 * advances it with world.Update, given either an InputState or a count of updates. It then
 * inspects the level's Bullets, Decals, Effects and Enemies lists or the player's stats. Range
 * gives most tests the same room, with a wall 224 units ahead of the player, and Enemy adds
 * factory-made enemies to that level. Several tests reach private members (behaviour, moveSpeed,
 * movementState, moveDirection, ChangeDirection) by reflection, so renaming those breaks the tests
 * at run time, not at compile time. The "game" collection makes xUnit run these tests one at a
 * time.
 */
using System.Numerics;
using System.Reflection;
using FirstPersonShooter.Factories;
using FirstPersonShooter.Logic.EnemyBehaviours;
using FirstPersonShooter.Models;
using FirstPersonShooter.Screen;
using GameEngine.Input;
using RawResources;
using RawResources.Models.Items;
using RawResources.Models.Levels;
using Xunit;

namespace FirstPersonShooter.Tests;

/// <summary>Weapons, doors, enemies and death, and the names the game calls its libraries' members by.</summary>
[Collection("game")]
public class CombatTests
{
    /// <summary>
    /// The same fixture instance is handed to every test class in the "game" collection.
    /// </summary>
    private readonly GameFixture fixture;

    public CombatTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>A room with a wall of 64-unit blocks across it at X 320, the player at (96, 256) facing it.</summary>
    private static TestLevel Range(MyGame game)
    {
        var world = new TestLevel(game);
        // Eight boxes, at y = 0, 64, ..., 448, each run from X 320 to 384 and from Z -128 to 0, so
        // together they close the room from Y 0 to 512.
        for (int y = 0; y < 512; y += 64) { world.Box(320, y, -128, 384, y + 64, 0); }
        world.Ready();
        // Set after Ready. The wall face is 320 - 96 = 224 units ahead along +X, and Y 256 is the
        // middle of the wall.
        world.Player.Position = new Vector3(96, 256, 1);
        return world;
    }

    private static Enemy Enemy(MyGame game, TestLevel world, EnemyTypes type, Vector3 position)
    {
        // The factory key is the enemy type's int value. The enemy is then put into the level's
        // Enemies list, the list the tests check for removal on death.
        var enemy = game.EnemyFactory.GetEnemy((int)type, position)!;
        world.Level.Enemies.Add(enemy);
        return enemy;
    }

    [Fact]
    public void AShotAtAWallLeavesAHoleAndReloadFillsTheClipFromTheReserve()
    {
        fixture.Do(game =>
        {
            var world = Range(game);
            var pistol = world.Player.ActiveWeapon;
            int clip = pistol.CurrentAmmo;
            // One update with Shoot held fires exactly one pistol bullet and takes one round from
            // the clip.
            world.Update(game, new InputState { Shoot = true });
            Assert.Single(world.Level.Bullets);
            Assert.Equal(clip - 1, pistol.CurrentAmmo);

            // Twenty idle updates carry the bullet to the wall, where it is removed and replaced
            // by a hole decal on the wall's face, between X 318 and 320.
            world.Update(game, 20);
            Assert.Empty(world.Level.Bullets);
            var hole = Assert.Single(world.Level.Decals);
            Assert.Same(game.TextureManager.GetTextureByName("graphics/decals/bullet-hole.png"), hole.Quad.Texture);
            Assert.InRange(hole.Quad.Centroid.X, 318, 320);

            // Only one round was spent, so reloading takes exactly one unit from the reserve of
            // ammo key 1 to bring the clip back to full.
            int reserve = world.Player.Inventory.GetAmmo(1);
            world.Update(game, new InputState { Reload = true });
            Assert.Equal(clip, pistol.CurrentAmmo);
            Assert.Equal(reserve - 1, world.Player.Inventory.GetAmmo(1));
            // A bullet hole lasts 60 updates.
            world.Update(game, 50);
            Assert.Empty(world.Level.Decals);
        });
    }

    [Fact]
    public void ShotsHurtAnEnemyUntilItDiesWithAPoof()
    {
        fixture.Do(game =>
        {
            var world = Range(game);
            // The enemy stands at X 250, between the player and the wall, so the shot meets it
            // before the wall.
            var enemy = Enemy(game, world, EnemyTypes.Passive, new Vector3(250, 256, 1));
            int health = enemy.HealthStats.Health;
            world.Update(game, new InputState { Shoot = true });
            // After three updates the bullet has reached the enemy. One hit takes exactly the
            // weapon's Damage and leaves a blood splat.
            world.Update(game, 3);
            Assert.Equal(health - world.Player.ActiveWeapon.Damage, enemy.HealthStats.Health);
            Assert.Contains(world.Level.Decals, d => d.Quad.Texture == game.TextureManager.GetTextureByName("graphics/decals/blood-splat.png"));

            // Each round fires and then waits 12 idle updates. The 20-round cap ends the loop if
            // the enemy never dies, and the Enemies check stops it as soon as the enemy does.
            for (int i = 0; i < 20 && world.Level.Enemies.Count > 0; i++)
            {
                world.Update(game, new InputState { Shoot = true });
                world.Update(game, new InputState(), 12);
            }
            // A dead enemy leaves the Enemies list, and exactly one effect, a poof, is left in the
            // level.
            Assert.Empty(world.Level.Enemies);
            Assert.Equal(EffectType.Poof, Assert.Single(world.Level.Effects).EffectType);
        });
    }

    [Fact]
    public void ABouncingShotComesBackOffTheWallAndARocketHurtsWhatStandsNear()
    {
        fixture.Do(game =>
        {
            var world = Range(game);
            // Z -20 lies within the wall's Z range of -128 to 0, so shots along +X from X 200 meet
            // it at X 320.
            var origin = new Vector3(200, 256, -20);
            world.State.BulletLauncher.ShootWeapon(world.Player, ShootingTypes.FireBall_SingleShotSlowAccurate, 5, origin, Vector3.UnitX);
            var fireball = Assert.Single(world.Level.Bullets);
            world.Update(game, 12);
            // After 12 updates the fireball is still live and back short of X 300, so it met the
            // wall and turned around, leaving one decal where it hit.
            Assert.True(fireball.IsActive);
            Assert.True(fireball.Position.X < 300);
            Assert.Single(world.Level.Decals);

            // A pistol bullet has no bounce left after its first hit.
            world.Level.Bullets.Clear();
            world.State.BulletLauncher.ShootWeapon(world.Player, ShootingTypes.Gun_SingleShotAccurate, 5, origin, Vector3.UnitX);
            world.Update(game, 4);
            // Four updates are enough for the pistol bullet to reach the wall, and once spent it
            // is gone from the list.
            Assert.Empty(world.Level.Bullets);

            // The target stands in the rocket's path, near is 44 units to its side in Y, and far
            // is away at (100, 480).
            var target = Enemy(game, world, EnemyTypes.Passive, new Vector3(260, 256, 1));
            var near = Enemy(game, world, EnemyTypes.Passive, new Vector3(260, 300, 1));
            var far = Enemy(game, world, EnemyTypes.Passive, new Vector3(100, 480, 1));
            world.State.BulletLauncher.ShootWeapon(world.Player, ShootingTypes.Rocket, 10, origin, Vector3.UnitX);
            world.Update(game, 8);
            Assert.Contains(world.Level.Effects, e => e.EffectType == EffectType.Explosion);
            // All three are the same type, yet they end at 10, 20 and 30 health: lowest for the
            // one the rocket hits, higher with distance from the blast.
            Assert.Equal((10, 20, 30), (target.HealthStats.Health, near.HealthStats.Health, far.HealthStats.Health));

            // A rocket that reaches nothing before its timeout explodes where its flight ends.
            world.Level.Effects.Clear();
            world.State.BulletLauncher.ShootWeapon(world.Player, ShootingTypes.Rocket, 10, origin, -Vector3.UnitX);
            // After 120 updates the rocket is removed. An explosion past X -1500 means it
            // travelled more than 1700 units from X 200 before its flight ended.
            world.Update(game, 120);
            Assert.Empty(world.Level.Bullets);
            Assert.Contains(world.Level.Effects, e => e.EffectType == EffectType.Explosion && e.Position.X < -1500);
        });
    }

    [Fact]
    public void EveryShootingTypePutsItsBulletsInTheLevel()
    {
        fixture.Do(game =>
        {
            var world = Range(game);
            // Bullets are cleared before each type, so the count belongs to that one shot. The
            // shotgun spread puts nine bullets in the level and every other type one, and only the
            // laser's bullet carries six trail textures.
            foreach (ShootingTypes type in Enum.GetValues<ShootingTypes>())
            {
                world.Level.Bullets.Clear();
                world.State.BulletLauncher.ShootWeapon(world.Player, type, 1, new Vector3(96, 256, -20), Vector3.UnitX);
                Assert.Equal(type == ShootingTypes.Gun_ShotgunSpread ? 9 : 1, world.Level.Bullets.Count);
                Assert.Equal(type == ShootingTypes.Laser_SingleShotAccurate ? 6 : 0, world.Level.Bullets[0].TrailTextures.Length);
            }
        });
    }

    [Fact]
    public void ALockedDoorStaysShutWithoutItsKeyAndOpensWithIt()
    {
        fixture.Do(game =>
        {
            var world = new TestLevel(game).Ready();
            // The door fills X 128 to 192 across Y 0 to 512 and Z -64 to 0. Height is how far its
            // collision box rises when it opens, as the Z1 check below shows.
            var door = new Door
            {
                OriginalCube = new Cube(new Vector3(128, 0, -64), new Vector3(192, 512, 0)),
                Height = 64,
                RequiresRedKey = true,
            };
            world.Level.Doors.Add(door);
            world.Player.Position = new Vector3(110, 256, 1);

            // Use without the red key leaves the door Closed. Ten updates of walking forward then
            // stop the player at X 120, 8 short of the door's face at 128.
            world.Update(game, new InputState { Use = true });
            Assert.Equal(DoorStates.Closed, door.DoorState);
            world.Update(game, new InputState { Up = true }, 10);
            Assert.Equal(120, world.Player.Position.X);

            world.Player.Inventory.HasRedKey = true;
            world.Update(game, 20);
            // With the key, Use starts the door Opening. After 32 more updates it is Open and its
            // collision box has risen by Height: Z1 goes from -64 to -64 - 64 = -128.
            world.Update(game, new InputState { Use = true });
            Assert.Equal(DoorStates.Opening, door.DoorState);
            world.Update(game, 32);
            Assert.Equal(DoorStates.Open, door.DoorState);
            Assert.Equal(-128, door.GetCollisionCube().Z1);
            // With the door up, thirty updates of walking carry the player past the door's far
            // face at X 192.
            world.Update(game, new InputState { Up = true }, 30);
            Assert.True(world.Player.Position.X > 200);
        });
    }

    [Fact]
    public void EnemiesWakeOnSightAndAttackAndBehindAWallTheySleep()
    {
        fixture.Do(game =>
        {
            var world = Range(game);
            // The zombie at X 250 is in plain sight. The hidden one at X 450 is beyond the wall,
            // which spans X 320 to 384.
            var zombie = Enemy(game, world, EnemyTypes.ZombieMelee, new Vector3(250, 256, 1));
            var hidden = Enemy(game, world, EnemyTypes.ZombieMelee, new Vector3(450, 256, 1));
            // After 120 updates the seen zombie has closed in to under X 140 and hurt the player,
            // while the hidden one has not moved from 450.
            world.Update(game, 120);
            Assert.True(zombie.Position.X < 140);
            Assert.Equal(450, hidden.Position.X);
            Assert.True(world.Player.HealthStats.Health < 100);

            // The zombie is removed and the player's health reset, so the damage checked below
            // comes from the turret.
            world.Level.Enemies.Remove(zombie);
            // The turret sits at the player's X, 224 units away along Y, with nothing between
            // them. Over 45 updates it hurts the player but stays at Y 480.
            var turret = Enemy(game, world, EnemyTypes.BulletTurret, new Vector3(96, 480, 1));
            world.Player.HealthStats.SetHealth(100);
            world.Update(game, 45);
            Assert.Equal(480, turret.Position.Y);
            Assert.True(world.Player.HealthStats.Health < 100);

            // An enemy walking into the player stops at the player's box.
            var walker = Enemy(game, world, EnemyTypes.Passive, new Vector3(140, 256, 1));
            // Twenty steps of -3 would carry the walker from X 140 to 80. It halts at 116, which
            // is 20 units from the player's X of 96.
            for (int i = 0; i < 20; i++)
            {
                walker.Force = new Vector3(-3, 0, 0);
                walker.Position = world.State.Physics.GetNewPosition(walker, true);
            }
            Assert.Equal(116, walker.Position.X);
        });
    }

    [Fact]
    public void ABossRollingARandomHeadingMayHeadAnyWay()
    {
        fixture.Do(game =>
        {
            var world = Range(game);
            var boss = Enemy(game, world, EnemyTypes.BigBoss, new Vector3(200, 256, 1));
            // Reads the enemy's private behaviour object, then that object's private
            // ChangeDirection method and its movementState and moveDirection fields by name.
            object behaviour = typeof(Enemy).GetField("behaviour", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(boss)!;
            FieldInfo Field(string name) => behaviour.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!;
            MethodInfo change = behaviour.GetType().GetMethod("ChangeDirection", BindingFlags.NonPublic | BindingFlags.Instance)!;
            var headings = new List<Vector3>();
            // ChangeDirection is called 400 times with the boss and the player. A heading is kept
            // only when the state's name is Random, and the kept headings must include some with
            // negative X and some with negative Y.
            for (int i = 0; i < 400; i++)
            {
                change.Invoke(behaviour, new object[] { boss, world.Player });
                if (Field("movementState").GetValue(behaviour)!.ToString() == "Random") { headings.Add((Vector3)Field("moveDirection").GetValue(behaviour)!); }
            }
            Assert.Contains(headings, h => h.X < 0);
            Assert.Contains(headings, h => h.Y < 0);
        });
    }

    [Fact]
    public void AnExplodingBarrelHurtsThePlayerAndAtZeroHealthTheGameIsOver()
    {
        fixture.Do(game =>
        {
            var world = Range(game);
            // With armor at zero, the assertion expects the player's health to fall by the
            // barrel's full Damage, from 100.
            world.Player.HealthStats.SetArmor(0);
            var barrel = Enemy(game, world, EnemyTypes.ExplosiveBarrel, new Vector3(150, 256, 1));
            // A barrel at zero health is gone within two updates, and its blast reaches the player
            // 54 units away.
            barrel.HealthStats.SetHealth(0);
            world.Update(game, 2);
            Assert.DoesNotContain(barrel, world.Level.Enemies);
            Assert.Equal(100 - barrel.Damage, world.Player.HealthStats.Health);

            // The level's state becomes the active game state before the game screen is shown. The
            // screen's own Update then finds the dead player and switches to the game over screen
            // and its song.
            game.ActiveGameState = world.State;
            game.ActivateScreen(ScreenTypes.Game);
            world.Player.HealthStats.SetHealth(0);
            game.ActiveScreen.Update(new InputState());
            Assert.True(world.Player.IsDead);
            Assert.IsType<GameOverScreen>(game.ActiveScreen);
            Assert.Same(game.SoundManager.GetSoundByName("songs/game-over.wav"), game.BackgroundMusic);
        });
    }

    [Fact]
    public void EachEnemyTypeGetsItsBehaviourAndEachNodeTypeItsObject()
    {
        FieldInfo behaviour = typeof(Enemy).GetField("behaviour", BindingFlags.NonPublic | BindingFlags.Instance)!;
        // The three melee variants share ZombieMeleeEnemyBehaviour. FastMovingSlowAttackingMelee
        // is told apart below by its private moveSpeed of 6.
        var expected = new Dictionary<EnemyTypes, Type>
        {
            [EnemyTypes.Passive] = typeof(PassiveEnemyBehaviour),
            [EnemyTypes.ZombieMelee] = typeof(ZombieMeleeEnemyBehaviour),
            [EnemyTypes.BulletTurret] = typeof(BulletTurretEnemyBehaviour),
            [EnemyTypes.FireBallTurret] = typeof(FireBallTurretEnemyBehaviour),
            [EnemyTypes.RoamingSoldier] = typeof(RoamingSoldierEnemyBehaviour),
            [EnemyTypes.ExplosiveBarrel] = typeof(ExplosiveBarrelBehaviour),
            [EnemyTypes.FastMovingSlowAttackingMelee] = typeof(ZombieMeleeEnemyBehaviour),
            [EnemyTypes.SlowMovingFastAttackingMelee] = typeof(ZombieMeleeEnemyBehaviour),
            [EnemyTypes.FastMovingFastAttackingMelee] = typeof(ZombieMeleeEnemyBehaviour),
            [EnemyTypes.SeekerLaser] = typeof(SeekerLaserEnemyBehaviour),
            [EnemyTypes.SeekerRangedFireBall] = typeof(SeekerRangedFireBallEnemyBehaviour),
            [EnemyTypes.RoamingLaser] = typeof(RoamingLaserEnemyBehaviour),
            [EnemyTypes.SeekerMidRangedLightningBall] = typeof(SeekerMidRangedLightningBallEnemyBehaviour),
            [EnemyTypes.MagicBallTurret] = typeof(MagicBallTurretEnemyBehaviour),
            [EnemyTypes.BigBoss] = typeof(BigBossEnemyBehaviour),
        };
        fixture.Do(game =>
        {
            foreach (var (type, behaviourType) in expected)
            {
                // Each enemy is built at the origin for this check only and is never added to a
                // level.
                Assert.IsType(behaviourType, behaviour.GetValue(game.EnemyFactory.GetEnemy((int)type, Vector3.Zero)));
            }
            FieldInfo speed = typeof(ZombieMeleeEnemyBehaviour).GetField("moveSpeed", BindingFlags.NonPublic | BindingFlags.Instance)!;
            Assert.Equal(6, speed.GetValue(behaviour.GetValue(game.EnemyFactory.GetEnemy((int)EnemyTypes.FastMovingSlowAttackingMelee, Vector3.Zero))));

            // Level 0 is built from the shipped content, so these counts follow the shipped level
            // files.
            var level = game.LevelFactory.GetLevel(0);
            Assert.Equal(new Vector3(160, 160, 0), level.StartPosition);
            Assert.Equal(5, level.Pickups.Count);
            Assert.Equal(6, level.Enemies.Count);
            Assert.Single(level.TextPoints);
            Assert.Single(level.Doors);
            Assert.Equal(2, level.Teleporters.Count);
            Assert.Contains(game.LevelFactory.GetLevel(1).Teleporters, t => t.IsVictory);

            // A geometry with an unknown texture is dropped alone: the ones after it still load.
            var content = new DefaultRawContentManager(Path.Combine(AppContext.BaseDirectory, "Content"));
            // The bad geometry goes to index 0 of a separately loaded manager's level 0. The
            // game's own factories are left alone, and every real geometry comes after the bad
            // one.
            content.LevelRepository.GetContent(0).Geometry.Insert(0, new GeometryDefinition { TextureKey = -1 });
            var untextured = new LevelFactory(content, game.TextureManager, game.SoundManager, game.PickupFactory, game.EnemyFactory).GetLevel(0);
            Assert.Equal((level.Geometry.Count, 1, 2), (untextured.Geometry.Count, untextured.Doors.Count, untextured.Teleporters.Count));
        });
    }
}
