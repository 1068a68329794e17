/*
 * The kinds of grave a GraveProperties can be. Interact picks the action for Grave, StoneCoffin and
 * Conductor, DigGrave treats Conductor and SecretTreasure apart, and the boss level counts the
 * undug ones of type Grave.
 */

/// <summary>
/// What a grave is; Grave, the first value, is the default of a new GraveProperties.
/// </summary>
public enum GraveType
{
    Grave,
    StoneCoffin,
    Conductor,
    SecretTreasure
}
