/*
 * Keeps weapon definitions in memory, loaded from and saved to a sixteen-column pipe-separated
 * file whose first line is a header. A dictionary serves lookup by key while a key list keeps the
 * order rows were loaded or added, and GetAllContent and Save walk that list. Both collections
 * change together on add and remove. Loading happens in the constructor, and AddContent picks the
 * next free key above the current highest.
 */
using RawResources.Models.Items;

namespace RawResources.Repositories;

public class FileWeaponRepository : IRawContentRepository<WeaponDefinition>
{
    /// <summary>
    /// Every key in the list must be in the dictionary, because Save and GetAllContent look each
    /// one up directly.
    /// </summary>
    private IDictionary<int, WeaponDefinition> contentsByKey;
    private IList<int> keys;

    public FileWeaponRepository(string filename)
    {
        contentsByKey = new Dictionary<int, WeaponDefinition>();
        keys = new List<int>();
        Load(filename);
    }

    public WeaponDefinition GetContent(int key)
    {
        // Yields null for a key that is not stored.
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

    public void AddContent(WeaponDefinition content)
    {
        // Overwrites the weapon's Key with the highest key plus one; keys 1 and 4 give 5, and an
        // empty repository gives 0.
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
    public IEnumerable<WeaponDefinition> GetAllContent()
    {
        IList<WeaponDefinition> result = new List<WeaponDefinition>();

        foreach (int key in GetKeys())
        {
            result.Add(contentsByKey[key]);
        }

        return result;
    }

    /// <summary>
    /// The returned object is the repository's own list, so edits during enumeration throw.
    /// </summary>
    public IEnumerable<int> GetKeys()
    {
        return keys;
    }

    /// <summary>
    /// Open errors are printed to standard error and leave the repository unchanged. Rows are
    /// appended to what is loaded, so a repeated key throws from Dictionary.Add; a parse error ends
    /// loading with earlier rows kept, and finally closes the reader either way.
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
        // Rows with an empty first field are skipped; any other row needs all sixteen fields,
        // indexes 0 to 15, or it throws IndexOutOfRangeException. The float fields are parsed with
        // the current culture's number format, and the bool fields accept "True" or "False".
        if (!lineContents[0].Equals(""))
        {
            // Key|Name|AmmoPerClip|TextureKey|InventorySlot|SemiAutomatic|UnlimitedAmmo|FireRecoil|TimeBetweenFire|SoundKey|MuzzleFlashOffsetX|MuzzleFlashOffsetY|HasMuzzleFlash|AmmoTypeKey|Damage|CrosshairTextureKey
            WeaponDefinition item = new WeaponDefinition
            {
                Key = int.Parse(lineContents[0]),
                Name = lineContents[1],
                AmmoPerClip = int.Parse(lineContents[2]),
                TextureKey = int.Parse(lineContents[3]),
                InventorySlot = int.Parse(lineContents[4]),
                SemiAutomatic = bool.Parse(lineContents[5]),
                UnlimitedAmmo = bool.Parse(lineContents[6]),
                FireRecoil = float.Parse(lineContents[7]),
                TimeBetweenFire = int.Parse(lineContents[8]),
                SoundKey = int.Parse(lineContents[9]),
                MuzzleFlashOffsetX = float.Parse(lineContents[10]),
                MuzzleFlashOffsetY = float.Parse(lineContents[11]),
                HasMuzzleFlash = bool.Parse(lineContents[12]),
                AmmoTypeKey = int.Parse(lineContents[13]),
                Damage = int.Parse(lineContents[14]),
                CrosshairTextureKey = int.Parse(lineContents[15]),
            };

            contentsByKey.Add(item.Key, item);
            keys.Add(item.Key);
        }
    }

    /// <summary>
    /// Replaces the file. Floats are written with the current culture's format, which float.Parse
    /// reads back under the same culture, and bools as "True"/"False". A Name containing '|' would
    /// shift the columns on reload.
    /// </summary>
    public void Save(string filename)
    {
        StreamWriter sw = new StreamWriter(filename, false);
        sw.WriteLine("Key|Name|AmmoPerClip|TextureKey|InventorySlot|SemiAutomatic|UnlimitedAmmo|FireRecoil|TimeBetweenFire|SoundKey|MuzzleFlashOffsetX|MuzzleFlashOffsetY|HasMuzzleFlash|AmmoTypeKey|Damage|CrosshairTextureKey");
        foreach (int key in keys)
        {
            WeaponDefinition item = contentsByKey[key];
            sw.Write(item.Key);
            sw.Write("|");
            sw.Write(item.Name);
            sw.Write("|");
            sw.Write(item.AmmoPerClip);
            sw.Write("|");
            sw.Write(item.TextureKey);
            sw.Write("|");
            sw.Write(item.InventorySlot);
            sw.Write("|");
            sw.Write(item.SemiAutomatic);
            sw.Write("|");
            sw.Write(item.UnlimitedAmmo);
            sw.Write("|");
            sw.Write(item.FireRecoil);
            sw.Write("|");
            sw.Write(item.TimeBetweenFire);
            sw.Write("|");
            sw.Write(item.SoundKey);
            sw.Write("|");
            sw.Write(item.MuzzleFlashOffsetX);
            sw.Write("|");
            sw.Write(item.MuzzleFlashOffsetY);
            sw.Write("|");
            sw.Write(item.HasMuzzleFlash);
            sw.Write("|");
            sw.Write(item.AmmoTypeKey);
            sw.Write("|");
            sw.Write(item.Damage);
            sw.Write("|");
            sw.Write(item.CrosshairTextureKey);
            sw.WriteLine("");
        }
        sw.Close();
    }
}
