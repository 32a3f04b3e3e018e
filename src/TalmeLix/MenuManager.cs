/*
 * Builds and holds the menus and frames of the interface. LoadContent sets up the sprite batch,
 * default font, default border texture and viewport size, and LoadMenus then reads an XML file
 * element by element into Menu, MenuItem, ImageItem and GUIFrame objects. Items, images and action
 * elements join the most recently opened Menu, so their order in the file decides which menu they
 * belong to. Each menu is auto-sized when the next Menu element begins, and the last one once the
 * file ends. LoadContent must run before LoadMenus or any lookup, since it creates the lists that
 * GetMenu and GetFrame search.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml;

namespace TalmeLix
{
    public class MenuManager
    {
        /// <summary>
        /// Created on demand by Get; the private constructor keeps other code from making more
        /// instances.
        /// </summary>
        static MenuManager Self;
        private List<Menu> LoadedMenus;
        private List<GUIFrame> LoadedFrames;
        public SpriteBatch Sprites;
        public Texture2D MenuTex;
        public SpriteFont Font;
        /// <summary>
        /// Kept from LoadContent so LoadMenus can load the fonts, borders and images named in the
        /// XML.
        /// </summary>
        private ContentManager Content;
        /// <summary>
        /// Start as the device viewport size; SetPreferredViewport replaces them and
        /// GetPreferredViewport returns them.
        /// </summary>
        int ViewportWidth, ViewportHeight;


        private MenuManager()
        {
        }

        public static MenuManager Get()
        {
            if (Self == null)
                Self = new MenuManager();

            return Self;
        }

        public void LoadContent(ContentManager content, GraphicsDevice device, string fontContent, 
            string borderTexContent)
        {
            Content = content;
            // Fresh lists drop any menus and frames loaded earlier, so after another LoadContent
            // the lookups find nothing until LoadMenus runs again.
            LoadedMenus = new List<Menu>();
            LoadedFrames = new List<GUIFrame>();
            Sprites = new SpriteBatch(device);
            Font = content.Load<SpriteFont>(fontContent);
            MenuTex = content.Load<Texture2D>(borderTexContent);

            ViewportWidth = device.Viewport.Width;
            ViewportHeight = device.Viewport.Height;
        }
        
        /// <summary>
        /// Only GetPreferredViewport reads these values in this class.
        /// </summary>
        public void SetPreferredViewport(int width, int height)
        {
            ViewportWidth = width;
            ViewportHeight = height;
        }
        public void GetPreferredViewport(out int width, out int height)
        {
            width = ViewportWidth;
            height = ViewportHeight;
        }
        public void LoadMenus(string filename)
        {
            // Forward-only reader: each element is handled when it is met, using only the
            // attributes on that element.
            XmlTextReader reader = new XmlTextReader(filename);

            // The menu and item being filled live outside the read loop, so later Item, Image and
            // ActionElement entries find their parent.
            Menu m = null;
            MenuItem item = null;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "Menu")
                    {
                        // A new Menu element means the previous one is complete, so it is sized
                        // now.
                        if (m != null)
                            m.AutoSize();                        

                        m = new Menu();
                        // Cleared so ActionElement entries cannot attach to an item of the
                        // previous menu.
                        item = null;

                        Rectangle bounds = new Rectangle();

                        // Start from the defaults loaded by LoadContent; Font and Border
                        // attributes replace them for this menu only.
                        SpriteFont font = Font;
                        Texture2D tex = MenuTex;

                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name == "X")
                            {
                                // "Center" and "Auto" become Menu.EPos sentinel values, other text
                                // must be an integer or Convert.ToInt32 throws FormatException,
                                // and a missing attribute leaves 0.
                                if (reader.Value == "Center")
                                    bounds.X = (int)Menu.EPos.CENTER;
                                else
                                    bounds.X = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Y")
                            {
                                if (reader.Value == "Center")
                                    bounds.Y = (int)Menu.EPos.CENTER;
                                else
                                    bounds.Y = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Width")
                            {
                                if (reader.Value == "Auto")
                                    bounds.Width = (int)Menu.EPos.AUTO;
                                else
                                    bounds.Width = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Height")
                            {
                                if (reader.Value == "Auto")
                                    bounds.Height = (int)Menu.EPos.AUTO;
                                else
                                    bounds.Height = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Font")
                            {
                                // Loaded through the content manager each time the attribute
                                // appears; an asset name it cannot find makes Content.Load throw.
                                font = Content.Load<SpriteFont>(reader.Value);
                            }
                            else if (reader.Name == "Border")
                            {
                                tex = Content.Load<Texture2D>(reader.Value);
                            }
                            else if (reader.Name == "DefaultAction")
                            { // get the default action
                                // The Menu object exists before its attributes are read, so
                                // DefaultAction and Name go straight onto it, while bounds, font
                                // and border are collected for Initialize.
                                m.DefaultAction = reader.Value;
                            }
                            else if (reader.Name == "Name")
                            {
                                m.Name = reader.Value;
                            }
                        }
                        m.Initialize(Sprites, tex, font, bounds);
                        // Menus are kept in file order, which decides which one GetMenu finds
                        // first.
                        LoadedMenus.Add(m);
                    }
                    else if (reader.Name == "Item")
                    {
                        // set the defaults
                        string text = "Default";
                        string action = "";
                        string data = "";
                        string desc = "";
                        string itemLock = "";
                        int itemX = (int)Menu.EPos.AUTO;
                        int itemY = (int)Menu.EPos.AUTO;
                        int selectX = (int)Menu.ESel.AUTO;
                        int selectY = (int)Menu.ESel.AUTO;

                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name == "Text")
                            {
                                text = reader.Value;
                            }
                            else if (reader.Name == "Action")
                            {
                                action = reader.Value;
                            }
                            else if (reader.Name == "Data")
                            {
                                data = reader.Value;
                            }
                            else if (reader.Name == "X")
                            {
                                if (reader.Value == "Center")
                                    itemX = (int)Menu.EPos.CENTER;
                                else
                                    itemX = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Y")
                            {
                                if (reader.Value == "Center")
                                    itemY = (int)Menu.EPos.CENTER;
                                else
                                    itemY = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Select")
                            {
                                // "None" sets both selection coordinates to NONE; "2,3" gives
                                // selectX 2 and selectY 3; a lone "4" sets only selectY and leaves
                                // selectX at AUTO.
                                if (reader.Value == "None")
                                {
                                    selectX = (int)Menu.ESel.NONE;
                                    selectY = (int)Menu.ESel.NONE;
                                }
                                else
                                {
                                    int commaIndex = reader.Value.IndexOf(',');
                                    // A comma at index 0 leaves no X part, so such a value goes to
                                    // the single-number branch.
                                    if (commaIndex >= 1)
                                    {
                                        selectX = Convert.ToInt32(reader.Value.Substring(0, commaIndex));
                                        selectY = Convert.ToInt32(reader.Value.Substring(commaIndex + 1));
                                    }
                                    else
                                    {
                                        selectY = Convert.ToInt32(reader.Value);
                                    }
                                }
                            }
                            else if (reader.Name == "Description")
                            {
                                desc = reader.Value;
                            }
                            else if (reader.Name == "Lock")
                            {
                                itemLock = reader.Value;
                            }
                        }

                        // item stays set so following ActionElement entries can extend it.
                        item = new MenuItem(text, action, data, desc, itemLock, itemX, itemY, selectX, selectY);
                        m.AddItem(item);
                    }
                    else if (reader.Name == "ActionElement" && m != null)
                    {
                        // Each ActionElement appends its Action and Data to the latest item's
                        // lists. Both checks run, so one element may add one of each, and the two
                        // lists grow on their own. Only the menu is checked, so an ActionElement
                        // must follow an Item within the current menu.
                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name == "Action")
                                item.Actions.Add(reader.Value);
                            if (reader.Name == "Data")
                                item.Datas.Add(reader.Value);
                        }
                    }
                    else if (reader.Name == "Frame")
                    {
                        // Frames are independent of menus: they go to their own list and take
                        // plain integer bounds, with no Center or Auto values.
                        GUIFrame frame = new GUIFrame();
                        
                        Rectangle bounds = new Rectangle();
                        SpriteFont font = Font;
                        Texture2D tex = MenuTex;


                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name == "X")
                            {
                                bounds.X = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Y")
                            {
                                bounds.Y = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Width")
                            {
                                bounds.Width = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Height")
                            {
                                bounds.Height = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Name")
                            {
                                frame.Name = reader.Value;
                            }
                            else if (reader.Name == "Text")
                            {
                                frame.DisplayText = reader.Value;
                            }
                            else if (reader.Name == "Font")
                            {
                                font = Content.Load<SpriteFont>(reader.Value);
                            }
                            else if (reader.Name == "Border")
                            {
                                tex = Content.Load<Texture2D>(reader.Value);
                            }
                        }

                        frame.Initialize(Sprites, tex, font, bounds);
                        LoadedFrames.Add(frame);
                    }
                    else if (reader.Name == "Image")
                    {
                        // Position defaults to 0,0, and X and Y accept "Center" as menus and items
                        // do.
                        int x = 0, y = 0;
                        string asset = "";
                        Texture2D tex = null;

                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name == "X")
                            {
                                if (reader.Value == "Center")
                                    x = (int)Menu.EPos.CENTER;
                                else
                                    x = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Y")
                            {
                                if (reader.Value == "Center")
                                    y = (int)Menu.EPos.CENTER;
                                else
                                    y = Convert.ToInt32(reader.Value);
                            }
                            else if (reader.Name == "Asset")
                            {
                                // The asset name is kept beside the loaded texture; without an
                                // Asset attribute the texture stays null.
                                asset = reader.Value;
                                tex = Content.Load<Texture2D>(reader.Value);
                            }
                        }

                        ImageItem img = new ImageItem(tex, asset, x, y);
                        // Images join the current menu as items, so a Menu element must come
                        // before them.
                        m.AddItem(img);
                    }
                }
            }
            reader.Close();
            // No later Menu element triggers sizing for the last menu, so it is sized here.
            if (m != null)
                m.AutoSize();
        }

        public Menu GetMenu(string name)
        {
            // Linear search in load order: the first menu with the name wins, a later duplicate is
            // never returned, and null means no match.
            foreach (Menu m in LoadedMenus)
            {
                if (m.Name == name)
                    return m;
            }
            return null;
        }

        public GUIFrame GetFrame(string name)
        {
            // Same first-match search over frames, with null when no frame has the name.
            foreach (GUIFrame frame in LoadedFrames)
            {
                if (frame.Name == name)
                    return frame;
            }

            return null;
        }
    }
}
