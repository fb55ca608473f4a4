using System.Globalization;
using System.Xml;

/// <summary>
/// Reads of typed XML attributes (as XmlConvert writes them). A missing or bad attribute gives 0 and false.
/// </summary>
public static class XmlUtil
{
    public static bool ReadIntAttr(XmlElement element, string name, out int value)
    {
        // NumberStyles.Integer accepts surrounding white space and a leading sign, so " -12 "
        // reads as -12. A value outside the range gives false.
        return int.TryParse(element.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }

    public static bool ReadLongAttr(XmlElement element, string name, out long value)
    {
        return long.TryParse(element.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
    }
}
