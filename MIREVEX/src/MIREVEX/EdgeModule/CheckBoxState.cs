/*
 * Five check box states: none, unchecked, checked, indeterminate and path.
 */
using System.IO;
using BralaNex.Diagnostics;
using MIREVEX.EdgeModule.Communication;
using ALLELIN.EdgeUpdater;

namespace MIREVEX.EdgeModule
{
    public enum CheckBoxState
    {
        None,
        Unchecked,
        Checked,
        Indeterminate,
        Path
    };
}
