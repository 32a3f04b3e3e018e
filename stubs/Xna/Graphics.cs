// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Graphics: no renderer. Textures hold their
// decoded pixels, and each draw call is written as a line to GraphicsDevice.DrawCalls, which
// Game prints after the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate,
    }

    public enum SaveStateMode
    {
        None,
        SaveState,
    }

    public enum SurfaceFormat
    {
        Color,
    }

    public enum DepthFormat
    {
        Depth24Stencil8,
    }

    public enum TextureFilter
    {
        None,
        Linear,
    }

    public struct Viewport
    {
        public int Width;
        public int Height;
    }

    public class SamplerState
    {
        public TextureFilter MagFilter = TextureFilter.Linear;
    }

    public class SamplerStateCollection
    {
        /// <summary>
        /// Only sampler 0 exists here, so any other index throws IndexOutOfRangeException, unlike
        /// XNA, where the device has a sampler state for each texture stage.
        /// </summary>
        private SamplerState[] States = { new SamplerState() };

        public SamplerState this[int index]
        {
            get { return States[index]; }
        }
    }

    public class GraphicsDevice
    {
        /// <summary>
        /// Stand-in: the current frame's draw calls, one line each.
        /// </summary>
        public List<string> DrawCalls = new List<string>();

        public Viewport Viewport;
        public SamplerStateCollection SamplerStates = new SamplerStateCollection();
        public DepthStencilBuffer DepthStencilBuffer;

        internal GraphicsDevice(int width, int height)
        {
            Viewport.Width = width;
            Viewport.Height = height;
            DepthStencilBuffer = new DepthStencilBuffer(this, width, height, DepthFormat.Depth24Stencil8);
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            DrawCalls.Add(string.Format("SetRenderTarget {0} {1}", renderTargetIndex,
                renderTarget == null ? "BackBuffer" : renderTarget.GetTexture().Name));
        }

        public void Clear(Color color)
        {
            DrawCalls.Add("Clear " + color);
        }
    }

    public class Texture2D
    {
        public string Name = "";
        private Color[] Pixels;

        public int Width { get; private set; }
        public int Height { get; private set; }

        internal Texture2D(int width, int height, Color[] pixels)
        {
            Width = width;
            Height = height;
            Pixels = pixels;
        }

        public static Texture2D FromFile(GraphicsDevice graphicsDevice, string filename)
        {
            ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(filename), ColorComponents.RedGreenBlueAlpha);
            Color[] pixels = new Color[image.Width * image.Height];
            for (int i = 0; i < pixels.Length; i++)
            {
                byte[] d = image.Data;
                pixels[i].PackedValue = (uint)(d[i * 4 + 3] << 24 | d[i * 4] << 16 | d[i * 4 + 1] << 8 | d[i * 4 + 2]);
            }
            Texture2D texture = new Texture2D(image.Width, image.Height, pixels);
            texture.Name = Path.GetFileNameWithoutExtension(filename);
            return texture;
        }

        public void GetData<T>(T[] data) where T : struct
        {
            Array.Copy(Pixels, data, Pixels.Length);
        }

        /// <summary>
        /// Stand-in: there is no device memory to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class RenderTarget2D
    {
        private Texture2D Texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            // Nothing drawn while this target is set reaches the texture, and its pixels stay
            // default, unlike XNA, where GetTexture gives the rendered image.
            Texture = new Texture2D(width, height, new Color[width * height]);
            Texture.Name = string.Format("RenderTarget{0}x{1}", width, height);
        }

        public Texture2D GetTexture()
        {
            return Texture;
        }
    }

    public class DepthStencilBuffer
    {
        public DepthFormat Format { get; private set; }

        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format)
        {
            Format = format;
        }
    }

    /// <summary>
    /// Measures text from its .spritefont description: every character is as wide as 0.6 of the
    /// font's size in pixels plus the spacing, and a line is 1.2 of that size high.
    /// </summary>
    public class SpriteFont
    {
        private float CharWidth;
        private float LineHeight;

        internal SpriteFont(string filename)
        {
            XElement asset = XDocument.Load(filename).Descendants("Asset").First();
            float pixels = (float)asset.Element("Size") * 96 / 72;
            CharWidth = (float)Math.Ceiling(pixels * 0.6f) + (float)asset.Element("Spacing");
            LineHeight = (float)Math.Ceiling(pixels * 1.2f);
        }

        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            return new Vector2(lines.Max(l => l.Length) * CharWidth, lines.Length * LineHeight);
        }
    }

    public class SpriteBatch
    {
        private GraphicsDevice Device;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            Device = graphicsDevice;
        }

        /// <summary>
        /// Begin and End do nothing here, and Draw and DrawString record their calls even without
        /// them, unlike XNA, which throws InvalidOperationException when drawing outside Begin and
        /// End.
        /// </summary>
        public void Begin()
        {
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void End()
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            Draw(texture, position, null, color);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
            Draw(texture, new Rectangle((int)position.X, (int)position.Y, source.Width, source.Height), color);
        }

        /// <summary>
        /// The source rectangle is ignored and the recorded call names the whole texture, unlike
        /// XNA, which draws only that part of it.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            Draw(texture, destinationRectangle, color);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Device.DrawCalls.Add(string.Format("Sprite {0} {1} {2}", texture.Name, destinationRectangle, color));
        }

        /// <summary>
        /// The font is ignored and only the text, position and color are recorded, unlike XNA,
        /// which draws the text with the font's glyphs.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            Device.DrawCalls.Add(string.Format("String \"{0}\" {1} {2}", text, position, color));
        }
    }

    public class EffectParameter
    {
        internal string Name;
        internal Vector4 Value;

        public void SetValue(Vector4 value)
        {
            Value = value;
        }
    }

    public class EffectParameterCollection
    {
        internal List<EffectParameter> Parameters = new List<EffectParameter>();

        public EffectParameter this[string name]
        {
            get { return Parameters.FirstOrDefault(p => p.Name == name); }
        }
    }

    public class EffectPass
    {
        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectTechnique
    {
        public List<EffectPass> Passes = new List<EffectPass>();
    }

    /// <summary>
    /// Reads its parameters (lines "float4 name;") and the passes of its first technique from the
    /// .fx source; Begin writes the parameters' values to the draw calls.
    /// </summary>
    public class Effect
    {
        private string Name;
        private GraphicsDevice Device;

        public EffectParameterCollection Parameters = new EffectParameterCollection();
        public EffectTechnique CurrentTechnique = new EffectTechnique();

        internal Effect(GraphicsDevice device, string filename)
        {
            Device = device;
            Name = Path.GetFileNameWithoutExtension(filename);
            string source = File.ReadAllText(filename);
            foreach (Match m in Regex.Matches(source, @"^\s*float4\s+(\w+)\s*;", RegexOptions.Multiline))
                Parameters.Parameters.Add(new EffectParameter { Name = m.Groups[1].Value });
            string technique = source.Substring(source.IndexOf("technique"));
            foreach (Match m in Regex.Matches(technique, @"\bpass\s+\w+"))
                CurrentTechnique.Passes.Add(new EffectPass());
        }

        public void Begin()
        {
            Device.DrawCalls.Add("Effect " + Name + string.Concat(
                Parameters.Parameters.Select(p => " " + p.Name + "=" + p.Value)));
        }

        public void End()
        {
        }
    }
}
