/*
 * Holds the current game's tile grid, units and bases, and answers lookups by position. Load reads
 * an XML map file in two passes. The first pass finds the map name and terrain bitmap, whose
 * palette colors become terrain types. The second pass creates each player's units and bases, then
 * adds neutral bases on unclaimed base tiles. If the map file or its bitmap can't be found,
 * CreateRandomMap builds a 16x10 map instead. The lookups read the static CurrentMap rather than
 * the instance they are called on, so CurrentMap must already point at the instance being loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalmeLix;

namespace PininRodizo
{
    class PRMap
    {
        #region Data Members
        /// <summary>
        /// Every GetUnitsAt and GetBaseAt call searches this map's lists, whichever instance the
        /// call is made on.
        /// </summary>
        public static PRMap CurrentMap;
        public List<PRBaseUnit> AllUnits = new List<PRBaseUnit>();
        public List<PRBaseBase> AllBases = new List<PRBaseBase>();
        public int Width;
        public int Height;
        public string name = "";
        /// <summary>
        /// Indexed as Tile[x, y], with x below Width and y below Height.
        /// </summary>
        public TerrainType[,] Tile;
        #endregion
        #region Methods
        /// <summary>
        /// Used as a Sort comparison: a lower Type value comes first, and within one type Ready
        /// units come before unready ones. If either unit is null they count as equal. For example,
        /// an unready unit of type 0 still sorts ahead of a ready unit of type 1.
        /// </summary>
        public static int CompareByTypeThenReady(PRBaseUnit x, PRBaseUnit y)
        {
            if (x == null || y == null)
                return 0;
            else if (x.Type < y.Type)
                return -1;
            else if (x.Type > y.Type)
                return 1;
            else if (x.Ready == true && y.Ready == false)
                return -1;
            else if (x.Ready == false && y.Ready == true)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Clears the caller's list and refills it with every unit on (x, y), whatever its owner.
        /// </summary>
        public void GetUnitsAt(int x, int y, ref List<PRBaseUnit> list)
        {
            list.Clear();
            for (int i = 0; i < PRMap.CurrentMap.AllUnits.Count; i++)
                if (PRMap.CurrentMap.AllUnits[i].X == x && PRMap.CurrentMap.AllUnits[i].Y == y)
                    list.Add(PRMap.CurrentMap.AllUnits[i]);
        }

        //if sort = true, it will sort the units by unit type and if its ready
        //if unselectedOnly == true, then it will filter out units which are selected
        public void GetUnitsAt(int x, int y, ref List<PRBaseUnit> list, PRPlayer player, bool activeOnly, bool sort, bool unselectedOnly)
        {
            // Keeps only units that player owns on (x, y). When activeOnly is true, it also keeps
            // only Ready units. Because of short-circuiting, player.SelectedUnits is touched only
            // when unselectedOnly is true, so player must be non-null in that case if any unit
            // matches.
            list.Clear();
            for (int i = 0; i < PRMap.CurrentMap.AllUnits.Count; i++)
            {
                PRBaseUnit unit = PRMap.CurrentMap.AllUnits[i];
                if (unit.Owner == player)
                {
                    if (PRMap.CurrentMap.AllUnits[i].X == x && PRMap.CurrentMap.AllUnits[i].Y == y)
                    {
                        if (!unselectedOnly || !player.SelectedUnits.Contains(unit))
                        {
                            if (!activeOnly || PRMap.CurrentMap.AllUnits[i].Ready == true)
                            {
                                list.Add(PRMap.CurrentMap.AllUnits[i]);
                            }
                        }
                    }
                }
            }
            // Sorting happens after filtering, so only the kept units are ordered.
            if (sort)
                list.Sort(CompareByTypeThenReady);
        }

        /// <summary>
        /// Sorts baseList in place, which changes the caller's order. firstTypeList gets every unit
        /// of the lowest type present, and secondTypeList gets every unit of the next type. Any
        /// further types are dropped. For example, types [2, 0, 2, 1] sort to [0, 1, 2, 2], giving
        /// [0] and [1], and both 2s go nowhere.
        /// </summary>
        public static void SplitListByType(List<PRBaseUnit> baseList, List<PRBaseUnit> firstTypeList,
                                    List<PRBaseUnit> secondTypeList)
        {
            firstTypeList.Clear();
            secondTypeList.Clear();

            if (baseList.Count > 0)
            {
                baseList.Sort(CompareByTypeThenReady);
                UnitType firstType = baseList[0].Type;
                // COUNT means no second type has been seen yet; the first unit that differs from
                // firstType fixes it.
                UnitType secondType = UnitType.COUNT;

                for (int i = 0; i < baseList.Count; i++)
                {
                    if (baseList[i].Type == firstType)
                        firstTypeList.Add(baseList[i]);
                    else
                    {
                        if (secondType == UnitType.COUNT)
                            secondType = baseList[i].Type;
                        if (baseList[i].Type == secondType)
                            secondTypeList.Add(baseList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Also sorts baseList in place. Both outputs stay COUNT for an empty list, and secondType
        /// stays COUNT when only one type is present.
        /// </summary>
        public static void GetFirstTwoTypes(ref List<PRBaseUnit> baseList, ref UnitType firstType,
                                                                      ref UnitType secondType)
        {
            firstType = UnitType.COUNT;
            secondType = UnitType.COUNT;
            if (baseList.Count > 0)
            {
                baseList.Sort(CompareByTypeThenReady);
                firstType = baseList[0].Type;
                secondType = UnitType.COUNT;
                for (int i = 0; i < baseList.Count; i++)
                    if (baseList[i].Type != firstType)
                    {
                        secondType = baseList[i].Type;
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the first base at (x, y) whatever its owner, or null if there is none.
        /// </summary>
        public PRBaseBase GetBaseAt(int x, int y)
        {
            for (int i = 0; i < PRMap.CurrentMap.AllBases.Count; i++)
                if (PRMap.CurrentMap.AllBases[i].X == x && PRMap.CurrentMap.AllBases[i].Y == y)
                    return PRMap.CurrentMap.AllBases[i];
            return null;
        }

        /// <summary>
        /// Matches only bases that player owns. When activeOnly is true, the base must also be
        /// Ready.
        /// </summary>
        public PRBaseBase GetBaseAt(int x, int y, PRPlayer player, bool activeOnly)
        {
            for (int i = 0; i < PRMap.CurrentMap.AllBases.Count; i++)
            {
                PRBaseBase curBase = PRMap.CurrentMap.AllBases[i];
                if (curBase.X == x && curBase.Y == y && curBase.Owner == player)
                    if (!activeOnly || curBase.Ready == true)
                        return curBase;
            }
            return null;
        }

        /// <summary>
        /// Clearing Ready first means any other reference still holding the unit sees it as not
        /// ready. Removal is from this instance's list, not CurrentMap's.
        /// </summary>
        public void KillUnit(PRBaseUnit unit)
        {
            unit.Ready = false;
            this.AllUnits.Remove(unit);
        }

        /// <summary>
        /// Tries the path as given, then under Content\Maps. If both fail, it builds a random map
        /// and returns.
        /// </summary>
        public void Load(string filename)
        {
            if (!System.IO.File.Exists(filename))
                filename = "Content\\Maps\\" + filename;
            if (!System.IO.File.Exists(filename))
            {
                CreateRandomMap();
                return;
            }

            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(filename);
            // External resources such as DTDs referenced by the file are not resolved.
            reader.XmlResolver = null;
            this.name = "";
            string bitmapFile = "";

            #region Open Data and Get Filename of Terrain
            // First pass: reads the name and bitmap attributes of MapData elements.
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.Name == "MapData")
                {
                    while (reader.MoveToNextAttribute())
                    {
                        if (reader.Name == "name")
                            this.name = reader.Value;
                        else if (reader.Name == "bitmap")
                            bitmapFile = reader.Value;
                    }
                    // Stops only once both values are non-empty; otherwise it keeps scanning later
                    // MapData elements.
                    if (name != "" && bitmapFile != "")
                        break;
                }
            }
            reader.Close();
            #endregion

            // The bitmap path gets the same two-step lookup and random-map fallback as the map
            // file.
            if (!System.IO.File.Exists(bitmapFile))
                bitmapFile = "Content\\Maps\\" + bitmapFile;
            if (!System.IO.File.Exists(bitmapFile))
            {
                CreateRandomMap();
                return;
            }

            Texture2D bitmap = Utilities.BitmapToTex2D(bitmapFile, PininRodizoGame.Device);
            int[,] palettizedImage = new int[bitmap.Width, bitmap.Height];
            Color[] colorPalette = new Color[1];
            // Each value in palettizedImage is then used as an index into colorPalette and
            // terrainColors.
            Utilities.PalettizeBitmap(bitmap, ref palettizedImage, ref colorPalette);

            // Entries start at 0, so a palette color that matches none of validColors becomes
            // TerrainType 0.
            int[] terrainColors = new int[colorPalette.Length];

            #region Gather the Terrain
            // The position of each color in this array is the TerrainType value it maps to, so the
            // order must follow the enum.
            Color[] validColors = new Color[4];
            validColors[0].PackedValue = 0xFF5E5348;
            validColors[1].PackedValue = 0xFF395637;
            validColors[2].PackedValue = 0xFF3953A9;
            validColors[3].PackedValue = 0xFF848484;

            for (int i = 0; i < colorPalette.Length; i++)
            {
                for (int j = 0; j < validColors.Length; j++)
                    if (colorPalette[i].Equals(validColors[j]))
                        terrainColors[i] = j;
            }
            #endregion

            this.Width = bitmap.Width;
            this.Height = bitmap.Height;
            // The texture is only needed for its size and pixels, so it is disposed once Width and
            // Height are copied.
            bitmap.Dispose();
            this.Tile = new TerrainType[this.Width, this.Height];
            // Bases start empty here, and the tile loop below fills every cell of the new grid.
            AllBases = new List<PRBaseBase>();
            for (int y = 0; y < this.Height; y++)
                for (int x = 0; x < this.Width; x++)
                    this.Tile[x, y] = (TerrainType)terrainColors[palettizedImage[x, y]];

            // Second pass: reopens the file from the start to read player data.
            reader = new System.Xml.XmlTextReader(filename);
            reader.XmlResolver = null;
            // PlayerData elements are matched to AllPlayers in document order: the first goes to
            // player 0, the next to player 1, and so on.
            int playerNumber = 0;
            // Parse Unit Data
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (reader.Name == "PlayerData")
                    {
                        // Once there are more PlayerData elements than players, the rest of the
                        // file is ignored, including any later elements.
                        if (playerNumber >= PRSimulator.Get().NumberOfPlayers)
                            break;

                        // Consumes only nodes nested inside this PlayerData, and stops at the
                        // first node that is not deeper.
                        int playerMyDepth = reader.Depth;
                        while (reader.Read() && reader.Depth > playerMyDepth)
                        {
                            if (reader.Name == "Unit")
                            {
                                int x = 0;
                                int y = 0;
                                // count defaults to 1, and count units are stacked on the same
                                // tile. A non-numeric x, y or count makes Convert.ToInt32 throw.
                                int count = 1;
                                string type = "";

                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.Name == "type")
                                        type = reader.Value;
                                    else if (reader.Name == "x")
                                        x = Convert.ToInt32(reader.Value);
                                    else if (reader.Name == "y")
                                        y = Convert.ToInt32(reader.Value);
                                    else if (reader.Name == "count")
                                        count = Convert.ToInt32(reader.Value);
                                }

                                for (int c = 0; c < count; c++)
                                {
                                    // An unrecognised type name produces a plain PRBaseUnit.
                                    PRBaseUnit unit = null;
                                    if (type == "Pirate")
                                        unit = new PininRodizo.Units.Pirate();
                                    else if (type == "Ninja")
                                        unit = new PininRodizo.Units.Ninja();
                                    else if (type == "Robot")
                                        unit = new PininRodizo.Units.Robot();
                                    else if (type == "Dino")
                                        unit = new PininRodizo.Units.Dinosaur();
                                    else if (type == "Zombie")
                                        unit = new PininRodizo.Units.Zombie();
                                    else
                                        unit = new PRBaseUnit();

                                    unit.X = x;
                                    unit.Y = y;
                                    unit.Owner = PRSimulator.Get().AllPlayers[playerNumber];
                                    this.AllUnits.Add(unit);
                                }
                            }
                            else if (reader.Name == "Base")
                            {
                                int x = 0;
                                int y = 0;
                                string type = "";

                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.Name == "type")
                                        type = reader.Value;
                                    else if (reader.Name == "x")
                                        x = Convert.ToInt32(reader.Value);
                                    else if (reader.Name == "y")
                                        y = Convert.ToInt32(reader.Value);
                                }

                                // Maps base names to base classes; an unknown name produces a
                                // plain PRBaseBase.
                                PRBaseBase baseBase = null;
                                if (type == "Pinin")
                                    baseBase = new PininRodizo.Bases.Orphanage();
                                else if (type == "Ninro")
                                    baseBase = new PininRodizo.Bases.Factory();
                                else if (type == "Rodi")
                                    baseBase = new PininRodizo.Bases.Laboratory();
                                else if (type == "Dizo")
                                    baseBase = new PininRodizo.Bases.IndianBurial();
                                else if (type == "Zopi")
                                    baseBase = new PininRodizo.Bases.WaterPark();
                                else
                                    baseBase = new PRBaseBase();

                                baseBase.X = x;
                                baseBase.Y = y;
                                baseBase.Owner = PRSimulator.Get().AllPlayers[playerNumber];
                                this.AllBases.Add(baseBase);
                            }
                        }
                        // Advances only after this PlayerData's children are consumed, so its
                        // units and bases all share one owner.
                        playerNumber++;
                    }
                }
            }
            reader.Close();

            // Add neutral bases
            for (int y = 0; y < this.Height; y++)
            {
                for (int x = 0; x < this.Width; x++)
                {
                    // Every BASE tile still without a base gets one that is unowned, of type
                    // NEUTRAL and not Ready. The check uses CurrentMap's bases.
                    if (this.Tile[x, y] == TerrainType.BASE && this.GetBaseAt(x, y) == null)
                    {
                        PRBaseBase b = new PRBaseBase();
                        this.AllBases.Add(b);
                        b.X = x;
                        b.Y = y;
                        b.Type = BaseType.NEUTRAL;
                        b.Owner = null;
                        b.Ready = false;
                    }
                }
            }

        }

        /// <summary>
        /// Starts from a fixed 16x10 grid of PLAIN tiles, then adds water, hills, bases and units
        /// on top.
        /// </summary>
        public void CreateRandomMap()
        {
            this.Width = 16;
            this.Height = 10;
            AllBases = new List<PRBaseBase>();
            this.Tile = new TerrainType[this.Width, this.Height];

            int neutralBaseCount = 10;
            int obsticleLength = 3;
            int numOfHill = 3;
            int numOfObsticles = 5;
            // This many units are placed for each player.
            int unitCount = 5; //per player

            //init terrain...
            for (int x = 0; x < this.Width; x++)
                for (int y = 0; y < this.Height; y++)
                    this.Tile[x, y] = TerrainType.PLAIN;

            Random rand = new Random();

            /*
             * RANDOM OBSTACLES!
             */
            int ranX = rand.Next(this.Width);
            int ranY = rand.Next(this.Height);

            // Draws five horizontal water runs of three tiles. Coordinates are clamped to the
            // grid, so a run starting at x = 14 covers x 14, 15 and 15 again.
            for (int o = 0; o < numOfObsticles; o++)
            {
                ranX = rand.Next(this.Width);
                ranY = rand.Next(this.Height);

                for (int p = 0; p < obsticleLength; p++)
                {
                    Tile[Math.Min(this.Width - 1, Math.Max(0, ranX + p)),
                        Math.Min(this.Height - 1, Math.Max(0, ranY))] = TerrainType.WATER;
                }
            }

            /*
             * RANDOM HILLS!
             */
            for (int x = 0; x < numOfObsticles; x++)
            {
                // Runs numOfObsticles (5) times, each time drawing a vertical run of numOfHill (3)
                // hill tiles. The runs are clamped at the bottom edge and may overwrite water.
                ranX = rand.Next(this.Width);
                ranY = rand.Next(this.Height);

                for (int p = 0; p < numOfHill; p++)
                {
                    Tile[Math.Min(this.Width - 1, Math.Max(0, ranX)),
                         Math.Min(this.Height - 1, Math.Max(0, ranY + p))] = TerrainType.HILL;
                }
            }

            /*
             * RANDOM NEUTRAL BASES
             */
            int tracker = 0;
            // Picks random tiles until ten bases sit on tiles with no base and no unit. GetBaseAt
            // reads CurrentMap, so the occupancy check sees bases added here only when CurrentMap
            // is this instance.
            while (tracker < neutralBaseCount)
            {
                int x = rand.Next(this.Width);
                int y = rand.Next(this.Height);

                PRBaseBase tmp = this.GetBaseAt(x, y);
                List<PRBaseUnit> units = new List<PRBaseUnit>();
                this.GetUnitsAt(x, y, ref units);

                if (tmp == null && units.Count <= 0)
                {
                    // tracker is incremented before the owner is chosen. With two players, owners
                    // alternate 1, 0, 1, and so on, giving five bases each. Every base placed here
                    // gets an owner.
                    tracker++;
                    // rand.Next(5) returns 0 to 4, and 4 falls to the default case, so each of the
                    // five base types is equally likely.
                    int type = rand.Next(5);
                    switch (type)
                    {
                        case 0: tmp = new PininRodizo.Bases.Factory();
                        break;
                        case 1: tmp = new PininRodizo.Bases.IndianBurial();
                        break;
                        case 2: tmp = new PininRodizo.Bases.Laboratory();
                        break;
                        case 3: tmp = new PininRodizo.Bases.Orphanage();
                        break;
                        default: tmp = new PininRodizo.Bases.WaterPark();
                        break;
                    }
                    tmp.Owner = PRSimulator.Get().AllPlayers[tracker % PRSimulator.Get().NumberOfPlayers];
                    tmp.X = x;
                    tmp.Y = y;
                    this.AllBases.Add(tmp);
                    // Marks the tile as BASE so the terrain matches the base placed on it.
                    this.Tile[tmp.X, tmp.Y] = TerrainType.BASE;
                }
            }
            /*
            * ADD SOME RANDOM UNITS!
            */
            for (int j = 0; j < PRSimulator.Get().NumberOfPlayers; j++)
            {
                // Places unitCount units for this player on random free tiles. Earlier units count
                // as occupying their tiles, so no two random units share a tile.
                int t = 0;
                while (t < unitCount)
                {
                    int x = rand.Next(this.Width);
                    int y = rand.Next(this.Height);

                    PRBaseBase tmp = this.GetBaseAt(x, y);
                    List<PRBaseUnit> units = new List<PRBaseUnit>();
                    this.GetUnitsAt(x, y, ref units);

                    if (tmp == null && units.Count <= 0)
                    {
                        t++;

                        PRBaseUnit unit;
                        int type = rand.Next(5);
                        switch (type)
                        {
                            case 0: unit = new PininRodizo.Units.Ninja();
                            break;
                            case 1: unit = new PininRodizo.Units.Dinosaur();
                            break;
                            case 2: unit = new PininRodizo.Units.Zombie();
                            break;
                            case 3: unit = new PininRodizo.Units.Robot();
                            break;
                            default: unit = new PininRodizo.Units.Pirate();
                            break;
                        }
                        unit.Owner = PRSimulator.Get().AllPlayers[j];
                        // Random units start Ready, whereas Load leaves Ready at whatever the unit
                        // sets.
                        unit.Ready = true;
                        unit.X = x;
                        unit.Y = y;
                        this.AllUnits.Add(unit);
                    }
                }
            }
        }
        #endregion
    }
}
