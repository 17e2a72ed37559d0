/*
 * Defines point-of-interest records that round-trip through XmlSerializer, the list container that
 * serializes them, and a shared table that loads, saves and seeds that list. Load reads a file as
 * text, deserializes a KSTablePOIInfo and replaces the held one, and Save writes the held list
 * back as UTF-8. Each KSPOIInfo keeps two float arrays that XML sees as comma-separated strings.
 * These strings are parsed and printed with the invariant culture, so a decimal comma in the
 * current culture never collides with the list separator. BuildPOIInfo_Test fills the list with
 * twelve fixed entries, turning each entry's offset and size into those two-value arrays with GetU
 * and GetV.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

[XmlRootAttribute("KSTablePOIInfo")]
public class KSTablePOIInfo
{
    /// <summary>
    /// This is the backing list, and the serializer reaches it only through the KSPOIInfos array
    /// property.
    /// </summary>
    List<KSPOIInfo> _KSPOIInfos = new List<KSPOIInfo>();

    //---------------------------------------------------------------------
    public KSTablePOIInfo()
    {
    }

    //---------------------------------------------------------------------
    [XmlArray("KSPOIinfos"), XmlArrayItem("KSPOIinfo")]
    public KSPOIInfo[] KSPOIInfos
    {
        // Returns a new array on each call, so changing the array's slots does not change the
        // list. The serializer reads the items through this getter on Save.
        get
        {
            return _KSPOIInfos.ToArray();
        }
        set
        {
            // Copies the given array into a fresh list and drops the old one. A null value makes
            // the List constructor throw ArgumentNullException.
            _KSPOIInfos = new List<KSPOIInfo>(value);
        }
    }

    //---------------------------------------------------------------------
    public int GetCount()
    {
        return _KSPOIInfos.Count;
    }

    //---------------------------------------------------------------------
    public KSPOIInfo GetChild(int index)
    {
        // Only the upper bound is checked. An index at or past Count gives null, while a negative
        // index reaches the list indexer, which throws ArgumentOutOfRangeException.
        if (_KSPOIInfos.Count <= index)
            return null;

        return _KSPOIInfos[index];
    }

    //---------------------------------------------------------------------
    public KSPOIInfo FindChild(string id)
    {
        // A linear scan with ordinal string equality. With duplicate POIIDs the entry added first
        // wins, and a null id matches an entry whose POIID is null.
        foreach (KSPOIInfo info in _KSPOIInfos)
        {
            if (info.POIID == id)
                return info;
        }

        return null;
    }

    //---------------------------------------------------------------------
    public void Add(KSPOIInfo n)
    {
        // There is no duplicate check, so the same ID can be added twice, and FindChild then finds
        // only the earlier entry.
        _KSPOIInfos.Add(n);
    }

    //---------------------------------------------------------------------
    public void Clear()
    {
        _KSPOIInfos.Clear();
    }

    //---------------------------------------------------------------------
}


/// <summary>
/// XmlSerializer creates entries through the public parameterless constructor. An element missing
/// from the file leaves its field at null, 0 or the initializer.
/// </summary>
[XmlTypeAttribute("KSPOIInfo")]
public class KSPOIInfo
{
    public KSPOIInfo()
    {
    }
    //---------------------------------------------------------------------
    [XmlElement("POIID")]
    public string POIID;
    [XmlElement("POIIcon")]
    public string POIIcon;
    [XmlElement("BuildingID")]
    public string BuildingID;
    [XmlElement("FloorID")]
    public string FloorID;
    [XmlElement("SpaceID")]
    public string SpaceID;
    [XmlElement("NameKO")]
    public string NameKO;
    [XmlElement("NameEN")]
    public string NameEN;
    [XmlElement("CategoryID")]
    public string CategoryID;
    [XmlElement("CategorySubID")]
    public string CategorySubID;
    [XmlElement("PosX")]
    public float PosX;
    [XmlElement("PosY")]
    public float PosY;
    [XmlElement("PosZ")]
    public float PosZ;
    [XmlElement("Tag")]
    public string Tag;
    [XmlElement("Desc")]
    public string Desc;
    [XmlElement("Positioned")]
    public int Positioned;
    [XmlElement("Version")]
    public int Version;
    [XmlElement("CompanyID")]
    public string CompanyID;
    [XmlElement("ContentsID")]
    public string ContentsID;
    [XmlElement("ParentID")]
    public string ParentID;
    [XmlElement("POITexName")]
    public string POITexName;

    //---------------------------------------------------------------------
    [XmlIgnore]
    public float[] _uvList1;

    /// <summary>
    /// Written as comma-separated floats, for example "0,0.703125". With _uvList1 unset the getter
    /// gives null, and no element is written.
    /// </summary>
    [XmlElement("POIUV1")]
    public string uvList1
    {
        get
        {
            if (_uvList1 == null)
                return null;
            string str = string.Empty;

            // Writes each value, followed by a comma unless it is the last, so [0.5, 1] gives
            // "0.5,1". An empty array gives an empty string, which the setter cannot parse back.
            for (int i = 0; i < _uvList1.Length; ++i)
            {
                // Formatting with the invariant culture makes the decimal separator a dot whatever
                // the current culture is.
                str += _uvList1[i].ToString(CultureInfo.InvariantCulture);
                if (i == _uvList1.Length - 1)
                    break;
                str += ",";
            }

            return str;
        }
        set
        {
            string[] strVecotr = value.Split(',');

            // The array length equals the number of pieces, so "0.5,1" gives a two-element array
            // that replaces any earlier one.
            _uvList1 = new float[strVecotr.Length];

            for (int i = 0; i < strVecotr.Length; ++i)
            {
                // The value is parsed as a double and narrowed to float, so one too large for
                // float becomes infinity after the cast.
                _uvList1[i] = (float)Convert.ToDouble(strVecotr[i], CultureInfo.InvariantCulture);
            }
        }
    }
    //---------------------------------------------------------------------
    [XmlIgnore]
    public float[] _uvList2;

    /// <summary>
    /// BuildPOIInfo_Test stores the far corner of each entry's box here, while POIUV1 holds the
    /// near corner.
    /// </summary>
    [XmlElement("POIUV2")]
    public string uvList2
    {
        // Same format and null handling as uvList1, applied to _uvList2.
        get
        {
            if (_uvList2 == null)
                return null;
            string str = string.Empty;

            for (int i = 0; i < _uvList2.Length; ++i)
            {
                str += _uvList2[i].ToString(CultureInfo.InvariantCulture);
                if (i == _uvList2.Length - 1)
                    break;
                str += ",";
            }

            return str;
        }
        set
        {
            // The setter replaces _uvList2 with a new array, so a caller holding the old array
            // keeps the old values.
            string[] strVecotr = value.Split(',');

            _uvList2 = new float[strVecotr.Length];

            for (int i = 0; i < strVecotr.Length; ++i)
            {
                _uvList2[i] = (float)Convert.ToDouble(strVecotr[i], CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Set to 10 for every test entry below. No code here derives it from the uv values.
    /// </summary>
    [XmlElement("POIWidth")]
    public int POIWidth;

    [XmlElement("POIHeight")]
    public int POIHeight;

    /// <summary>
    /// It starts empty rather than null, so unlike the other string fields it is written as an
    /// empty element even when never set.
    /// </summary>
    [XmlElement("SceneID")]
    public string SceneID = string.Empty;

    //---------------------------------------------------------------------
}

/// <summary>
/// Holds one float array that XML sees only as the comma-separated posList string. With no
/// XmlElement attribute, the element takes the property's name.
/// </summary>
[XmlTypeAttribute("ArrayUV")]
public class ArrayUV
{
    public ArrayUV()
    {
    }

    //---------------------------------------------------------------------
    [XmlIgnore]
    public float[] _posList;

    public string posList
    {
        get
        {
            // Unlike the uvList getters there is no null check, so _posList has to be set first.
            // On a new instance or after Clear, reading this throws NullReferenceException.
            string str = string.Empty;

            for (int i = 0; i < _posList.Length; ++i)
            {
                str += _posList[i].ToString(CultureInfo.InvariantCulture);
                if (i == _posList.Length - 1)
                    break;
                str += ",";
            }

            return str;
        }
        set
        {
            // Parsing matches POIUV1: the text is split on commas and read as invariant-culture
            // numbers, and an empty piece throws FormatException.
            string[] strVecotr = value.Split(',');

            _posList = new float[strVecotr.Length];

            for (int i = 0; i < strVecotr.Length; ++i)
            {
                _posList[i] = (float)Convert.ToDouble(strVecotr[i], CultureInfo.InvariantCulture);
            }
        }
    }

    //---------------------------------------------------------------------
    public void Clear()
    {
        // Drops the array rather than emptying it, so posList cannot be read again until it is
        // set.
        _posList = null;
    }

    //---------------------------------------------------------------------
}

public class KSTablePOI : KSSingleton<KSTablePOI>
{
    public int Object_GUID;
    /// <summary>
    /// Load replaces this wholesale, so code that cached the reference keeps reading the old list.
    /// </summary>
    public KSTablePOIInfo TablePOIInfo = new KSTablePOIInfo();
    //---------------------------------------------------------------------
    public KSTablePOI()
    {
    }

    //-------------------------------------------------------------------
    public void Load(string filename)  //전체를 불러온다
    {
        KSUtilAPI.Log("KSPOIIcon BuildPOI Load " + filename);
        TablePOIInfo.Clear();  //XML 파일을 로드하면서 정보를 갱신 할 때마다 리스트를 전부 초기화

        XmlSerializer ser = new XmlSerializer(typeof(KSTablePOIInfo));
        string str = KSFileUtilAPI.readStringFromFile(filename);
        // The whole file is read into memory first and then parsed from the string.
        XmlTextReader reader = new XmlTextReader(new StringReader(str));
        // The reader fetches no external resources named by the XML.
        reader.XmlResolver = null;
        // `as` gives null when the root does not deserialize to a KSTablePOIInfo.
        TablePOIInfo = ser.Deserialize(reader) as KSTablePOIInfo;
        reader.Close();             //XML 파일을 다 불러온 후 반드시 파일을 닫아줘야 한다

        KSUtilAPI.Log("KSPOIIcon BuildPOI Load count =  " + TablePOIInfo.GetCount());
    }

    //-------------------------------------------------------------------
    public void Save(string filename)
    {
        XmlSerializer ser = new XmlSerializer(typeof(KSTablePOIInfo));
        // FileMode.Create truncates an existing file before the list is written.
        FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
        // Encoding.UTF8 writes a byte-order mark before the XML.
        StreamWriter writer = new StreamWriter(fs, Encoding.UTF8);
        try
        {
            // The full list is serialized through the KSPOIInfos getter, and entries whose uv
            // arrays are null omit POIUV1 and POIUV2.
            ser.Serialize(writer, TablePOIInfo);
        }
        finally
        {
            // The writer is disposed first, so its buffered text is flushed into fs, which the
            // writer also closes. The calls on fs after that have no further effect. The finally
            // block runs them even when Serialize throws, so the file handle is released.
            writer.Dispose();
            fs.Close();
            fs.Dispose();
        }
    }
    //---------------------------------------------------------------------
    float GetU(float u)
    {
        // Divides by 512. For entry "0", ut + utw = 76 gives 0.1484375.
        return u / 512;
    }
    //---------------------------------------------------------------------
    float GetV(float v)
    {
        // Divides by 256. For entry "0", vt = 180 gives 0.703125, and vt + vtw = 256 gives exactly
        // 1.
        return v / 256;
    }
    //---------------------------------------------------------------------
    public void BuildPOIInfo_Test()
    {
        // Starts from an empty list, so the table ends up holding exactly the twelve entries
        // below, IDs "0" to "11", in that order.
        TablePOIInfo.Clear();
        KSPOIInfo navi;
        string str;

        {
            // Every string field except the two names takes the entry's ID string. Between
            // entries, only the ID strings, the position, Positioned and the uv box differ.
            navi = new KSPOIInfo();
            str = "0";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = 62.96704f;
            navi.PosY = 4.69627f;
            navi.PosZ = -44.25679f;
            navi.Tag = str;
            navi.Desc = str;
            // Only entries "0" and "1" set Positioned to 1, and all later entries use 0.
            navi.Positioned = 1;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 0f; // pos x
            float vt = 180; // pos y
            float utw = 76; // width
            float vtw = 76; // height

            // uvList2 gets the far corner. For u, 0 + 76 = 76 gives 0.1484375, and for v, 180 + 76
            // = 256 gives exactly 1.
            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            // Written with the invariant culture, as the setter parses them.
            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            // Assigning through the string property parses the text back into _uvList1, so the
            // entry keeps the float array, not the string.
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            // Width and height are 10 for every entry, whatever the size of its uv box.
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "1";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = 17.32349f;
            navi.PosY = 4.768192f;
            navi.PosZ = -44.1736f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 1;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 148f; // pos x
            // With ut 148, vt 194 and size 62, the corners are (0.2890625, 0.7578125) and
            // (210/512, 256/256) = (0.41015625, 1).
            float vt = 194f; // pos y
            float utw = 62f; // width
            float vtw = 62f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "2";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = -27.26553f;
            navi.PosY = 4.899529f;
            navi.PosZ = -54.5419f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 73f; // pos x
            // With ut 73, vt 111 and size 65, the corners are (0.142578125, 0.43359375) and
            // (0.26953125, 0.6875).
            float vt = 111f; // pos y
            float utw = 65f; // width
            float vtw = 65f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "3";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = -54.5419f;
            navi.PosY = 4.648277f;
            navi.PosZ = -32.43822f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 204f; // pos x
            // With ut 204, vt 22 and size 42, the corners are (0.3984375, 0.0859375) and
            // (0.48046875, 0.25).
            float vt = 22f; // pos y
            float utw = 42f; // width
            float vtw = 42f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "4";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = -72.39439f;
            navi.PosY = 4.788151f;
            navi.PosZ = -33.69259f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 0f; // pos x
            // With ut 0, vt 107 and size 69, the corners are (0, 0.41796875) and (0.134765625,
            // 0.6875).
            float vt = 107f; // pos y
            float utw = 69f; // width
            float vtw = 69f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "5";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = -86.25727f;
            navi.PosY = 4.643456f;
            navi.PosZ = -52.95714f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 72f; // pos x
            // Width 68 and height 67 differ here. With ut 72 and vt 36, the corners are (0.140625,
            // 0.140625) and (140/512, 103/256) = (0.2734375, 0.40234375).
            float vt = 36f; // pos y
            float utw = 68f; // width
            float vtw = 67f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "6";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            // Entries "6" to "11" share PosY and PosZ and differ only in PosX.
            navi.PosX = -99.22572f;
            navi.PosY = 4.62991f;
            navi.PosZ = 7.12336f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 0f; // pos x
            // Same v range and size as entry "5" but with ut 0, giving corners (0, 0.140625) and
            // (0.1328125, 0.40234375).
            float vt = 36f; // pos y
            float utw = 68f; // width
            float vtw = 67f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "7";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = -90.25554f;
            navi.PosY = 4.62991f;
            navi.PosZ = 7.12336f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 114f; // pos x
            // With ut 114, vt 6 and size 56 by 55, the corners are (0.22265625, 0.0234375) and
            // (0.33203125, 0.23828125).
            float vt = 6f; // pos y
            float utw = 56f; // width
            float vtw = 55f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "8";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = -81.37972f;
            navi.PosY = 4.62991f;
            navi.PosZ = 7.12336f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 114f; // pos x
            // Same column and size as entry "7", but starting at vt 65, giving corners
            // (0.22265625, 0.25390625) and (0.33203125, 0.46875).
            float vt = 65f; // pos y
            float utw = 56f; // width
            float vtw = 55f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "9";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = -72.60292f;
            navi.PosY = 4.62991f;
            navi.PosZ = 7.12336f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 80f; // pos x
            // vt 192 plus height 64 reaches 256, so vw is exactly 1, and the corners are (0.15625,
            // 0.75) and (0.28125, 1).
            float vt = 192; // pos y
            float utw = 64f; // width
            float vtw = 64f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "10";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = -63.40628f;
            navi.PosY = 4.62991f;
            navi.PosZ = 7.12336f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 142f; // pos x
            // With ut 142, vt 124 and size 64, the corners are (0.27734375, 0.484375) and
            // (0.40234375, 0.734375).
            float vt = 124f; // pos y
            float utw = 64f; // width
            float vtw = 64f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            TablePOIInfo.Add(navi);
        }

        {
            navi = new KSPOIInfo();
            str = "11";
            navi.POIID = str;
            navi.POIIcon = str;
            navi.BuildingID = str;
            navi.FloorID = str;
            navi.SpaceID = str;
            navi.NameKO = "엑스포";
            navi.NameEN = "expo";
            navi.CategoryID = str;
            navi.CategorySubID = str;
            navi.PosX = -54.97542f;
            navi.PosY = 4.62991f;
            navi.PosZ = 7.12336f;
            navi.Tag = str;
            navi.Desc = str;
            navi.Positioned = 0;
            navi.Version = 0;
            navi.CompanyID = str;
            navi.ContentsID = str;
            navi.ParentID = str;
            navi.POITexName = str;
            // uv
            float ut = 204f; // pos x
            // ut 204 plus width 53 is 257, which is past 256 but under the 512 divisor, so uw is
            // 0.501953125. v runs from 0.265625 to 120/256 = 0.46875.
            float vt = 68f; // pos y
            float utw = 53f; // width
            float vtw = 52f; // height

            float u = GetU(ut);
            float v = GetV(vt);
            float uw = GetU(ut + utw);
            float vw = GetV(vt + vtw);

            string uvl = u.ToString(CultureInfo.InvariantCulture) + "," + v.ToString(CultureInfo.InvariantCulture);
            string uvw = uw.ToString(CultureInfo.InvariantCulture) + "," + vw.ToString(CultureInfo.InvariantCulture);
            navi.uvList1 = uvl;
            navi.uvList2 = uvw;
            navi.POIWidth = 10;
            navi.POIHeight = 10;
            // This is the twelfth and last entry, so GetCount now returns 12.
            TablePOIInfo.Add(navi);
        }
    }
}
