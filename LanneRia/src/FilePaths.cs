namespace LanneRia
{
    /// <summary>
    /// Folder prefixes for files read relative to the working directory
    /// </summary>
    public static class FilePaths
    {
        public const string content = "Content//";
    }
}
