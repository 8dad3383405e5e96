/*
 * Simulates the player once per Update call. It turns input into view angles and a movement force,
 * gets the new position from the physics object and places the view camera. It then handles weapon
 * switching, pickups, the active weapon, text points, the use action, teleporters and the hurt
 * timer, in that order. Counters throttle actions across calls: weapon switches wait 10 updates,
 * the use action 15, the hurt flag lasts 6 and a jump spans 8. Geometry helpers turn Position,
 * YawAngle, PitchAngle and Height into collision boxes, a shooting ray and view-plane points.
 * Position is the feet, and Z decreases upward, so the camera and the box sit at Position.Z minus
 * Height.
 */
using FirstPersonShooter.Factories;
using FirstPersonShooter.Logic;
using GameEngine.Audio;
using GameEngine.Graphics.Models;
using GameEngine.Input;
using GameEngine.Support;
using System.Numerics;

namespace FirstPersonShooter.Models
{
    public class Player: IPhysicsEntity, ICollisionObject
    {
        /// <summary>
        /// Counts Update calls since the last weapon switch, capped at WEAPON_CHANGE_TICKER_MAX;
        /// switch input is only read once it reaches the cap.
        /// </summary>
        private int weaponChangeTicker;
        private const int WEAPON_CHANGE_TICKER_MAX = 10;

        /// <summary>
        /// True for the JUMP_TICKER_MAX updates after a jump starts, while jumpTicker runs from 1
        /// to 8.
        /// </summary>
        private bool isJumping;
        private int jumpTicker;
        private const int JUMP_TICKER_MAX = 8;

        /// <summary>
        /// Cooldown for the use action: set to 15 when Use fires and counted down each update, so
        /// Use can fire again only at 0.
        /// </summary>
        private int useTickCounter;

        /// <summary>
        /// Counts updates since the last ApplyDamage; IsHurting clears once it reaches
        /// HURT_TICKER_MAX.
        /// </summary>
        private int hurtTicker;
        private const int HURT_TICKER_MAX = 6;

        public Vector3 Position { get; set; }

        public float YawAngle { get; set; }
        public float PitchAngle { get; set; }

        public Inventory Inventory { get; private set; }
        public Weapon ActiveWeapon { get; set; }
        public HealthStats HealthStats { get; private set; }
        /// <summary>
        /// Half the side of the square collision footprint, so 8 gives a 16 by 16 box.
        /// </summary>
        private readonly float halfWidth = 8;

        public ViewCamera ViewCamera { get; private set; }

        public Vector3 Force { get; set; }
        public float Height { get; private set; }

        public bool IsDead { get; set; }
        public bool IsVictorious { get; set; }

        public bool IsHurting { get; set; }

        public bool IsTextAvailableToRead { get; private set; }


        public Player()
        {
            this.Position = new Vector3(0);
            this.ActiveWeapon = null;
            this.Height = 32;
            this.YawAngle = 0;
            this.PitchAngle = 0;

            this.ViewCamera = new ViewCamera();
            this.HealthStats = new HealthStats();
            this.Inventory = new Inventory();

            this.Force = new Vector3(0);

            this.isJumping = false;
            this.jumpTicker = 0;

            this.weaponChangeTicker = 0;

            this.IsHurting = false;
            this.hurtTicker = 0;

            this.IsTextAvailableToRead = false;
        }

