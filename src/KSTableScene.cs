/*
 * Maps a scene to XML. The scene record holds counts and a list of objects, and each object holds
 * its position, rotation and scale, its default resources and a list of per-state resources. A
 * shared table loads and saves the scene. Load clears the held scene, which also empties each
 * object's state list, then replaces it with a KSSceneInfo freshly deserialized from the file's
 * text. Save writes the held scene as UTF-8 to the path resolved through pathForDocumentsFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

[XmlRootAttribute("KSSceneInfo")]
public class KSSceneInfo
{
    /// <summary>
    /// The backing list for KSObjectinfos, which the serializer reads and replaces only through the
    /// array property.
    /// </summary>
    List<KSObjectInfo> _KSObjectInfos = new List<KSObjectInfo>();

    //---------------------------------------------------------------------
    public KSSceneInfo()
    {
    }

    //---------------------------------------------------------------------
    [XmlElement("Version")]
    public int Version;
    [XmlElement("SceneName")]
    public string SceneName;
    [XmlElement("SceneID")]
    public string SceneID;
    /// <summary>
    /// Stored as read. Nothing here keeps it equal to the list's count, so Add and Delete leave it
    /// unchanged.
    /// </summary>
    [XmlElement("SceneObjNum")]
    public int SceneObjNum;

    //---------------------------------------------------------------------
    [XmlArray("KSObjectinfos"), XmlArrayItem("KSObjectinfo")]
    public KSObjectInfo[] KSObjectInfos
    {
        get
        {
            // Returns a new array on each call, so editing its slots does not touch the list.
            return _KSObjectInfos.ToArray();
        }
        set
        {
            _KSObjectInfos = new List<KSObjectInfo>(value);
        }
    }

    //---------------------------------------------------------------------
    public int GetCount()
    {
        return _KSObjectInfos.Count;
    }

    //---------------------------------------------------------------------
    public KSObjectInfo GetChild(int index)
    {
        // An index at or past Count gives null, while a negative one throws from the list indexer.
        if (_KSObjectInfos.Count <= index)
            return null;

        return _KSObjectInfos[index];
    }

    //---------------------------------------------------------------------
    public KSObjectInfo FindChild(string id)
    {
        // Returns the first object whose ObjectID equals id by ordinal comparison, or null if none
        // does.
        foreach (KSObjectInfo info in _KSObjectInfos)
        {
            if (info.ObjectID == id)
                return info;
        }

        return null;
    }

    //---------------------------------------------------------------------
    public void Add(KSObjectInfo n)
    {
        _KSObjectInfos.Add(n);
    }

    //---------------------------------------------------------------------
    public void Delete(KSObjectInfo n)
    {
        // KSObjectInfo does not override Equals, so this removes the first occurrence of this
        // exact instance. Removing an instance that is not in the list does nothing.
        _KSObjectInfos.Remove(n);
    }

    //---------------------------------------------------------------------
    public void Clear()
    {
        // Each object's state list is emptied before the list itself, so an object reference kept
        // elsewhere also loses its states.
        foreach (KSObjectInfo obj in _KSObjectInfos)
        {
            obj.Clear();
        }
        _KSObjectInfos.Clear();
    }

}

[XmlTypeAttribute("KSObjectInfo")]
public class KSObjectInfo
{
    public KSObjectInfo()
    {
    }

    //---------------------------------------------------------------------
    [XmlElement("ObjectID")]
    public string ObjectID;
    [XmlElement("ObjName")]
    public string ObjName;
    [XmlElement("IsStatic")]
    public int IsStatic;
    [XmlElement("PosX")]
    public float PosX;
    [XmlElement("PosY")]
    public float PosY;
    [XmlElement("PosZ")]
    public float PosZ;
    [XmlElement("RotX")]
    public float RotX;
    [XmlElement("RotY")]
    public float RotY;
    [XmlElement("RotZ")]
    public float RotZ;
    [XmlElement("RotW")]
    public float RotW;
    [XmlElement("ScaleX")]
    public float ScaleX;
    [XmlElement("ScaleY")]
    public float ScaleY;
    [XmlElement("ScaleZ")]
    public float ScaleZ;
    [XmlElement("Desc")]
    public string Desc;
    [XmlElement("EnableCheckEvent")]
    public int EnableCheckEvent;
    [XmlElement("DefaultResModelName")]
    public string DefaultResModelName;
    [XmlElement("DefaultResTexName")]
    public string DefaultResTexName;
    /// <summary>
    /// Like SceneObjNum, this is not tied to the state list's count.
    /// </summary>
    [XmlElement("StateNum")]
    public int StateNum;

    //---------------------------------------------------------------------
    List<KSObjectStateInfo> _KSObjectStateInfos = new List<KSObjectStateInfo>();

    //---------------------------------------------------------------------
    [XmlArray("KSObjectStateInfos"), XmlArrayItem("KSObjectStateInfo")]
    public KSObjectStateInfo[] KSObjectStateInfos
    {
        get
        {
            return _KSObjectStateInfos.ToArray();
        }
        set
        {
            // Copies the array into a new list, and a null value throws ArgumentNullException.
            _KSObjectStateInfos = new List<KSObjectStateInfo>(value);
        }
    }

    //---------------------------------------------------------------------
    public int GetCount()
    {
        return _KSObjectStateInfos.Count;
    }

    //---------------------------------------------------------------------
    public KSObjectStateInfo GetChild(int index)
    {
        if (_KSObjectStateInfos.Count <= index)
            return null;

        return _KSObjectStateInfos[index];
    }

    //---------------------------------------------------------------------
    public void Add(KSObjectStateInfo n)
    {
        _KSObjectStateInfos.Add(n);
    }

    //---------------------------------------------------------------------
    public void Clear()
    {
        // Empties only the state list, and the object's other fields keep their values.
        _KSObjectStateInfos.Clear();
    }


}

[XmlTypeAttribute("KSObjectStateInfo")]
public class KSObjectStateInfo
{
    public KSObjectStateInfo()
    {
    }

    //---------------------------------------------------------------------
    [XmlElement("StataID")]
    public int StataID;
    [XmlElement("StateResMeshName")]
    public string StateResMeshName;
    [XmlElement("StateResTexName")]
    public string StateResTexName;
}

public class KSTableSceneInfo : KSSingleton<KSTableSceneInfo>
{
    public int Object_GUID;
    public KSSceneInfo SceneInfo = new KSSceneInfo();

    //---------------------------------------------------------------------
    public KSTableSceneInfo()
    {
    }

    //-------------------------------------------------------------------
    public void Load(string filename)
    {
        // Clearing first also empties the state lists of the old scene's objects before the scene
        // is replaced.
        SceneInfo.Clear();

        XmlSerializer ser = new XmlSerializer(typeof(KSSceneInfo));
        string str = KSFileUtilAPI.readStringFromFile(filename);
        XmlTextReader reader = new XmlTextReader(new StringReader(str));
        // The reader fetches no external resources named by the XML.
        reader.XmlResolver = null;
        // `as` gives null if the root does not deserialize to a KSSceneInfo.
        SceneInfo = ser.Deserialize(reader) as KSSceneInfo;
        reader.Close();
    }

    //-------------------------------------------------------------------
    public void Save(string filename)
    {
        XmlSerializer ser = new XmlSerializer(typeof(KSSceneInfo));
        // Unlike the other tables, this one saves to pathForDocumentsFile(filename), the path Load
        // reads from.
        string file = KSFileUtilAPI.pathForDocumentsFile(filename);
        // FileMode.Create truncates any existing file at the resolved path.
        FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write);
        StreamWriter writer = new StreamWriter(fs, Encoding.UTF8);
        ser.Serialize(writer, SceneInfo);
        // The writer is disposed before fs, so its buffered text is flushed into the stream.
        writer.Dispose();
        fs.Close();
        fs.Dispose();
    }

    //-------------------------------------------------------------------
    public void Build()
    {

    }

    //---------------------------------------------------------------------
}
