/*
 * Holds one turn-order entry: which participant acts and its timeToAction value.
 */
using TelriVik.Data;

public class Turn
{
    public readonly string participantId;
    public readonly int timeToAction;
    override public string ToString()
    {
        return " participantId: " + participantId + "timeToAction: " + timeToAction;
    }
}
