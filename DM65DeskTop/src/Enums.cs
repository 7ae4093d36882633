/*
 * Declares the small fixed value sets the program shares: measure mode, off-or-value choice,
 * run/stop state and unit levels.
 */
using System.Windows;
using DM65DeskTop;
using DM65DeskTop.UserDefineControls;

namespace DM65DeskTop
{
    public enum MeasureMode
    {
        Auto = 0,
        Manual = 1
    }

    public enum OffOrValue
    {
        Off = 0,
        Value = 1
    }

    public enum RunStopState
    {
        Run = 0,
        Stop = 1
    }

    /// <summary>
    /// The values step by one, from M at 2 down to n at -3, with std at 0.
    /// </summary>
    public enum UnitLevel
    {
        M = 2,
        K = 1,
        std = 0,
        m = -1,
        u = -2,
        n = -3
    }
}
