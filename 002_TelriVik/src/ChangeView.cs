/// <summary>
/// Read-only record of one combat change between an actor and a target. It holds the hit, parry and
/// crit flags, the resulting HP, shield and energy values, and optional participant and effect
/// details. ToString prints a fixed set of fields for logging. It adds the change text and the
/// effect's own log only when an effect is present.
/// </summary>
public class ChangeView
{
    public readonly string type;
    public readonly string actorId;
    public readonly string targetId;
    public readonly bool isHit;
    public readonly bool isParry;
    public readonly bool isCrit;
    public readonly int currHP;
    public readonly int shieldHP;
    public readonly int actorEnergyPoints;
    public readonly int targetEnergyPoints;
    public readonly string actionType;
    public readonly bool additionalEffectAdded;
    public readonly ParticipantView participant;
    public readonly EffectView effect;
    public readonly string change;
    public readonly string message;

    public override string ToString()
    {
        string t = "";
        t += "type: " + type + "\n";
        t += "actorid: " + actorId + "\n";
        t += "targetid: " + targetId + "\n";
        t += "ishit: " + isHit + "\n";
        t += "isParry: " + isParry + "\n";
        t += "iscrit: " + isCrit + "\n";
        t += "currhp: " + currHP + "\n";
        t += "shieldhp: " + shieldHP + "\n";
        // The change text is printed only alongside an effect, so a change without one leaves it
        // out of the log.
        if (effect != null)
        {
            t += "change: " + change + "\n";
            t+= effect.Log();
        }
        return t;
    }
}
