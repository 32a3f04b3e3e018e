/*
 * Robot unit with movement range 5. It cannot enter water or hills, may attack zombies and
 * dinosaurs, and will not stack with pirates or zombies. A move longer than 3 squares by Manhattan
 * distance sets overdrive, which blocks every attack until Reset clears it, and the help text
 * previews that same threshold.
 */
using System;
using System.Runtime;
using System.Collections.Generic;

namespace PininRodizo.Units
{
    class Robot : PRBaseUnit
    {
        /// <summary>
        /// Set by a move longer than 3 squares and cleared only by Reset.
        /// </summary>
        bool overDriven;

        public Robot()
            : base()
        {
            Type = UnitType.ROBOT;
            MovementRange = 5;
            AttackSound = "robotattack";
            MoveSound = "robotmove";
        }

        public override bool CanMoveOnType(TerrainType type)
        {
            return type != TerrainType.WATER && type != TerrainType.HILL;
        }

        public override bool CanAttack(UnitType type)
        {
            return overDriven ? false
                : type == UnitType.ZOMBIE || type == UnitType.DINO;
        }

        public override bool CanStackWith(ref List<PRBaseUnit> units)
        {
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].GetType() == typeof(Pirate) || units[i].GetType() == typeof(Zombie))
                    return false;
            }
            return true;
        }

        public override void Move(int moveX, int moveY)
        {
            // From (2,2) to (5,3) the distance is 3+1 = 4, so overdrive is set; a 3-square move
            // leaves it false.
            int distance = Math.Abs(moveX - X) + Math.Abs(moveY - Y);
            overDriven = distance > 3;
            base.Move(moveX, moveY);
        }

        public override void Reset()
        {
            // Cleared before base.Reset so the unit can attack again next turn.
            overDriven = false;
            base.Reset();
        }

        public override void UpdateMoveHelpText(int x, int y, int stackSize)
        {
            int distance = Math.Abs(x - X) + Math.Abs(y - Y);
            // Uses the same threshold as Move, so the preview matches what the move will do.
            if (distance > 3)
            {
                PRRenderer.Get().HelpText = string.Format("Overdrive {0}", stackSize);
            }
            else
                base.UpdateMoveHelpText(x, y, stackSize);
        }
    }
}
