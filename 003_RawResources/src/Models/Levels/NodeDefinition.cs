/*
 * Describes a level node by type, position, choice key and text, with a readable ToString,
 * in-place translation and cloning under a new key from the level.
 */
using System.Numerics;

namespace RawResources.Models.Levels;

public class NodeDefinition
{
    public int Key { get; set; }
    public Vector3 Position { get; set; }
    public NodeTypes NodeType { get; set; }
    public int ChoiceKey { get; set; }
    public string Text { get; set; }

    /// <summary>
    /// Key is not set here, so a new node starts with key 0.
    /// </summary>
    public NodeDefinition()
    {
        Position = new Vector3(0);
        NodeType = NodeTypes.StartPoint;
        ChoiceKey = -1;
        Text = "";
    }

    /// <summary>
    /// For example key 3 at (1,2,0) prints as "3 StartPoint (1,2,0)".
    /// </summary>
    public override string ToString()
    {
        return Key + " " + NodeType + " (" + Position.X + "," + Position.Y + "," + Position.Z + ")";
    }
    public void Translate(float dx, float dy, float dz)
    {
        Position = new Vector3(Position.X + dx, Position.Y + dy, Position.Z + dz);
    }
    /// <summary>
    /// The clone is not added to level.Nodes, so it has to be added before the next Clone call or
    /// the keys repeat.
    /// </summary>
    public NodeDefinition Clone(LevelDefinition level)
    {
        return new NodeDefinition
        {
            Key = level.GetNewNodeKey(),
            ChoiceKey = ChoiceKey,
            NodeType = NodeType,
            Position = Position,
            Text = Text,
        };
    }
}
