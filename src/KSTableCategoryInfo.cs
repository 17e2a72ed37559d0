/*
 * Holds a list of category records as an XML-serializable table, with index access, removal by
 * index and lookup by CategoryID.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

[XmlRoot("KSTableCategoryInfo")]
public class KSTableCategoryInfo
{
    private List<KSCategory> _KSCategorys = new List<KSCategory>();

    [XmlArray("KSCategorys")]
    [XmlArrayItem("KSCategory")]
    public KSCategory[] KSCategorys
    {
        get
        {
            // Serialization reads and writes through this array, and the getter returns a new copy
            // each time.
            return _KSCategorys.ToArray();
        }
        set
        {
            _KSCategorys = new List<KSCategory>(value);
        }
    }

    public int GetCount()
    {
        return _KSCategorys.Count;
    }

    public KSCategory GetChild(int index)
    {
        if (_KSCategorys.Count <= index)
        {
            return null;
        }
        // A negative index is not caught here and throws from the list indexer.
        return _KSCategorys[index];
    }

	public void Add(KSCategory n)
    {
        _KSCategorys.Add(n);
    }

    public void Clear()
    {
        _KSCategorys.Clear();
    }

    public void Delete(int index )
    {
        // RemoveAt throws when the index is out of range, and it shifts later entries down by one.
        _KSCategorys.RemoveAt(index);
    }

    public KSCategory FindID(string id )
    {
        foreach (KSCategory data in _KSCategorys)
        {
            // Returns the first category whose ID is exactly equal, or null if none matches.
            if (data.CategoryID == id)
            {
                return data;
            }
        }

        return null;
    }
}
