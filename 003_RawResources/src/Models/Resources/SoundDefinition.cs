/*
 * Pairs a sound file with a key and a loop flag that starts false; ToString gives the bare file
 * name.
 */
namespace RawResources.Models.Resources;

public class SoundDefinition {

    public SoundDefinition()
    {
        Key = 0;
        Filename = string.Empty;
        IsLooped = false;
    }
    public int Key { get; set; }
    public string Filename { get; set; }
    public bool IsLooped { get; set; }

    /// <summary>
    /// The folder is cut before the extension, so "snd/step.wav" becomes "step" and a dotted folder
    /// as in "a.b/c" still yields "c".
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
