/*
 * Pairs a process id with the path of the executable it runs, as an immutable value.
 */
namespace Quanedex.ApplicationManagement.Platform
{
  public readonly struct RunningProcess
  {
    public readonly int Id;
    public readonly string ExecutablePath;
    public RunningProcess(int id, string executablePath) { Id = id; ExecutablePath = executablePath; }
  }
}
