/*
 * Plain value record that pairs a sound instance with its name and frame timings: start time,
 * duration in frames and destroy time, as given to the constructor.
 */
using Microsoft.Xna.Framework.Audio;

namespace LanneRia
{
    public struct PlayingSound
    {
        public SoundEffectInstance SoundInstance;
        public string SoundName;
        public int DestroyTime;
        public int DurationInFrames;
        public int StartTime;


        public PlayingSound(SoundEffectInstance sei, string daName, int destroyt, int startt, int dur)
        {
            SoundInstance = sei;
            SoundName = daName;
            DestroyTime = destroyt;
            StartTime = startt;
            DurationInFrames = dur;
        }
    }
}
