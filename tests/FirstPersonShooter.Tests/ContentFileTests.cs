/*
 * Checks the RawResources content repositories on their own, outside the game fixture. It covers a
 * save and reload round trip, key numbering, font lookup, the geometry, quad, node and light
 * helpers, and the integrity of the shipped Content folder. Each test instance gets a fresh
 * temporary folder, which xUnit removes through Dispose after the test, so saves never reach the
 * shipped files. Dump serialises every repository of a manager into one JSON string, so two
 * managers are compared by comparing those strings.
 */
using System.Numerics;
using System.Text.Json;
using RawResources;
using RawResources.Models.Items;
using RawResources.Models.Levels;
using RawResources.Models.Resources;
using RawResources.Repositories;
using Xunit;

namespace FirstPersonShooter.Tests;

/// <summary>The content repositories (library calls), and the shipped Content.</summary>
public class ContentFileTests : IDisposable
{
    /// <summary>
    /// The Content folder next to the test binaries. Tests read it, and only copies of it are saved
    /// to.
    /// </summary>
    private static readonly string Shipped = Path.Combine(AppContext.BaseDirectory, "Content");
    /// <summary>
    /// Created anew for each test, since xUnit builds a new instance of the class per test.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("content").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// The nine repositories are serialised in a fixed order, with IncludeFields so that public
    /// fields are compared as well as properties.
    /// </summary>
    private static string Dump(IRawContentManager manager) => JsonSerializer.Serialize(new object[]
    {
        manager.GraphicRepository.GetAllContent(), manager.SoundRepository.GetAllContent(), manager.FontRepository.GetAllContent(),
        manager.PlayerRepository.GetAllContent(), manager.LevelRepository.GetAllContent(), manager.AmmoTypeRepository.GetAllContent(),
        manager.WeaponRepository.GetAllContent(), manager.PickupRepository.GetAllContent(), manager.EnemyRepository.GetAllContent()
    }, new JsonSerializerOptions { IncludeFields = true });

    [Fact]
    public void EveryKindAddedAndRemovedSavesAndLoadsBackTheSame()
    {
        // The shipped files are copied first, so Save below rewrites the copies and not the
        // shipped Content.
        foreach (string file in Directory.GetFiles(Shipped)) { File.Copy(file, Path.Combine(folder, Path.GetFileName(file))); }
        var manager = new DefaultRawContentManager(folder);

        // Each added definition sets values away from their defaults, so a value that did not
        // survive the save and load would change the Dump.
        manager.WeaponRepository.AddContent(new WeaponDefinition { Name = "Test Gun", AmmoPerClip = 7, FireRecoil = 0.25f, SemiAutomatic = true, MuzzleFlashOffsetY = 0.5f, CrosshairTextureKey = 3 });
        manager.PickupRepository.AddContent(new PickupDefinition { Name = "Test Ammo", Amount = 9, PickupType = PickupTypes.GreenKey, WeaponKey = 2 });
        manager.AmmoTypeRepository.AddContent(new AmmoTypeDefinition { Name = "Test Ammo", MaxAmount = 5, ShootingType = ShootingTypes.Rocket });
        manager.EnemyRepository.AddContent(new EnemyDefinition { Name = "Test Enemy", Health = 3, DropRate = 0.5f, EnemyType = EnemyTypes.BigBoss });
        var level = new LevelDefinition { Name = "Test Level", AmbientSoundKey = 1 };
        // The text holds a pipe and a newline, and it must come back unchanged after the save.
        level.Nodes.Add(new NodeDefinition { Key = 0, NodeType = NodeTypes.Text, Text = "a | b\nc", Position = new Vector3(1.5f, 2, -3) });
        var geometry = new GeometryDefinition { IsDoor = true, RequiresBlueKey = true };
        // Corners (0, 0, -64) and (64, 32, 0) give the geometry its eight vertices, and the quad
        // gets light keys 0 and 2.
        geometry.SetVertices(new Vector3(0, 0, -64), new Vector3(64, 32, 0));
        var quad = new QuadDefinition();
        quad.AddLightKeysFromString("0,2");
        geometry.Quads.Add(quad);
        level.Geometry.Add(geometry);
        level.Lights.Add(new LightDefinition { Key = 0, Brightness = 200, Color = new Vector3(1, 0.5f, 0) });
        manager.LevelRepository.AddContent(level);
        // The first weapon key is removed after the additions, so the saved set both gains and
        // loses entries.
        int removed = manager.WeaponRepository.GetKeys().First();
        manager.WeaponRepository.RemoveContent(removed);

        // Save must report success. A second manager loaded from the same folder must then match
        // the first in every repository.
        Assert.True(manager.Save());
        var loaded = new DefaultRawContentManager(folder);

        Assert.Equal(Dump(manager), Dump(loaded));
        Assert.Null(loaded.WeaponRepository.GetContent(removed));
        Assert.Equal(0.5f, loaded.EnemyRepository.GetAllContent().Last().DropRate);
        Assert.Equal("a | b\nc", loaded.LevelRepository.GetAllContent().Last().Nodes[0].Text);
        // The folder ends with nine files, the same number as the manager's repositories.
        Assert.Equal(9, Directory.GetFiles(folder).Length);
    }

