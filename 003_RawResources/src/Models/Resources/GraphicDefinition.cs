/*
 * Pairs an image file with a key and a Size that starts at 1; ToString shows the file name without
 * folder or extension.
 */
namespace RawResources.Models.Resources;

public class GraphicDefinition
{
    public GraphicDefinition()
    {
        Key = 0;
        Filename = string.Empty;
        Size = 1;
    }
    public int Key { get; set; }
    public string Filename { get; set; }
    public int Size { get; set; }
    
    /// <summary>
    /// Only '/' splits folders: "gfx/wall.png" gives "wall", and a name without a dot such as
    /// "wall" is kept whole.
    /// </summary>
    public override string ToString()
    {
        string result = Filename;

        if (result.Contains("/"))
        {
            int lastIndOfSlash = result.LastIndexOf("/");
            result = result.Substring(lastIndOfSlash + 1);
        }

        if (result.Contains("."))
        {
            int lastIndOfPeriod = result.LastIndexOf(".");
            result = result.Substring(0, lastIndOfPeriod);
        }

        return result;
    }
}
