/*
 * Keeps enemy definitions in memory and loads them from, or saves them to, a pipe-separated text
 * file that starts with a header line. A dictionary indexed by key answers lookups, and a parallel
 * list of keys fixes the order for GetAllContent and Save. Load fills both collections from the
 * file's lines. AddContent assigns each new entry the next key above the current maximum. Save
 * writes the same eleven columns in the same order that LoadContent reads them, so a saved file
 * loads back into equal definitions.
 */
using RawResources.Models.Levels;
using System;
using System.Collections.Generic;
using System.IO;

namespace RawResources.Repositories
{
    public class FileEnemyRepository : IRawContentRepository<EnemyDefinition>
    {
        /// <summary>
        /// This dictionary and the keys list always change together. The list keeps file order
        /// followed by additions, which the dictionary alone would not guarantee.
        /// </summary>
        private IDictionary<int, EnemyDefinition> contentsByKey;
        private IList<int> keys;

        public FileEnemyRepository(string filename)
        {
            contentsByKey = new Dictionary<int, EnemyDefinition>();
            keys = new List<int>();
            Load(filename);
        }

        public EnemyDefinition GetContent(int key)
        {
            // Returns null instead of throwing for a key that is not present.
            if (contentsByKey.ContainsKey(key))
            {
                return contentsByKey[key];
            }
            return null;
        }

        public void RemoveContent(int key)
        {
            // Removing a key that is not present does nothing.
            if (contentsByKey.ContainsKey(key))
            {
                contentsByKey.Remove(key);
                keys.Remove(key);
            }
        }

        public void AddContent(EnemyDefinition content)
        {
            // The key comes from GetMaxKey, so it is one more than the largest key held. Example:
            // after loading keys 0, 1 and 4, the next enemy gets 5. Removing key 4 first would
            // make it 2.
            int newKey = GetMaxKey() + 1;
            content.Key = newKey;
            contentsByKey.Add(newKey, content);
            keys.Add(newKey);
        }

        private int GetMaxKey()
        {
            // Starting at -1 makes an empty repository hand out 0 as its first key.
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

        public IEnumerable<EnemyDefinition> GetAllContent()
        {
            // Builds a new list on every call, so callers may keep it while the repository
            // changes.
            IList<EnemyDefinition> contents = new List<EnemyDefinition>();
            foreach (int key in GetKeys())
            {
                contents.Add(contentsByKey[key]);
            }
            return contents;
        }

        public IEnumerable<int> GetKeys()
        {
            // Hands out the live internal list. Callers see later changes, and must not modify the
            // repository while iterating it.
            return keys;
        }

        //  Key|Name|Health|TextureKey|Height|Width|Depth|Damage|PickupKey|DropRate|EnemyType
        public void Load(string filename)
        {
            StreamReader reader;
            try
            {
                // If opening fails, only the message is written to standard error. Loading stops,
                // and any entries already held are kept.
                reader = new StreamReader(File.OpenRead(filename));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return;
            }

            // A malformed line stops loading with an exception. Entries from earlier lines stay
            // loaded, and the reader is closed by the finally block.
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

        //  Key|Name|Health|TextureKey|Height|Width|Depth|Damage|PickupKey|DropRate|EnemyType
        private void LoadContent(string[] lineContents)
        {
            // A line with an empty first field, such as a blank line, is skipped. Any other line
            // needs all eleven fields (indices 0 to 10), otherwise indexing throws.
            if (!lineContents[0].Equals(""))
            {
                // DropRate goes through float.Parse with the current culture, the same culture
                // Save uses to format it, so files round-trip on one machine setting. EnemyType is
                // matched by enum name.
                EnemyDefinition content = new EnemyDefinition
                {
                    Key = int.Parse(lineContents[0]),
                    Name = lineContents[1],
                    Health = int.Parse(lineContents[2]),
                    TextureKey = int.Parse(lineContents[3]),
                    Height = int.Parse(lineContents[4]),
                    Width = int.Parse(lineContents[5]),
                    Depth = int.Parse(lineContents[6]),
                    Damage = int.Parse(lineContents[7]),
                    PickupKey = int.Parse(lineContents[8]),
                    DropRate = float.Parse(lineContents[9]),
                    EnemyType = Enum.Parse<EnemyTypes>(lineContents[10])
                };
                // A key that appears twice in the file makes Dictionary.Add throw.
                contentsByKey.Add(content.Key, content);
                keys.Add(content.Key);
            }
        }

        //  Key|Name|Health|TextureKey|Height|Width|Depth|Damage|PickupKey|DropRate|EnemyType
        public void Save(string filename)
        {
            // Overwrites the whole file. The header line is written first because Load always
            // discards the first line.
            StreamWriter writer = new StreamWriter(filename, false);
            writer.WriteLine("Key|Name|Health|TextureKey|Height|Width|Depth|Damage|PickupKey|DropRate|EnemyType");
            EnemyDefinition theContent;
            // Enemies are written in key-list order, one line each, with fields separated by '|'
            // and no escaping.
            foreach (int key in keys)
            {
                theContent = contentsByKey[key];
                writer.Write(theContent.Key);
                writer.Write("|");
                writer.Write(theContent.Name);
                writer.Write("|");
                writer.Write(theContent.Health);
                writer.Write("|");
                writer.Write(theContent.TextureKey);
                writer.Write("|");
                writer.Write(theContent.Height);
                writer.Write("|");
                writer.Write(theContent.Width);
                writer.Write("|");
                writer.Write(theContent.Depth);
                writer.Write("|");
                writer.Write(theContent.Damage);
                writer.Write("|");
                writer.Write(theContent.PickupKey);
                writer.Write("|");
                writer.Write(theContent.DropRate);
                writer.Write("|");
                writer.Write(theContent.EnemyType);
                writer.WriteLine();
            }
            writer.Close();
        }
    }
}
