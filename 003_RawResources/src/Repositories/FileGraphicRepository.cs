/*
 * Keeps graphic definitions, each a key, a file name and a size, in memory, backed by a
 * pipe-separated text file. The first line of the file is a header. Each later line is
 * Key|Filename|Size. Lookups go through a key dictionary, and the order of a parallel key list
 * decides what GetAllContent returns and what Save writes. AddContent numbers new entries one past
 * the highest existing key, so keys stay unique.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RawResources.Models.Resources;


namespace RawResources.Repositories
{
    public class FileGraphicRepository : IRawContentRepository<GraphicDefinition>
    {
        /// <summary>
        /// Holds the same keys as the keys list. Every mutating method updates both collections.
        /// </summary>
        private IDictionary<int, GraphicDefinition> contentsByKey;
        private IList<int> keys;

        public FileGraphicRepository(string filename)
        {
            contentsByKey = new Dictionary<int, GraphicDefinition>();
            keys = new List<int>();
            Load(filename);
        }

        public GraphicDefinition GetContent(int key)
        {
            // An unknown key yields null.
            if (contentsByKey.ContainsKey(key))
            {
                return contentsByKey[key];
            }
            return null;
        }

        public void RemoveContent(int key)
        {
            // Does nothing for a key that is not present. List.Remove takes out the single
            // matching key.
            if (contentsByKey.ContainsKey(key))
            {
                contentsByKey.Remove(key);
                keys.Remove(key);
            }
        }

        public void AddContent(GraphicDefinition content)
        {
            // Any key the caller set is replaced. Example: with keys 2 and 9 the new graphic gets
            // 10. Gaps such as 3 to 8 are never filled.
            int newKey = GetMaxKey() + 1;
            content.Key = newKey;
            contentsByKey.Add(newKey, content);
            keys.Add(newKey);
        }

        private int GetMaxKey()
        {
            // With no keys the result is -1, so the first added graphic gets 0.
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

        public IEnumerable<GraphicDefinition> GetAllContent()
        {
            // Copies references into a new list in key-list order, so the returned list does not
            // follow later changes.
            IList<GraphicDefinition> contents = new List<GraphicDefinition>();
            foreach (int key in GetKeys())
            {
                contents.Add(contentsByKey[key]);
            }
            return contents;
        }

        public IEnumerable<int> GetKeys()
        {
            // Not a copy: this is the list the repository itself mutates.
            return keys;
        }

        /// <summary>
        /// Reads Key|Filename|Size lines after discarding the first line as a header.
        /// </summary>
        public void Load(string filename)
        {
            StreamReader reader;
            try
            {
                // If the file cannot be opened, the error message goes to standard error and
                // nothing is loaded.
                reader = new StreamReader(File.OpenRead(filename));
            }
            catch(Exception e) 
            {
                Console.Error.WriteLine(e.Message);
                return;
            }

            // The finally block closes the reader even when a parse of Key or Size throws.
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

        private void LoadContent(string[] lineContents)
        {
            // Blank lines split into one empty field and are skipped. A repeated key makes
            // Dictionary.Add throw.
            if (!lineContents[0].Equals(""))
            {
                GraphicDefinition content = new GraphicDefinition
                {
                    Key = int.Parse(lineContents[0]),
                    Filename = lineContents[1],
                    Size = int.Parse(lineContents[2])
                };
                contentsByKey.Add(content.Key, content);
                keys.Add(content.Key);
            }
        }

        /// <summary>
        /// Writes the header, then one Key|Filename|Size line per graphic in key-list order,
        /// replacing any existing file.
        /// </summary>
        public void Save(string filename)
        {
            StreamWriter writer = new StreamWriter(filename, false);
            writer.WriteLine("Key|Filename|Size");
            foreach(int key in keys)
            {
                GraphicDefinition theContent = contentsByKey[key];
                writer.Write(theContent.Key);
                writer.Write("|");
                writer.Write(theContent.Filename);
                writer.Write("|");
                writer.Write(theContent.Size);
                writer.WriteLine();
            }
            writer.Close();
        }
    }
}
