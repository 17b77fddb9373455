/*
 * Holds outcome flags of an operation, filled from a flag list, merged from other results and
 * turned back into a list. Unknown flags follow the same rule as in RequestFlags: they are
 * skipped, or UnsupportedFlag is thrown when they are Important.
 */
using System;
using System.Collections.Generic;
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement;

// Von mindestens einem Kommunikationspartner unterstützte Flags
public class ResultFlags
{
    public ResultFlags()
    {
    }

    public ResultFlags(IEnumerable<FlagType> flags)
    {
        if (flags == null)
        {
            return;
        }
            
        foreach (var f in flags)
        {
            Process(f);
        }
    }

    public bool RebootRequired { get; set; }
    public bool NoChanges { get; set; }

    /// <summary>
    /// Apply only sets flags and never clears them, so merging several results gives the logical OR
    /// of each flag; null changes nothing.
    /// </summary>
    public void Apply(ResultFlags flags)
    {
        if (flags == null)
        {
            return;
        }
            
        if (flags.RebootRequired) RebootRequired = true;
        if (flags.NoChanges) NoChanges = true;
    }

    /// <summary>
    /// Flag names come from nameof, the same strings Process matches, so passing ToFlags output to
    /// the constructor restores the same values.
    /// </summary>
    public IEnumerable<FlagType> ToFlags()
    {
        if (RebootRequired) yield return new FlagType(nameof(RebootRequired));
        if (NoChanges) yield return new FlagType(nameof(NoChanges));
    }

    private void Process(FlagType flag)
    {
        switch (flag.Value)
        {
            case nameof(RebootRequired):
                RebootRequired = true;
                break;
            case nameof(NoChanges):
                NoChanges = true;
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
