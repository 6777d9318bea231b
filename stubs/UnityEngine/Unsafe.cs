// Stand-in for the Unity engine: the namespace Unity.Collections.LowLevel.Unsafe, which InputEnums.cs imports and nothing uses.
namespace Unity.Collections.LowLevel.Unsafe
{
    public static class UnsafeUtility
    {
    }
}
