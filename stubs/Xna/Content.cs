// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Content: loads an asset from its source file
// (image, .spritefont, .fx, sound) under RootDirectory instead of a compiled .xnb.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        private Dictionary<string, object> Loaded = new Dictionary<string, object>();
        internal GraphicsDevice Device;

        public string RootDirectory = "";

        public ContentManager(IServiceProvider serviceProvider)
        {
        }

        /// <summary>
        /// A backslash in the name is a separator; the file may have any extension. Each asset is
        /// loaded once and then handed out again.
        /// </summary>
        public T Load<T>(string assetName)
        {
            string name = assetName.Replace('\\', '/');
            object asset;
            if (Loaded.TryGetValue(name, out asset))
                return (T)asset;

            string path = Path.Combine(StorageContainer.TitleLocation, RootDirectory, name);
            string folder = Path.GetDirectoryName(path);
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
                throw new FileNotFoundException("No content for asset " + assetName, path);

            if (typeof(T) == typeof(Texture2D))
            {
                Texture2D texture = Texture2D.FromFile(null, file);
                texture.Name = name;
                asset = texture;
            }
            else if (typeof(T) == typeof(SpriteFont))
                asset = new SpriteFont(file);
            else if (typeof(T) == typeof(Effect))
                asset = new Effect(Device, file);
            else if (typeof(T) == typeof(SoundEffect))
                asset = new SoundEffect(Path.GetFileNameWithoutExtension(file));
            else
                asset = new Song(Path.GetFileNameWithoutExtension(file));
            Loaded[name] = asset;
            return (T)asset;
        }
    }
}
