/*
 * Defines enums for a yes/no choice, a part description mode and selection mode options.
 */
namespace Settings.Enums
{
    public enum YesNo
    {
        Yes,
        No
    }

    public enum PartDescriptionMode
    {
        PartNameDescription,
        Description
    }

    public enum SelectionMode
    {
        Settings,
        Network,
        Multiple,
        Path,
        All,
        Alignment
    }
}
