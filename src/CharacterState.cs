/*
 * The player's shared state, held by DiggyController.State. The order matters: Interact lets the
 * player look at a headstone only in a state before StartingDigging, so Idle, Walking, Running and
 * PreparingToDig come first.
 */

/// <summary>
/// What the player is doing: moving states first, then the digging steps in turn, then lighting.
/// </summary>
public enum CharacterState
{
    Idle,
    Walking,
    Running,
    PreparingToDig,
    StartingDigging,
    Digging,
    StoppingDigging,
    LightingTorch
}
