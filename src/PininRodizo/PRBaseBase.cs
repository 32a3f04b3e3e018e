using System;
using Microsoft.Xna.Framework;
using TalmeLix;

namespace PininRodizo
{
    /// <summary>
    /// A base on the map. The plain base builds nothing: its menu holds only Cancel. Each kind of
    /// base offers its own units.
    /// </summary>
    class PRBaseBase
    {
        public int X;
        public int Y;
        /// <summary>
        /// Null while the base is unowned.
        /// </summary>
        public PRPlayer Owner;
        public bool Ready = true;
        public BaseType Type;

        public virtual Menu GetBuildMenu()
        {
            Menu ret = new Menu();
            // The -1 rect is replaced by AutoSize once the items are added.
            Rectangle rect = new Rectangle(-1, -1, -1, -1);

            ret.Initialize(MenuManager.Get().Sprites, MenuManager.Get().MenuTex, MenuManager.Get().Font, rect);
            ret.AddItem(new MenuItem("Cancel", "Cancel", ""));
            ret.AutoSize();

            return ret;
        }
    }
}
