/*
 * Describes an item placed in a level, copying its key, name, amount, type, ammo type key and
 * weapon key from a PickupDefinition when constructed. GetCollisionCube builds an axis-aligned box
 * beneath Position. Update, called once per Level.Update, turns ViewAngle and bobs ViewHeight
 * along a sine wave.
 */
using GameEngine.Audio;
using GameEngine.Graphics;
using RawResources.Models.Items;
using System;
using System.Numerics;

namespace FirstPersonShooter.Models
{
    public class Pickup
    {
        public static readonly int SIZE = 24;
        /// <summary>
        /// Integer division gives 24 / 8 = 3.
        /// </summary>
        public static readonly int FLOAT_HEIGHT = SIZE / 8;

        public Vector3 Position { get; private set; }
        public int Key { get; private set; }
        public string Name { get; private set; }
        public Texture Texture { get; private set; }
        public int Amount { get; private set; }

        public PickupTypes PickupType { get; private set; }
        public int AmmoTypeKey { get; private set; }
        public int WeaponKey { get; private set; }

        public float ViewHeight { get; set; }
        public float ViewAngle { get; set; }

        public Pickup(PickupDefinition definition, Texture texture, Vector3 position)
        {
            Position = position;
            Texture = texture;

            Key = definition.Key;
            Name = definition.Name;
            Amount = definition.Amount;
            PickupType = definition.PickupType;
            AmmoTypeKey = definition.AmmoTypeKey;
            WeaponKey = definition.WeaponKey;

              ViewAngle = 0;
              ViewHeight = Pickup.FLOAT_HEIGHT;

        }

        /// <summary>
        /// The box is 24 wide in X and Y, centred on Position. It spans Z from Position.Z - 25 to
        /// Position.Z - 1, so it sits wholly below Position.
        /// </summary>
        public Cube GetCollisionCube()
        {
            var width = Pickup.SIZE;
            var halfWidth = Pickup.SIZE / 2;
            var collisionH = 1;

            var minPos = new Vector3(Position.X - halfWidth, Position.Y - halfWidth, Position.Z - collisionH - width);
            var maxPos = new Vector3(Position.X + halfWidth, Position.Y + halfWidth, Position.Z - collisionH);

            return new Cube(minPos, maxPos);
        }

        public void Update()
        {
            // Each call adds PI/32, so a full turn takes 64 calls; subtracting 2π once brings the
            // angle back near zero after it passes 2π.
            this.ViewAngle += MathF.PI / 32;
            if(this.ViewAngle > (2 * Math.PI))
            {
                this.ViewAngle -= (float)(2 * Math.PI);
            }

            // ViewHeight swings between 0 and 6, which is 3 plus or minus 3, and starts at 3 as
            // set in the constructor.
            var h = MathF.Sin(this.ViewAngle) * Pickup.FLOAT_HEIGHT;
            this.ViewHeight = Pickup.FLOAT_HEIGHT + h;
        }
    }
}
