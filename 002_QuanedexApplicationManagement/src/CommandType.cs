/*
 * Holds an executable path with optional arguments and a FailSilently flag that defaults to false.
 */
namespace Quanedex.ApplicationManagement
{
    public class CommandType
    {
        public CommandType(string path, string arguments = null)
        {
            Path = path;
            Arguments = arguments;
        }

        public string Path { get; set; }
        public string Arguments { get; set; }
        public bool FailSilently { get; set; }
    }
}
