/*
 * Health and Armor are two independent clamped pairs. Every change to a value goes through
 * SetHealth or SetArmor, which clamp against the current maximum, and the maximums change only
 * through SetAll.
 */
namespace FirstPersonShooter.Models
{
    /// <summary>
    /// Health and armour with their maximums; both stay between 0 and their maximum.
    /// </summary>
    public class HealthStats
    {
        public int Health { get; private set; }
        public int MaxHealth { get; private set; }
        public int Armor { get; private set; }
        public int MaxArmor { get; private set; }

        public HealthStats()
        {
            Health = 0;
            MaxHealth = 0;
            Armor = 0;
            MaxArmor = 0;
        }

        public void SetAll(int health, int maxHealth, int armor, int maxArmor)
        {
            // Maximums are set before the values because clamping reads them: SetAll(100, 100, 0,
            // 50) on a new object would otherwise clamp health against MaxHealth 0 and give 0.
            MaxHealth = maxHealth;
            MaxArmor = maxArmor;
            SetHealth(health);
            SetArmor(armor);
        }

        public void SetHealth(int health)
        {
            // A negative MaxHealth makes Math.Clamp throw ArgumentException, since the minimum
            // would exceed the maximum.
            Health = Math.Clamp(health, 0, MaxHealth);
        }

        public void SetArmor(int armor)
        {
            Armor = Math.Clamp(armor, 0, MaxArmor);
        }

        /// <summary>
        /// A negative amount takes away.
        /// </summary>
        public void AddHealth(int amount)
        {
            // Armor is not consulted, so damage passed here reduces only health.
            SetHealth(Health + amount);
        }

        public void AddArmor(int amount)
        {
            SetArmor(Armor + amount);
        }

        public bool IsDead()
        {
            // A new object that was never set counts as dead, with Health 0.
            return Health <= 0;
        }
    }
}
