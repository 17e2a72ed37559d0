/*
 * Holds category records mapped to XML and a shared table that loads them from a file and saves
 * them back through XmlSerializer. Load reads the whole file as text, deserializes it into a new
 * KSTableCategoryInfo that replaces the held one, then marks the table built. Save writes the held
 * table back as UTF-8.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Each public field maps to the element named in its attribute. On read, an element missing from
/// the file leaves the field at its initializer, so strings stay empty, "none" or "0" and ints stay
/// 0.
/// </summary>
[XmlType("KSCategory")]  // 속성 카테고리
public class KSCategory
{
    public KSCategory()
    {
    }

    [XmlElement("CategoryID")]
    public string CategoryID = string.Empty;
    [XmlElement("Tag")]
    public string CategoryTag = "none";
    [XmlElement("NameKO")]
    public string NameKO = string.Empty;
    [XmlElement("NameEN")]
    public string NameEN = string.Empty;
    [XmlElement("ParentID")]
    public string ParentID = "0";
    [XmlElement("IsSubCategory")]
    public int IsSubCategory;
    [XmlElement("IsCompanyInfo")]
    public int IsCompanyInfo;
    [XmlElement("CameraMinDistance")]
    public int CameraMinDistance;
    [XmlElement("CameraMinLOD")]
    public int CameraMinLOD;
    [XmlElement("CameraMinLODType")]
    public int CameraMinLODType;
    [XmlElement("CameraMaxDistance")]
    public int CameraMaxDistance;
    [XmlElement("CameraMaxLOD")]
    public int CameraMaxLOD;
    [XmlElement("CameraMaxLODType")]
    public int CameraMaxLODType;
    [XmlElement("CameraDistance")]
    public int CameraDistance;
    [XmlElement("CameraLODType")]
    public int CameraLODType;
    [XmlElement("Version")]
    public int Version;
}

public  class KSTableCategory : KSSingleton<KSTableCategory>
{
    public int Object_GUID;
    public KSTableCategoryInfo TableCategoryInfo = new KSTableCategoryInfo();
    /// <summary>
    /// Load sets this to true, and SetIsBuild is the only other code that writes it.
    /// </summary>
    private bool m_IsBuild;
    //-------------------------------------------------------------------
    public KSTableCategory()
    {
    }

    //-------------------------------------------------------------------    
    public void SetIsBuild(bool IsBuild)
    {
        m_IsBuild = IsBuild;
    }

    public bool IsBuild()
    {
        return m_IsBuild;
    }

    //-------------------------------------------------------------------
    public void Load(string filename)
    {
        TableCategoryInfo.Clear();

        XmlSerializer ser = new XmlSerializer(typeof(KSTableCategoryInfo));
        string str = KSFileUtilAPI.readStringFromFile(filename);
        XmlTextReader reader = new XmlTextReader(new StringReader(str));
        // With no resolver, the reader fetches no external resources, such as DTDs, that the
        // document names.
        reader.XmlResolver = null;
        // `as` yields null if the root deserializes to another type, and that null then replaces
        // the table.
        TableCategoryInfo = ser.Deserialize(reader) as KSTableCategoryInfo;
        reader.Close();

        m_IsBuild = true;
    }

    //-------------------------------------------------------------------
    public void Save(string filename)
    {
        XmlSerializer ser = new XmlSerializer(typeof(KSTableCategoryInfo));
        // FileMode.Create truncates an existing file, so the whole table is rewritten rather than
        // appended.
        FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
        StreamWriter writer = new StreamWriter(fs, Encoding.UTF8);
        ser.Serialize(writer, TableCategoryInfo);
        // Disposing the writer flushes its buffered UTF-8 text into fs and closes it, so it has to
        // come before fs is closed.
        writer.Dispose();
        fs.Close();
        fs.Dispose();
    }

    //---------------------------------------------------------------------
}
