/// <summary>
/// Holds an Aurum amount, a message, and whether the action is possible.
/// </summary>
public class AutoRunForecastResponse
{
    public int aurumAmount;
    public string message;
    public bool possibleAction;
}
