/*
 * Result a behavior tree node reports: running, succeeded or failed.
 */
namespace Torvibex
{
    public enum BTStatus
    {
        Running = 0,
        Success = 1,
        Failure = 2,
    }
}
