/*
 * Renders one frame from the assigned GameState: the sky box, then the world, the weapon, the HUD
 * and the reading panel. World drawing has three passes: cache layer 1 blocks, then sprites
 * (enemies, pickups, bullets, decals, doors, effects), then cache layer 2 blocks. Each pass is
 * grouped by BatchIdentifier and drawn one batch at a time with the player's ViewCamera and the
 * level's ambient light. UI quads come from QuadHelper, which turns pixel or -1..1 rectangles into
 * four corners at a given depth. Depth values range from 0.9999 for the sky box down to 0 for HUD
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

using GameEngine.Graphics;
using GameEngine.Graphics.Models;

using FirstPersonShooter.Models;

namespace FirstPersonShooter.Controls
{
	public class PlayerCamera
	{
		/// <summary>
		/// Read on every call; while it is null, Draw and every private draw step return without
		/// drawing anything.
		/// </summary>
		public GameState GameState { get; set; }

		private readonly GraphicsDevice graphicsDevice;
		private readonly TextureManager textureManager;
		private readonly FontRenderer fontRenderer;
		/// <summary>
		/// Shares the game's graphics device so pixel-to-relative conversion uses the current
		/// screen size.
		/// </summary>
		private readonly QuadHelper quadHelper;

		/// <summary>
		/// Used in two ways by both block passes: cast to int as a square range filter on cache
		/// keys, and as a Euclidean distance cut-off from the player.
		/// </summary>
		private readonly float MAX_DRAW_DISTANCE = 4196f;

		/// <summary>
		/// The device, texture manager and font renderer are read from the game once here, so they
		/// must already exist when the camera is built.
		/// </summary>
		public PlayerCamera(MyGame game)
		{
			this.graphicsDevice = game.GraphicsDevice;
			this.textureManager = game.TextureManager;
			this.fontRenderer = game.FontRenderer;
			this.quadHelper = new QuadHelper(game.GraphicsDevice);
		}

		public void Draw()
		{
			if (this.GameState == null)
			{
				return;
			}

			this.DrawSkyBox();

			// Each of the following steps checks its own null preconditions and silently skips
			// drawing when one fails.
			this.DrawWorld();
			this.DrawWeapon();
			this.DrawHud();
			this.DrawReadingText();
		}

		/// <summary>
		/// Draws the NodeReader text over a centered panel while IsReading is set, rendering the
		/// string again on every call.
		/// </summary>
		private void DrawReadingText()
		{
			if (this.GameState == null)
			{
				return;
			}

			if (this.GameState.NodeReader.IsReading == false)
			{
				return;
			}

			var font = "kongtext";
			var size = 24;

			var text = this.GameState.NodeReader.Text;
			int readerHeight = 200;
			int readerWidth = 300;
			// Margin the panel extends past the reader box; half of it (integer 12) offsets the
			// text from the box edge.
			int tolerance = 25;

			var border = textureManager.GetTextureByName("graphics/ui/hud-background.png");
			var textTexture = fontRenderer.RenderString(font, text, size, 192, 192, 192);

			if (border != null)
			{
				// The panel spans 2*(300+25) = 650 by 2*(200+25) = 450 pixels around the centre;
				// on a 1280x720 screen that is (315,135) to (965,585).
				var p1 = new Vector2(graphicsDevice.ScreenWidth / 2 - readerWidth - tolerance, graphicsDevice.ScreenHeight / 2 - readerHeight - tolerance);
				var p2 = new Vector2(graphicsDevice.ScreenWidth / 2 + readerWidth + tolerance, graphicsDevice.ScreenHeight / 2 + readerHeight + tolerance);

				float depth = 0.00001f;

				var quad = quadHelper.MakeQuadForUIFromAbsolute(border, p1, p2, depth);
				graphicsDevice.DrawQuadRelative(quad);
			}

			if (textTexture != null)
			{
				// The text starts 300 px left of centre, and its far y edge lands at centre + 200
				// - 12; on 720 px height with a 24 px tall texture, y runs from 524 to 548.
				var p1 = new Vector2(graphicsDevice.ScreenWidth / 2 - readerWidth, graphicsDevice.ScreenHeight / 2 + readerHeight - (tolerance / 2) - textTexture.Height);
				var p2 = p1 + new Vector2(textTexture.Width, textTexture.Height);

				// The text gets a smaller depth than its panel (0.00001).
				float depth = 0.000001f;

				var quad = quadHelper.MakeQuadForUIFromAbsolute(textTexture, p1, p2, depth);
				graphicsDevice.DrawQuadRelative(quad);
			}

		}

		/// <summary>
		/// Draws, in order, the muzzle flash (when shown), the weapon sprite and a full-screen
		/// blood overlay while the player is hurting. The weapon and the overlay share depth 0.01,
		/// and the flash uses 0.1.
		/// </summary>
		private void DrawWeapon()
		{
			if (this.GameState == null)
			{
				return;
			}

			if (this.GameState.Player == null)
			{
				return;
			}
			float depth = 0.01f;

			var player = this.GameState.Player;

			var weapon = player.ActiveWeapon;
			if (weapon == null)
			{
				return;
			}

			var weaponTexture = weapon.Texture;

			if (weaponTexture == null)
			{
				return;
			}

			if (weapon.ShowMuzzleFlash() == true)
			{
				var flashTexture = weapon.MuzzleFlashTexture;

				if (flashTexture != null)
				{
					// The weapon supplies rectangles already in -1..1 relative coordinates, so no
					// pixel conversion is done.
					var (muzzleP1, muzzleP2) = weapon.GetMuzzleFlashDrawRect();

					var quad = quadHelper.MakeQuadForUIFromRelative(flashTexture, muzzleP1, muzzleP2, 0.1f);
					graphicsDevice.DrawQuadRelative(quad);
				}
			}

			var (p1, p2) = weapon.GetDrawRect();

			var normalQuad = quadHelper.MakeQuadForUIFromRelative(weaponTexture, p1, p2, depth);

			graphicsDevice.DrawQuadRelative(normalQuad);

			if (player.IsHurting == true)
			{
				var bloodTexture = textureManager.GetTextureByName("graphics/ui/blood.png");

				if (bloodTexture != null)
				{
					// (-1,-1) to (1,1) in relative coordinates covers the whole screen.
					var a1 = new Vector2(-1, -1);
					var a2 = new Vector2(1, 1);

					normalQuad = quadHelper.MakeQuadForUIFromRelative(bloodTexture, a1, a2, depth);
					graphicsDevice.DrawQuadRelative(normalQuad);
				}
			}
		}

		/// <summary>
		/// Draws the centre marker, the health and armor lines at the left, ammo at the right, and
		/// a centred bar of key letters and weapon slot numbers. Each text sits on the
		/// hud-background texture stretched to the same rectangle, with the border at depth 0.0001
		/// and the text at 0. Nothing is drawn if that border texture is missing.
		/// </summary>
		private void DrawHud()
		{
			if (this.GameState == null)
			{
				return;
			}

			float depth = 0.0001f;
			var player = this.GameState.Player;

			if (player == null)
			{
				return;
			}

			var weapon = player.ActiveWeapon;

			var border = textureManager.GetTextureByName("graphics/ui/hud-background.png");

			if (border == null)
			{
				return;
			}

			int size = 24;
			Quad quad;
			Texture texture;

			string font = "kongtext";
			string text;
			Vector2 p1, p2;
			int leftX, rightX;

			//CENTER HUD
			if (player.IsTextAvailableToRead == true)
			{
				// The magnifier replaces the crosshair while readable text is available; it is
				// 32x32 pixels, and the crosshair is 64x64.
				var magnifierTexture = textureManager.GetTextureByName("graphics/ui/magnifier.png");

				if (magnifierTexture != null)
				{
					p1 = new Vector2(graphicsDevice.ScreenWidth / 2 - 16, graphicsDevice.ScreenHeight / 2 - 16);
					p2 = new Vector2(graphicsDevice.ScreenWidth / 2 + 16, graphicsDevice.ScreenHeight / 2 + 16);

					quad = quadHelper.MakeQuadForUIFromAbsolute(magnifierTexture, p1, p2, depth);
					graphicsDevice.DrawQuadRelative(quad);
				}
			}
			else
			{
				if (weapon != null && weapon.CrosshairTexture != null)
				{
					texture = weapon.CrosshairTexture;

					p1 = new Vector2(graphicsDevice.ScreenWidth / 2 - 32, graphicsDevice.ScreenHeight / 2 - 32);
					p2 = new Vector2(graphicsDevice.ScreenWidth / 2 + 32, graphicsDevice.ScreenHeight / 2 + 32);

					quad = quadHelper.MakeQuadForUIFromAbsolute(texture, p1, p2, depth);
					graphicsDevice.DrawQuadRelative(quad);
				}
			}

			//TOP LEFT HUD
			//HEALTH
			text = $"H:{player.HealthStats.Health}/{player.HealthStats.MaxHealth}";
			texture = fontRenderer.RenderString(font, text, size, 192, 192, 192);

			// Health sits one row (24 px) below armor, which starts at pixel 0; the width follows
			// the rendered text.
			p1 = new Vector2(0, size);
			p2 = new Vector2(texture.Width, size + texture.Height);

			quad = quadHelper.MakeQuadForUIFromAbsolute(border, p1, p2, depth);
			graphicsDevice.DrawQuadRelative(quad);
			quad = quadHelper.MakeQuadForUIFromAbsolute(texture, p1, p2, 0f);
			graphicsDevice.DrawQuadRelative(quad);

			//ARMOR
			text = $"A:{player.HealthStats.Armor}/{player.HealthStats.MaxArmor}";
			texture = fontRenderer.RenderString(font, text, size, 192, 192, 192);

			p1 = new Vector2(0, 0);
			p2 = new Vector2(texture.Width, texture.Height);

			quad = quadHelper.MakeQuadForUIFromAbsolute(border, p1, p2, depth);
			graphicsDevice.DrawQuadRelative(quad);
			quad = quadHelper.MakeQuadForUIFromAbsolute(texture, p1, p2, 0f);
			graphicsDevice.DrawQuadRelative(quad);

			//TOP RIGHT HUD
			//AMMO
			if (weapon != null)
			{
				text = $"{weapon.CurrentAmmo}/{player.Inventory.GetAmmo(weapon.AmmoTypeKey)}";
				texture = fontRenderer.RenderString(font, text, size, 192, 192, 192);

				// Right-aligned: for a 120 px wide ammo text on a 1280 px screen, the box spans x
				// 1160 to 1280.
				leftX = graphicsDevice.ScreenWidth - texture.Width;
				rightX = graphicsDevice.ScreenWidth;

				p1 = new Vector2(leftX, 0);
				p2 = new Vector2(rightX, texture.Height);

				quad = quadHelper.MakeQuadForUIFromAbsolute(border, p1, p2, depth);
				graphicsDevice.DrawQuadRelative(quad);
				quad = quadHelper.MakeQuadForUIFromAbsolute(texture, p1, p2, 0f);
				graphicsDevice.DrawQuadRelative(quad);
			}


			// The bar width counts inventory items plus a single slot when any key is held. For
			// example, 4 slots give 96 px, starting at 640 - 48 = 592 on a 1280 px screen.
			var itemCount = player.Inventory.GetInventoryCount();

			if (player.Inventory.HasKeys() == true)
			{
				itemCount++;
			}

			var itemsWidth = itemCount * size;
			var startX = (graphicsDevice.ScreenWidth / 2) - (itemsWidth / 2);
			int offset = 0;

			p1 = new Vector2(startX, 0);
			p2 = new Vector2(startX + itemsWidth, size);
			quad = quadHelper.MakeQuadForUIFromAbsolute(border, p1, p2, depth);
			graphicsDevice.DrawQuadRelative(quad);

			//KEYS
			if (player.Inventory.HasRedKey == true)
			{
				text = "R";
				texture = fontRenderer.RenderString(font, text, size, 192, 0, 0);

				// Each key letter is stretched into the next 24x24 slot, and offset then advances
				// one slot.
				p1 = new Vector2(startX + offset * size, 0);
				p2 = new Vector2(startX + offset * size + size, size);

				quad = quadHelper.MakeQuadForUIFromAbsolute(texture, p1, p2, 0f);
				graphicsDevice.DrawQuadRelative(quad);

				offset++;
			}

			if (player.Inventory.HasGreenKey == true)
			{
				text = "G";
				texture = fontRenderer.RenderString(font, text, size, 0, 192, 0);

				p1 = new Vector2(startX + offset * size, 0);
				p2 = new Vector2(startX + offset * size + size, size);

				quad = quadHelper.MakeQuadForUIFromAbsolute(texture, p1, p2, 0f);
				graphicsDevice.DrawQuadRelative(quad);

				offset++;
			}

			if (player.Inventory.HasBlueKey == true)
			{
				text = "B";
				texture = fontRenderer.RenderString(font, text, size, 0, 0, 255);

				p1 = new Vector2(startX + offset * size, 0);
				p2 = new Vector2(startX + offset * size + size, size);

				quad = quadHelper.MakeQuadForUIFromAbsolute(texture, p1, p2, 0f);
				graphicsDevice.DrawQuadRelative(quad);

				offset++;
			}

			// After the key letters, one more slot is skipped, which leaves a gap before the
			// weapon numbers.
			if (player.Inventory.HasKeys() == true)
			{
				offset++;
			}

			//WEAPONS
			var weapons = player.Inventory.Weapons.Values.OrderBy(x => x.InventorySlot);

			foreach (var item in weapons)
			{
				text = item.InventorySlot.ToString();

				if (item == player.ActiveWeapon)
				{
					texture = fontRenderer.RenderString(font, text, size, 160, 160, 0);
				}
				else
				{
					texture = fontRenderer.RenderString(font, text, size, 192, 192, 192);
				}

				p1 = new Vector2(startX + offset * size, 0);
				p2 = new Vector2(startX + offset * size + size, size);

				quad = quadHelper.MakeQuadForUIFromAbsolute(texture, p1, p2, 0f);
				graphicsDevice.DrawQuadRelative(quad);

				offset++;
			}
		}

		/// <summary>
		/// Scrolls the level sky texture horizontally with the player's yaw, using two side-by-side
		/// screen-wide quads sent in a single draw call.
		/// </summary>
		private void DrawSkyBox()
		{
			if (this.GameState == null)
			{
				return;
			}
			if (this.GameState.ActiveLevel == null)
			{
				return;
			}

			var skyBoxTexture = this.GameState.ActiveLevel.SkyBoxTexture;

			if (skyBoxTexture == null)
			{
				return;
			}

			float depth = 0.9999f;

			var quads = new Quads();

			var playerViewAngle = this.GameState.Player != null ? this.GameState.Player.YawAngle : 0;
			// A full turn (2π) maps to a shift of 2, which is one screen width in relative units.
			// For yaw π/2, shift = 0.5, so the quads span x -0.5..1.5 and -2.5..-0.5 and together
			// fill -1..1.
			var modifier = playerViewAngle / (MathF.PI * 2);
			var shift = modifier * 2;

			// Y is given from 1 to -1, the reverse of the UI rectangles, so the corner order is
			// vertically flipped compared with them.
			var p1 = new Vector2(-1f + shift, 1f);
			var p2 = new Vector2(1f + shift, -1f);

			quads.Add(quadHelper.MakeQuadForUIFromRelative(skyBoxTexture, p1, p2, depth));

			p1 = new Vector2(-1f + shift - 2, 1f);
			p2 = new Vector2(1f + shift - 2, -1f);

			quads.Add(quadHelper.MakeQuadForUIFromRelative(skyBoxTexture, p1, p2, depth));

			graphicsDevice.DrawQuadsRelative(quads);
		}

		/// <summary>
		/// Runs three build-batch-draw passes in a fixed order: cache layer 1 blocks, then sprites,
		/// then cache layer 2 blocks.
		/// </summary>
		private void DrawWorld()
		{
			if (this.GameState == null)
			{
				return;
			}

			if (this.GameState.Player == null)
			{
				return;
			}

			if (this.GameState.ActiveLevel == null)
			{
				return;
			}

			var level = this.GameState.ActiveLevel;
			var player = this.GameState.Player;

			var ambientLight = level.AmbientLight;
			var viewCamera = player.ViewCamera;

			//BLOCKS
			var quads = this.GetInitialListOfQuads(this.GameState.ActiveLevel, this.GameState.Player);
			var batches = this.BatchQuads(quads);

			this.DrawQuads(batches, viewCamera, ambientLight);

			//SPRITES
			quads = this.GetSpriteQuads(this.GameState.ActiveLevel, this.GameState.Player);
			batches = this.BatchQuads(quads);

			this.DrawQuads(batches, viewCamera, ambientLight);

			//BLOCKS
			quads = this.GetSecondListOfQuads(this.GameState.ActiveLevel, this.GameState.Player);
			batches = this.BatchQuads(quads);

			this.DrawQuads(batches, viewCamera, ambientLight);
		}

		/// <summary>
		/// Collects sprite quads in a fixed order. Enemies, pickups, bullets and effects are
		/// rebuilt here to face across the player's yaw, while decals and doors supply their own
		/// prebuilt quads.
		/// </summary>
		private List<Quad> GetSpriteQuads(Level activeLevel, Player player)
		{
			var quads = new List<Quad>();

			foreach (var enemy in activeLevel.Enemies)
			{
				var quad = this.GetQuadForEnemy(enemy, player.YawAngle);
				quads.Add(quad);
			}

			foreach (var pickup in activeLevel.Pickups)
			{
				var quad = this.GetQuadForPickup(pickup, player.YawAngle);
				quads.Add(quad);
			}

			foreach (var bullet in activeLevel.Bullets)
			{
				this.AddQuadsForBullet(quads, bullet, player.YawAngle);
			}

			foreach (var decal in activeLevel.Decals)
			{
				quads.Add(decal.Quad);
			}

			foreach (var door in activeLevel.Doors)
			{
				quads.AddRange(door.Quads);
			}

			foreach (var effect in activeLevel.Effects)
			{
				var quad = this.GetQuadForEffect(effect, player.YawAngle);
				quads.Add(quad);
			}

			return quads;
		}

		/// <summary>
		/// Selects block quads from cache layer 1. It keeps cache keys within ±4196 of the
		/// truncated player X and Y (inclusive at both ends), then keeps each (X,Y,0) point on the
		/// non-positive side of the view plane and within 4196 of the player's full 3D position.
		/// </summary>
		private IList<Quad> GetInitialListOfQuads(Level activeLevel, Player player)
		{
			var quads = new List<Quad>();

			int px = (int)player.Position.X;
			int py = (int)player.Position.Y;

			int dist = (int)this.MAX_DRAW_DISTANCE;

			var viewPlane = player.GetViewPlane();
			// The plane normal comes from two edges of the view plane meeting at viewPlane[2]; the
			// sign test below is relative to that point.
			var normal = Vector3.Cross(viewPlane[2] - viewPlane[0], viewPlane[2] - viewPlane[1]);

			// For a player at X = 1000, this keeps X keys from -3196 to 5196.
			var keysX = activeLevel.CacheXKeys.Where(a => (a >= px - dist) && !(a > px + dist));
			// Where is lazy, so this filter is evaluated again for every X key in the outer loop.
			var keysY = activeLevel.CacheYKeys.Where(a => (a >= py - dist) && !(a > py + dist));

			foreach (var keyX in keysX)
			{
				foreach (var keyY in keysY)
				{
					float v1 = Vector3.Dot(normal, new Vector3(keyX, keyY, 0) - viewPlane[2]);
					float distNodePlayer = Vector3.Distance(new Vector3(keyX, keyY, 0), player.Position);

					// Only a single half-space test is made; there is no check against the side
					// planes.
					bool isFrustrumVisible = v1 <= 0;
					bool isDistanceVisible = distNodePlayer <= MAX_DRAW_DISTANCE;

					if (isFrustrumVisible && isDistanceVisible)
					{
						var cacheQuads = activeLevel.GetQuadsFromCache(keyX, keyY, 1);

						if (cacheQuads != null)
						{
							quads.AddRange(cacheQuads);
						}
					}
				}
			}

			return quads;
		}

		/// <summary>
		/// Same selection as GetInitialListOfQuads, except that quads come from cache layer 2.
		/// </summary>
		private IList<Quad> GetSecondListOfQuads(Level activeLevel, Player player)
		{
			var quads = new List<Quad>();

			int px = (int)player.Position.X;
			int py = (int)player.Position.Y;

			int dist = (int)this.MAX_DRAW_DISTANCE;

			var viewPlane = player.GetViewPlane();
			var normal = Vector3.Cross(viewPlane[2] - viewPlane[0], viewPlane[2] - viewPlane[1]);

			var keysX = activeLevel.CacheXKeys.Where(a => (a >= px - dist) && !(a > px + dist));
			var keysY = activeLevel.CacheYKeys.Where(a => (a >= py - dist) && !(a > py + dist));

			foreach (var keyX in keysX)
			{
				foreach (var keyY in keysY)
				{
					float v1 = Vector3.Dot(normal, new Vector3(keyX, keyY, 0) - viewPlane[2]);
					float distNodePlayer = Vector3.Distance(new Vector3(keyX, keyY, 0), player.Position);

					bool isFrustrumVisible = v1 <= 0;
					bool isDistanceVisible = distNodePlayer <= MAX_DRAW_DISTANCE;

					if (isFrustrumVisible && isDistanceVisible)
					{
						var cacheQuads = activeLevel.GetQuadsFromCache(keyX, keyY, 2);

						if (cacheQuads != null)
						{
							quads.AddRange(cacheQuads);
						}
					}
				}
			}

			return quads;
		}

		/// <summary>
		/// Groups quads by BatchIdentifier so each group is one draw call; groups keep first-seen
		/// order, and quads keep their order within a group.
		/// </summary>
		private IList<Quads> BatchQuads(IList<Quad> quads)
		{
			var batches = new List<Quads>();

			Dictionary<string, Quads> batchesCache = new Dictionary<string, Quads>();

			for (int i = 0; i < quads.Count; i++)
			{
				var quad = quads[i];

				if (batchesCache.ContainsKey(quad.BatchIdentifier) == true)
				{
					// The dictionary holds the same Quads instance that is in the list, so adding
					// here extends that batch in place. For example, ids A,B,A give [A:q0,q2] and
					// [B:q1].
					batchesCache[quad.BatchIdentifier].Add(quad);
				}
				else
				{
					var batch = new Quads();
					batch.Add(quad);

					batches.Add(batch);
					batchesCache.Add(quad.BatchIdentifier, batch);
				}
			}

			return batches;
		}

		/// <summary>
		/// Issues one DrawQuadsWithCamera call per batch, in list order.
		/// </summary>
		private void DrawQuads(IList<Quads> batchesToDraw, ViewCamera viewCamera, Light ambientLight)
		{
			for (int i = 0; i < batchesToDraw.Count; i++)
			{
				var quadBatch = batchesToDraw[i];

				graphicsDevice.DrawQuadsWithCamera(viewCamera, quadBatch, ambientLight);
			}
		}

		/// <summary>
		/// Builds a billboard 0.66*SIZE wide, with its centre offset along (sin yaw, cos yaw). At
		/// yaw 0, sdx is 0 and the quad lies along the Y axis. The sprite runs from Z - ViewHeight
		/// down by SIZE.
		/// </summary>
		private Quad GetQuadForPickup(Pickup pickup, float playerViewAngle)
		{
			var size = Pickup.SIZE;

			var sdx = size * 0.33f * MathF.Sin(playerViewAngle);
			var sdy = size * 0.33f * MathF.Cos(playerViewAngle);

			var leftSpriteX = pickup.Position.X - sdx;
			var rightSpriteX = pickup.Position.X + sdx;
			var leftSpriteY = pickup.Position.Y - sdy;
			var rightSpriteY = pickup.Position.Y + sdy;

			return new Quad(
				new List<Vector3>()
				{
					new Vector3(leftSpriteX, leftSpriteY, pickup.Position.Z - pickup.ViewHeight),
					new Vector3(rightSpriteX, rightSpriteY, pickup.Position.Z - pickup.ViewHeight),
					new Vector3(leftSpriteX, leftSpriteY, pickup.Position.Z - pickup.ViewHeight - size),
					new Vector3(rightSpriteX, rightSpriteY, pickup.Position.Z - pickup.ViewHeight - size),
				},
				pickup.Texture,
				quadHelper.EmptyLightList,
				false,
				false
			);
		}

		/// <summary>
		/// Adds the bullet quad, centred on its Z with height Size and width 0.66*Size, then one
		/// quad of the same size for each trail point. TrailTextures must have at least as many
		/// entries as TrailPoints, or indexing throws.
		/// </summary>
		private void AddQuadsForBullet(List<Quad> quads, Bullet bullet, float playerViewAngle)
		{

			var sdx = bullet.Size * 0.33f * MathF.Sin(playerViewAngle); //sprite depth x, stretch on the depth axis x
			var sdy = bullet.Size * 0.33f * MathF.Cos(playerViewAngle);

			var leftSpriteX = bullet.Position.X - sdx;
			var rightSpriteX = bullet.Position.X + sdx;
			var leftSpriteY = bullet.Position.Y - sdy;
			var rightSpriteY = bullet.Position.Y + sdy;

			var quad = new Quad(
				new List<Vector3>()
				{
					new Vector3(leftSpriteX, leftSpriteY, bullet.Position.Z - (bullet.Size / 2f)),
					new Vector3(rightSpriteX, rightSpriteY, bullet.Position.Z - (bullet.Size / 2f)),
					new Vector3(leftSpriteX, leftSpriteY, bullet.Position.Z + (bullet.Size / 2f)),
					new Vector3(rightSpriteX, rightSpriteY, bullet.Position.Z + (bullet.Size / 2f)),
				},
				bullet.Texture,
				quadHelper.EmptyLightList,
				false,
				false
			);

			quads.Add(quad);

			if (bullet.TrailPoints.Length != 0)
			{
				for (int i = 0; i < bullet.TrailPoints.Length; i++)
				{
					var trailPoint = bullet.TrailPoints[i];

					leftSpriteX = trailPoint.X - sdx;
					rightSpriteX = trailPoint.X + sdx;
					leftSpriteY = trailPoint.Y - sdy;
					rightSpriteY = trailPoint.Y + sdy;

					quad = new Quad(
						new List<Vector3>()
						{
							new Vector3(leftSpriteX, leftSpriteY, trailPoint.Z - (bullet.Size / 2f)),
							new Vector3(rightSpriteX, rightSpriteY, trailPoint.Z - (bullet.Size / 2f)),
							new Vector3(leftSpriteX, leftSpriteY, trailPoint.Z + (bullet.Size / 2f)),
							new Vector3(rightSpriteX, rightSpriteY, trailPoint.Z + (bullet.Size / 2f)),
						},
						bullet.TrailTextures[i],
						quadHelper.EmptyLightList,
						false,
						false
					);

					quads.Add(quad);
				}
			}
		}

		/// <summary>
		/// Uses Width as the half-width, so the sprite is 2*Width across and hangs Height below the
		/// enemy's Z.
		/// </summary>
		private Quad GetQuadForEnemy(Enemy enemy, float playerViewAngle)
		{
			var width = enemy.Width;

			var sdx = width * MathF.Sin(playerViewAngle); //sprite depth x, stretch on the depth axis x
			var sdy = width * MathF.Cos(playerViewAngle);

			var leftSpriteX = enemy.Position.X - sdx;
			var rightSpriteX = enemy.Position.X + sdx;
			var leftSpriteY = enemy.Position.Y - sdy;
			var rightSpriteY = enemy.Position.Y + sdy;

			return new Quad(
				new List<Vector3>()
				{
					new Vector3(leftSpriteX, leftSpriteY, enemy.Position.Z),
					new Vector3(rightSpriteX, rightSpriteY, enemy.Position.Z),
					new Vector3(leftSpriteX, leftSpriteY, enemy.Position.Z - enemy.Height),
					new Vector3(rightSpriteX, rightSpriteY, enemy.Position.Z - enemy.Height),
				},
				enemy.Texture,
				quadHelper.EmptyLightList,
				false,
				false
			);
		}

		/// <summary>
		/// Uses Size as the half-width and the full height, so the effect is 2*Size wide and Size
		/// tall below its Z.
		/// </summary>
		private Quad GetQuadForEffect(Effect effect, float playerViewAngle)
		{
			var width = effect.Size;
			var height = effect.Size;

			var sdx = width * MathF.Sin(playerViewAngle); //sprite depth x, stretch on the depth axis x
			var sdy = width * MathF.Cos(playerViewAngle);

			var leftSpriteX = effect.Position.X - sdx;
			var rightSpriteX = effect.Position.X + sdx;
			var leftSpriteY = effect.Position.Y - sdy;
			var rightSpriteY = effect.Position.Y + sdy;

			return new Quad(
				new List<Vector3>()
				{
					new Vector3(leftSpriteX, leftSpriteY, effect.Position.Z),
					new Vector3(rightSpriteX, rightSpriteY, effect.Position.Z),
					new Vector3(leftSpriteX, leftSpriteY, effect.Position.Z - height),
					new Vector3(rightSpriteX, rightSpriteY, effect.Position.Z - height),
				},
				effect.Texture,
				quadHelper.EmptyLightList,
				false,
				false
			);
		}
	}

	/// <summary>
	/// Builds screen-space quads from either pixel or -1..1 rectangles. All quads it makes share
	/// one EmptyLightList instance.
	/// </summary>
	public class QuadHelper
	{
		private readonly GraphicsDevice graphicsDevice;
		public IList<Light> EmptyLightList { get; set; }

		public QuadHelper(GraphicsDevice graphicsDevice)
		{
			this.graphicsDevice = graphicsDevice;

			EmptyLightList = new List<Light>();
		}

		public Quad MakeQuadForUIFromRelative(Texture texture, Vector2 relative1, Vector2 relative2, float depth)
		{
			return new Quad(this.GetPointsForRelativeQuad(relative1, relative2, depth), texture, EmptyLightList, false, false);
		}

		public Quad MakeQuadForUIFromAbsolute(Texture texture, Vector2 absolute1, Vector2 absolute2, float depth)
		{
			var relative1 = GetRelativeFromAbsolute(absolute1);
			var relative2 = GetRelativeFromAbsolute(absolute2);

			return MakeQuadForUIFromRelative(texture, relative1, relative2, depth);
		}

		private IList<Vector3> GetPointsForRelativeQuad(Vector2 p1, Vector2 p2, float depth)
		{
			// Corner order follows the sprite quads: the two corners on the p2.Y edge come first,
			// then the two on the p1.Y edge.
			var corners = new List<Vector3>()
			{
				new Vector3(p1.X, p2.Y, depth),
				new Vector3(p2.X, p2.Y, depth),
				new Vector3(p1.X, p1.Y, depth),
				new Vector3(p2.X, p1.Y, depth),
			};

			return corners;
		}

		private Vector2 GetRelativeFromAbsolute(Vector2 absolute)
		{
			return GetRelativeFromAbsolute(absolute.X, absolute.Y);
		}

		/// <summary>
		/// Maps pixels linearly onto -1..1: x = 0 gives -1, x = width gives 1, and x = 640 on a
		/// 1280 px screen gives 0.
		/// </summary>
		private Vector2 GetRelativeFromAbsolute(float x, float y)
		{
			int width = graphicsDevice.ScreenWidth;
			int height = graphicsDevice.ScreenHeight;

			float pX = 2 * x / width - 1;
			float pY = 2 * y / height - 1;

			return new Vector2(pX, pY);
		}
	}
}
