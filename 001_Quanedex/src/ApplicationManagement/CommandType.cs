namespace Quanedex.ApplicationManagement
{
    /// <summary>
    /// Represents a command that can be executed by the platform.
    /// </summary>
    public class CommandType
    {
        /// <summary>
        /// Constructs a new object instance.
        /// </summary>
        /// <param name="path">The path to the executable.</param>
        /// <param name="arguments">The command line arguments to pass to the process.</param>
        public CommandType(string path, string arguments = null)
        {
            Path = path;
            Arguments = arguments;
        }

        /// <summary>
        /// Gets or sets the path to the executable.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the command line arguments to pass to the process.
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        /// Gets or sets whether or not execution should fail silently.
        /// </summary>
        /// <remarks>
        /// This only applies to some platforms and might be ignored
        /// if the platform API cannot offer this feature.
        /// </remarks>
        public bool FailSilently { get; set; }
    }
}