        public void Update(MyGame game, GameState gameState, InputState inputState)
        {
            // A dead player is frozen: returning here skips movement, camera, weapons and every
            // later step of the update.
            if (this.HealthStats.IsDead())
            {
                this.IsDead = true;
                return;
            }

            Vector3 movementForce = GetMovementInputForce(inputState, gameState.Physics);

            // The horizontal force is replaced each tick by input, but this tick's jump force is
            // added to whatever Z force is still stored, so vertical force left in Force from
            // earlier updates carries over.
            this.Force = new Vector3(movementForce.X, movementForce.Y, movementForce.Z + this.Force.Z);
            Vector3 newPosition = gameState.Physics.GetNewPosition(this, true);

            this.Position = newPosition;

            // The camera is placed after the position update so it follows this tick's new
            // position.
            SetViewCamera();


            // Increment, then check: after a switch resets the ticker to 0, ten more updates pass
            // before the next switch input is read.
            if(this.weaponChangeTicker < WEAPON_CHANGE_TICKER_MAX)
            {
                this.weaponChangeTicker++;
            }

            if (this.weaponChangeTicker == WEAPON_CHANGE_TICKER_MAX)
            {
                CheckToChangeWeapon(inputState);
            }
           
            // Pickups need a level and both factories; without them this step is skipped for the
            // tick.
            if (gameState.ActiveLevel != null && game.WeaponFactory != null && game.AmmoTypeFactory != null)
            {
                CheckForPickups(gameState.ActiveLevel, gameState.CollisionDetector, game.SoundManager, game.WeaponFactory, game.AmmoTypeFactory);
            }

            if (this.ActiveWeapon != null)
            {
                this.ActiveWeapon.Update(gameState, inputState);
            }

            // Refreshed every update, so IsTextAvailableToRead reflects the spot 16 units in front
            // of the player.
            UpdateTextAvailability(gameState);

            // Trace: Use sets the counter to 15 and the decrement below drops it to 14 in the same
            // call, so Use can fire again on the 15th update.
            if (inputState.Use && this.useTickCounter == 0)
            {
                this.useTickCounter = 15;
                UseEnvironment(game, gameState);
            }

            if(this.useTickCounter > 0)
            {
                this.useTickCounter--;
            }

            CheckForTeleporters(game, gameState);

            // IsHurting stays true for six updates after damage: the ticker reaches 6 on the sixth
            // call and clears the flag.
            if (this.IsHurting)
            {
                this.hurtTicker++;
                if(this.hurtTicker >= HURT_TICKER_MAX)
                {
                    this.IsHurting = false;
                }
            }
        }

        private void CheckForTeleporters(MyGame game, GameState gameState)
        {
            TeleportActivator teleportActivator = new TeleportActivator(game, gameState);
            teleportActivator.CheckForAndUseTeleporter(this, GetCollisionCube());
        }

        private void UpdateTextAvailability(GameState gameState)
        {
            Vector3 searchPosition = GetSearchPosition();

            Cube collisionCube = GetCollisionCubeAtPosition(searchPosition);

            TextPointReader textPointReader = new TextPointReader(gameState);
            this.IsTextAvailableToRead = textPointReader.IsTextAvailableToRead(collisionCube);
        }

        /// <summary>
        /// Point 16 units ahead at foot height along the forward vector (cos yaw, -sin yaw).
        /// Example: yaw 0 gives Position + (16, 0, 0), and yaw π/2 gives Position + (0, -16, 0).
        /// </summary>
        private Vector3 GetSearchPosition()
        {
            float offsetDistanceX = 16 * MathF.Cos(this.YawAngle);
            float offsetDistanceY = -16 * MathF.Sin(this.YawAngle);

            return new Vector3(this.Position.X + offsetDistanceX, this.Position.Y + offsetDistanceY, this.Position.Z);
        }

        private void UseEnvironment(MyGame game, GameState gameState)
        {
            Vector3 searchPosition = GetSearchPosition();

            Cube collisionCube = GetCollisionCubeAtPosition(searchPosition);

            DoorOpener doorOpener = new DoorOpener(game, gameState);
            bool successful = doorOpener.AttemptToUseDoor(this.Inventory, collisionCube);

            TextPointReader textPointReader = new TextPointReader(gameState);
            // The || short-circuits, so a text point is only tried when no door was used, and the
            // grunt plays only when neither succeeds.
            if (successful || textPointReader.AttemptToReadText(collisionCube))
            {

            }
            else
            {
                Sound? sound = game.SoundManager.GetSoundByName("sounds/grunt.wav");
                sound?.Play();
            }
        }

