/// <summary>
/// Carried by the CorpsePlaced play event: the body count after this kill and whether the kill
/// counts toward the character's total (it does not on a replay or in a daily level).
/// </summary>
public class CorpsePlacedInfo
{
    public bool ContributesToBodyCount;
    public int CurrentBodyCount;
    public ActorBehaviour DeadActor;
}
