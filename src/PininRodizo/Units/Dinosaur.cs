/*
 * Defines a unit that moves on any terrain except water and hills and attacks only zombies and
 * pirates. It refuses to share a tile with pirates or ninjas. It attacks twice per turn, and Reset
 * restores that count.
 */
using System;
using System.Collections.Generic;

namespace PininRodizo.Units
{
    class Dinosaur : PRBaseUnit
    {
        int NumOfAttacks = 2;
        public Dinosaur()
        {
            Type = UnitType.DINO;
            AttackSound = "dinoattack";
            MoveSound = "dinomove";
        }
        public override bool CanMoveOnType(TerrainType type)
        {
            if (type == TerrainType.WATER || type == TerrainType.HILL)
            {
                return false;
            }
            return true;
        }
        public override bool CanAttack(UnitType type)
        {
            if (type == UnitType.ZOMBIE || type == UnitType.PIRATE)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks each unit's exact runtime type, so a subclass of Pirate or Ninja does not block
        /// stacking; an empty list allows it.
        /// </summary>
        public override bool CanStackWith(ref List<PRBaseUnit> units)
        {
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].GetType() == typeof(Pirate) ||
                    units[i].GetType() == typeof(Ninja))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Calls base.Attack once per remaining attack, clearing HasAttacked before each call, and
        /// returns only the last result. The count is used up on the first call, so later calls
        /// before Reset skip the loop and return false.
        /// </summary>
        public override bool Attack(int x, int y)
        {
            bool didAttack = false;
            while (NumOfAttacks > 0)
            {
                HasAttacked = false;
                didAttack = base.Attack(x, y);
                NumOfAttacks--;
            }
            return didAttack;
        }
        public override void Reset()
        {
            NumOfAttacks = 2;
            base.Reset();
        }
        /// <summary>
        /// On the unit's own tile, a base whose owner differs from the unit's shows Capture and
        /// anything else shows Wait; any other tile shows Chomp; each text includes the stack size.
        /// </summary>
        public override void UpdateAttackHelpText(int x, int y, int stackSize)
        {
            if (X == x && Y == y)
            {
                PRBaseBase GameB = PRMap.CurrentMap.GetBaseAt(x, y);
                if (GameB != null && GameB.Owner != Owner)
                {
                    PRRenderer.Get().HelpText = "Capture";
                }
                else
                {
                    PRRenderer.Get().HelpText = String.Format("Wait {0}", stackSize);
                }
            }
            else
            {
                PRRenderer.Get().HelpText = String.Format("Chomp {0}", stackSize);
            }
        }
    }
}