        private void CheckToChangeWeapon(InputState inputState)
        {
            // -1 means no selection; prevWeaponKey stays -1 when no weapon is active.
            int weaponKey = -1;
            int prevWeaponKey = -1;

            if (this.ActiveWeapon != null)
            {
                prevWeaponKey = this.ActiveWeapon.InventorySlot;
            }

            // Number keys are tested in order and win over next and previous; only one selection
            // is taken per check.
            if (inputState.Weapon1)
            {
                weaponKey = 1;
            } else if (inputState.Weapon2)
            {
                weaponKey = 2;
            } else if (inputState.Weapon3)
            {
                weaponKey = 3;
            } else if (inputState.Weapon4)
            {
                weaponKey = 4;
            } else if (inputState.Weapon5)
            {
                weaponKey = 5;
            } else if (inputState.Weapon6)
            {
                weaponKey = 6;
            } else if (inputState.Weapon7)
            {
                weaponKey = 7;
            } else if (inputState.Weapon8)
            {
                weaponKey = 8;
            } else if (inputState.Weapon9)
            {
                weaponKey = 9;
            } else if (inputState.NextWeapon)
            {
                weaponKey = this.Inventory.GetNextWeapon(prevWeaponKey);
            } else if (inputState.PreviousWeapon)
            {
                weaponKey = this.Inventory.GetPreviousWeapon(prevWeaponKey);
            }

            // Switches only to a different slot the inventory holds; the ticker reset then blocks
            // further switches for ten updates.
            if (weaponKey != -1 && prevWeaponKey != weaponKey && this.Inventory.HasWeaponInSlot(weaponKey))
            {
                this.ActiveWeapon = this.Inventory.Weapons[weaponKey];
                this.weaponChangeTicker = 0;
            }
        }

        private void CheckForPickups(
            Level level,
            CollisionDetector collisionDetector,
            SoundManager soundManager,
            WeaponFactory weaponFactory,
            AmmoTypeFactory ammoTypeFactory)
        {
            Cube cube = GetCollisionCubeAtPosition(this.Position);
            IList<Pickup> collisionPickups = collisionDetector.GetPickupCollisionsWith(cube);

            if(collisionPickups.Count > 0)
            {
                // The sound is looked up once and played for each pickup actually collected; a
                // pickup the collector refuses stays in the level.
                Sound? sound = soundManager.GetSoundByName("sounds/pickup.wav");

                foreach (Pickup pickup in collisionPickups)
                {
                    PickupCollector pickupCollector = new PickupCollector(this, weaponFactory, ammoTypeFactory);

                    if (pickupCollector.Collect(pickup))
                    {
                        level.Pickups.Remove(pickup);
                        sound?.Play();
                    }
                }
            }
        }

        private Vector3 GetMovementInputForce(InputState inputState, Physics physics)
        {
            // Keyboard turning wins over mouse turning. TurnLeft adds 0.1 radian per update, while
            // a mouse X movement of 20 subtracts 0.01 × 20 = 0.2.
            float yawDelta = 0.1f;
            float mouseTurnFactor = 0.01f;

            if (inputState.TurnLeft)
            {
                this.YawAngle = MathExtensions.FixYawAngle(this.YawAngle + yawDelta);
            } else if (inputState.TurnRight)
            {
                this.YawAngle = MathExtensions.FixYawAngle(this.YawAngle - yawDelta);
            } else if (inputState.MouseMovement.X != 0)
            {
                this.YawAngle = MathExtensions.FixYawAngle(this.YawAngle - mouseTurnFactor * inputState.MouseMovement.X);
            }

            // Pitch follows mouse Y on its own, whatever happened to yaw, and goes through
            // FixPitchAngle.
            if(inputState.MouseMovement.Y != 0)
            {
                this.PitchAngle = MathExtensions.FixPitchAngle(this.PitchAngle + (mouseTurnFactor * inputState.MouseMovement.Y));
            }

            float forceX = 0;
            float forceY = 0;
            float forceZ = 0;
            float speed = 4;

            // Forward is (cos yaw, -sin yaw) × 4 and back is its negation; Up wins over Down.
            if (inputState.Up)
            {
                forceX = (MathF.Cos(this.YawAngle)) * speed;
                forceY = -1 * (MathF.Sin(this.YawAngle)) * speed;
            }else if (inputState.Down)
            {
                forceX = -1 * (MathF.Cos(this.YawAngle)) * speed;
                forceY = (MathF.Sin(this.YawAngle)) * speed;
            }

            // Strafing rotates the forward vector by ±π/2 and adds it, so at yaw 0 StrafeLeft
            // gives (0, -4). Forward and strafe are summed without rescaling, so diagonal movement
            // has length 4√2 ≈ 5.66.
            if (inputState.StrafeLeft)
            {
                float leftAngleRadians = MathExtensions.FixYawAngle(this.YawAngle + (MathF.PI / 2));
                forceX += MathF.Cos(leftAngleRadians) * speed;
                forceY += -1 * (MathF.Sin(leftAngleRadians)) * speed;

            } else if (inputState.StrafeRight)
            {
                float rightAngleRadians = MathExtensions.FixYawAngle(this.YawAngle - (MathF.PI / 2));
                forceX += MathF.Cos(rightAngleRadians) * speed;
                forceY += -1 * (MathF.Sin(rightAngleRadians)) * speed;
            }

            // A jump only starts on the ground, and it restarts the 8-update arc.
            if (inputState.Jump && physics.IsOnGround(this))
            {
                this.isJumping = true;
                this.jumpTicker = 0;
            }

            if (this.isJumping)
            {
                this.jumpTicker++;
                // 0 to 1
                float jumpPosition = (float)this.jumpTicker / JUMP_TICKER_MAX;

                float scalar = 0.15f;
                float maxForce = 4.5f;

                // The curve p(1-p)² is zero at p = 0 and p = 1 and largest near p = 1/3; the sign
                // is negative because Z decreases upward. Example: tick 1 (p = 0.125) gives about
                // -2.87, tick 3 gives about -4.39, and tick 8 gives 0 and ends the jump.
                forceZ = -1 * (jumpPosition * (1 - jumpPosition) * (1 - jumpPosition) / scalar) * maxForce;

                if(jumpTicker >= JUMP_TICKER_MAX)
                {
                    this.isJumping = false;
                }
            }

            return new Vector3(forceX, forceY, forceZ);
        }

