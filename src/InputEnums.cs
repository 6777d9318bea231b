using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

public enum DecalTypes
{
    DECAL_BURN,
    DECAL_MELT_TRAIL,
    DECAL_NUM_OF_TYPES
}

public enum PortalUsageState
{
    PORTAL_IDLE,
    PORTAL_CREATING,
    MAX_PORTAL_USAGE_STATES
}

public enum BounceState
{
    BOUNCE_STATE_IDLE,
    BOUNCE_STATE_CHARGING, // Prepping to launch, say the user is holding down shift (slow down particles around us, etc.)
    BOUNCE_STATE_SHOOTING_DOWN, // In the case the player lets go, they are using ability in same manner, but a little differently
    BOUNCE_STATE_SHOOTING_UP, // In the case the user flies into the water one time, they are using the ability to float on the water
    BOUNCE_STATE_SHOOTING_UP_INTERUPTED, // In the case the user enters the water twice, they are done with this bounce.
    MAX_BOUNCE_STATES
}

public enum TunnelingState
{
    TUNNELING_IDLE,
    TUNNELING_SETUP,
    TUNNELING_SUCCEEDED,
    TUNNELING_FAILED,
    MAX_TUNNELING_STATES
}

// Used to bring player off the ground.
public enum PlayerJumpState
{
    GROUNDED,
    JUMPING, // Starts when were in the air from a normal jump, but not not from a walking off.
    DOUBLE_JUMPING_CHARGING, // We are holding the button down to charge a double jump. - show charging on same axis of single jump.
    DOUBLE_JUMPING, // Player has performed a second jump from the air, to help them land somewhere.
    FALLING, // The have walked off a cliff, can only perform normal jump.
    MAX_JUMP_STATES
}

public enum TimeChangeEventType
{
    TUNNELING_SLOWDOWN_EVENT,
    TOTAL_TIME_CHANGE_EVENTS
}

public enum SurfaceMeltState
{
    SURFACE_MELT_IDLE,
    SURFACE_MELT_MELTING,
    SURFACE_MELT_MELTED,
    SURFACE_MELT_REGROWTH,
    MAX_SURFACE_MELT_STATES
}
