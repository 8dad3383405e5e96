/*
 * Holds one ammo type's settings as mutable properties; a new instance starts with Key -1, zero
 * starting and max amounts and the single-shot accurate gun type, and ToString shows the Name.
 */
namespace RawResources.Models.Items;

public class AmmoTypeDefinition
{
    public int Key { get; set; }
    public string Name { get; set; }
    public int StartingAmount { get; set; }
    public int MaxAmount { get; set; }
    public ShootingTypes ShootingType { get; set; }

    public AmmoTypeDefinition()
    {
        Key = -1;
        Name = string.Empty;
        StartingAmount = 0;
        MaxAmount = 0;
        ShootingType = ShootingTypes.Gun_SingleShotAccurate;
    }
    public override string ToString()
    {
        return Name;
    }
}