        private void SetViewCamera()
        {
            // The eye sits Height above the feet, which is Position.Z minus Height.
            float height = -1 * Height;
            this.ViewCamera.Position = this.Position + new Vector3(0, 0, height);

            // Pitch is shifted by π/2: a PitchAngle of π/2 gives the level direction (cos yaw,
            // -sin yaw, 0), while 0 gives (0, 0, -1).
            float adjustedPitch = (float)(this.PitchAngle - (Math.PI / 2));

            float dirX = (float)(Math.Cos(this.YawAngle) * Math.Cos(adjustedPitch));
            float dirY = (float)(Math.Sin(this.YawAngle) * -1 * Math.Cos(adjustedPitch));
            float dirZ = (float)Math.Sin(adjustedPitch);

            Vector3 viewDirection = Vector3.Normalize(new Vector3(dirX, dirY, dirZ));

            this.ViewCamera.Direction = viewDirection;
        }

        /// <summary>
        /// A box 16 by 16 across and Height tall, with its top 1 unit below point.Z. Example: point
        /// (0, 0, 100) with Height 32 gives min (-8, -8, 67) and max (8, 8, 99).
        /// </summary>
        public Cube GetCollisionCubeAtPosition(Vector3 point)
        {
            const float collisionHeightAdjustment = 1;

            Vector3 minPoint = new Vector3(point.X - this.halfWidth, point.Y - this.halfWidth, point.Z - collisionHeightAdjustment - this.Height);
            Vector3 maxPoint = new Vector3(point.X + this.halfWidth, point.Y + this.halfWidth, point.Z - collisionHeightAdjustment);

            return new Cube(minPoint, maxPoint);
        }

