namespace RawResources.Models.Items;

/// <summary>
/// An item lying in a level: what it gives, how much, and the ammunition type or weapon it names.
/// </summary>
public class PickupDefinition
{
    public int Key { get; set; }
    public string Name { get; set; }
    public int TextureKey { get; set; }
    public int Amount { get; set; }
    public PickupTypes PickupType { get; set; }
    public int AmmoTypeKey { get; set; }
    public int WeaponKey { get; set; }

    public PickupDefinition()
    {
        // Key -1 means not yet stored.
        Key = -1;
        Name = string.Empty;
        TextureKey = 0;
        Amount = 0;
        PickupType = PickupTypes.Health;
        AmmoTypeKey = 0;
        WeaponKey = 0;
    }
    public override string ToString()
    {
        return Name;
    }
}
