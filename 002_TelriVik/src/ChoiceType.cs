/// <summary>
/// Pairs an id with a name, and ToString prints both.
/// </summary>
public class ChoiceType
{
    public readonly string id;
    public readonly string name;

    public override string ToString()
    {
        return " ID : " + id + "\n Name : " + name;
    }

}
