namespace OBRANOR
{
    /// <summary>
    /// The addresses that Utilities.BuildCommandUrl builds from the app's status.
    /// </summary>
    public enum CommandUrl
    {
        UserLogin,
        LibrarySelect
    }
}
