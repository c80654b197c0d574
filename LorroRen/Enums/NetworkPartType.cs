namespace LorroRen.Enums
{
    /// <summary>
    /// Zero is the undefined type, so a default value means unknown.
    /// </summary>
    public enum NetworkPartType
    {
        UndefinedType = 0,
        Pipe = 1,
        Structure = 2, //structures for open channel networks are handled in the CivSectionViewPartList even though they are structures
        Appurtenance = 3,
        Fitting = 4,
    }
}
