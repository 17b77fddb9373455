/*
 * Reads the flag list of a request into three booleans. Each recognised value switches on its
 * property. An unrecognised value is skipped unless it is marked Important; then the constructor
 * throws UnsupportedFlag and no RequestFlags is produced.
 */
using System;
using System.Collections.Generic;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement;

// Von allen Kommunikationspartnern unterstützte Flags
public class RequestFlags
{
    public const string DisableCommandExecutionFlag = "DisableCommandExecution";
    public const string IgnoreUnavailableApplicationsFlag = "IgnoreUnavailableApplications";
    public const string EnsurePresentFlag = "EnsurePresent";

    public RequestFlags()
    {
    }

    public RequestFlags(IEnumerable<FlagType> flags)
    {
        // A null list leaves every flag false, as with the empty constructor.
        if (flags == null)
        {
            return;
        }
            
        foreach (var f in flags)
        {
            Process(f);
        }
    }

    /// <summary>
    /// request itself must be non-null; a null Flags list on it is allowed.
    /// </summary>
    public RequestFlags(IRequest request) : this(request.Flags)
    {
    }

    public bool DisableCommandExecution { get; set; }
    public bool IgnoreUnavailableApplications { get; set; }
    public bool EnsurePresent { get; set; }

    private void Process(FlagType flag)
    {
        // Matching is exact and case-sensitive, so 'ensurepresent' counts as unknown; a repeated
        // flag just sets the same property again.
        switch (flag.Value)
        {
            case DisableCommandExecutionFlag:
                DisableCommandExecution = true;
                break;
            case IgnoreUnavailableApplicationsFlag:
                IgnoreUnavailableApplications = true;
                break;
            case EnsurePresentFlag:
                EnsurePresent = true;
                break;
            default:
                if (flag.Important)
                {
                    throw new ApplicationManagementException(ErrorCode.UnsupportedFlag, "Flag " + flag.Value + " nicht erkannt");
                }
                break;
        }
    }
}