    [Fact]
    public void AddedContentTakesTheNextKey()
    {
        // The folder is empty, so every repository starts with no content, and keys are handed out
        // from 0 upward as content is added.
        var manager = new DefaultRawContentManager(folder);
        var first = new PickupDefinition();
        var second = new PickupDefinition();
        manager.PickupRepository.AddContent(first);
        manager.PickupRepository.AddContent(second);
        Assert.Equal(new[] { 0, 1 }, new[] { first.Key, second.Key });
        Assert.Empty(manager.WeaponRepository.GetAllContent());
    }

    [Fact]
    public void AFontIsFoundByItsQuickNameOnceAddedAndNoLongerOnceRemoved()
    {
        // Built directly on the shipped fonts.csv. No save is called, and after the removal only
        // the single shipped font is left.
        var fonts = new FileFontRepository(Path.Combine(Shipped, "fonts.csv"));
        var font = new FontDefinition { Filename = "fonts/other.ttf", QuickName = "other" };
        fonts.AddContent(font);
        Assert.Same(font, fonts.GetContentByQuickName("other"));
        fonts.RemoveContent(font.Key);
        Assert.Null(fonts.GetContentByQuickName("other"));
        Assert.Single(fonts.GetAllContent());
    }

    [Fact]
    public void DefinitionHelpersDoWhatTheySay()
    {
        var geometry = new GeometryDefinition();
        // For corners (1, 2, 3) and (4, 5, 6), vertex 1 takes max X with min Y and Z, and vertex 6
        // takes min X with max Y and Z. GetPoints returns the two corners.
        geometry.SetVertices(new Vector3(1, 2, 3), new Vector3(4, 5, 6));
        Assert.Equal(new Vector3(4, 2, 3), geometry.Vertices[1]);
        Assert.Equal(new Vector3(1, 5, 6), geometry.Vertices[6]);
        Assert.Equal((new Vector3(1, 2, 3), new Vector3(4, 5, 6)), geometry.GetPoints());
        // After moving by one on each axis the corners are (2, 3, 4) and (5, 6, 7). GetTopPoints
        // gives min X, min Y, max X and max Y, here (2, 3, 5, 6).
        geometry.Translate(1, 1, 1);
        Assert.Equal((2f, 3f, 5f, 6f), geometry.GetTopPoints());
        geometry.Quads.Add(new QuadDefinition());
        // Clone copies the vertices but starts with no quads.
        var clone = geometry.Clone();
        Assert.Equal(geometry.Vertices, clone.Vertices);
        Assert.Empty(clone.Quads);

        var quad = new QuadDefinition();
        quad.AddLightKeysFromString("3,7");
        Assert.Equal("3,7", quad.LightKeysToString());
        // An empty string adds no keys, leaving 3 and 7.
        quad.AddLightKeysFromString("");
        Assert.Equal(new[] { 3, 7 }, quad.LightKeys);

        var level = new LevelDefinition();
        Assert.Equal(0, level.GetNewNodeKey());
        var node = new NodeDefinition { Key = 4, Position = new Vector3(1, 1, 1), Text = "x" };
        level.Nodes.Add(node);
        // The level's only node has key 4, so the clone takes key 5. It keeps the text, and
        // Translate moves it from (1, 1, 1) to (2, 1, 0).
        var nodeClone = node.Clone(level);
        nodeClone.Translate(1, 0, -1);
        Assert.Equal((5, "x", new Vector3(2, 1, 0)), (nodeClone.Key, nodeClone.Text, nodeClone.Position));
        level.Lights.Add(new LightDefinition { Key = 2 });
        // In the same way, a light cloned into a level whose only light has key 2 gets key 3.
        Assert.Equal(3, level.Lights[0].Clone(level).Key);
    }

