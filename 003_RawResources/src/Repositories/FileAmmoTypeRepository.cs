/*
 * Keeps ammo type definitions in memory and loads them from, or saves them to, a pipe-separated
 * text file that starts with one header line. A dictionary gives lookup by key, while a parallel
 * key list keeps the entries in file order. Adding, removing and loading update both collections
 * together. New entries get a key one above the largest key in use. Save writes the entries back
 * in list order, with the same columns that Load reads.
 */
using RawResources.Models.Items;
using System;
using System.Collections.Generic;
using System.IO;

namespace RawResources.Repositories
{
    public class FileAmmoTypeRepository : IRawContentRepository<AmmoTypeDefinition>
    {
        /// <summary>
        /// Both collections hold the same keys. The keys list fixes the order used by GetAllContent
        /// and Save: loaded entries first, then additions.
        /// </summary>
        private IDictionary<int, AmmoTypeDefinition> contentsByKey;
        private IList<int> keys;

        public FileAmmoTypeRepository(string filename)
        {
            contentsByKey = new Dictionary<int, AmmoTypeDefinition>();
            keys = new List<int>();
            Load(filename);
        }

        public AmmoTypeDefinition GetContent(int key)
        {
            if (contentsByKey.ContainsKey(key))
            {
                return contentsByKey[key];
            }
            return null;
        }

        public void RemoveContent(int key)
        {
            // An unknown key is ignored. AddContent hands a removed key out again only if it was
            // the largest key.
            if (contentsByKey.ContainsKey(key))
            {
                contentsByKey.Remove(key);
                keys.Remove(key);
            }
        }

        public void AddContent(AmmoTypeDefinition content)
        {
            // This overwrites any Key the caller set. Example: keys 3, 7 and 5 give 8, and an
            // empty repository gives 0.
            int newKey = GetMaxKey() + 1;
            content.Key = newKey;
            contentsByKey.Add(newKey, content);
            keys.Add(newKey);
        }

        private int GetMaxKey()
        {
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

        public IEnumerable<AmmoTypeDefinition> GetAllContent()
        {
            // Copies the entries into a new list in key-list order, so later adds or removes do
            // not change a list that was already returned.
            IList<AmmoTypeDefinition> contents = new List<AmmoTypeDefinition>();
            foreach (int key in GetKeys())
            {
                contents.Add(contentsByKey[key]);
            }
            return contents;
        }

        public IEnumerable<int> GetKeys()
        {
            // Returns the internal list itself, not a copy, so it reflects later adds and removes.
            // Changing the repository while enumerating this list throws.
            return keys;
        }

        //  Key|Name|StartingAmount|MaxAmount|ShootingType
        public void Load(string filename)
        {
            StreamReader reader;
            try
            {
                // If the file cannot be opened, the message goes to standard error and the
                // repository stays as it is, which is empty when called from the constructor.
                reader = new StreamReader(File.OpenRead(filename));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return;
            }

            // A parse error propagates out of Load, and out of the constructor as well. The
            // finally block still closes the reader.
            try
            {
                reader.ReadLine();      //  Skip the header line
                string line = null;
                string[] lineContents;
                while ((line = reader.ReadLine()) != null)
                {
                    lineContents = line.Split('|');
                    LoadContent(lineContents);
                }
            }
            finally
            {
                reader.Close();
            }
        }

        //  Key|Name|StartingAmount|MaxAmount|ShootingType
        private void LoadContent(string[] lineContents)
        {
            // Split turns a blank line into one empty field, so blank lines are skipped. A key
            // that was already loaded makes Dictionary.Add throw. A line needs at least five
            // fields.
            if (!lineContents[0].Equals(""))
            {
                // ShootingType is read back by enum name, which is the text Save writes through
                // the enum's ToString.
                AmmoTypeDefinition content = new AmmoTypeDefinition
                {
                    Key = int.Parse(lineContents[0]),
                    Name = lineContents[1],
                    StartingAmount = int.Parse(lineContents[2]),
                    MaxAmount = int.Parse(lineContents[3]),
                    ShootingType = Enum.Parse<ShootingTypes>(lineContents[4])
                };
                contentsByKey.Add(content.Key, content);
                keys.Add(content.Key);
            }
        }

        //  Key|Name|StartingAmount|MaxAmount|ShootingType
        public void Save(string filename)
        {
            // Passing false truncates the file or creates it. The header line is the line Load
            // skips. The fields follow the order LoadContent reads them. A Name is written as is,
            // so it must hold no '|' or line break to read back as one field.
            StreamWriter writer = new StreamWriter(filename, false);
            writer.WriteLine("Key|Name|StartingAmount|MaxAmount|ShootingType");
            AmmoTypeDefinition theContent;
            foreach (int key in keys)
            {
                theContent = contentsByKey[key];
                writer.Write(theContent.Key);
                writer.Write("|");
                writer.Write(theContent.Name);
                writer.Write("|");
                writer.Write(theContent.StartingAmount);
                writer.Write("|");
                writer.Write(theContent.MaxAmount);
                writer.Write("|");
                writer.Write(theContent.ShootingType);
                writer.WriteLine();
            }
            writer.Close();
        }
    }
}
