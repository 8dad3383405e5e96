/*
 * Pairs a font file with a key and a short name; ToString shows the file name without folder or
 * extension.
 */
namespace RawResources.Models.Resources;

public class FontDefinition
{
    public int Key { get; set; }
    public string Filename { get; set; }
    public string QuickName { get; set; }

    public FontDefinition()
    {
        Key = 0;
        Filename = string.Empty;
        QuickName = string.Empty;
    }

    /// <summary>
    /// Cuts through the last '/' and from the last '.', so "fonts/ui.main.ttf" gives "ui.main"; a
    /// name with neither is returned whole.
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
