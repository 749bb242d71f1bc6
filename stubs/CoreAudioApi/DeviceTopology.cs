// Stand-in for Windows' audio endpoint system (the CoreAudioApi wrapper over Core Audio):
// the microphone boost part of a capture endpoint's device topology, and its capture stream.
using System;
using System.Diagnostics;

namespace CoreAudioApi
{
    public delegate void ControlChangeDelegate(uint dwSenderProcessId, Guid guidEventContext);

    /// <summary>
    /// A volume-level part (IAudioVolumeLevel): a level in dB on a range with a step.
    /// </summary>
    public class AudioVolumeLevel
    {
        private float _levelDb;

        public event ControlChangeDelegate OnControlChange;

        internal AudioVolumeLevel(float levelDb, float minDb, float maxDb, float stepDb)
        {
            _levelDb = levelDb;
            MinLevelDb = minDb;
            MaxLevelDb = maxDb;
            StepDb = stepDb;
        }

        public float MinLevelDb { get; private set; }
        public float MaxLevelDb { get; private set; }
        public float StepDb { get; private set; }

        public float LevelDb
        {
            get { return _levelDb; }
        }

        /// <summary>
        /// The level is kept within the range and on its step grid. Every call notifies, with the
        /// writer's process ID and event context.
        /// </summary>
        public void SetLevel(float levelDb, Guid eventContext)
        {
            float level = Math.Max(MinLevelDb, Math.Min(MaxLevelDb, levelDb));
            if (StepDb > 0)
            {
                level = MinLevelDb + (float)Math.Round((level - MinLevelDb) / StepDb) * StepDb;
            }
            _levelDb = level;
            ControlChangeDelegate handler = OnControlChange;
            if (handler != null)
            {
                handler((uint)Process.GetCurrentProcess().Id, eventContext);
            }
        }
    }

    /// <summary>
    /// A shared-mode capture stream of 16-bit samples: a tone at the endpoint's signal level.
    /// Read hands out what the device captured since the last read. While it is open, the
    /// endpoint's meter reports the peaks of what it delivers, as a capture meter does on Windows.
    /// </summary>
    public class AudioCaptureStream : IDisposable
    {
        private readonly Endpoint _endpoint;
        private readonly uint _sampleRate;
        private readonly int _channels;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private long _frames;

        internal AudioCaptureStream(Endpoint endpoint, uint sampleRate, int channels)
        {
            _endpoint = endpoint;
            _sampleRate = sampleRate;
            _channels = channels;
        }

        /// <summary>
        /// Fills the buffer with interleaved samples and returns how many it wrote.
        /// </summary>
        public int Read(short[] buffer)
        {
            long due = _clock.ElapsedTicks * _sampleRate / Stopwatch.Frequency;
            int frames = (int)Math.Min(due - _frames, buffer.Length / _channels);
            short peak = 0;
            for (int f = 0; f < frames; f++)
            {
                short sample = (short)(_endpoint.Signal * short.MaxValue * Math.Sin(2 * Math.PI * 440 * (_frames + f) / _sampleRate));
                peak = Math.Max(peak, Math.Abs(sample));
                for (int c = 0; c < _channels; c++)
                {
                    buffer[f * _channels + c] = sample;
                }
            }
            _frames += frames;
            if (frames > 0)
            {
                for (int c = 0; c < _endpoint.Peaks.Length; c++)
                {
                    _endpoint.Peaks[c] = peak / (float)short.MaxValue;
                }
            }
            return frames * _channels;
        }

        public void Dispose()
        {
            Array.Clear(_endpoint.Peaks, 0, _endpoint.Peaks.Length);
        }
    }
}
