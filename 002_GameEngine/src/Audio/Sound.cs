/*
 * Wraps one OpenAL buffer and the sources that play it. The first source comes from
 * SoundManager.Load. Play adds a source whenever a non-looped sound is started while any of its
 * sources still plays, so plays can overlap. Dispose deletes every source before the buffer they
 * reference.
 */
using RawResources.Models.Resources;
using Silk.NET.OpenAL;
using System;
using System.Collections.Generic;

namespace GameEngine.Audio
{
    public class Sound : IDisposable
    {
        /// <summary>
        /// One binding for every sound: each AL.GetApi call builds a new one, which took
        /// milliseconds on every play and every source checked.
        /// </summary>
        private static readonly AL al = AL.GetApi();

        private uint buffer;
        private List<uint> sources;
        private int currentSourceIndex;

        public Sound(SoundDefinition soundDefinition, uint buffer, uint source)
        {
            Key = soundDefinition.Key;
            IsLooped = soundDefinition.IsLooped;

            this.buffer = buffer;
            sources = new List<uint>() { source };
            currentSourceIndex = 0;
        }

        public int Key { get; private set; }
        public bool IsLooped { get; private set; }

        public void Dispose()
        {
            for (int i = 0; i < sources.Count; i++)
            {
                uint source = sources[i];
                al.DeleteSource(source);
            }

            al.DeleteBuffer(buffer);
        }

        public void Play()
        {
            // A looped sound always reuses its current source, so it never gains a second source.
            if (IsLooped)
            {
                al.SetSourceProperty(sources[currentSourceIndex], SourceBoolean.Looping, true);
            }
            else if (IsPlaying())
            {
                uint source = al.GenSource();
                al.SetSourceProperty(source, SourceInteger.Buffer, buffer);
                sources.Add(source);
                // The new source is appended and the index moves to it; the index never moves back
                // and the list only grows.
                currentSourceIndex++;
            }

            al.SourcePlay(sources[currentSourceIndex]);
        }

        /// <summary>
        /// Only the current source is stopped; earlier overlapping sources play to their end.
        /// </summary>
        public void Stop()
        {
            al.SourceStop(sources[currentSourceIndex]);
        }

        public bool IsPlaying()
        {
            for (int i = 0; i < sources.Count; i++)
            {
                uint source = sources[i];
                al.GetSourceProperty(source, GetSourceInteger.SourceState, out int state);
                if (state == (int)SourceState.Playing)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
