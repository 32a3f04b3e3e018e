/*
 * A base that sets its type to NINRO in its constructor. Its build menu offers three entries:
 * train a Ninja, build a Robot, or cancel. Each entry carries an action name and a data string for
 * whatever code handles the selection, and AutoSize runs after the items are added.
 */
using System;
using TalmeLix;
using Microsoft.Xna.Framework;

namespace PininRodizo.Bases
{
    class Factory : PRBaseBase
    {
        public Factory()
        {
            this.Type = BaseType.NINRO;
        }

        public override Menu GetBuildMenu()
        {
            Menu createMenu = new Menu();
            createMenu.Clear();
            Rectangle rect = new Rectangle(-1, -1, -1, -1);
            createMenu.Initialize(MenuManager.Get().Sprites, MenuManager.Get().MenuTex,
                                  MenuManager.Get().Font, rect);

            createMenu.AddItem(new MenuItem("Train Ninja", "CreateUnit", "Ninja"));
            createMenu.AddItem(new MenuItem("Build Robot", "CreateUnit", "Robot"));
            createMenu.AddItem(new MenuItem("Cancel", "Cancel", ""));
		
            createMenu.AutoSize();

            return createMenu;
        }
    }
}
