/*
 * Carries the fields LoadWaveFile reads from a WAVE file's header and fmt chunk, together with the
 * raw sample bytes of its data chunk.
 */
namespace GameEngine.Audio
{
    public struct RawWaveData
    {
        /// <summary>
        /// Data starts as an empty array rather than null, and Initialized starts false. Only a
        /// non-empty data chunk sets Initialized, and Load throws for any file where it stays
        /// false.
        /// </summary>
        public RawWaveData()
        {
            Data = new byte[0];
            Frequency = 0;
            AudioFormat = 0;
            Channels = 0;
            BitsPerSample = 0;
            ByteRate = 0;
            BlockAlignment = 0;
            ExtraDataSize = 0;
            Signature = string.Empty;
            Format = string.Empty;
            Initialized = false;
        }

        public byte[] Data { get; set; }


        public int Frequency { get; set; }
        public int AudioFormat { get; set; }
        public int Channels { get; set; }
        public int BitsPerSample { get; set; }
        public int ByteRate { get; set; }
        public int BlockAlignment { get; set; }
        public int ExtraDataSize { get; set; }

        public string Signature { get; set; }
        public string Format { get; set; }

        public bool Initialized { get; set; }
    }
}
