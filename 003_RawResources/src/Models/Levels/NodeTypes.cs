/*
 * Kinds of level node, numbered from 0 in declaration order.
 */
namespace RawResources.Models.Levels;

public enum NodeTypes
{
    StartPoint,
    TeleportationPoint,
    Pickup,
    Enemy,
    VictoryPoint,
    Text
}
