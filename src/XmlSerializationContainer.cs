/*
 * Holds a list of UXObject-derived items and writes or reads it as one XML list. Serialize writes
 * to the name as given, while Deserialize resolves it through KSFileUtilAPI.pathForDocumentsFile
 * and replaces the whole list, dropping items added before. A missing file leaves the list as it
 * was.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class XmlSerializationContainer<T> where T : UXObject
{
    private List<T> _instances = new List<T>();

    public void Add(T instance)
    {
        _instances.Add(instance);
    }

    public List<T> GetList()
    {
        // Returns the live list, so changes to it appear in the next Serialize.
        return _instances;
    }

    public void Serialize(string filename)
    {
        if (string.IsNullOrEmpty(filename))
        {
            return;
        }

        XmlSerializer xsSerializer = new XmlSerializer(typeof(List<T>));
        using (StreamWriter writer = new StreamWriter(filename))
        {
            xsSerializer.Serialize(writer, _instances);
        }
    }

    public void Deserialize(string filename)
    {
        XmlSerializer xsSerializer = new XmlSerializer(typeof(List<T>));

        string filePath = KSFileUtilAPI.pathForDocumentsFile(filename);
        if (File.Exists(filePath))
        {
            // Closed when the StreamReader is disposed.
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            using (StreamReader reader = new StreamReader(fileStream))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // A file with a DOCTYPE makes the reader throw instead of loading, and no external
                // resources are fetched.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                {
                    _instances = (List<T>)xsSerializer.Deserialize(xmlReader);
                }
            }
        }
    }
}
