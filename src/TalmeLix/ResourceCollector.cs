/*
 * A single instance is reached through Get, which creates it on the first call and returns that
 * same object on every later call. The constructor is private, so Get is the only way to obtain
 * it.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;


namespace TalmeLix
{
	public class ResourceCollector
	{
		static ResourceCollector Self;
		public static ResourceCollector Get()
		{
			if (Self == null)
				Self = new ResourceCollector();
			return Self;
		}

		#region Construction and Variables

		private ResourceCollector()
		{
		}

		Dictionary<string, Texture2D> TexData;
		#endregion

		public Texture2D GetTexture(string contentName){
			return null;
		}

		public Texture2D GetTextureFromFile(string filename) {
			return null;
		}

		public bool IsTextureLoaded(string resourceName) {
			return false;
		}
	}
}
