/*
 * Carries the two flags DetermineRunBehavior derives from the arguments: global configuration run
 * and auto-launch.
 */
namespace FenriVo.SmartClientMac.Helpers;

public class RunBehavior
{
    public RunBehavior(bool isGlobalConfCreator, bool isAutoLaunched) 
    {
        IsGlobalConfCreator = isGlobalConfCreator;
        IsAutoLaunched = isAutoLaunched;
    }

    public bool IsGlobalConfCreator { get; }
    public bool IsAutoLaunched { get; }
}
