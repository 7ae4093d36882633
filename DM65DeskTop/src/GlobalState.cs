/*
 * Holds the run/stop state and two flags as statics shared across the program.
 */
namespace DM65DeskTop
{
    public class GlobalState
    {
        public static RunStopState runStopState;
        public static bool SystemClose;
        public static bool isSingle;
    }
}
