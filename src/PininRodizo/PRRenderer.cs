/*
 * Draws a tile-based board each frame. LoadContent loads the textures, the player-colour shader
 * and the per-player colours. LoadMap sizes an offscreen power-of-two render target from the
 * current map. Draw renders the board into that target at one pixel per texture pixel, layering
 * tiles, cursor, bases, unit stacks, help text, an optional overlay and the radial menu so that
 * later layers cover earlier ones. It then scales the used part of the target up and centres it on
 * screen. The drawing methods share DestRect, SourceRect and Temp, so the width and height a
 * caller sets in DestRect carry into DrawStack. LoadContent must run before LoadMap, and both
 * before any drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PininRodizo
{
    class PRRenderer
    {
        /// <summary>
        /// Instance handed out by Get, created on its first call.
        /// </summary>
        private static PRRenderer Self;
        private GraphicsDevice Device;
        private SpriteBatch Sprites;

        /// <summary>
        /// Scratch vector that DrawHelpText uses first for the measured text size and then for the
        /// text position.
        /// </summary>
        private Vector2 Temp = Vector2.Zero;
        /// <summary>
        /// Size of MapTarget, which LoadMap sets to the smallest powers of two covering MapWidth
        /// and MapHeight.
        /// </summary>
        public int TargetWidth = 512;
        public int TargetHeight = 512;
        /// <summary>
        /// Board size in pixels at scale 1: tile size times the map size in tiles.
        /// </summary>
        public int MapWidth = 512;
        public int MapHeight = 512;
        /// <summary>
        /// Grid step in pixels; LoadContent replaces these with the first tile texture's size, and
        /// every grid position is scaled by it.
        /// </summary>
        public int TileWidth = 32;
        public int TileHeight = 32;

        /// <summary>
        /// Offscreen surface the board is drawn into; Draw swaps TargetDepthBuffer in while drawing
        /// to it.
        /// </summary>
        private RenderTarget2D MapTarget;
        private DepthStencilBuffer TargetDepthBuffer;

        /// <summary>
        /// TileTex is indexed by tile value, UnitTex by unit type and BaseTex by base type, so the
        /// load order in LoadContent must follow those values.
        /// </summary>
        private Texture2D[] TileTex;
        private Texture2D[] UnitTex;
        private Texture2D[] BaseTex;
        private Texture2D CursorTex;
        private SpriteFont Font;
        private Effect PlayerColorEffect;
        /// <summary>
        /// Shader colours indexed by player number in each per-player drawing pass.
        /// </summary>
        private Vector4[] PlayerPrimary;
        private Vector4[] PlayerSecondary;

        /// <summary>
        /// Screen size in pixels, used to centre the board and to choose BoardScale.
        /// </summary>
        public static int ViewWidth = 1280;
        public static int ViewHeight = 720;
        
        /// <summary>
        /// Most sprites drawn for one run of same-type units in a tile; longer runs also show their
        /// length as text.
        /// </summary>
        public static int MaxSpritesPerStack = 3;
        /// <summary>
        /// Pixel offsets within a tile for the first, second and third sprite of a run; LoadContent
        /// fills them, one entry per MaxSpritesPerStack slot.
        /// </summary>
        public static int[] SpriteXOffsets = null;
        public static int[] SpriteYOffsets = null;
        /// <summary>
        /// Position of the count text within the tile.
        /// </summary>
        public static int StackSizeXOffset = 12;
        public static int StackSizeYOffset = 15;
        public static Color SpriteReadyColor = Color.White;
        public static Color SpriteUnreadyColor = Color.Gray;
        /// <summary>
        /// Sideways spacing between type runs that share a tile, and the vertical shift for
        /// selected units; negative Y moves them up.
        /// </summary>
        public static int SpriteOffCenterDistance = 6;
        public static int SpriteSelectionOffset = -5;

        Rectangle SourceRect = new Rectangle();
        Rectangle DestRect = new Rectangle();

        /// <summary>
        /// Distance in pixels from the top of the cursor tile down to the help text.
        /// </summary>
        public static int HelpTextOffset = 14;
        /// <summary>
        /// Text drawn under the cursor; an empty string hides it, and unit code sets it.
        /// </summary>
        public String HelpText = "";

        /// <summary>
        /// Whole-number magnification of the board on screen, chosen by LoadMap; Draw truncates it
        /// to int.
        /// </summary>
        public static float BoardScale = 2;

        /// <summary>
        /// When set, DrawMap tints every tile not marked in the simulator's overlay grid.
        /// </summary>
        public bool canDrawMapOverlay;

        /// <summary>
        /// Returns the shared renderer, creating it on the first call.
        /// </summary>
        public static PRRenderer Get()
        {
            if (Self == null)
            {
                Self = new PRRenderer();
            }
            return Self;
        }
        public void LoadContent()
        {
            Device = PininRodizoGame.Device;
            Sprites = new SpriteBatch(PininRodizoGame.Device);

            ContentManager Cont = PininRodizoGame.ContentMan;
            TileTex = new Texture2D[4];
            TileTex[0] = Cont.Load<Texture2D>("Textures\\Dirt");
            TileTex[1] = Cont.Load<Texture2D>("Textures\\Forest");
            TileTex[2] = Cont.Load<Texture2D>("Textures\\Water");
            TileTex[3] = Cont.Load<Texture2D>("Textures\\BaseTile");

            // The array is sized by UnitType.COUNT and DrawStack indexes it by (int)type, so these
            // loads must follow the enum's order.
            UnitTex = new Texture2D[(int)UnitType.COUNT];
            UnitTex[0] = Cont.Load<Texture2D>("Textures\\Pirate16");
            UnitTex[1] = Cont.Load<Texture2D>("Textures\\Ninja16");
            UnitTex[2] = Cont.Load<Texture2D>("Textures\\Robot16");
            UnitTex[3] = Cont.Load<Texture2D>("Textures\\Dino16");
            UnitTex[4] = Cont.Load<Texture2D>("Textures\\Zombie16");

            // Index 0 also serves every unowned base, whatever its type.
            BaseTex = new Texture2D[6];
            BaseTex[0] = Cont.Load<Texture2D>("Textures\\NeutralTile");
            BaseTex[1] = Cont.Load<Texture2D>("Textures\\PininTile");
            BaseTex[2] = Cont.Load<Texture2D>("Textures\\NinroTile");
            BaseTex[3] = Cont.Load<Texture2D>("Textures\\RodiTile");
            BaseTex[4] = Cont.Load<Texture2D>("Textures\\DizoTile");
            BaseTex[5] = Cont.Load<Texture2D>("Textures\\ZopiTile");

            TileWidth = TileTex[0].Width;
            TileHeight = TileTex[0].Height;

            CursorTex = Cont.Load<Texture2D>("Textures\\Cursor");
            PlayerColorEffect = Cont.Load<Effect>("Effects\\PlayerColor");
            Font = Cont.Load<SpriteFont>("Interface\\Tahoma8BorderFont");

            // Channel values are divided by 256 into the 0..1 range of shader colours; for
            // example, 255 becomes about 0.996.
            PlayerPrimary = new Vector4[PRSimulator.MaxNumberOfPlayers];
            //Red
            PlayerPrimary[0] = new Vector4(255, 0, 0, 255) / 256;
            //Blue
            PlayerPrimary[1] = new Vector4(0, 62, 221, 255) / 256;
            //Green
            PlayerPrimary[2] = new Vector4(29, 123, 0, 255) / 256;
            //Purple
            PlayerPrimary[3] = new Vector4(228, 0, 220, 255) / 256;

            PlayerSecondary = new Vector4[PRSimulator.MaxNumberOfPlayers];
            //Red
            PlayerSecondary[0] = new Vector4(96, 0, 0, 255) / 256;
            //Blue
            PlayerSecondary[1] = new Vector4(0, 0, 128, 255) / 256;
            //Green
            PlayerSecondary[2] = new Vector4(15, 63, 0, 255) / 256;
            //Purple
            PlayerSecondary[3] = new Vector4(96, 0, 96, 255) / 256;
            // DrawStack reads these arrays at index j - g, from 0 to MaxSpritesPerStack - 1, so
            // each slot needs a value.
            SpriteXOffsets = new int[MaxSpritesPerStack];
            SpriteYOffsets = new int[MaxSpritesPerStack];
            SpriteXOffsets[0] = 6;
            SpriteXOffsets[1] = 11;
            SpriteXOffsets[2] = 8;
            SpriteYOffsets[0] = 11;
            SpriteYOffsets[1] = 10;
            SpriteYOffsets[2] = 7;
        } 
        /// <summary>
        /// Sizes the render target and the on-screen scale for PRMap.CurrentMap; it reads TileWidth
        /// and TileHeight, so LoadContent must already have run.
        /// </summary>
        public void LoadMap()
        {
            PRMap GameMap = PRMap.CurrentMap;
            MapWidth = TileWidth * GameMap.Width;
            MapHeight = TileHeight * GameMap.Height;
            // Doubling from 1 gives the smallest power of two at least the map size; for example,
            // a 10-tile row of 32-pixel tiles is 320 pixels, so the target is 512.
            TargetWidth = 1;
            TargetHeight = 1;
            while (TargetWidth < MapWidth)
            {
                TargetWidth *= 2;
            }
            while (TargetHeight < MapHeight)
            {
                TargetHeight *= 2;
            }
            MapTarget = new RenderTarget2D(Device, TargetWidth, TargetHeight, 1, SurfaceFormat.Color);
            // Depth buffer of the target's size, in the device's current format, which Draw uses
            // while drawing offscreen.
            TargetDepthBuffer = new DepthStencilBuffer(Device, TargetWidth,
              TargetHeight, Device.DepthStencilBuffer.Format);
            // Picks the largest whole scale whose scaled height stays below ViewHeight, and never
            // below 1: for a 320-pixel map, 2 × 320 = 640 < 720 but 960 is not, so the scale is 2;
            // a 400-pixel map stays at 1. Width is not checked.
            float scale = 1;
            while (MapHeight * (scale + 1) < ViewHeight)
            {
                scale++;
            }
            BoardScale = scale;
        }
        public void Draw()
        {
            Device.SetRenderTarget(0, MapTarget);
            // The screen's depth buffer is kept here and put back after DrawMap.
            DepthStencilBuffer bkBuffer = Device.DepthStencilBuffer;
            Device.DepthStencilBuffer = TargetDepthBuffer;
            DrawMap();
            Device.SetRenderTarget(0, null);
            Device.DepthStencilBuffer = bkBuffer;
            Device.Clear(Color.Black);
            // Point filtering with no blending keeps enlarged tile pixels sharp; it is set after
            // an immediate Begin, which has already applied the batch's sampler state.
            Sprites.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);
            Device.SamplerStates[0].MagFilter = TextureFilter.None;
            // For a 320 × 320 map at scale 2, the board is 640 pixels square, placed at X = (1280
            // − 640) / 2 = 320 and Y = (720 − 640) / 2 = 40.
            DestRect.Width = MapWidth * (int)BoardScale;
            DestRect.Height = MapHeight * (int)BoardScale;
            DestRect.X = (ViewWidth - DestRect.Width) / 2;
            DestRect.Y = (ViewHeight -DestRect.Height) / 2;
            // Only the map's area of the padded target is copied, so the unused border is not
            // shown.
            SourceRect.X = 0;
            SourceRect.Y = 0;
            SourceRect.Width = MapWidth;
            SourceRect.Height = MapHeight;
            Sprites.Draw(MapTarget.GetTexture(), DestRect, SourceRect, Color.White);
            Sprites.End();
        }
        public void DrawTitle()
        {
            Device.Clear(Color.Black);
        }
        /// <summary>
        /// Later layers cover earlier ones, so the cursor lies under bases and units, and the
        /// radial menu lies above everything.
        /// </summary>
        public void DrawMap()
        {
            DrawTiles();
            DrawHUD();
            DrawBasesAndUnits();
            DrawHelpText();
            if (canDrawMapOverlay)
            {
                DrawMapOverlay();
            }
            DrawRadialMenu();
        }
        public void DrawTiles()
        {
            Sprites.Begin();
            for (int x = 0; x < PRMap.CurrentMap.Width; x++)
            {
                for (int y = 0; y < PRMap.CurrentMap.Height; y++)
                {
                    // Each tile's value selects its texture, drawn at the tile's grid position.
                    Sprites.Draw(TileTex[(int)PRMap.CurrentMap.Tile[x, y]], new Vector2(TileWidth * x, TileHeight * y), Color.White);
                }
            }
            Sprites.End();
        }
        public void DrawBasesAndUnits()
        {
            PRMap GameMap = PRMap.CurrentMap;
            // One batch per player, because the shader colours are set per batch; each pass draws
            // only the bases owned by that player. The batch is immediate so that the effect begun
            // after it, not the batch's own shader, draws the sprites.
            for (int p = 0; p < PRSimulator.Get().NumberOfPlayers; p++)
            {
                Sprites.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                PlayerColorEffect.Parameters["playerPrimary"].SetValue(PlayerPrimary[p]);
                PlayerColorEffect.Parameters["playerSecondary"].SetValue(PlayerSecondary[p]);
                PlayerColorEffect.Begin();
                PlayerColorEffect.CurrentTechnique.Passes[0].Begin();        
                // Bases fill exactly one tile.
                DestRect.Width = TileWidth;
                DestRect.Height = TileHeight;
                for (int i = 0; i < GameMap.AllBases.Count; i++)
                {
                    // Unowned bases are skipped here and drawn after all players, without the
                    // shader.
                    if (GameMap.AllBases[i].Owner != null)
                    {
                        if (GameMap.AllBases[i].Owner.Index == p)
                        {
                            DestRect.X = GameMap.AllBases[i].X * TileWidth;
                            DestRect.Y = GameMap.AllBases[i].Y * TileHeight;
                            Sprites.Draw(BaseTex[(int)GameMap.AllBases[i].Type], DestRect, Color.White);
                        }
                    }
                }
                Sprites.End();
                PlayerColorEffect.CurrentTechnique.Passes[0].End();
                PlayerColorEffect.End();
            }
            // Unowned bases use BaseTex[0] whatever their type, in a plain batch with no player
            // colours.
            Sprites.Begin();
            for (int i = 0; i < GameMap.AllBases.Count; i++)
            {
                if (GameMap.AllBases[i].Owner == null)
                {
                    DestRect.X = GameMap.AllBases[i].X * TileWidth;
                    DestRect.Y = GameMap.AllBases[i].Y * TileHeight;
                    Sprites.Draw(BaseTex[0], DestRect, Color.White);
                }
            }
            Sprites.End();
            for (int p = 0; p < PRSimulator.Get().NumberOfPlayers; p++)
            {
                Sprites.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                PlayerColorEffect.Parameters["playerPrimary"].SetValue(PlayerPrimary[p]);
                PlayerColorEffect.Parameters["playerSecondary"].SetValue(PlayerSecondary[p]);
                PlayerColorEffect.Begin();
                PlayerColorEffect.CurrentTechnique.Passes[0].Begin();
                // DrawStack keeps this width and height for every unit sprite, so all unit
                // textures are drawn at the first unit texture's size.
                DestRect.Width = UnitTex[0].Width;
                DestRect.Height = UnitTex[0].Height;
                // One list is passed by ref to GetUnitsAt for each tile with player p's entry,
                // then drawn as that tile's stack.
                List<PRBaseUnit> toRender = new List<PRBaseUnit>();
                for (int y = 0; y < GameMap.Height; y++)
                {
                    for (int x = 0; x < GameMap.Width; x++)
                    {
                        GameMap.GetUnitsAt(x, y, ref toRender, PRSimulator.Get().AllPlayers[p], false, true, true);
                        DrawStack(toRender, false);
                    }
                }
                // Selected units are drawn last in the pass and shifted by SpriteSelectionOffset,
                // so they appear above the rest.
                DrawStack(PRSimulator.Get().AllPlayers[p].SelectedUnits, true);
                Sprites.End();
     
                PlayerColorEffect.CurrentTechnique.Passes[0].End();
                PlayerColorEffect.End();
            }
        }
        /// <summary>
        /// Centres the text on the active player's cursor tile; for cursor column 3, 32-pixel tiles
        /// and a 40-pixel-wide text, X = (3 + 0.5) × 32 − 20 = 92.
        /// </summary>
        private void DrawHelpText()
        {
            if (HelpText.Length > 0)
            {
                Sprites.Begin();
                Temp = Font.MeasureString(HelpText);
                Temp.X = (int)((PRSimulator.Get().AllPlayers[PRSimulator.Get().ActivePlayer].CursorX + 0.5f) * TileWidth - Temp.X / 2);
                Temp.Y = PRSimulator.Get().AllPlayers[PRSimulator.Get().ActivePlayer].CursorY * TileHeight + HelpTextOffset;
                Sprites.DrawString(Font, HelpText, Temp, Color.White);
                Sprites.End();
            }
        }
        /// <summary>
        /// Draws the list as consecutive runs of same-type units, each side by side in the tile,
        /// with up to MaxSpritesPerStack sprites per run and a count for longer runs. Positions
        /// come from each unit's own tile, and the size comes from DestRect as the caller set it. A
        /// type split across separated runs is drawn as separate groups.
        /// </summary>
        private void DrawStack(List<PRBaseUnit> list, bool selected)
        {
            if (list.Count == 0)
            {
                return;
            }

            // Each change of type between neighbouring units starts a new group, so Pirate,
            // Pirate, Ninja gives 2 groups.
            UnitType type = list[0].Type;
            int groupCount = 1;
            int index;
            for (index = 0; index < list.Count; index++)
            {
                if (list[index].Type != type)
                {
                    groupCount++;
                    type = list[index].Type;
                }
            }
            type = list[0].Type;
            int g = 0;
            for (int l = 0; l < groupCount; l++)
            {
                // count first holds the number of sprites drawn and then grows to the run's full
                // length; ready becomes true if any drawn unit is ready.
                int count = 0;
                bool ready = false;
                // Walks backwards so the first unit of the group is drawn last and ends up on top.
                // j - g stays in 0..2, within the offset arrays. Only units of the run that starts
                // at g are drawn.
                for (int j = g + MaxSpritesPerStack - 1; j >= g; j--)
                {
                    if (j < list.Count)
                    {
                        // FindIndex returns −1 when units g to j all share the run's type, so
                        // slots past the run's end are skipped; for Pirate, Pirate, Ninja with g =
                        // 0, j = 2 is skipped because of the Ninja, and j = 1 and j = 0 are drawn.
                        if (list.FindIndex(g, j - g + 1, u => u.Type != type) < 0)
                        {
                            count++;
                            DestRect.X = list[j].X * TileWidth + SpriteXOffsets[j - g];
                            DestRect.Y = list[j].Y * TileHeight + SpriteYOffsets[j - g];
                            // Shifts each group sideways. For example, with 2 groups the shifts
                            // are -1 and +1 times SpriteOffCenterDistance, so -6 and +6 pixels,
                            // and with 3 groups -12, 0 and +12 pixels.
                            DestRect.X += (2 * l - (groupCount - 1)) * SpriteOffCenterDistance;
                            DestRect.Y +=  selected? SpriteSelectionOffset : 0;
                            Sprites.Draw(UnitTex[(int)type], DestRect, list[j].Ready ? SpriteReadyColor : SpriteUnreadyColor);
                            ready |= list[j].Ready;
                        }
                    }
                }
                // Measures the rest of the run past the drawn sprites; in the example the Ninja
                // stops it at once, so count stays at 2.
                for (int j = g + count; j < list.Count; j++)
                {
                    if (list[j].Type != type)
                    {
                        break;
                    }
                    count++;
                }
                
                // A run longer than MaxSpritesPerStack shows its full length as text at the first
                // unit's tile, with the same group shift as its sprites, coloured by whether any
                // drawn sprite was ready.
                if (count > MaxSpritesPerStack)
                {
                    Vector2 v = new Vector2();
                    v.X = list[0].X * TileWidth + StackSizeXOffset;
                    v.Y = list[0].Y * TileHeight + StackSizeYOffset;
                    v.X += (2 * l - (groupCount - 1)) * SpriteOffCenterDistance;
                    v.Y += selected ? SpriteSelectionOffset : 0;
                    Sprites.DrawString(Font, count.ToString(), v, ready ? SpriteReadyColor : SpriteUnreadyColor);
                }
                // g moves to the first unit of the next run (2 in the example), and type takes
                // that unit's type.
                g += count;
                if (g < list.Count)
                {
                    type = list[g].Type;
                }
            }
        }
        /// <summary>
        /// Draws the cursor texture at its own size over the active player's cursor tile, coloured
        /// with that player's shader colours.
        /// </summary>
        public void DrawHUD()
        {
            Sprites.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            PlayerColorEffect.Parameters["playerPrimary"].SetValue(PlayerPrimary[PRSimulator.Get().ActivePlayer]);
            PlayerColorEffect.Parameters["playerSecondary"].SetValue(PlayerSecondary[PRSimulator.Get().ActivePlayer]);
            PlayerColorEffect.Begin();
            PlayerColorEffect.CurrentTechnique.Passes[0].Begin();
            PRPlayer Play = PRSimulator.Get().AllPlayers[PRSimulator.Get().ActivePlayer];
            DestRect.X = Play.CursorX * TileWidth;
            DestRect.Y = Play.CursorY * TileHeight;
            DestRect.Width = CursorTex.Width;
            DestRect.Height = CursorTex.Height; 
            Sprites.Draw(CursorTex, DestRect, Color.White);
            Sprites.End();

            PlayerColorEffect.CurrentTechnique.Passes[0].End();
            PlayerColorEffect.End();
        }
        public void DrawRadialMenu()
        {
            // Draws the simulator's radial menu only when one exists, passing the game time.
            if (PRSimulator.Get().RadialMenu != null)
            {
                PRSimulator.Get().RadialMenu.Draw(PininRodizoGame.Time);
            }
        }
        /// <summary>
        /// Redraws each tile whose MapOverlayGrid entry is false with a red tint at half alpha, and
        /// leaves tiles marked true unchanged.
        /// </summary>
        public void DrawMapOverlay()
        {
            Color col = new Color(Color.Red, 0.5f);
            Sprites.Begin();
            for (int x = 0; x < PRMap.CurrentMap.Width; x++)
            {
                for (int y = 0; y < PRMap.CurrentMap.Height; y++)
                {
                    if (!PRSimulator.Get().MapOverlayGrid[x,y])
                    {
                        Sprites.Draw(TileTex[(int)PRMap.CurrentMap.Tile[x, y]], new Vector2(TileWidth * x, TileHeight * y), col);
                    }
                }
            }
            Sprites.End();
        }
    }
}
