/*
 * Names the two Adjust SDK environments, Sandbox and Production.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}
