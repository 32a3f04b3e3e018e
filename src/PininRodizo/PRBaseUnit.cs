using System;
using System.Collections.Generic;
using TalmeLix;

namespace PininRodizo
{
    /// <summary>
    /// A unit on the map. The plain unit keeps off water, attacks nothing and stacks with
    /// anything; each kind of unit overrides the rules it changes.
    /// </summary>
    class PRBaseUnit
    {
        public int X;
        public int Y;
        public UnitType Type;
        public PRPlayer Owner;

        public bool Ready = true;
        public bool HasMoved;
        public bool HasAttacked;
        public bool IsCapturing;

        public int MovementRange = 3;
        public int AttackRange = 1;

        public string AttackSound = "doubleblip";
        public string MoveSound = "blip1";

        public virtual bool CanMoveOnType(TerrainType type)
        {
            return type != TerrainType.WATER;
        }

        public virtual bool CanAttack(UnitType type)
        {
            return false;
        }

        public virtual bool CanStackWith(ref List<PRBaseUnit> units)
        {
            return true;
        }

        public virtual void Move(int x, int y)
        {
            X = x;
            Y = y;
            HasMoved = true;
            SoundManager.Get().PlaySound(MoveSound);
        }

        /// <summary>
        /// Once per turn. On its own tile the unit waits, and captures when a base it doesn't own
        /// stands there. Elsewhere it kills one of another player's units that it can attack;
        /// then, if a unit of another player left on that tile can attack it, it dies too.
        /// Returns whether it killed.
        /// </summary>
        public virtual bool Attack(int x, int y)
        {
            if (HasAttacked)
                return false;
            HasAttacked = true;

            if (x == X && y == Y)
            {
                PRSimulator.Get().TryToCaptureBase(this);
                return false;
            }

            bool killed = false;
            List<PRBaseUnit> defenders = new List<PRBaseUnit>();
            PRMap.CurrentMap.GetUnitsAt(x, y, ref defenders);
            for (int i = 0; i < defenders.Count && !killed; i++)
            {
                if (defenders[i].Owner != Owner && CanAttack(defenders[i].Type))
                {
                    PRMap.CurrentMap.KillUnit(defenders[i]);
                    SoundManager.Get().PlaySound(AttackSound);
                    killed = true;
                }
            }

            PRMap.CurrentMap.GetUnitsAt(x, y, ref defenders);
            for (int i = 0; i < defenders.Count; i++)
            {
                if (defenders[i].Owner != Owner && defenders[i].CanAttack(Type))
                {
                    PRMap.CurrentMap.KillUnit(this);
                    Owner.SelectedUnits.Remove(this);
                    break;
                }
            }
            return killed;
        }

        /// <summary>
        /// Readies the unit for a new turn.
        /// </summary>
        public virtual void Reset()
        {
            Ready = true;
            HasMoved = false;
            HasAttacked = false;
            IsCapturing = false;
        }

        public virtual void UpdateMoveHelpText(int x, int y, int stackSize)
        {
            PRRenderer.Get().HelpText = String.Format("Move {0}", stackSize);
        }

        public virtual void UpdateAttackHelpText(int x, int y, int stackSize)
        {
            if (X == x && Y == y)
            {
                PRBaseBase GameB = PRMap.CurrentMap.GetBaseAt(x, y);
                if (GameB != null && GameB.Owner != Owner)
                    PRRenderer.Get().HelpText = "Capture";
                else
                    PRRenderer.Get().HelpText = String.Format("Wait {0}", stackSize);
            }
            else
            {
                PRRenderer.Get().HelpText = String.Format("Attack {0}", stackSize);
            }
        }

        /// <summary>
        /// Marks the tiles reachable in up to MovementRange orthogonal steps over terrain the unit
        /// can move on, through no tile holding another player's units, ending only where it can
        /// stack with the units already there. Its own tile is always marked.
        /// </summary>
        public void BuildMovementGrid(ref bool[,] grid)
        {
            PRMap map = PRMap.CurrentMap;
            Array.Clear(grid, 0, grid.Length);
            int[,] steps = new int[map.Width, map.Height];
            Queue<int> open = new Queue<int>();
            List<PRBaseUnit> units = new List<PRBaseUnit>();

            grid[X, Y] = true;
            steps[X, Y] = 1;
            open.Enqueue(X + Y * map.Width);
            while (open.Count > 0)
            {
                int cx = open.Peek() % map.Width;
                int cy = open.Dequeue() / map.Width;
                if (steps[cx, cy] > MovementRange)
                    continue;

                int[] nx = { cx, cx - 1, cx + 1, cx };
                int[] ny = { cy - 1, cy, cy, cy + 1 };
                for (int i = 0; i < 4; i++)
                {
                    if (nx[i] < 0 || ny[i] < 0 || nx[i] >= map.Width || ny[i] >= map.Height
                        || steps[nx[i], ny[i]] > 0 || !CanMoveOnType(map.Tile[nx[i], ny[i]]))
                        continue;

                    map.GetUnitsAt(nx[i], ny[i], ref units);
                    if (units.Count > 0 && units[0].Owner != Owner)
                        continue;

                    steps[nx[i], ny[i]] = steps[cx, cy] + 1;
                    grid[nx[i], ny[i]] = CanStackWith(ref units);
                    open.Enqueue(nx[i] + ny[i] * map.Width);
                }
            }
        }

        /// <summary>
        /// Marks the tiles within AttackRange steps, its own tile included.
        /// </summary>
        public void BuildAttackGrid(ref bool[,] grid)
        {
            for (int x = 0; x < grid.GetLength(0); x++)
                for (int y = 0; y < grid.GetLength(1); y++)
                    grid[x, y] = Math.Abs(x - X) + Math.Abs(y - Y) <= AttackRange;
        }
    }
}
