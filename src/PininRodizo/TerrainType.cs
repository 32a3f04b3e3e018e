namespace PininRodizo
{
    /// <summary>
    /// Kinds of tile, in the order of PRMap's colour list and PRRenderer's tile textures.
    /// </summary>
    enum TerrainType
    {
        PLAIN,
        HILL,
        WATER,
        BASE,
    }
}
