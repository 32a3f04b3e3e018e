/*
 * Defines the ninja: the base unit's ranges and water rule stay, while its type, sounds, attack
 * targets and stack partners change.
 */
using System;
using System.Collections.Generic;

namespace PininRodizo.Units
{
    /// <summary>
    /// Ninja: keeps off water, attacks only robots and dinos.
    /// </summary>
    class Ninja : PRBaseUnit
    {
        public Ninja()
            : base()
        {
            Type = UnitType.NINJA;
            AttackSound = "ninjaattack";
            MoveSound = "ninjamove";
        }

        public override bool CanAttack(UnitType type)
        {
            return type == UnitType.ROBOT || type == UnitType.DINO;
        }

        public override bool CanStackWith(ref List<PRBaseUnit> units)
        {
            for (int i = 0; i < units.Count; i++)
            {
                // Exact runtime types are compared, so only Dinosaur and Zombie objects block; an
                // empty tile gives true, and a tile with a pirate and a zombie gives false once
                // the loop reaches the zombie.
                if (units[i].GetType() == typeof(Dinosaur) || units[i].GetType() == typeof(Zombie))
                    return false;
            }
            return true;
        }
    }
}
