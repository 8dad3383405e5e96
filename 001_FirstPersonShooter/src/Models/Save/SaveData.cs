/*
 * Top-level record of the active level key, the player placement and lists of enemy and pickup
 * placements; the constructor gives each member an empty instance, so none starts null.
 */
namespace FirstPersonShooter.Models.Save
{
    public class SaveData
    {
        public int ActiveLevelKey { get; set; }
        public PlayerPlacement PlayerPlacement { get; set; }
        public List<EnemyPlacement> EnemyPlacements { get; set; }
        public List<PickupPlacement> PickupPlacements { get; set; }

        public SaveData()
        {
            this.PlayerPlacement = new PlayerPlacement();
            this.EnemyPlacements = new List<EnemyPlacement>();
            this.PickupPlacements = new List<PickupPlacement>();
        }
    }
}
