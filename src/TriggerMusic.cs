/// <summary>
/// Three options, whose default underlying integers are No 0, Maybe 1 and Always 2.
/// </summary>
public enum TriggerMusic
{
	No, Maybe, Always
}
