/*
 * Holds one enemy's stats, size, texture and drop settings; new instances get Key, TextureKey and
 * PickupKey of -1, Width 16, Depth 16, Height 32, no damage and a passive type, and ToString
 * returns the Name.
 */
namespace RawResources.Models.Levels;

public class EnemyDefinition
{
    public int Key { get; set; }
    public string Name { get; set; }
    public int Health { get; set; }
    public int TextureKey { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public int Depth { get; set; }
    public EnemyTypes EnemyType { get; set; }
    public int Damage { get; set; }
    public int PickupKey { get; set; }
    public float DropRate { get; set; }

    public EnemyDefinition()
    {
        // Health is not set here, so a new enemy starts with 0 health.
        Key = -1;
        Name = "";
        Height = 32;
        Width = 16;
        Depth = 16;
        TextureKey = -1;
        Damage = 0;
        EnemyType = EnemyTypes.Passive;
        PickupKey = -1;
        DropRate = 0;
    }

    public override string ToString()
    {
        return Name;
    }
}
