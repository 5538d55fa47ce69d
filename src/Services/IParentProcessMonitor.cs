/*
 * Starts watching the parent process through one call without arguments.
 */
namespace MessageCenterUI.Services;

internal interface IParentProcessMonitor
{
    void MonitorParentProcess();
}
