/*
 * Defines the zombie: the base unit's ranges and water rule stay, while its type, sounds, targets
 * and the units it refuses to share a tile with change.
 */
using System;
using System.Collections.Generic;

namespace PininRodizo.Units
{
    /// <summary>
    /// Zombie: keeps off water, attacks only pirates and ninjas.
    /// </summary>
    class Zombie : PRBaseUnit
    {
        public Zombie()
            : base()
        {
            Type = UnitType.ZOMBIE;
            AttackSound = "zombieattack";
            MoveSound = "zombiemove";
        }

        public override bool CanAttack(UnitType type)
        {
            return type == UnitType.PIRATE || type == UnitType.NINJA;
        }

        public override bool CanStackWith(ref List<PRBaseUnit> units)
        {
            for (int i = 0; i < units.Count; i++)
            {
                // Any Ninja or Robot among the tile's units makes the tile an invalid end point in
                // BuildMovementGrid, though the zombie may still pass through it.
                if (units[i].GetType() == typeof(Ninja) || units[i].GetType() == typeof(Robot))
                    return false;
            }
            return true;
        }
    }
}
