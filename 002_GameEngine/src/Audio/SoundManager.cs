/*
 * Loads WAVE files named by sound definitions into OpenAL and registers each result for lookup.
 * Load reads a file through LoadWaveFile and picks an OpenAL format from its channel count and
 * sample size. It uploads the bytes to a new buffer, attaches that buffer to a new source and
 * wraps both in a Sound. The Sound goes into the AudioDevice's list and into dictionaries by key
 * and by filename. The AudioDevice must already be initialised so that a context is current.
 */
using RawResources.Models.Resources;
using Silk.NET.OpenAL;
using System;
using System.Collections.Generic;
using System.IO;

namespace GameEngine.Audio
{
    public class SoundManager
    {
        private readonly string executingPath;
        private readonly AudioDevice audioDevice;
        private IDictionary<int, Sound> soundsByKey;
        private IDictionary<string, Sound> soundsByName;

        public SoundManager(AudioDevice audioDevice, string executingPath)
        {
            this.executingPath = executingPath;
            this.audioDevice = audioDevice;
            soundsByKey = new Dictionary<int, Sound>();
            soundsByName = new Dictionary<string, Sound>();
        }

        /// <summary>
        /// Returns null instead of throwing when no sound has the key; GetSoundByName behaves the
        /// same way for filenames.
        /// </summary>
        public Sound GetSoundByKey(int key)
        {
            if (!soundsByKey.ContainsKey(key))
            {
                return null;
            }

            return soundsByKey[key];
        }

        public Sound GetSoundByName(string name)
        {
            if (!soundsByName.ContainsKey(name))
            {
                return null;
            }

            return soundsByName[name];
        }

        public unsafe void Load(IEnumerable<SoundDefinition> definitions)
        {
            foreach (SoundDefinition soundDefinition in definitions)
            {
                // executingPath is joined by plain concatenation, so it needs a trailing
                // separator: "/game/" and "boom.wav" give "/game/Content/boom.wav".
                var rawData = LoadWaveFile(this.executingPath + "Content" + Path.DirectorySeparatorChar + soundDefinition.Filename);

                if (!rawData.Initialized)
                {
                    throw new Exception("Unable to load audio file: " + soundDefinition.Filename);
                }

                // Only mono or stereo at 8 or 16 bits map to a matching format; any other pair,
                // such as 24-bit stereo, keeps Stereo16.
                BufferFormat format = BufferFormat.Stereo16;
                if (rawData.Channels == 1 && rawData.BitsPerSample == 8)
                {
                    format = BufferFormat.Mono8;
                }
                else if (rawData.Channels == 1 && rawData.BitsPerSample == 16)
                {
                    format = BufferFormat.Mono16;
                }
                else if (rawData.Channels == 2 && rawData.BitsPerSample == 8)
                {
                    format = BufferFormat.Stereo8;
                }
                else if (rawData.Channels == 2 && rawData.BitsPerSample == 16)
                {
                    format = BufferFormat.Stereo16;
                }

                uint buffer = AL.GetApi().GenBuffer();
                // Pinning keeps the array from moving while BufferData copies it; the size is
                // given in bytes and the frequency in samples per second.
                fixed (void* pData = rawData.Data)
                {
                    AL.GetApi().BufferData(buffer, format, pData, rawData.Data.Length, rawData.Frequency);
                }

                uint source = AL.GetApi().GenSource();
                AL.GetApi().SetSourceProperty(source, SourceInteger.Buffer, buffer);

                Sound sound = new Sound(soundDefinition, buffer, source);
                // Keys and filenames must be unique across all loads, because Dictionary.Add
                // throws ArgumentException on a repeat.
                audioDevice.Sounds.Add(sound);
                soundsByKey.Add(sound.Key, sound);
                soundsByName.Add(soundDefinition.Filename, sound);
            }
        }

        /// <summary>
        /// Reads a RIFF WAVE file chunk by chunk until the data chunk, skipping the chunks it does
        /// not use. A file without a data chunk ends in an end-of-stream exception.
        /// </summary>
        private RawWaveData LoadWaveFile(string filename)
        {
            RawWaveData rawData = new RawWaveData();
            using BinaryReader reader = new BinaryReader(new FileStream(filename, FileMode.Open));

            // A file that is not RIFF/WAVE comes back with Initialized false, which Load turns
            // into an exception.
            rawData.Signature = new string(reader.ReadChars(4));
            if (rawData.Signature != "RIFF")
            {
                return rawData;
            }

            reader.ReadInt32(); // The file length is not needed

            rawData.Format = new string(reader.ReadChars(4));
            if (rawData.Format != "WAVE")
            {
                return rawData;
            }

            bool dataFound = false;
            string chunkId = string.Empty;
            int chunkSize = 0;
            while (!dataFound)
            {
                chunkId = new string(reader.ReadChars(4));
                // Every chunk header is a four-character id followed by a little-endian 32-bit
                // size of the body that comes after it.
                chunkSize = reader.ReadInt32();

                if (chunkId == "fmt ")
                {
                    // These six reads consume exactly 16 bytes: 2+2+4+4+2+2.
                    rawData.AudioFormat = reader.ReadInt16();
                    rawData.Channels = reader.ReadInt16();
                    rawData.Frequency = reader.ReadInt32();
                    rawData.ByteRate = reader.ReadInt32();
                    rawData.BlockAlignment = reader.ReadInt16();
                    rawData.BitsPerSample = reader.ReadInt16();

                    // A fmt chunk longer than these 16 bytes (18 with an extra size field, 40 in the
                    // extensible format) is read past to keep the stream aligned.
                    if (chunkSize > 16)
                    {
                        reader.BaseStream.Seek(chunkSize - 16, SeekOrigin.Current);
                    }
                }
                else if (chunkId == "LIST")
                {
                    // LIST, fact and unknown chunks are skipped by seeking past their body.
                    reader.BaseStream.Seek(chunkSize, SeekOrigin.Current);
                }
                else if (chunkId == "fact")
                {
                    reader.BaseStream.Seek(chunkSize, SeekOrigin.Current);
                }
                else if (chunkId == "data")
                {
                    // ReadBytes returns fewer bytes than chunkSize if the file ends early, so Data
                    // holds whatever was present.
                    rawData.Data = reader.ReadBytes(chunkSize);
                    dataFound = true;
                }
                else
                {
                    reader.BaseStream.Seek(chunkSize, SeekOrigin.Current);
                }
            }

            if (rawData.Data.Length > 0)
            {
                rawData.Initialized = true;
            }

            return rawData;
        }

    }
}