    /// <summary>Every shipped file parses and every key that a row or a level names exists.</summary>
    [Fact]
    public void ShippedContentLoadsAndEveryKeyItNamesExists()
    {
        var manager = new DefaultRawContentManager(Shipped);
        var graphics = manager.GraphicRepository.GetKeys().ToHashSet();
        var sounds = manager.SoundRepository.GetKeys().ToHashSet();
        // Every graphic, every sound and the single font name a file that exists under Content.
        foreach (var graphic in manager.GraphicRepository.GetAllContent()) { Assert.True(File.Exists(Path.Combine(Shipped, graphic.Filename)), graphic.Filename); }
        foreach (var sound in manager.SoundRepository.GetAllContent()) { Assert.True(File.Exists(Path.Combine(Shipped, sound.Filename)), sound.Filename); }
        Assert.True(File.Exists(Path.Combine(Shipped, manager.FontRepository.GetAllContent().Single().Filename)));

        // Player row 0 must start on an existing level with an existing weapon.
        var player = manager.PlayerRepository.GetContent(0);
        Assert.NotNull(manager.LevelRepository.GetContent(player.StartMapKey));
        Assert.NotNull(manager.WeaponRepository.GetContent(player.StartWeaponKey));
        // Sorted, the ammo types' shooting types must equal the full enum list, so each shooting
        // type has exactly one ammo type. The same check is applied to pickup types and enemy
        // types below.
        Assert.Equal(Enum.GetValues<ShootingTypes>(), manager.AmmoTypeRepository.GetAllContent().Select(x => x.ShootingType).Order());
        // Each weapon's texture, crosshair, sound and ammo type must all resolve.
        foreach (var weapon in manager.WeaponRepository.GetAllContent())
        {
            Assert.Contains(weapon.TextureKey, graphics);
            Assert.Contains(weapon.CrosshairTextureKey, graphics);
            Assert.Contains(weapon.SoundKey, sounds);
            Assert.NotNull(manager.AmmoTypeRepository.GetContent(weapon.AmmoTypeKey));
        }
        Assert.Equal(Enum.GetValues<PickupTypes>(), manager.PickupRepository.GetAllContent().Select(x => x.PickupType).Order());
        foreach (var pickup in manager.PickupRepository.GetAllContent()) { Assert.Contains(pickup.TextureKey, graphics); }
        Assert.Equal(Enum.GetValues<EnemyTypes>(), manager.EnemyRepository.GetAllContent().Select(x => x.EnemyType).Order());
        foreach (var enemy in manager.EnemyRepository.GetAllContent()) { Assert.Contains(enemy.TextureKey, graphics); }

        Assert.Equal(2, manager.LevelRepository.GetKeys().Count());
        foreach (var level in manager.LevelRepository.GetAllContent())
        {
            Assert.Contains(level.AmbientSoundKey, sounds);
            Assert.Contains(level.SkyBoxTextureKey, graphics);
            foreach (var geometry in level.Geometry)
            {
                Assert.Contains(geometry.TextureKey, graphics);
                // A teleporter must point at a node that exists in its target level, and a quad's
                // light keys must name lights of the same level.
                if (geometry.IsTeleporter) { Assert.Contains(manager.LevelRepository.GetContent(geometry.TeleportTargetLevelKey).Nodes, n => n.Key == geometry.TeleportTargetNodeKey); }
                foreach (var quad in geometry.Quads) { Assert.All(quad.LightKeys, key => Assert.Contains(level.Lights, l => l.Key == key)); }
            }
            // Pickup and enemy nodes pick their definition by ChoiceKey, which must exist in the
            // matching repository.
            foreach (var node in level.Nodes.Where(n => n.NodeType == NodeTypes.Pickup)) { Assert.NotNull(manager.PickupRepository.GetContent(node.ChoiceKey)); }
            foreach (var node in level.Nodes.Where(n => n.NodeType == NodeTypes.Enemy)) { Assert.NotNull(manager.EnemyRepository.GetContent(node.ChoiceKey)); }
        }
        var everyLevel = manager.LevelRepository.GetAllContent().ToList();
        // Across both levels the enemy nodes' ChoiceKeys, sorted, equal the enum values as ints,
        // so each enemy key is placed exactly once in the shipped maps. At least one door and one
        // non-empty text node must also ship.
        Assert.Equal(Enum.GetValues<EnemyTypes>().Select(x => (int)x), everyLevel.SelectMany(l => l.Nodes).Where(n => n.NodeType == NodeTypes.Enemy).Select(n => n.ChoiceKey).Order());
        Assert.Contains(everyLevel.SelectMany(l => l.Geometry), g => g.IsDoor);
        Assert.Contains(everyLevel.SelectMany(l => l.Nodes), n => n.NodeType == NodeTypes.Text && n.Text.Length > 0);
    }
}
