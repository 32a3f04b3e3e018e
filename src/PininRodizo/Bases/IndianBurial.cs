/*
 * Gives the DIZO base its build menu: two unit items whose action is CreateUnit and whose data
 * names the unit, then Cancel, all built on the shared MenuManager's sprites, menu texture and
 * font.
 */
using System;
using Microsoft.Xna.Framework;
using TalmeLix;

namespace PininRodizo.Bases
{
    /// <summary>
    /// The DIZO base builds dinos and zombies.
    /// </summary>
    class IndianBurial : PRBaseBase
    {
        public IndianBurial()
        {
            this.Type = BaseType.DIZO;
        }

        public override Menu GetBuildMenu()
        {
            Menu ret = new Menu();
            Rectangle rect = new Rectangle(-1, -1, -1, -1);

            ret.Initialize(MenuManager.Get().Sprites, MenuManager.Get().MenuTex, MenuManager.Get().Font, rect);
            ret.AddItem(new MenuItem("Breed Dino", "CreateUnit", "Dino"));
            ret.AddItem(new MenuItem("Raise Zombie", "CreateUnit", "Zombie"));
            ret.AddItem(new MenuItem("Cancel", "Cancel", ""));
            // Called after the last AddItem so that the fitted size takes in every item.
            ret.AutoSize();

            return ret;
        }
    }
}
