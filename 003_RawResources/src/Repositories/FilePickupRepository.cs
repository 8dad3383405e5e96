/*
 * Keeps pickup definitions in memory, loaded from and saved to a pipe-separated text file that
 * begins with one header line. A dictionary serves lookups by key, while a parallel key list keeps
 * the order in which rows were loaded or added, and GetAllContent and Save follow that order. Add
 * and remove update both collections. The constructor loads the file at once, and AddContent
 * assigns keys itself.
 */
using RawResources.Models.Items;

namespace RawResources.Repositories;

public class FilePickupRepository : IRawContentRepository<PickupDefinition>
{
    /// <summary>
    /// contentsByKey and keys must hold the same set of keys, because Save and GetAllContent index
    /// the dictionary with each list entry.
    /// </summary>
    private IDictionary<int, PickupDefinition> contentsByKey;
    private IList<int> keys;

    public FilePickupRepository(string filename)
    {
        contentsByKey = new Dictionary<int, PickupDefinition>();
        keys = new List<int>();
        Load(filename);
    }

    public PickupDefinition GetContent(int key)
    {
        // A missing key gives null even though the return type is not nullable.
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

    public void AddContent(PickupDefinition content)
    {
        // Any Key already on the content is overwritten: with keys 0 and 3 the new one is 4, and
        // an empty repository gives 0 because the scan starts at -1.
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
    public IEnumerable<PickupDefinition> GetAllContent()
    {
        IList<PickupDefinition> result = new List<PickupDefinition>();

        foreach (int key in GetKeys())
        {
            result.Add(contentsByKey[key]);
        }

        return result;
    }

    /// <summary>
    /// Returns the live list, so adding or removing while a caller enumerates it throws.
    /// </summary>
    public IEnumerable<int> GetKeys()
    {
        return keys;
    }

    /// <summary>
    /// A failed open prints to standard error and returns with nothing changed. Rows are added to
    /// what is already held, so a repeated key, in the file or from an earlier load, makes
    /// Dictionary.Add throw; any parse error also escapes, leaving earlier rows loaded, while
    /// finally closes the reader.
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
        // Rows with an empty first field, such as a blank last line, are skipped; a row with fewer
        // than seven fields throws IndexOutOfRangeException. PickupType must be an enum member
        // name, as Save writes it.
        if (!lineContents[0].Equals(""))
        {
            // Key|Name|TextureKey|Amount|PickupType|AmmoType|WeaponKey
            PickupDefinition item = new PickupDefinition
            {
                Key = int.Parse(lineContents[0]),
                Name = lineContents[1],
                TextureKey = int.Parse(lineContents[2]),
                Amount = int.Parse(lineContents[3]),
                PickupType = Enum.Parse<PickupTypes>(lineContents[4]),
                AmmoTypeKey = int.Parse(lineContents[5]),
                WeaponKey = int.Parse(lineContents[6]),
            };

            contentsByKey.Add(item.Key, item);
            keys.Add(item.Key);
        }
    }

    /// <summary>
    /// Replaces the whole file. Fields are written without escaping, so a Name containing '|' would
    /// shift the columns when the file is loaded again.
    /// </summary>
    public void Save(string filename)
    {
        StreamWriter sw = new StreamWriter(filename, false);
        sw.WriteLine("Key|Name|TextureKey|Amount|PickupType|AmmoType|WeaponKey");
        foreach (int key in keys)
        {
            PickupDefinition item = contentsByKey[key];
            sw.Write(item.Key);
            sw.Write("|");
            sw.Write(item.Name);
            sw.Write("|");
            sw.Write(item.TextureKey);
            sw.Write("|");
            sw.Write(item.Amount);
            sw.Write("|");
            sw.Write(item.PickupType);
            sw.Write("|");
            sw.Write(item.AmmoTypeKey);
            sw.Write("|");
            sw.Write(item.WeaponKey);
            sw.WriteLine("");
        }
        sw.Close();
    }
}
