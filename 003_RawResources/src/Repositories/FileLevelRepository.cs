/*
 * Keeps level definitions in memory and reads them from, or writes them to, a tagged,
 * pipe-separated text file that has no header line. The first field of each line names its record.
 * An M line opens a level. N, AL, L and G lines attach to the most recent level, and P and Q lines
 * attach to the most recent geometry. Load therefore relies on Save writing each child right after
 * its parent. Top-level keys work as in the other file repositories: a dictionary for lookup plus
 * a key list that fixes the order levels are written in. Node text is stored as hex so it cannot
 * break a line.
 */
using RawResources.Models.Levels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace RawResources.Repositories
{
    public class FileLevelRepository : IRawContentRepository<LevelDefinition>
    {
        /// <summary>
        /// Only levels are indexed here. Nodes, lights and geometry live inside their
        /// LevelDefinition, and this dictionary and the keys list always hold the same level keys.
        /// </summary>
        IDictionary<int, LevelDefinition> contentsByKey;
        IList<int> keys;

        public FileLevelRepository(string filename)
        {
            contentsByKey = new Dictionary<int, LevelDefinition>();
            keys = new List<int>();
            Load(filename);
        }

        public LevelDefinition GetContent(int key)
        {
            // Returns null for an unknown level key.
            if (contentsByKey.ContainsKey(key))
            {
                return contentsByKey[key];
            }
            return null;
        }

        public void RemoveContent(int key)
        {
            // Removes only the level entry. The level's nodes, lights and geometry are stored in
            // the level object, so they leave the repository with it.
            if (contentsByKey.ContainsKey(key))
            {
                contentsByKey.Remove(key);
                keys.Remove(key);
            }
        }

        public void AddContent(LevelDefinition content)
        {
            // The new key is one above the largest level key. Example: levels 1 and 4 give 5. Node
            // and light keys inside levels are a separate numbering and are not considered.
            int newKey = GetMaxKey() + 1;
            content.Key = newKey;
            contentsByKey.Add(newKey, content);
            keys.Add(newKey);
        }

        private int GetMaxKey()
        {
            // An empty repository gives -1 here, so the first added level gets key 0.
            int maxKey = -1;
            foreach (int key in keys)
            {
                if (maxKey < key)
                {
                    maxKey = key;
                }
            }
            return maxKey;
        }

        public IEnumerable<LevelDefinition> GetAllContent()
        {
            // Returns a new list of level references in key-list order, not the internal list.
            IList<LevelDefinition> contents = new List<LevelDefinition>();
            foreach (int key in GetKeys())
            {
                contents.Add(contentsByKey[key]);
            }
            return contents;
        }

        public IEnumerable<int> GetKeys()
        {
            // Returns the internal key list itself, so it reflects later changes.
            return keys;
        }

        public void Load(string filename)
        {
            StreamReader reader;
            try
            {
                // If the file cannot be opened, the message goes to standard error and no levels
                // are loaded.
                reader = new StreamReader(File.OpenRead(filename));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return;
            }

            try
            {
                // No line is skipped, because the first line of the file is already a record.
                string line = null;
                string[] lineContents;
                // Parsing state: the level and the geometry that later child lines attach to. Both
                // stay null until the first M and G lines. While no level is open, AL lines are
                // ignored without parsing, and the other child records are parsed and then
                // dropped, so malformed fields still throw.
                LevelDefinition currentLevel = null;
                GeometryDefinition currentGeometry = null;
                while ((line = reader.ReadLine()) != null)
                {
                    // The split keeps the tag in field 0, so record fields start at index 1. A
                    // line whose tag matches no branch, including a blank line, is ignored.
                    lineContents = line.Split('|');
                    // Example: the line M|2|Cave|5|9 gives Key 2, Name Cave, AmbientSoundKey 5 and
                    // SkyBoxTextureKey 9. Every later child line belongs to this level until the
                    // next M line.
                    if (line.StartsWith("M|"))
                    {
                        //  This is a level, create a new level definition.
                        currentLevel = new LevelDefinition
                        { 
                            Key = int.Parse(lineContents[1]),
                            Name = lineContents[2],
                            AmbientSoundKey = int.Parse(lineContents[3]),
                            SkyBoxTextureKey = int.Parse(lineContents[4])
                        };
                        // A level key that appears twice in the file makes Dictionary.Add throw.
                        contentsByKey.Add(currentLevel.Key, currentLevel);
                        keys.Add(currentLevel.Key);
                    }
                    else if (line.StartsWith("N|"))
                    {
                        //  This is a node, create a new node definition.
                        NodeDefinition currentNode = new NodeDefinition
                        {
                            Key = int.Parse(lineContents[1]),
                            Position = new Vector3(float.Parse(lineContents[2]), float.Parse(lineContents[3]), float.Parse(lineContents[4])),
                            NodeType = (NodeTypes)Enum.Parse(typeof(NodeTypes), lineContents[5]),
                            ChoiceKey = int.Parse(lineContents[6]),
                            Text = DecodeStringFromReading(lineContents[7]),
                        };
                        // Node fields are key, X, Y and Z, the node type by enum name (the text
                        // Save writes), the choice key, and the hex-encoded text.
                        if (currentLevel != null)
                        {
                            currentLevel.Nodes.Add(currentNode);
                        }
                    }
                    else if (line.StartsWith("AL|"))
                    {
                        //  This is an ambient light, create a light definition.
                        if (currentLevel != null)
                        {
                            // Fields 1 to 3 are the colour, 4 is the brightness and 5 to 7 are the
                            // position. They are written into the AmbientLight object the level
                            // already holds, so a second AL line for the same level replaces the
                            // first.
                            currentLevel.AmbientLight.Color = new Vector3(float.Parse(lineContents[1]), float.Parse(lineContents[2]), float.Parse(lineContents[3]));
                            currentLevel.AmbientLight.Brightness = float.Parse(lineContents[4]);
                            currentLevel.AmbientLight.Position = new Vector3(float.Parse(lineContents[5]), float.Parse(lineContents[6]), float.Parse(lineContents[7]));
                        }
                    }
                    else if (line.StartsWith("L|"))
                    {
                        //  This is a light, create a new light.
                        LightDefinition currentLight = new LightDefinition
                        {
                            Key = int.Parse(lineContents[1]),
                            Color = new Vector3(float.Parse(lineContents[2]), float.Parse(lineContents[3]), float.Parse(lineContents[4])),
                            Brightness = float.Parse(lineContents[5]),
                            Position = new Vector3(float.Parse(lineContents[6]), float.Parse(lineContents[7]), float.Parse(lineContents[8])),
                        };
                        // Light fields are key, colour X, Y and Z, brightness, and position X, Y
                        // and Z, at indices 1 to 8.
                        if (currentLevel != null)
                        {
                            currentLevel.Lights.Add(currentLight);
                        }
                    }
                    else if (line.StartsWith("G|"))
                    {
                        //  This is geometry, create a new geometry definition.
                        currentGeometry = new GeometryDefinition
                        {
                            BlocksCollision = bool.Parse(lineContents[1]),
                            BlocksLight = bool.Parse(lineContents[2]),
                            UsesLighting = bool.Parse(lineContents[3]),
                            TextureKey = int.Parse(lineContents[4]),
                            IsTeleporter = bool.Parse(lineContents[5]),
                            TeleportTargetLevelKey = int.Parse(lineContents[6]),
                            TeleportTargetNodeKey = int.Parse(lineContents[7]),
                            IsDoor = bool.Parse(lineContents[8]),
                            RequiresBlueKey = bool.Parse(lineContents[9]),
                            RequiresGreenKey = bool.Parse(lineContents[10]),
                            RequiresRedKey = bool.Parse(lineContents[11])
                        };
                        // The eleven G fields are read as bools, except the texture key and the
                        // two teleport target keys. bool.Parse accepts the True or False text that
                        // Save writes. This geometry becomes the target of the following P and Q
                        // lines even when no level is open.
                        if (currentLevel != null)
                        {
                            currentLevel.Geometry.Add(currentGeometry);
                        }
                    }
                    else if (line.StartsWith("P|"))
                    {
                        //  This is a point, create a new point.
                        Vector3 vertexOne = new Vector3(float.Parse(lineContents[1]), float.Parse(lineContents[2]), float.Parse(lineContents[3]));
                        // P holds two vertices, in fields 1 to 3 and 4 to 6. SetVertices receives
                        // them, and Save writes them back from GetPoints directly after the G
                        // line.
                        Vector3 vertexThree = new Vector3(float.Parse(lineContents[4]), float.Parse(lineContents[5]), float.Parse(lineContents[6]));
                        if (currentGeometry != null)
                        {
                            currentGeometry.SetVertices(vertexOne, vertexThree);
                        }

                    }
                    else if (line.StartsWith("Q|"))
                    {
                        //  This is a quad, create a new quad definiton.
                        QuadDefinition currentQuad = new QuadDefinition();
                        // Fields 1 to 12 are four points of three coordinates each, in Points
                        // index order. A Q line with fewer fields throws while indexing.
                        currentQuad.Points[0] = new Vector3(float.Parse(lineContents[1]), float.Parse(lineContents[2]), float.Parse(lineContents[3]));
                        currentQuad.Points[1] = new Vector3(float.Parse(lineContents[4]), float.Parse(lineContents[5]), float.Parse(lineContents[6]));
                        currentQuad.Points[2] = new Vector3(float.Parse(lineContents[7]), float.Parse(lineContents[8]), float.Parse(lineContents[9]));
                        currentQuad.Points[3] = new Vector3(float.Parse(lineContents[10]), float.Parse(lineContents[11]), float.Parse(lineContents[12]));
                        // Field 13 is the light-key text, in the form LightKeysToString produces
                        // on Save.
                        currentQuad.AddLightKeysFromString(lineContents[13]);
                        if (currentGeometry != null)
                        {
                            currentGeometry.Quads.Add(currentQuad);
                        }
                    }
                }
            }
            finally
            {
                // The finally block closes the reader whether parsing finished or threw, for
                // example on a bad number or an unknown enum name.
                reader.Close();
            }
        }

        public void Save(string filename)
        {
            // Truncates or creates the file. No header is written, which matches Load reading from
            // the first line.
            StreamWriter writer = new StreamWriter(filename, false);
            LevelDefinition theContent;
            // Each level is written in this order: its M line, its nodes, one AL line, its lights,
            // then each geometry as a G line, a P line and its Q lines. Load attaches children to
            // the latest M or G line, so this nesting order must be kept.
            foreach (int key in keys)
            {
                theContent = contentsByKey[key];
                writer.Write("M|");
                writer.Write(theContent.Key);
                writer.Write("|");
                writer.Write(theContent.Name);
                writer.Write("|");
                writer.Write(theContent.AmbientSoundKey);
                writer.Write("|");
                writer.Write(theContent.SkyBoxTextureKey);
                writer.WriteLine();

                foreach (NodeDefinition currentNode in theContent.Nodes)
                {
                    writer.Write("N|");
                    writer.Write(currentNode.Key);
                    writer.Write("|");
                    writer.Write(currentNode.Position.X);
                    writer.Write("|");
                    writer.Write(currentNode.Position.Y);
                    writer.Write("|");
                    writer.Write(currentNode.Position.Z);
                    writer.Write("|");
                    writer.Write(currentNode.NodeType);
                    writer.Write("|");
                    writer.Write(currentNode.ChoiceKey);
                    writer.Write("|");
                    // Hex-encoding lets text that contains '|' or line breaks stay inside one
                    // field.
                    writer.Write(EncodeStringForWriting(currentNode.Text));
                    writer.WriteLine();
                }

                // The AL line is written for every level without any condition, so each saved
                // level reads back with exactly one.
                writer.Write("AL|");
                writer.Write(theContent.AmbientLight.Color.X);
                writer.Write("|");
                writer.Write(theContent.AmbientLight.Color.Y);
                writer.Write("|");
                writer.Write(theContent.AmbientLight.Color.Z);
                writer.Write("|");
                writer.Write(theContent.AmbientLight.Brightness);
                writer.Write("|");
                writer.Write(theContent.AmbientLight.Position.X);
                writer.Write("|");
                writer.Write(theContent.AmbientLight.Position.Y);
                writer.Write("|");
                writer.Write(theContent.AmbientLight.Position.Z);
                writer.WriteLine();
                foreach (LightDefinition currentLight in theContent.Lights)
                {
                    writer.Write("L|");
                    writer.Write(currentLight.Key);
                    writer.Write("|");
                    writer.Write(currentLight.Color.X);
                    writer.Write("|");
                    writer.Write(currentLight.Color.Y);
                    writer.Write("|");
                    writer.Write(currentLight.Color.Z);
                    writer.Write("|");
                    writer.Write(currentLight.Brightness);
                    writer.Write("|");
                    writer.Write(currentLight.Position.X);
                    writer.Write("|");
                    writer.Write(currentLight.Position.Y);
                    writer.Write("|");
                    writer.Write(currentLight.Position.Z);
                    writer.WriteLine();
                }
                foreach (GeometryDefinition currentGeometry in theContent.Geometry)
                {
                    writer.Write("G|");
                    writer.Write(currentGeometry.BlocksCollision);
                    writer.Write("|");
                    writer.Write(currentGeometry.BlocksLight);
                    writer.Write("|");
                    writer.Write(currentGeometry.UsesLighting);
                    writer.Write("|");
                    writer.Write(currentGeometry.TextureKey);
                    writer.Write("|");
                    writer.Write(currentGeometry.IsTeleporter);
                    writer.Write("|");
                    writer.Write(currentGeometry.TeleportTargetLevelKey);
                    writer.Write("|");
                    writer.Write(currentGeometry.TeleportTargetNodeKey);
                    writer.Write("|");
                    writer.Write(currentGeometry.IsDoor);
                    writer.Write("|");
                    writer.Write(currentGeometry.RequiresBlueKey);
                    writer.Write("|");
                    writer.Write(currentGeometry.RequiresGreenKey);
                    writer.Write("|");
                    writer.Write(currentGeometry.RequiresRedKey);
                    writer.WriteLine();
                    (Vector3 vertexOne, Vector3 vertexThree) = currentGeometry.GetPoints();
                    writer.Write("P|");
                    writer.Write(vertexOne.X);
                    writer.Write("|");
                    writer.Write(vertexOne.Y);
                    writer.Write("|");
                    writer.Write(vertexOne.Z);
                    writer.Write("|");
                    writer.Write(vertexThree.X);
                    writer.Write("|");
                    writer.Write(vertexThree.Y);
                    writer.Write("|");
                    writer.Write(vertexThree.Z);
                    writer.WriteLine();
                    // The Q lines follow their own G and P lines, so Load adds them to this
                    // geometry's Quads.
                    foreach (QuadDefinition currentQuad in currentGeometry.Quads)
                    {
                        writer.Write("Q|");
                        writer.Write(currentQuad.Points[0].X);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[0].Y);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[0].Z);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[1].X);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[1].Y);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[1].Z);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[2].X);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[2].Y);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[2].Z);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[3].X);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[3].Y);
                        writer.Write("|");
                        writer.Write(currentQuad.Points[3].Z);
                        writer.Write("|");
                        // The last field is the quad's light keys as text, which
                        // AddLightKeysFromString reads back.
                        writer.Write(currentQuad.LightKeysToString());
                        writer.WriteLine();
                    }
                }
            }
            writer.Close();
        }

        private string EncodeStringForWriting(string raw)
        {
            // Null text becomes an empty field, and an empty field decodes to an empty string, so
            // null node text reads back as "".
            if (raw == null) { return ""; }
            // Example: "Hi" becomes "4869", in uppercase with two hex digits per byte. The hex
            // alphabet contains no '|' and no line break.
            return Convert.ToHexString(Encoding.Default.GetBytes(raw));
        }

        private string DecodeStringFromReading(string hex)
        {
            if (hex == null) { return ""; }
            // An odd digit count or a non-hex character throws FormatException, which ends Load
            // through its finally block.
            byte[] bytes = Convert.FromHexString(hex);
            return Encoding.Default.GetString(bytes);
        }
    }
    
}
