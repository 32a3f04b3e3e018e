namespace PininRodizo
{
    /// <summary>
    /// Kinds of unit, in the order of PRRenderer's unit textures. COUNT stands for none.
    /// </summary>
    enum UnitType
    {
        PIRATE,
        NINJA,
        ROBOT,
        DINO,
        ZOMBIE,
        COUNT,
    }
}
