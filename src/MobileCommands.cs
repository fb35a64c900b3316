namespace OBRANOR
{
    /// <summary>
    /// The commands that the site sends in the act= value of a command address.
    /// </summary>
    public enum MobileCommands
    {
        FirstMobileLogin,
        MobileLogin,
        MobileRegistration,
        DeleteCachedLogin,
        LibrarySelection,
        Unknown
    }
}
