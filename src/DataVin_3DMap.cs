/*
 * Describes an indoor map as XML. A site holds one building, the building holds one floor, and the
 * floor lists states and transitions: each state wraps a State of Nodes with Points, and each
 * transition wraps a Transition of Edges with LineStrings. Every collection lives in a private
 * List and is exposed as an array property, which XmlSerializer reads on save and replaces on
 * load; the GetCount_, GetChild_ and Add_ methods walk and build the tree in code. Node and Edge
 * carry their values in small wrappers tagged with a type attribute, and Point and LineString turn
 * float arrays into comma-separated text. KSTableTopoligy holds one MultiLayeredGraph, writes it
 * to a file and edits the text, reads it back, and can fill it with a sample of one node and one
 * edge.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// BuildTest reaches this through m_MultiLayeredGraph.m_site. m_building starts as an empty
/// building, whose floor is also pre-created, so the chain from site to floor can be filled without
/// creating objects.
/// </summary>
[XmlTypeAttribute("site")]
public class site
{
	[XmlAttributeAttribute("id")]
	public int id;
	[XmlAttributeAttribute("name")]
	public string name;
	[XmlElementAttribute("totalLength")]
	public long totalLength;
	[XmlElementAttribute("totalTime")]
	public long totalTime;
	[XmlElementAttribute("building")]
	public building m_building = new building();
}

[XmlTypeAttribute("building")]
public class building
{
	[XmlAttributeAttribute("id")]
	public int id;
	[XmlAttributeAttribute("name")]
	public string name;
	[XmlElementAttribute("X_floor")]
	public X_floor m_X_floor = new X_floor();
}

[XmlTypeAttribute("X_floor")]
public class X_floor
{
	[XmlAttributeAttribute("number")]
	public int number;
	[XmlAttributeAttribute("displayname")]
	public string displayname;

	#region state
	/// <summary>
	/// Each get returns a new array copied from _states, so writing into the returned array changes
	/// nothing; use Add_state to append. The setter, used on deserialization, replaces the whole
	/// list with a copy of the given array.
	/// </summary>
	[XmlElementAttribute("state")]
	public istate[] states
	{
		get
		{
			return this._states.ToArray();
		}
		set
		{
			this._states = new List<istate>(value);
		}
	}
	private List<istate> _states = new List<istate>();

	/// <summary>
	/// Each istate and transition is cleared first, which only sets its wrapped State or Transition
	/// to null, and then both lists are emptied; the States' own nodes are not cleared on this
	/// path.
	/// </summary>
	public void Clear()
	{
		foreach (var c in _states)
		{
			c.Clear();
		}
		_states.Clear();

		foreach (var c in _transitions)
		{
			c.Clear();
		}
		_transitions.Clear();
	}

	public int GetCount_state()
	{
		return this._states.Count;
	}

	/// <summary>
	/// An index of Count or more returns null instead of throwing, while a negative index goes on
	/// to the list indexer and throws ArgumentOutOfRangeException; the other GetChild_ methods
	/// follow the same rule.
	/// </summary>
	public istate GetChild_state(int index)
	{
		if (this._states.Count <= index)
		{
			return null;
		}
		return this._states[index];
	}

	public void Add_state(istate n)
	{
		this._states.Add(n);
	}
	#endregion state

	#region transition
	[XmlElementAttribute("transition")]
	public itransition[] transitions
	{
		get
		{
			return this._transitions.ToArray();
		}
		set
		{
			this._transitions = new List<itransition>(value);
		}
	}

	private List<itransition> _transitions = new List<itransition>();

	public int GetCount_transition()
	{
		return this._transitions.Count;
	}

	public itransition GetChild_transition(int index)
	{
		if (this._transitions.Count <= index)
		{
			return null;
		}
		return this._transitions[index];
	}

	public void Add_transition(itransition n)
	{
		this._transitions.Add(n);
	}
	#endregion transition
}

[XmlTypeAttribute("istate")]
public class istate
{
	/// <summary>
	/// st starts as a new State, which Build_state fills in place; Clear drops this reference
	/// rather than clearing the State.
	/// </summary>
	[XmlElementAttribute("State")]
	public State st = new State();

	public void Clear()
	{
		st = null;
	}
}

[XmlTypeAttribute("State")]
public class State
{
	/// <summary>
	/// Written as gml:id, because the attribute is qualified in the GML namespace that Save maps to
	/// the gml prefix; serialid stays an unqualified attribute.
	/// </summary>
	[XmlAttributeAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.opengis.net/gml")]
	public string id;
	[XmlAttributeAttribute("serialid")]
	public int serialid;

	#region Node
	/// <summary>
	/// Serialized as a topoNode wrapper element with one gml:Node child per entry; the getter
	/// copies the list just as states does.
	/// </summary>
	[XmlArrayAttribute("topoNode")]
	[XmlArrayItemAttribute("Node", Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.opengis.net/gml")]
	public Node[] Nodes
	{
		get
		{
			return this._Nodes.ToArray();
		}
		set
		{
			this._Nodes = new List<Node>(value);
		}
	}

	private List<Node> _Nodes = new List<Node>();

	/// <summary>
	/// Each Node's points and value fields are cleared before the list is emptied.
	/// </summary>
	public void Clear()
	{
		foreach (var c in _Nodes)
		{
			c.Clear();
		}
		_Nodes.Clear();
	}

	public int GetCount_Node()
	{
		return this._Nodes.Count;
	}

	public Node GetChild_Node(int index)
	{
		if (this._Nodes.Count <= index)
		{
			return null;
		}
		return this._Nodes[index];
	}

	public void Add_Node(Node n)
	{
		this._Nodes.Add(n);
	}
	#endregion Node
}

/// <summary>
/// Written as an element whose type attribute names the kind and whose text is the value, so
/// node_type with Value 2 becomes &lt;node_type type="int"&gt;2&lt;/node_type&gt;. A fresh instance
/// holds 100, so an int field left unset is saved as 100.
/// </summary>
public class ParameterValues_int
{
	[XmlAttributeAttribute("type")]
	public string Type;
	[XmlTextAttribute()]
	public int Value;

	public ParameterValues_int()
	{
		Type = "int";
		Value = 100;
	}
}

/// <summary>
/// Same layout as ParameterValues_int, with the string written as the element text.
/// </summary>
public class ParameterValues_string
{
	[XmlAttributeAttribute("type")]
	public string Type;
	[XmlTextAttribute()]
	public string Value;

	public ParameterValues_string()
	{
		Type = "string";
		Value = String.Empty;
	}
}

/// <summary>
/// XmlSerializer writes Value independently of the culture, so xcoord -8.63 is saved as -8.63; a
/// fresh instance holds 0.
/// </summary>
public class ParameterValues_double
{
	[XmlAttributeAttribute("type")]
	public string Type;
	[XmlTextAttribute()]
	public double Value;

	public ParameterValues_double()
	{
		Type = "double";
		Value = 0;
	}
}

//=====================================================
// State
//=====================================================
[XmlTypeAttribute("Node")]
public class Node
{
	/// <summary>
	/// Written as gml:id, the same as State.id; BuildTest gives a Node the same id and serialid as
	/// its State.
	/// </summary>
	[XmlAttributeAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.opengis.net/gml")]
	public string id;
	[XmlAttributeAttribute("serialid")]
	public int serialid;

	#region Point
	/// <summary>
	/// Serialized as a pointProperty wrapper element holding one Point element per entry; the
	/// getter copies the list.
	/// </summary>
	[XmlArrayItemAttribute("Point")]
	[XmlArrayAttribute("pointProperty")]
	public Point[] pointProperty
	{
		get
		{
			return this._pointProperty.ToArray();
		}
		set
		{
			this._pointProperty = new List<Point>(value);
		}
	}

	private List<Point> _pointProperty = new List<Point>();
	/// <summary>
	/// Points lose their coordinates, the list is emptied, and every value wrapper except
	/// floor_move_list becomes null, so code such as node_id.Value throws NullReferenceException
	/// until new wrappers are assigned.
	/// </summary>
	public void Clear()
	{
		foreach (var c in _pointProperty)
		{
			c.Clear();
		}
		_pointProperty.Clear();

		node_id = null;
		node_name = null;
		node_type = null;
		angle = null;
		xcoord = null;
		ycoord = null;
		zcoord = null;
		link_cnt = null;
		adjacency_link = null;
	}
	public int GetCount_Point()
	{
		return this._pointProperty.Count;
	}

	public Point GetChild_Point(int index)
	{
		if (this._pointProperty.Count <= index)
		{
			return null;
		}
		return this._pointProperty[index];
	}

	public void Add_Point(Point n)
	{
		this._pointProperty.Add(n);
	}
	#endregion Point

	/// <summary>
	/// These elements are in the document's default namespace, so they are written with no prefix
	/// and no xmlns="", and read back as written.
	/// </summary>
	[XmlElementAttribute("node_id", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int node_id = new ParameterValues_int();

	[XmlElementAttribute("node_name", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_string node_name = new ParameterValues_string();

	[XmlElementAttribute("node_type", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int node_type = new ParameterValues_int();

	/// <summary>
	/// A plain string element with no type attribute, unlike the other value fields; every new Node
	/// starts with the same fixed text.
	/// </summary>
	[XmlElementAttribute("floor_move_list", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public string floor_move_list = "{22}";

	[XmlElementAttribute("angle", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_double angle = new ParameterValues_double();

	[XmlElementAttribute("xcoord", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_double xcoord = new ParameterValues_double();

	[XmlElementAttribute("ycoord", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_double ycoord = new ParameterValues_double();

	[XmlElementAttribute("zcoord", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_double zcoord = new ParameterValues_double();

	[XmlElementAttribute("link_cnt", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int link_cnt = new ParameterValues_int();

	[XmlElementAttribute("adjacency_link", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_string adjacency_link = new ParameterValues_string();
}

[XmlTypeAttribute("Point")]
public class Point
{
	/// <summary>
	/// XmlSerializer ignores this array; the text form in Pos is what is written, as a gml:Pos
	/// element.
	/// </summary>
	[XmlIgnoreAttribute]
	public float[] _Pos;

	[XmlElementAttribute(ElementName = "Pos", Namespace = "http://www.opengis.net/gml")]
	public string Pos
	{
		// This joins with commas and no spaces, for example {-4.29f, 0.46f, -1f} becomes
		// "-4.29,0.46,-1". Each float is formatted and parsed with the invariant culture.
		get
		{
			// _Pos must be set before Pos is read, which saving also does, because _Pos.Length on
			// a new Point throws NullReferenceException.
			string str = string.Empty;
			for (int i = 0; i < _Pos.Length; i++)
			{
				str += _Pos[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
				// The last value skips the comma, so n values get n-1 separators.
				if (i == _Pos.Length - 1)
				{
					continue;
				}
				str += ",";
			}
			return str;
		}
		set
		{
			string[] str = value.Split(',');
			this._Pos = new float[str.Length];
			for (int i = 0; i < str.Length; i++)
			{
				// Narrowed to float, so values with more digits than float holds lose precision
				// on the next save.
				this._Pos[i] = (float)Convert.ToDouble(str[i], System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}

	public void Clear()
	{
		_Pos = null;
	}
}
//=====================================================
//=====================================================

//=====================================================
// Transition
//=====================================================
[XmlTypeAttribute("itransition")]
public class itransition
{
	/// <summary>
	/// Wraps one Transition; as with istate, Clear sets tr to null and leaves the Transition's
	/// edges in place.
	/// </summary>
	[XmlElementAttribute("Transition")]
	public Transition tr = new Transition();

	public void Clear()
	{
		tr = null;
	}
}

[XmlTypeAttribute("Transition")]
public class Transition
{
	/// <summary>
	/// Same gml:id and serialid layout as State; in BuildTest the serialid equals the link_id of
	/// its edge.
	/// </summary>
	[XmlAttributeAttribute("id", Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.opengis.net/gml")]
	public string id;
	[XmlAttributeAttribute("serialid")]
	public int serialid;

	#region Edge
	/// <summary>
	/// Serialized as a topoEdge wrapper with one gml:Edge child per entry; the getter copies the
	/// list.
	/// </summary>
	[XmlArrayAttribute("topoEdge")]
	[XmlArrayItemAttribute("Edge", Form = System.Xml.Schema.XmlSchemaForm.Qualified, Namespace = "http://www.opengis.net/gml")]
	public Edge[] topoEdge
	{
		get
		{
			return this._topoEdge.ToArray();
		}
		set
		{
			this._topoEdge = new List<Edge>(value);
		}
	}

	private List<Edge> _topoEdge = new List<Edge>();

	/// <summary>
	/// Each Edge's geometry and values are cleared before the list is emptied.
	/// </summary>
	public void Clear()
	{
		foreach (var c in _topoEdge)
		{
			c.Clear();
		}
		_topoEdge.Clear();
	}

	public int GetCount_Edge()
	{
		return this._topoEdge.Count;
	}

	public Edge GetChild_Edge(int index)
	{
		if (this._topoEdge.Count <= index)
		{
			return null;
		}
		return this._topoEdge[index];
	}

	public void Add_Edge(Edge n)
	{
		this._topoEdge.Add(n);
	}
	#endregion Edge
}

/// <summary>
/// One link between two nodes. The geometry is in curveProperty and the link data is in the
/// parameter fields below.
/// </summary>
[XmlTypeAttribute("Edge")]
public class Edge
{
	#region LineString
	/// <summary>
	/// Serialized as a curveProperty wrapper with LineString children; the getter copies the list.
	/// </summary>
	[XmlArrayAttribute("curveProperty")]
	[XmlArrayItemAttribute("LineString")]
	public LineString[] curveProperty
	{
		get
		{
			return this._curveProperty.ToArray();
		}
		set
		{
			this._curveProperty = new List<LineString>(value);
		}
	}

	private List<LineString> _curveProperty = new List<LineString>();

	/// <summary>
	/// As in Node.Clear, every value wrapper becomes null, so link_id.Value and the rest throw
	/// NullReferenceException until they are replaced.
	/// </summary>
	public void Clear()
	{
		foreach (var c in _curveProperty)
		{
			c.Clear();
		}
		_curveProperty.Clear();

		link_id = null;
		link_name = null;
		snode = null;
		enode = null;
		length = null;
		passable = null;
		restrict = null;
		move_time = null;
	}

	public int GetCount_LineString()
	{
		return this._curveProperty.Count;
	}

	public LineString GetChild_LineString(int index)
	{
		if (this._curveProperty.Count <= index)
		{
			return null;
		}
		return this._curveProperty[index];
	}

	public void Add_LineString(LineString n)
	{
		this._curveProperty.Add(n);
	}
	#endregion LineString

	[XmlElementAttribute("link_id", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int link_id = new ParameterValues_int();

	[XmlElementAttribute("link_name", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_string link_name = new ParameterValues_string();

	[XmlElementAttribute("snode", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int snode = new ParameterValues_int();

	[XmlElementAttribute("enode", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int enode = new ParameterValues_int();

	[XmlElementAttribute("length", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int length = new ParameterValues_int();

	[XmlElementAttribute("passable", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int passable = new ParameterValues_int();

	[XmlElementAttribute("restrict", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int restrict = new ParameterValues_int();

	[XmlElementAttribute("move_time", Namespace = "http://www.tu-berlin.de/indoorGML/0.2.0")]
	public ParameterValues_int move_time = new ParameterValues_int();
}

[XmlTypeAttribute("LineString")]
public class LineString
{
	/// <summary>
	/// posList is one flat run of numbers with no grouping. The six numbers
	/// -7.02,0.46,-1.0,-6.04,0.46,-1.0 are stored as six floats and written back as
	/// -7.02,0.46,-1,-6.04,0.46,-1, since the float -1 prints without a decimal part. The null and
	/// empty-piece rules of Point.Pos apply here too.
	/// </summary>
	[XmlIgnoreAttribute]
	public float[] _posList;

	[XmlElementAttribute(ElementName = "posList", Namespace = "http://www.opengis.net/gml")]
	public string posList
	{
		get
		{
			string str = string.Empty;
			for (int i = 0; i < _posList.Length; i++)
			{
				str += _posList[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
				if (i == _posList.Length - 1)
				{
					continue;
				}
				str += ",";
			}
			return str;
		}
		set
		{
			string[] str = value.Split(',');
			this._posList = new float[str.Length];
			for (int i = 0; i < str.Length; i++)
			{
				this._posList[i] = (float)Convert.ToDouble(str[i], System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}

	public void Clear()
	{
		_posList = null;
	}
}
//=====================================================
//=====================================================

public class KSTableTopoligy : KSSingleton<KSTableTopoligy>
{
	/// <summary>
	/// Load replaces this with a new object, so references taken from it before Load keep pointing
	/// at the old graph.
	/// </summary>
	public MultiLayeredGraph m_MultiLayeredGraph = new MultiLayeredGraph();

	public KSTableTopoligy()
	{
	}

	public void Save(string filename)
	{
		// Maps the xlink, gml and xsi prefixes, so members in the GML namespace, such as the id
		// attributes, are written with the gml prefix.
		XmlSerializerNamespaces xmlNameSpace = new XmlSerializerNamespaces();
		xmlNameSpace.Add("xlink", "http://www.w3.org/1999/xlink");
		xmlNameSpace.Add("gml", "http://www.opengis.net/gml");
		xmlNameSpace.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");

		// The second argument makes the indoorGML namespace the default for elements that name
		// none, so they are written without a prefix.
		XmlSerializer serializer = new XmlSerializer(typeof(MultiLayeredGraph), "http://www.tu-berlin.de/indoorGML/0.2.0");
		string serializepath = KSFileUtilAPI.pathForDocumentsFile(filename);
		// FileMode.Create overwrites any existing file at that path.
		System.IO.FileStream file = new System.IO.FileStream(serializepath, System.IO.FileMode.Create);
		System.IO.StreamWriter sw = new System.IO.StreamWriter(file, System.Text.Encoding.UTF8);

		serializer.Serialize(sw, m_MultiLayeredGraph, xmlNameSpace);
		// Disposing the writer flushes the text and closes the stream before the file is read back
		// below, so the Close and Dispose that follow have nothing left to do.
		sw.Dispose();
		file.Close();
		file.Dispose();

		// Second pass over the text file. It removes any xmlns="" attribute, which would put its
		// element into the default namespace; the serializer writes none for this graph's elements.
		string[] strLine = KSFileUtilAPI.readStringFromFileEX(filename);
		for (int i = 0; i < strLine.Length; i++)
		{
			// For example, <a b="1" xmlns="" c="2"> becomes <a b="1"  c="2"> after the first
			// Replace. The second Replace removes one space after every quote that is followed by
			// a space on that line, giving <a b="1" c="2">.
			if (strLine[i].Contains("xmlns=\"\""))
			{
				strLine[i] = strLine[i].Replace("xmlns=\"\"", string.Empty);
				strLine[i] = strLine[i].Replace("\" ", "\"");
			}
		}
		KSFileUtilAPI.writeStringToFileEX(strLine, filename);
	}

	public void Load(string filename)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(MultiLayeredGraph), "http://www.tu-berlin.de/indoorGML/0.2.0");

		string strLoad = KSFileUtilAPI.readStringFromFile(filename);
		System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
		settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
		settings.IgnoreWhitespace = true;
		settings.IgnoreComments = true;

		System.Xml.NameTable nt = new System.Xml.NameTable();
		System.Xml.XmlNamespaceManager xmlns = new System.Xml.XmlNamespaceManager(nt);
		// These prefixes resolve while parsing even when the text does not declare them, so gml:id
		// and gml:Node still map to the GML namespace.
		xmlns.AddNamespace("xlink", "http://www.w3.org/1999/xlink");
		xmlns.AddNamespace("gml", "http://www.opengis.net/gml");
		xmlns.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
		// Maps the empty prefix to no namespace. A file's own xmlns declaration overrides this, as
		// Save's files declare the default namespace on the root.
		xmlns.AddNamespace("", "");
		System.Xml.XmlParserContext context = new System.Xml.XmlParserContext(null, xmlns, null, System.Xml.XmlSpace.None);
		// The text is parsed as an element fragment, with the namespace manager above as its
		// starting scope.
		System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(strLoad, System.Xml.XmlNodeType.Element, context);
		// A null resolver stops the reader from fetching external resources such as DTDs.
		reader.XmlResolver = null;

		// If Deserialize throws, the assignment never happens, so the previous graph stays and the
		// reader is left open.
		m_MultiLayeredGraph = serializer.Deserialize(reader) as MultiLayeredGraph;
		reader.Close();
	}

	/// <summary>
	/// Fills the site, building and floor that already exist in the graph, then appends one state
	/// and one transition, so each call adds another pair to the floor's lists rather than
	/// replacing them.
	/// </summary>
	public void BuildTest()
	{
		m_MultiLayeredGraph.gmlVersion = 10;
		site _site = m_MultiLayeredGraph.m_site;
		_site.id = 1046;
		_site.name = "TALVEDOR 테스트";
		_site.totalLength = 0;
		_site.totalTime = 0;

		building _building = _site.m_building;
		_building.id = 1045;
		_building.name = "talvedor";

		X_floor _X_floor = _building.m_X_floor;
		_X_floor.number = 57599330;
		_X_floor.displayname = "1F";

		istate _istate = new istate();
		Build_state(_istate);
		_X_floor.Add_state(_istate);

		itransition _itransition = new itransition();
		Build_transition(_itransition);
		_X_floor.Add_transition(_itransition);
	}

	private void Build_state(istate _istate)
	{
		// The State already created inside the istate is filled in place; the State and its Node
		// share id and serialid 2365, and node_id repeats that serialid.
		State _State = _istate.st;
		_State.id = "P1046_B1045_F1_15";
		_State.serialid = 2365;

		Node _Node = new Node();
		_Node.id = "P1046_B1045_F1_15";
		_Node.serialid = 2365;

		_Node.node_id.Value = 2365;
		_Node.node_name.Value = "node2365";
		_Node.node_type.Value = 2;
		_Node.angle.Value = 0.000000;
		_Node.xcoord.Value = -8.63;
		_Node.ycoord.Value = 0.46;
		_Node.zcoord.Value = -1.0;
		// link_cnt 2 matches the two ids in adjacency_link, and the first of them, 292, is the
		// link that Build_transition creates.
		_Node.link_cnt.Value = 2;
		_Node.adjacency_link.Value = "292, 2116";

		Point _Point = new Point();
		// Setting Pos fills _Pos, which the Pos getter reads when the graph is saved.
		_Point.Pos = "-4.29,0.46,-1.00";

		_Node.Add_Point(_Point);

		_State.Add_Node(_Node);
	}

	private void Build_transition(itransition _itransition)
	{
		Transition _Transition = _itransition.tr;
		_Transition.id = "P1046_B1045_F1_15";
		// serialid 292 equals the Edge's link_id below; snode 2365 is the serialid of the Node
		// that Build_state makes.
		_Transition.serialid = 292;

		Edge _Edge = new Edge();

		// make link
		_Edge.link_id.Value = 292;						// Edge.id
		_Edge.link_name.Value = "link292";				// Edge.name
		_Edge.snode.Value = 2365;							// *Node.serialid
		_Edge.enode.Value = 2367;							// *Node.serialid
		_Edge.length.Value = 2;							// *Node.Point Length
		_Edge.passable.Value = 0;							// ex None
		_Edge.restrict.Value = 0;							// ex None
		_Edge.move_time.Value = 1;

		LineString _LineString = new LineString();
		// Setting posList fills _posList with six floats, which the getter needs when saving.
		_LineString.posList = "-7.02,0.46,-1.0,-6.04,0.46,-1.0";

		_Edge.Add_LineString(_LineString);

		_Transition.Add_Edge(_Edge);
	}
}
