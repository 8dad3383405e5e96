/*
 * Keeps font definitions in memory with two lookup paths, by numeric key and by quick name. It
 * loads them from, and saves them to, a pipe-separated file that has a header line. Three
 * collections stay in step: a key dictionary, a quick-name dictionary and an ordered key list.
 * Load, AddContent and RemoveContent update all three, while Save and GetAllContent walk the list.
 * A quick name must be unique within the repository, because both loading and adding throw on a
 * repeat.
 */
using RawResources.Models.Resources;
using System;
using System.Collections.Generic;
using System.IO;

namespace RawResources.Repositories
{
    public class FileFontRepository : IRawContentRepository<FontDefinition>
    {
        private IDictionary<int, FontDefinition> contentsByKey;
        /// <summary>
        /// Maps each quick name to the same object that contentsByKey holds. Lookups here use
        /// ordinal, case-sensitive matching.
        /// </summary>
        private IDictionary<string, FontDefinition> contentsByQuickName;
        private IList<int> keys;

        public FileFontRepository(string filename)
        {
            contentsByKey = new Dictionary<int, FontDefinition>();
            contentsByQuickName = new Dictionary<string, FontDefinition>();
            keys = new List<int>();
            Load(filename);
        }

        public FontDefinition GetContent(int key)
        {
            if (contentsByKey.ContainsKey(key))
            {
                return contentsByKey[key];
            }
            return null;
        }

        public FontDefinition GetContentByQuickName(string quickName)
        {
            // A null quick name makes ContainsKey throw ArgumentNullException, while an unknown
            // one returns null.
            if (contentsByQuickName.ContainsKey(quickName))
            {
                return contentsByQuickName[quickName];
            }
            return null;
        }

        public void RemoveContent(int key)
        {
            if (contentsByKey.ContainsKey(key))
            {
                // The entry's quick name is looked up while the entry is still in contentsByKey.
                // For that reason this removal has to come before the key removal.
                contentsByQuickName.Remove(contentsByKey[key].QuickName);
                contentsByKey.Remove(key);
                keys.Remove(key);
            }
        }

        public void AddContent(FontDefinition content)
        {
            // Next key is the current maximum plus one, or 0 when empty. Content.Key is already
            // overwritten even if the quick-name Add below throws.
            int newKey = GetMaxKey() + 1;
            content.Key = newKey;
            // A quick name already in use makes Add throw before anything is added, as a repeated
            // quick name does when the file is loaded.
            contentsByQuickName.Add(content.QuickName, content);
            contentsByKey.Add(newKey, content);
            keys.Add(newKey);
        }

        private int GetMaxKey()
        {
            // -1 is the starting point so an empty repository yields key 0.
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

        public IEnumerable<FontDefinition> GetAllContent()
        {
            // Returns a fresh list in key-list order, separate from the internal collections.
            IList<FontDefinition> contents = new List<FontDefinition>();
            foreach (int key in GetKeys())
            {
                contents.Add(contentsByKey[key]);
            }
            return contents;
        }

        public IEnumerable<int> GetKeys()
        {
            // The internal key list is returned directly, so it tracks later adds and removes.
            return keys;
        }

        //  Key|Filename|QuickName
        public void Load(string filename)
        {
            StreamReader reader;
            try
            {
                // An unreadable or missing file is reported on standard error and leaves the
                // repository unchanged.
                reader = new StreamReader(File.OpenRead(filename));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return;
            }

            // A bad line throws out of Load. The finally block still closes the file.
            try
            {
                reader.ReadLine();      //  Skip the header line
                string line;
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

        //  Key|Filename|QuickName
        private void LoadContent(string[] lineContents)
        {
            // A line needs three fields. One whose first field is empty, such as a blank line, is
            // skipped.
            if (!lineContents[0].Equals(""))
            {
                FontDefinition content = new FontDefinition
                {
                    Key = int.Parse(lineContents[0]),
                    Filename = lineContents[1],
                    QuickName = lineContents[2]
                };
                // The key map is filled before the quick-name map. A repeated key throws here, and
                // a repeated quick name throws on the next line.
                contentsByKey.Add(content.Key, content);
                contentsByQuickName.Add(content.QuickName, content);
                keys.Add(content.Key);
            }
        }

        //  Key|Filename|QuickName
        public void Save(string filename)
        {
            // Truncates or creates the file and writes the header line that Load skips.
            StreamWriter writer = new StreamWriter(filename, false);
            writer.WriteLine("Key|Filename|QuickName");
            // One line per font, in key-list order, fields joined by '|'. Filename and QuickName
            // must hold no '|' or line break to read back unchanged.
            foreach (int key in keys)
            {
                FontDefinition theContent = contentsByKey[key];
                writer.Write(theContent.Key);
                writer.Write("|");
                writer.Write(theContent.Filename);
                writer.Write("|");
                writer.Write(theContent.QuickName);
                writer.WriteLine();
            }
            writer.Close();
        }
    }
}
