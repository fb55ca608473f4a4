/// <summary>
/// The gold and command amounts a level starts with; the first constructor copies both from another
/// instance.
/// </summary>
public class StartingResources
{
    public StartingResources(StartingResources template)
    {
        gold = template.gold;
        command = template.command;
    }

    public StartingResources(int _gold, int _command)
    {
        gold = _gold;
        command = _command;
    }

    public int gold
    {
        get;
        private set;
    }

    public int command
    {
        get;
        private set;
    }
}
