// Stand-in for the Facebook SDK for Unity's FBResult: the text and error of a call's answer.
public class FBResult
{
    private string m_text;
    private string m_error;

    public FBResult(string text, string error)
    {
        m_text = text;
        m_error = error;
    }

    public string Text
    {
        get { return m_text; }
    }

    public string Error
    {
        get { return m_error; }
    }
}
