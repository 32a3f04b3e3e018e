/*
 * Pirate unit: it cannot enter hills, it may attack only ninjas and robots, and it will not share
 * a square with dinosaurs or robots. A move that ends on its own square puts it in cannon mode
 * with attack range 2, and any other move sets range 1.
 */
using System;
using System.Runtime;
using System.Collections.Generic;

namespace PininRodizo.Units
{
    class Pirate : PRBaseUnit
    {
        public Pirate()
            : base()
        {
            Type = UnitType.PIRATE;
            AttackSound = "pirateattack";
            MoveSound = "piratemove";
        }

        public override bool CanMoveOnType(TerrainType type)
        {
            return type != TerrainType.HILL;
        }

        public override bool CanAttack(UnitType type)
        {
            return type == UnitType.NINJA || type == UnitType.ROBOT;
        }

        public override bool CanStackWith(ref List<PRBaseUnit> units)
        {
            for (int i = 0; i < units.Count; i++)
            {
                // Compares exact types, so subclasses of Dinosaur or Robot are not matched; an
                // empty stack always allows stacking.
                if (units[i].GetType() == typeof(Dinosaur) || units[i].GetType() == typeof(Robot))
                    return false;
            }
            return true;
        }
        
        public override void Move(int moveX, int moveY)
        {
            // cannon mode
            if (X == moveX && Y == moveY)
            {
                AttackRange = 2;
            }
            else
                AttackRange = 1;

            base.Move(moveX, moveY);
        }

        public override void UpdateMoveHelpText(int x, int y, int stackSize)
        {
            // Pointing at its own square previews cannon mode with the stack size instead of the
            // base help text.
            if (X == x && Y == y)
            {
                PRRenderer.Get().HelpText = string.Format("Cannon {0}", stackSize);
            }
            else
                base.UpdateMoveHelpText(x, y, stackSize);
        }
    }
}
