/*
 * The kind of work a TaskStatus reports. None has no wire form: it travels as an absent Operation.
 */
namespace Quanedex.ApplicationManagement;

public enum TaskStatusOperation
{
    None,
    Initialization,
    Download,
    Installation,
}
