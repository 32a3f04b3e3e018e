/*
 * Gives the PININ base a build menu of Hire Pirate and Train Ninja, each with the action
 * CreateUnit and the unit's name as data, then a Cancel item whose data is empty.
 */
using System;
using Microsoft.Xna.Framework;
using TalmeLix;

namespace PininRodizo.Bases
{
    /// <summary>
    /// The PININ base builds pirates and ninjas.
    /// </summary>
    class Orphanage : PRBaseBase
    {
        public Orphanage()
        {
            // Owner stays null here, so a new base starts unowned; X and Y stay 0 until they are
            // set.
            this.Type = BaseType.PININ;
        }

        public override Menu GetBuildMenu()
        {
            Menu ret = new Menu();
            Rectangle rect = new Rectangle(-1, -1, -1, -1);

            ret.Initialize(MenuManager.Get().Sprites, MenuManager.Get().MenuTex, MenuManager.Get().Font, rect);
            ret.AddItem(new MenuItem("Hire Pirate", "CreateUnit", "Pirate"));
            ret.AddItem(new MenuItem("Train Ninja", "CreateUnit", "Ninja"));
            ret.AddItem(new MenuItem("Cancel", "Cancel", ""));
            ret.AutoSize();

            return ret;
        }
    }
}
