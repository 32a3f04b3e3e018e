/*
 * Gives the ZOPI base a build menu of Raise Zombie and Hire Pirate, both sending CreateUnit with
 * the unit's name, and Cancel; the items carry an empty lock, so no flag is needed to choose them.
 */
using System;
using Microsoft.Xna.Framework;
using TalmeLix;

namespace PininRodizo.Bases
{
    /// <summary>
    /// The ZOPI base builds zombies and pirates.
    /// </summary>
    class WaterPark : PRBaseBase
    {
        public WaterPark()
        {
            this.Type = BaseType.ZOPI;
        }

        public override Menu GetBuildMenu()
        {
            Menu ret = new Menu();
            Rectangle rect = new Rectangle(-1, -1, -1, -1);

            ret.Initialize(MenuManager.Get().Sprites, MenuManager.Get().MenuTex, MenuManager.Get().Font, rect);
            // Uses the three-argument MenuItem, so each item's position and selection cell are
            // AUTO.
            ret.AddItem(new MenuItem("Raise Zombie", "CreateUnit", "Zombie"));
            ret.AddItem(new MenuItem("Hire Pirate", "CreateUnit", "Pirate"));
            ret.AddItem(new MenuItem("Cancel", "Cancel", ""));
            ret.AutoSize();

            return ret;
        }
    }
}
