// Stand-in for the Everyplay SDK's Everyplay (gameplay video recording and sharing): not available here,
// so IsSupported is false and every call does nothing.
public class Everyplay
{
    private static Everyplay s_sharedInstance;

    public static Everyplay SharedInstance
    {
        get
        {
            if (s_sharedInstance == null)
            {
                s_sharedInstance = new Everyplay();
            }
            return s_sharedInstance;
        }
    }

    public bool IsSupported()
    {
        return false;
    }

    public bool IsRecordingSupported()
    {
        return false;
    }

    public void StartRecording()
    {
    }

    public void StopRecording()
    {
    }

    public void SetMetadata(string key, object val)
    {
    }

    public void ShowSharingModal()
    {
    }
}
