/*
 * Tests the table classes' save and load paths. Sample POI, beacon, category and scene tables are
 * saved, reloaded and compared through their XmlSerializer text. The topology graph is saved,
 * parsed and reloaded. KSCSVParser's field splitting and list readers are checked through a small
 * subclass. Several tests run under de-DE via UnderDecimalComma, so number formatting or parsing
 * that follows the current culture would change the values. KSMain.Instance.s_Path_MapDataPath is
 * set to a fresh temp folder before the saves and loads that go through it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Xunit;

public class TableTests
{
    static string TempDir()
    {
        // The trailing "/" lets callers append file names directly, and GetRandomFileName gives
        // each test its own folder.
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Runs in a fresh viewer under a culture whose decimal separator is a comma, restoring the culture after.
    static void UnderDecimalComma(System.Action run)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes 1.5 as "1,5", so a round trip that follows the current culture would
        // produce different numbers.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // The viewer is created inside the culture switch, and finally restores the culture
            // even if run throws.
            using (new Viewer()) run();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    static string Xml(object o)
    {
        // Serialising a whole table to XML text turns its serialised state into one string, so
        // before and after can be compared with plain equality.
        StringWriter w = new StringWriter();
        new XmlSerializer(o.GetType()).Serialize(w, o);
        return w.ToString();
    }

    [Fact]
    public void TablesSavedThenLoadedGiveTheSameEntries()
    {
        using (new Viewer())
        {
            string dir = TempDir();
            KSMain.Instance.s_Path_MapDataPath = Viewer.MapDir;
            KSTablePOI poi = KSTablePOI.Instance;
            KSTableBeacon beacon = KSTableBeacon.Instance;
            KSTableCategory category = KSTableCategory.Instance;
            KSTableSceneInfo scene = KSTableSceneInfo.Instance;
            poi.BuildPOIInfo_Test();
            beacon.Load("sample.bbf");
            category.Load("sample.cif");
            scene.Load("Scenes/1F/1F.nsf");
            // The snapshot is taken from the samples read from the map folder, before
            // s_Path_MapDataPath moves to the temp folder.
            string[] before = { Xml(poi.TablePOIInfo), Xml(beacon.TableBeanconInfo), Xml(category.TableCategoryInfo), Xml(scene.SceneInfo) };

            // Three tables save to the path given; the scene table and every Load go through the map folder.
            KSMain.Instance.s_Path_MapDataPath = dir;
            poi.Save(dir + "t.pof");
            beacon.Save(dir + "t.bbf");
            category.Save(dir + "t.cif");
            scene.Save("t.nsf");
            poi.Load("t.pof");
            beacon.Load("t.bbf");
            category.Load("t.cif");
            scene.Load("t.nsf");

            // The sample POI table is expected to hold 12 entries after the reload.
            Assert.Equal(12, poi.TablePOIInfo.GetCount());
            Assert.Equal(before, new[] { Xml(poi.TablePOIInfo), Xml(beacon.TableBeanconInfo), Xml(category.TableCategoryInfo), Xml(scene.SceneInfo) });
        }
    }

    [Fact]
    public void PoiUvsSavedThenLoadedUnderADecimalCommaKeepTheirValues()
    {
        UnderDecimalComma(() =>
        {
            string dir = TempDir();
            KSMain.Instance.s_Path_MapDataPath = dir;
            KSTablePOI poi = KSTablePOI.Instance;
            poi.BuildPOIInfo_Test();
            // Each POI's two UV arrays, flattened in order, so the comparison covers every value.
            float[][] before = poi.TablePOIInfo.KSPOIInfos.SelectMany(p => new[] { p._uvList1, p._uvList2 }).ToArray();
            // These first values have fractional parts, so writing or reading them with a comma
            // separator would change them.
            Assert.Equal(new[] { new[] { 0f, 0.703125f }, new[] { 0.1484375f, 1f } }, before.Take(2));
            poi.Save(dir + "t.pof");
            poi.Load("t.pof");

            Assert.Equal(before, poi.TablePOIInfo.KSPOIInfos.SelectMany(p => new[] { p._uvList1, p._uvList2 }));
        });
    }

    [Fact]
    public void TopologySaveWritesTheTestGraphWithoutEmptyNamespaces()
    {
        using (new Viewer())
        {
            string dir = TempDir();
            KSMain.Instance.s_Path_MapDataPath = dir;
            KSTableTopoligy topology = new KSTableTopoligy();
            topology.BuildTest();
            topology.Save("t.xml");

            string text = File.ReadAllText(dir + "t.xml");
            // XDocument.Parse throws on malformed XML, so it checks that the saved file is well
            // formed.
            XDocument.Parse(text);
            Assert.DoesNotContain("xmlns=\"\"", text);
            Assert.Contains("<node_id type=\"int\">2365</node_id>", text);
            // Coordinates are expected joined with commas and written with decimal points.
            Assert.Contains("<gml:Pos>-4.29,0.46,-1</gml:Pos>", text);
            Assert.Contains("<snode type=\"int\">2365</snode>", text);
            Assert.Contains("<gml:posList>-7.02,0.46,-1,-6.04,0.46,-1</gml:posList>", text);
        }
    }

    [Fact]
    public void TopologyLoadReadsSiteFloorStatesAndTransitions()
    {
        using (new Viewer())
        {
            string dir = TempDir();
            KSMain.Instance.s_Path_MapDataPath = dir;
            // The gml prefix is left undeclared: Load binds it itself.
            File.WriteAllText(dir + "t.xml",
                "<MultiLayeredGraph xmlns=\"http://www.tu-berlin.de/indoorGML/0.2.0\" version=\"3.5\"><gmlVersion>10</gmlVersion>" +
                "<site id=\"43\" name=\"P0043\"><building id=\"1\" name=\"B01\"><X_floor number=\"1\" displayname=\"1F\">" +
                "<state><State gml:id=\"S1\" serialid=\"1\"><topoNode><gml:Node gml:id=\"N1\" serialid=\"1\">" +
                "<node_id type=\"int\">1</node_id><node_name type=\"string\">door</node_name><xcoord type=\"double\">-20</xcoord>" +
                "<gml:pointProperty><gml:Point><gml:Pos>-20,0,-20</gml:Pos></gml:Point></gml:pointProperty></gml:Node></topoNode></State></state>" +
                "<transition><Transition gml:id=\"L1\" serialid=\"1\"><topoEdge><gml:Edge>" +
                "<link_id type=\"int\">7</link_id><snode type=\"int\">1</snode><enode type=\"int\">2</enode>" +
                "<gml:curveProperty><gml:LineString><gml:posList>-20,0,-20,-20,0,20</gml:posList></gml:LineString></gml:curveProperty>" +
                "</gml:Edge></topoEdge></Transition></transition></X_floor></building></site></MultiLayeredGraph>");
            KSTableTopoligy topology = new KSTableTopoligy();
            topology.Load("t.xml");

            MultiLayeredGraph g = topology.m_MultiLayeredGraph;
            X_floor floor = g.m_site.m_building.m_X_floor;
            // The expected values are the gmlVersion 10, the site id 43, the site, building and
            // floor names, and one state and one transition, all from the hand-written file.
            Assert.Equal(new object[] { 10, 43, "P0043", "B01", "1F", 1, 1 },
                         new object[] { g.gmlVersion, g.m_site.id, g.m_site.name, g.m_site.m_building.name, floor.displayname, floor.GetCount_state(), floor.GetCount_transition() });
            Node node = floor.GetChild_state(0).st.GetChild_Node(0);
            Assert.Equal(new object[] { "N1", 1, "door", -20.0 }, new object[] { node.id, node.node_id.Value, node.node_name.Value, node.xcoord.Value });
            Assert.Equal(new[] { -20f, 0f, -20f }, node.GetChild_Point(0)._Pos);
            Edge edge = floor.GetChild_transition(0).tr.GetChild_Edge(0);
            Assert.Equal(new[] { 7, 1, 2 }, new[] { edge.link_id.Value, edge.snode.Value, edge.enode.Value });
            Assert.Equal(new[] { -20f, 0f, -20f, -20f, 0f, 20f }, edge.GetChild_LineString(0)._posList);
        }
    }

    [Fact]
    public void TopologySavedThenLoadedUnderADecimalCommaKeepsParametersAndCoordinates()
    {
        UnderDecimalComma(() =>
        {
            KSMain.Instance.s_Path_MapDataPath = TempDir();
            KSTableTopoligy topology = new KSTableTopoligy();
            topology.BuildTest();
            topology.Save("t.xml");
            topology.Load("t.xml");

            X_floor floor = topology.m_MultiLayeredGraph.m_site.m_building.m_X_floor;
            Node node = floor.GetChild_state(0).st.GetChild_Node(0);
            Edge edge = floor.GetChild_transition(0).tr.GetChild_Edge(0);
            // adjacency_link must come back as the string "292, 2116", and xcoord as -8.63 despite
            // the comma culture.
            Assert.Equal(new object[] { 2365, "node2365", -8.63, "292, 2116", 292, 2367, 1 },
                         new object[] { node.node_id.Value, node.node_name.Value, node.xcoord.Value, node.adjacency_link.Value, edge.link_id.Value, edge.enode.Value, edge.move_time.Value });
            Assert.Equal(new[] { -4.29f, 0.46f, -1f }, node.GetChild_Point(0)._Pos);
            Assert.Equal(new[] { -7.02f, 0.46f, -1f, -6.04f, 0.46f, -1f }, edge.GetChild_LineString(0)._posList);
        });
    }

    /// <summary>
    /// Records each line that reaches Parse, joined with "|". For lines whose key VarifyKey
    /// accepts, it then reads a float list, an int list and two string lists, each call advancing
    /// count past the fields it used; count starts at 1 to skip the key. Floats and Ints have fixed
    /// lengths, so unread slots keep 0, and Names collects both string lists.
    /// </summary>
    class Rows : KSCSVParser
    {
        public List<string> Lines = new List<string>();
        public float[] Floats = new float[3];
        public int[] Ints = new int[2];
        public List<string> Names = new List<string>();
        public int End;

        public override void Parse(string[] inputData)
        {
            Lines.Add(string.Join("|", inputData));
            if (!VarifyKey(inputData[0])) return;
            int count = 1;
            ParsingFloatArray(ref Floats, inputData, ref count);
            ParsingIntArray(ref Ints, inputData, ref count);
            ParsingStringArray(ref Names, inputData, ref count);
            ParsingStringArray(ref Names, inputData, ref count);
            End = count;
        }
    }

    [Fact]
    public void CsvLinesReachParseAsFieldsAndQuotedListsAreRead()
    {
        using (new Viewer())
        {
            string dir = TempDir();
            KSMain.Instance.s_Path_MapDataPath = dir;
            // The joined lines show that every comma splits, inside quotes too, with the quotes
            // left on. Floats read fields 1 to 3 ("1.5, 2, -3") and count becomes 4. Ints read
            // fields 4 to 5 and count becomes 6. Names read fields 6 to 7 and count becomes 8.
            File.WriteAllText(dir + "t.csv", "key,x\r\n\r\ndata,\"1.5,2,-3\",\"4,5\",\"a,b\",,tail\r\n");
            Rows rows = new Rows();
            rows.LoadFile("t.csv");

            Assert.Equal(new[] { "key|x", "", "data|\"1.5|2|-3\"|\"4|5\"|\"a|b\"||tail" }, rows.Lines);
            Assert.Equal(new[] { 1.5f, 2f, -3f }, rows.Floats);
            Assert.Equal(new[] { 4, 5 }, rows.Ints);
            // The second string list stops at the empty field, just past it.
            Assert.Equal(new[] { "a", "b" }, rows.Names);
            Assert.Equal(9, rows.End);
        }
    }

    [Fact]
    public void CsvListsOfOneQuotedValueEndAtThatFieldUnderADecimalComma()
    {
        UnderDecimalComma(() =>
        {
            string dir = TempDir();
            KSMain.Instance.s_Path_MapDataPath = dir;
            // Each list here has one quoted value. Under de-DE, "2.5" must read as 2.5, not 25,
            // and count becomes 2. Then 7 gives 3, x gives 4 and y gives 5. The unfilled float and
            // int slots stay 0.
            File.WriteAllText(dir + "t.csv", "data,\"2.5\",\"7\",\"x\",\"y\",tail\n");
            Rows rows = new Rows();
            rows.LoadFile("t.csv");

            Assert.Equal(new[] { 2.5f, 0f, 0f }, rows.Floats);
            Assert.Equal(new[] { 7, 0 }, rows.Ints);
            Assert.Equal(new[] { "x", "y" }, rows.Names);
            Assert.Equal(5, rows.End);
        });
    }
}
