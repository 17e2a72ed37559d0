/*
 * Reads and writes a table of beacon records as XML through XmlSerializer. KSTableBeaconInfo keeps
 * the records in a list and exposes them to the serializer as an array. KSTableBeacon holds one
 * such table, and Load replaces it from a file while Save writes it out.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using System.IO;



[XmlRoot("KSTableBeaconInfo")]
public class KSTableBeaconInfo
{
    private List<KSBeacon> _KSBeacons = new List<KSBeacon>();

    [XmlArray("KSBeacons")]
    [XmlArrayItem("KSBeacon")]
    public KSBeacon[] KSBeacons
    {
        get
        {
            // ToArray returns a new array, so changing the returned array does not change the
            // table; use Add or Clear instead.
            return _KSBeacons.ToArray();
        }
        set
        {
            // The serializer assigns the whole array through this setter, and it is copied into a
            // new list.
            _KSBeacons = new List<KSBeacon>(value);
        }
    }
    public int GetCount()
    {
        return _KSBeacons.Count;
    }

    public KSBeacon GetChild(int index)
    {
        // Returns null past the end, but a negative index throws from the list indexer.
        if (_KSBeacons.Count <= index)
        {
            return null;
        }
        return _KSBeacons[index];
    }

    public KSBeacon FindChild(string id)
    {
        foreach (KSBeacon data in _KSBeacons)
        {
            // Linear search with exact string equality, returning the first match or null.
            if (data.BeaconID == id)
            {
                return data;
            }
        }
        return null;
    }

    public void Add(KSBeacon n)
    {
        _KSBeacons.Add(n);
    }

    public void Clear()
    {
        _KSBeacons.Clear();
    }

    
}


[XmlType("KSBeacon")]
public class KSBeacon
{
    [XmlElement("Index")]
    public string Index = string.Empty;

    [XmlElement("BeaconID")]
    public string BeaconID = string.Empty;

    [XmlElement("Model")]
    public string Model = string.Empty;

    [XmlElement("SceneID")]
    public string SceneID = string.Empty;

    [XmlElement("Power")]
    public int Power;

    [XmlElement("Period")]
    public int Period;

    [XmlElement("TXPower")]
    public int TXPower;

    [XmlElement("PosX")]
    public float PosX;

    [XmlElement("PosY")]
    public float PosY;

    [XmlElement("PosZ")]
    public float PosZ;

    [XmlElement("Version")]
    public int Version;
}

public class KSTableBeacon : KSSingleton<KSTableBeacon>
{
    public int                      Object_GUID = 0;
    public KSTableBeaconInfo            TableBeanconInfo = new KSTableBeaconInfo();

    public void Load(string filename)
    {
        KSUtilAPI.Log("KSTableBeacon LoadMap 01" + filename);
        // If reading or deserializing throws, the table is left empty because of this Clear.
        TableBeanconInfo.Clear();

        XmlSerializer serializer = new XmlSerializer(typeof(KSTableBeaconInfo));

        string strData = KSFileUtilAPI.readStringFromFile(filename);

        StringReader st = new StringReader(strData);
        System.Xml.XmlTextReader xr = new System.Xml.XmlTextReader(st);
        // With no resolver, external resources referenced from the XML are not fetched.
        xr.XmlResolver = null;
        // Deserialize returns a new object, so any KSTableBeaconInfo reference obtained before
        // Load no longer reflects the table.
        TableBeanconInfo = (KSTableBeaconInfo)serializer.Deserialize(xr);
        xr.Close();

        KSUtilAPI.Log("KSTableBeacon LoadMap 02");
    }

    public void Save(string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(KSTableBeaconInfo));

        // FileMode.Create overwrites an existing file.
        FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
        // Encoding.UTF8 writes a byte order mark at the start of the file.
        StreamWriter writer = new StreamWriter(fs, Encoding.UTF8);

        serializer.Serialize(writer, TableBeanconInfo);
        writer.Dispose();
        fs.Close();
        fs.Dispose();
    }
}
