/*
 * Keeps sound definitions in memory, read from and written to a pipe-separated file with a header
 * row. A key-to-definition dictionary handles lookups, and a key list records load and insertion
 * order, which GetAllContent and Save follow. Adds and removes keep both in step. The constructor
 * loads the file immediately, and AddContent hands out keys.
 */
using RawResources.Models.Resources;

namespace RawResources.Repositories;

public class FileSoundRepository : IRawContentRepository<SoundDefinition>
{
    /// <summary>
    /// Both collections must always hold the same keys, since iteration goes through the list and
    /// lookup through the dictionary.
    /// </summary>
    private IDictionary<int, SoundDefinition> contentsByKey;
    private IList<int> keys;

    public FileSoundRepository(string filename)
    {
        contentsByKey = new Dictionary<int, SoundDefinition>();
        keys = new List<int>();
        Load(filename);
    }

    public SoundDefinition GetContent(int key)
    {
        // Returns null when the key is unknown.
        return contentsByKey.ContainsKey(key) ? contentsByKey[key] : null!;
    }

    public void RemoveContent(int key)
    {
        if (contentsByKey.ContainsKey(key))
        {
            contentsByKey.Remove(key);
            keys.Remove(key);
        }
    }

    public void AddContent(SoundDefinition content)
    {
        // The key on the passed sound is replaced: existing keys 2 and 7 give 8, and none gives 0.
        int newKey = GetMaxKey() + 1;

        content.Key = newKey;

        contentsByKey.Add(newKey, content);
        keys.Add(newKey);
    }

    private int GetMaxKey()
    {
        int result = -1;

        foreach (int key in keys)
        {
            if (result < key) { result = key; }
        }

        return result;
    }
    public IEnumerable<SoundDefinition> GetAllContent()
    {
        IList<SoundDefinition> result = new List<SoundDefinition>();

        foreach (int key in GetKeys())
        {
            result.Add(contentsByKey[key]);
        }

        return result;
    }

    /// <summary>
    /// Hands out the internal list, not a copy, so iterating while content changes throws.
    /// </summary>
    public IEnumerable<int> GetKeys()
    {
        return keys;
    }

    /// <summary>
    /// An open failure is reported to standard error and leaves the repository empty. The reader
    /// is closed even when a row throws.
    /// </summary>
    public void Load(string filename)
    {
        StreamReader sr;
        string line = null!;
        try
        {
            sr = new StreamReader(File.OpenRead(filename));
        }
        catch (Exception err)
        {
            Console.Error.WriteLine(err.Message);
            return;
        }

        try
        {
            // clear out first line (header)
            sr.ReadLine();

            // Each call adds to the current content, and a key seen twice makes Dictionary.Add
            // throw.
            while ((line = sr.ReadLine()) != null)
            {
                string[] lineContents = line.Split('|');
                LoadContent(lineContents);
            }
        }
        finally
        {
            sr.Close();
        }
    }

    private void LoadContent(string[] lineContents)
    {
        // Empty first fields, as on a blank last line, are skipped. IsLooped must read "True" or
        // "False" in any case, which is what Save writes.
        if (!lineContents[0].Equals(""))
        {
            // Key|Filename|IsLooped
            SoundDefinition item = new SoundDefinition
            {
                Key = int.Parse(lineContents[0]),
                Filename = lineContents[1],
                IsLooped = bool.Parse(lineContents[2])
            };

            contentsByKey.Add(item.Key, item);
            keys.Add(item.Key);
        }
    }

    /// <summary>
    /// Overwrites the file; a Filename containing '|' would split into extra columns when read
    /// back.
    /// </summary>
    public void Save(string filename)
    {
        StreamWriter sw = new StreamWriter(filename, false);
        sw.WriteLine("Key|Filename|IsLooped");
        foreach (int key in keys)
        {
            SoundDefinition item = contentsByKey[key];
            sw.Write(item.Key);
            sw.Write("|");
            sw.Write(item.Filename);
            sw.Write("|");
            sw.Write(item.IsLooped);
            sw.WriteLine("");
        }
        sw.Close();
    }
}
