/// <summary>
/// Read-only snapshot of a raider's HP, shield and energy, current and maximum. Nothing in the
/// class assigns the fields, so their values must come from outside it, for example a deserializer.
/// ToString prints one field per line.
/// </summary>
public class ActiveStats
{
    public readonly long maxHP;
    public readonly long currHP;
    public readonly long maxShieldHP;
    public readonly long shieldHP;
    public readonly long energyPoints;
    public readonly long maxEnergy;
    
    public override string ToString()
    {
        return " maxHP : " + maxHP +
        "\n currHP : " + currHP +
        "\n maxShieldHP : " + maxShieldHP +
        "\n shieldHP : " + shieldHP +
        "\n maxEnergy : " + maxEnergy +
        "\n energyPoints : " + energyPoints;
    }
}
