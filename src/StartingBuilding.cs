/// <summary>
/// A level's starting building entry, pairing a prefab ID with a lane number; the template
/// constructor copies both.
/// </summary>
public class StartingBuilding
{
    public StartingBuilding(StartingBuilding template)
    {
        prefabID = template.prefabID;
        lane = template.lane;
    }

    public StartingBuilding(string _prefabID, int _lane)
    {
        prefabID = _prefabID;
        lane = _lane;
    }

    public string prefabID
    {
        get;
        private set;
    }

    public int lane
    {
        get;
        private set;
    }
}
