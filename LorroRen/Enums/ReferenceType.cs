namespace LorroRen.Enums
{
    /// <summary>
    /// describes the reference state of a Civil 3D Object
    /// </summary>
    public enum ReferenceType
    {
        None = 0,
        ExternalReference = 1,
        DataReference = 2,

    }
}
