/*
 * Keeps player definitions in memory, backed by a pipe-separated text file whose first line is a
 * header. Lookup goes through a key-to-definition dictionary, and a separate key list keeps load
 * and insertion order for GetAllContent and Save. Every add and remove changes both collections
 * together. Construction reads the file right away, and AddContent numbers new entries itself.
 */
using RawResources.Models;

namespace RawResources.Repositories;

public class FilePlayerRepository : IRawContentRepository<PlayerDefinition>
{
    /// <summary>
    /// The dictionary and the key list have to stay in step; a key in the list but not in the
    /// dictionary makes Save and GetAllContent throw.
    /// </summary>
    private IDictionary<int, PlayerDefinition> contentsByKey;
    private IList<int> keys;

    public FilePlayerRepository(string filename)
    {
        contentsByKey = new Dictionary<int, PlayerDefinition>();
        keys = new List<int>();
        Load(filename);
    }

    public PlayerDefinition GetContent(int key)
    {
        // Unknown keys return null.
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

    public void AddContent(PlayerDefinition content)
    {
        // The incoming Key, including the PlayerDefinition default of 0, is replaced by the
        // highest key plus one, so keys 0 and 1 lead to 2 and an empty repository to 0.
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
    public IEnumerable<PlayerDefinition> GetAllContent()
    {
        IList<PlayerDefinition> result = new List<PlayerDefinition>();

        foreach (int key in GetKeys())
        {
            result.Add(contentsByKey[key]);
        }

        return result;
    }

    /// <summary>
    /// This is the stored list itself, so changing the repository while iterating over it throws.
    /// </summary>
    public IEnumerable<int> GetKeys()
    {
        return keys;
    }

    /// <summary>
    /// An unreadable file leaves the repository as it was and only prints the error. Each call
    /// appends, so loading a key twice throws from Dictionary.Add. A bad number stops the loop with
    /// rows read so far kept, and finally still closes the reader.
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
        // A blank first field skips the row, which covers a trailing empty line; rows need all
        // seven integer fields or parsing throws.
        if (!lineContents[0].Equals(""))
        {
            // Key|StartMapKey|StartWeaponKey|StartHealth|MaxHealth|StartArmor|MaxArmor
            PlayerDefinition item = new PlayerDefinition
            {
                Key = int.Parse(lineContents[0]),
                StartMapKey = int.Parse(lineContents[1]),
                StartWeaponKey = int.Parse(lineContents[2]),
                StartHealth = int.Parse(lineContents[3]),
                MaxHealth = int.Parse(lineContents[4]),
                StartArmor = int.Parse(lineContents[5]),
                MaxArmor = int.Parse(lineContents[6])

            };

            contentsByKey.Add(item.Key, item);
            keys.Add(item.Key);
        }
    }

    /// <summary>
    /// Truncates and rewrites the file. All fields are integers, so each saved row parses back to
    /// the same values.
    /// </summary>
    public void Save(string filename)
    {
        StreamWriter sw = new StreamWriter(filename, false);
        sw.WriteLine("Key|StartMapKey|StartWeaponKey|StartHealth|MaxHealth|StartArmor|MaxArmor");
        foreach (int key in keys)
        {
            PlayerDefinition item = contentsByKey[key];
            sw.Write(item.Key);
            sw.Write("|");
            sw.Write(item.StartMapKey);
            sw.Write("|");
            sw.Write(item.StartWeaponKey);
            sw.Write("|");
            sw.Write(item.StartHealth);
            sw.Write("|");
            sw.Write(item.MaxHealth);
            sw.Write("|");
            sw.Write(item.StartArmor);
            sw.Write("|");
            sw.Write(item.MaxArmor);
            sw.WriteLine("");
        }
        sw.Close();
    }
}
