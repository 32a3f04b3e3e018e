// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Audio and Media: no audio device. A sound
// played or a song started prints its name.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        public string Name { get; private set; }

        internal SoundEffect(string name)
        {
            Name = name;
        }

        public bool Play()
        {
            Console.WriteLine("Sound " + Name);
            return true;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class Song
    {
        public string Name { get; private set; }

        internal Song(string name)
        {
            Name = name;
        }
    }

    public static class MediaPlayer
    {
        public static bool IsRepeating;

        public static void Play(Song song)
        {
            Console.WriteLine("Music " + song.Name + (IsRepeating ? " (repeating)" : ""));
        }
    }
}
