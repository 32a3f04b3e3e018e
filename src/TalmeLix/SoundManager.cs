using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TalmeLix
{
    /// <summary>
    /// Singleton that plays the sounds under Content\Sounds and the songs under Content\Music by
    /// name. The content manager loads each one once and hands it out again.
    /// </summary>
    public class SoundManager
    {
        #region Singleton Pattern
        private static SoundManager Self;

        public static SoundManager Get()
        {
            if (Self == null)
                Self = new SoundManager();
            return Self;
        }
        #endregion

        private ContentManager Content;

        private SoundManager()
        {
        }

        public void LoadContent(ContentManager content)
        {
            Content = content;
        }

        public void PlaySound(string name)
        {
            Content.Load<SoundEffect>("Sounds\\" + name).Play();
        }

        /// <summary>
        /// The song loops, in place of the one playing.
        /// </summary>
        public void PlayMusic(string name)
        {
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(Content.Load<Song>("Music\\" + name));
        }
    }
}
