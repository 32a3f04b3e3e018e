namespace PininRodizo
{
    /// <summary>
    /// Kinds of base, in the order of PRRenderer's base textures.
    /// </summary>
    enum BaseType
    {
        NEUTRAL,
        PININ,
        NINRO,
        RODI,
        DIZO,
        ZOPI,
    }
}
