/*
 * Builds a runtime Level from its stored definition. It sets up sound, skybox and lights first,
 * then walks the nodes for the start point, pickups, enemies and text, then sorts geometry into
 * doors, teleporters or plain geometry. SetCaches runs last, after every list is filled. The
 * lights must come before the geometry, because quads resolve their light keys against
 * level.Lights.
 */
using FirstPersonShooter.Models;
using GameEngine.Audio;
using GameEngine.Graphics;
using GameEngine.Graphics.Models;
using RawResources;
using RawResources.Models.Levels;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace FirstPersonShooter.Factories
{
	public class LevelFactory
	{
		private readonly IRawContentManager rawContentManager;
		private readonly TextureManager textureManager;
		private readonly SoundManager soundManager;
		private readonly PickupFactory pickupFactory;
		private readonly EnemyFactory enemyFactory;

		public LevelFactory(
			IRawContentManager rawContentManager,
			TextureManager textureManager,
			SoundManager soundManager,
			PickupFactory pickupFactory,
			EnemyFactory enemyFactory)
		{
			this.rawContentManager = rawContentManager;
			this.textureManager = textureManager;
			this.soundManager = soundManager;
			this.pickupFactory = pickupFactory;
			this.enemyFactory = enemyFactory;
		}

		public Level GetLevel(int levelKey)
		{
			// The Level is created before the lookup so that a missing definition still yields a
			// non-null, empty level carrying the requested key.
			Level level = new Level() { Key = levelKey };
			LevelDefinition? levelDefinition = rawContentManager.LevelRepository.GetContent(levelKey);
			if (levelDefinition == null)
			{
				return level;
			}

			level.BackgroundMusic = soundManager.GetSoundByKey(levelDefinition.AmbientSoundKey);

			level.SkyBoxTexture = textureManager.GetTextureByKey(levelDefinition.SkyBoxTextureKey);

			// Only the colour comes from the definition; the ambient light gets key -1, the origin
			// and zero brightness.
			level.AmbientLight = new Light(-1, new Vector3(0, 0, 0), levelDefinition.AmbientLight.Color, 0);

			foreach (LightDefinition lightDefinition in levelDefinition.Lights)
			{
				Light light = new Light(
					lightDefinition.Key,
					VectorSupport.ConvertFromPositionDefinition(lightDefinition.Position),
					lightDefinition.Color,
					lightDefinition.Brightness);
				level.Lights.Add(light);
			}

			foreach (NodeDefinition nodeDefinition in levelDefinition.Nodes)
			{
				// If several start points exist, the last one wins. Teleportation points and node
				// types not handled here add nothing.
				if (nodeDefinition.NodeType == NodeTypes.StartPoint)
				{
					level.StartPosition = nodeDefinition.Position;
				}
				else if (nodeDefinition.NodeType == NodeTypes.TeleportationPoint)
				{
					continue;
				}
				else if (nodeDefinition.NodeType == NodeTypes.Pickup)
				{
					Pickup? pickup = pickupFactory.GetPickup(nodeDefinition.ChoiceKey, nodeDefinition.Position);
					if (pickup != null)
					{
						level.Pickups.Add(pickup);
					}
				}
				else if (nodeDefinition.NodeType == NodeTypes.Enemy)
				{
					Enemy? enemy = enemyFactory.GetEnemy(nodeDefinition.ChoiceKey, nodeDefinition.Position);
					if (enemy != null)
					{
						level.Enemies.Add(enemy);
					}
				}
				else if (nodeDefinition.NodeType == NodeTypes.Text)
				{
					TextPoint textPoint = new TextPoint(nodeDefinition.Position, nodeDefinition.Text);
					level.TextPoints.Add(textPoint);
				}
			}

			foreach (GeometryDefinition geometryDefinition in levelDefinition.Geometry)
			{
				Cube cube = new Cube();

				for (int i = 0; i < geometryDefinition.Vertices.Count; i++)
				{
					// Vertices are copied by index, so cube.Points must have at least as many
					// slots as the definition has vertices.
					cube.Points[i] = VectorSupport.ConvertFromPositionDefinition(geometryDefinition.Vertices[i]);
				}

				Texture[] textures = textureManager.GetTexturesByKey(geometryDefinition.TextureKey);
				// A geometry with no textures is dropped; the geometries after it are still built.
				if (textures.Length == 0)
				{
					continue;
				}

				List<Quad> quadList = new List<Quad>();
				foreach (QuadDefinition quadDefinition in geometryDefinition.Quads)
				{
					List<Vector3> points = new List<Vector3>();
					foreach (Vector3 pointDefinition in quadDefinition.Points)
					{
						points.Add(VectorSupport.ConvertFromPositionDefinition(pointDefinition));
					}

					List<Light> lights = new List<Light>();
					foreach (int lightKey in quadDefinition.LightKeys)
					{
						// A light key with no matching light is dropped silently; if keys repeat,
						// the first match is used.
						Light? light = level.Lights.Where(x => x.Key == lightKey).FirstOrDefault();
						if (light != null)
						{
							lights.Add(light);
						}
					}

					// All quads of one geometry share the same texture array.
					Quad quad = new Quad(points, textures, lights, geometryDefinition.UsesLighting, true);
					quadList.Add(quad);
				}

				// IsDoor is checked before IsTeleporter, so a geometry flagged as both becomes a
				// door.
				if (geometryDefinition.IsDoor)
				{
					// Door height comes from the cube's Z extent: Z1 = 0 and Z2 = 3 give 3. Every
					// door starts closed.
					Door door = new Door()
					{
						OriginalCube = cube,
						Quads = quadList,
						Height = (cube.Z2 - cube.Z1),
						DoorState = DoorStates.Closed,
						RequiresBlueKey = geometryDefinition.RequiresBlueKey,
						RequiresGreenKey = geometryDefinition.RequiresGreenKey,
						RequiresRedKey = geometryDefinition.RequiresRedKey,
					};
					level.Doors.Add(door);
				}
				else if (geometryDefinition.IsTeleporter)
				{
					// Only the target level's definition is read here; it is not built. If either
					// the target level or its node is missing, the teleporter is dropped.
					// Teleporters keep just the cube, not the quads built above.
					LevelDefinition? targetLevel = rawContentManager.LevelRepository.GetContent(geometryDefinition.TeleportTargetLevelKey);
					if (targetLevel != null)
					{
						NodeDefinition? targetNode = targetLevel.Nodes
							.Where(x => x.Key == geometryDefinition.TeleportTargetNodeKey)
							.FirstOrDefault();
						if (targetNode != null)
						{
							Teleporter teleporter = new Teleporter()
							{
								TargetLevelKey = geometryDefinition.TeleportTargetLevelKey,
								TargetPosition = targetNode.Position,
								IsVictory = (targetNode.NodeType == NodeTypes.VictoryPoint),
								Cube = cube
							};
							level.Teleporters.Add(teleporter);
						}
					}
				}
				else
				{
					Geometry geometry = new Geometry()
					{
						BlocksCollision = geometryDefinition.BlocksCollision,
						Cube = cube,
						Quads = quadList
					};
					level.Geometry.Add(geometry);
				}
			}

			level.SetCaches();

			return level;
		}
	}
}