        /// <summary>
        /// Three points 128 units behind the player, opposite the facing vector. The first and
        /// second are 5 units to the left and right of that spot, and the third is at its centre
        /// with Z reduced by 5, so together they span a plane across the yaw direction.
        /// </summary>
        public Vector3[] GetViewPlane()
        {
            Vector3[] viewPlane = { 
                new Vector3(), new Vector3(), new Vector3()
            };

            float distance = 128.0f;

            float viewPlaneAngle = 0;
            float xAdjustment = 0;
            float yAdjustment = 0;
            float x = 0;
            float y = 0;
            float z = 0;

            viewPlaneAngle = MathExtensions.FixYawAngle(this.YawAngle + (MathF.PI / 2));
            xAdjustment = ((MathF.Cos(viewPlaneAngle)) * 5);
            yAdjustment = -1 * ((MathF.Sin(viewPlaneAngle)) * 5);
            x = this.Position.X + xAdjustment + (-1 * MathF.Cos(this.YawAngle) * distance);
            y = this.Position.Y + yAdjustment + ((MathF.Sin(this.YawAngle)) * distance);
            z = this.Position.Z;

            viewPlane[0] = new Vector3(x, y, z);

            viewPlaneAngle = MathExtensions.FixYawAngle(this.YawAngle - (MathF.PI / 2));
            xAdjustment = ((MathF.Cos(viewPlaneAngle)) * 5);
            yAdjustment = -1 * ((MathF.Sin(viewPlaneAngle)) * 5);
            x = this.Position.X + xAdjustment + (-1 * MathF.Cos(this.YawAngle) * distance);
            y = this.Position.Y + yAdjustment + ((MathF.Sin(this.YawAngle)) * distance);
            z = this.Position.Z;

            viewPlane[1] = new Vector3(x, y, z);

            x = this.Position.X + (-1 * MathF.Cos(this.YawAngle) * distance);
            y = this.Position.Y + ((MathF.Sin(this.YawAngle)) * distance);
            z = this.Position.Z - 5;

            viewPlane[2] = new Vector3(x, y, z);

            return viewPlane;
        }

        public Vector3 GetShootingOrigin()
        {
            float halfWidthSquared = this.halfWidth * this.halfWidth;

            // √(64 + 64) + 8 + 1 ≈ 20.31, which is more than the footprint's horizontal
            // half-diagonal of about 11.31.
            float forwardDistance = MathF.Sqrt(halfWidthSquared + halfWidthSquared) + this.halfWidth + 1;

            float x = this.Position.X;
            float y = this.Position.Y;
            // The shot starts 99% of Height above the feet: with Height 32, that is Position.Z -
            // 31.68.
            float z = this.Position.Z - this.Height * 9.9f / 10.0f;

            Vector3 origin = new Vector3(x, y, z);

            Vector3 direction = GetShootingDirection();

            return origin + (direction * forwardDistance);
        }

        /// <summary>
        /// Uses the same formula as SetViewCamera, so shots follow the camera's view direction.
        /// </summary>
        public Vector3 GetShootingDirection()
        {
            float adjustedPitch = this.PitchAngle - (MathF.PI / 2);
            float directionX = MathF.Cos(this.YawAngle) * MathF.Cos(adjustedPitch);
            float directionY = -1 * MathF.Sin(this.YawAngle) * MathF.Cos(adjustedPitch);
            float directionZ = MathF.Sin(adjustedPitch);

            return Vector3.Normalize(new Vector3(directionX, directionY, directionZ));
        }

        public Cube GetCollisionCube()
        {
            return GetCollisionCubeAtPosition(this.Position);
        }

        public void ApplyDamage(MyGame game, int damage)
        {
            // The ratio uses the armor held before this hit: full armor means no health loss, and
            // no armor means full damage. Example: Armor 50 of 100 and damage 30 give ratio 0.5,
            // 30 armor consumed and 15 health lost.
            float armorRatio = 1 - ((float)this.HealthStats.Armor / this.HealthStats.MaxArmor);
            int armorConsumed = 0;

            if(this.HealthStats.Armor > 0)
            {
                // Armor consumed is min(damage, Armor).
                if(damage > this.HealthStats.Armor)
                {
                    armorConsumed = this.HealthStats.Armor;
                } else
                {
                    armorConsumed = damage;
                }
            }

            // The cast truncates, so 5 × 0.5 = 2.5 costs 2 health.
            int healthLost = (int)(damage * armorRatio);

            this.HealthStats.AddArmor(-1 * armorConsumed);
            this.HealthStats.AddHealth(-1 * healthLost);
            
            Sound? sound = game.SoundManager.GetSoundByName("sounds/damage.wav");
            sound?.Play();

            // Restarts the six-update hurt window even if one is already running.
            this.IsHurting = true;
            this.hurtTicker = 0;
        }
    }
}
