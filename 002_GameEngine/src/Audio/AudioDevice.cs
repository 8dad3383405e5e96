/*
 * Owns the OpenAL device and context and the list of loaded sounds, which SoundManager.Load fills.
 * Init opens the device, creates a context with no attributes and makes it current, so it must run
 * before any buffer or source is created. Play and Stop then look sounds up by key, and Dispose
 * releases the sounds before the context and the device.
 */
using Silk.NET.OpenAL;
using System;
using System.Collections.Generic;

namespace GameEngine.Audio
{
    public unsafe class AudioDevice : IDisposable
    {
        private Device* devicePtr;
        private Context* contextPtr;

        public IList<Sound> Sounds { get; private set; }

        public AudioDevice()
        {
            Sounds = new List<Sound>();
        }

        public bool Init()
        {
            // A null device means OpenAL could not open one; Init then returns false and leaves
            // the context unset.
            devicePtr = ALContext.GetApi().OpenDevice(string.Empty);
            if (devicePtr == null)
            {
                Console.WriteLine("Audio Init Error");
                return false;
            }

            int[] attr = new int[0];
            // Fixing an empty array yields a null pointer, so CreateContext gets no attribute
            // list.
            fixed (int* attrPtr = attr)
            {
                contextPtr = ALContext.GetApi().CreateContext(devicePtr, attrPtr);
            }

            ALContext.GetApi().MakeContextCurrent(contextPtr);

            return true;
        }

        public void Play(int key)
        {
            Sound sound = GetSound(key);
            if (sound == null) return;

            sound.Play();
        }

        public void Stop(int key)
        {
            Sound sound = GetSound(key);
            if (sound == null) return;

            sound.Stop();
        }

        public void StopAllLooping()
        {
            for (int i = 0; i < Sounds.Count; i++)
            {
                Sound sound = Sounds[i];
                if (sound.IsLooped)
                {
                    sound.Stop();
                }
            }
        }

        /// <summary>
        /// Scans the list and returns the first sound with the key, or null; Play and Stop return
        /// quietly on null.
        /// </summary>
        private Sound GetSound(int key)
        {
            for (int i = 0; i < Sounds.Count; i++)
            {
                Sound sound = Sounds[i];
                if (sound.Key == key)
                {
                    return sound;
                }
            }

            return null;
        }

        /// <summary>
        /// Sounds are released before the context is destroyed, since their sources and buffers
        /// belong to it; the context is no longer current when it is destroyed, and the device is
        /// closed last.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < Sounds.Count; i++)
            {
                Sounds[i].Dispose();
            }

            ALContext.GetApi().MakeContextCurrent(null);
            ALContext.GetApi().DestroyContext(contextPtr);
            ALContext.GetApi().CloseDevice(devicePtr);
        }
    }
}
