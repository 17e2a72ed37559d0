// Issue 6 (my position) and issue 7 (dynamic POIs): one short test a job, through the start.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests for the position marker. Each test drives a viewer with text commands, then reads the
/// marker out of the KSMyIcon singleton by reflection and checks its active state, mesh, collider,
/// layer and reported taps.
/// </summary>
public class MyPositionTests
{
    /// <summary>
    /// A loadMyPosition command with the UV rectangle (21,11)-(77,90) on MyIconAtlas.png, the same
    /// rectangle the dynamic POI commands use. The bad-number test makes its broken form by
    /// replacing the quoted 21.
    /// </summary>
    const string Load = "loadMyPosition {\"uvStartPosX\":\"21\",\"uvStartPosY\":\"11\",\"uvEndPosX\":\"77\",\"uvEndPosY\":\"90\",\"texName\":\"MyIconAtlas.png\"}";

    static GameObject Marker()
    {
        // Reads the private m_oMyIcon field of the singleton. A renamed field makes GetField
        // return null and the call throw. The bad-number test expects this field to be null when
        // nothing was built.
        return (GameObject)typeof(KSMyIcon).GetField("m_oMyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(KSMyIcon.Instance);
    }

    [Fact]
    public void LoadWaitsForTheMapAndBuildsOneHiddenMarker()
    {
        using (Viewer v = new Viewer())
        {
            // The viewer is opened with load: false, and the test expects IsBuild to stay false
            // until the loadMap command is sent, so building the marker hinges on a loaded map.
            v.Open(load: false).Send(Load);
            Assert.False(KSMyIcon.Instance.IsBuild());
            v.Send("loadMap {\"Param1\":\"1F\",\"Param2\":\"0\"}");
            Assert.True(KSMyIcon.Instance.IsBuild());
            GameObject m = Marker();
            // A freshly built marker is expected to be inactive until a showMyPosition command
            // turns it on.
            Assert.False(m.activeSelf);
            Assert.Equal(KSModel.eModelType.myPositionIcon, m.GetComponent<KSModel>().eType);
            Assert.NotNull(m.GetComponent<BoxCollider>());
            // 128 x 128 atlas, rect 21,11-77,90 measured from the top-left corner.
            Vector2[] uv = m.GetComponent<MeshFilter>().sharedMesh.uv;
            // Worked values at 4 decimal places: the first vertex gets u = 21/128 = 0.1640625 and
            // v = 1 - 11/128 = 0.9140625. The fourth gets 77/128 = 0.6015625 and 1 - 90/128 =
            // 0.296875, so v counts down from the top pixel row.
            Assert.Equal(21 / 128f, uv[0].x, 4); Assert.Equal(1 - 11 / 128f, uv[0].y, 4);
            Assert.Equal(77 / 128f, uv[3].x, 4); Assert.Equal(1 - 90 / 128f, uv[3].y, 4);
            // The load is sent a second time; counting every KSModel of the myPositionIcon type
            // checks that it does not add a second marker.
            v.Send(Load, "showMyPosition {\"Param1\":\"1\"}");
            Assert.Single(Object.FindObjectsOfType(typeof(KSModel)).Cast<KSModel>(), k => k.eType == KSModel.eModelType.myPositionIcon);
        }
    }

    [Fact]
    public void GatedCommandsWaitForTheMarkerThenChangeIt()
    {
        using (Viewer v = new Viewer())
        {
            // All four commands go out before any marker exists. The marker is only checked after
            // the load arrives, so the test expects them to be held and applied then: shown, moved
            // to (1.5, 0, -2), centre anchor, 2D layer.
            v.Open().Send("showMyPosition {\"Param1\":\"1\"}", "setMyPosition {\"Param1\":\"1.5\",\"Param2\":\"0\",\"Param3\":\"-2\"}",
                          "setMyPositionAnchor {\"Param1\":\"center\"}", "setMyPositionType {\"Param1\":\"2D\"}");
            Assert.False(KSMyIcon.Instance.IsBuild());
            v.Send(Load);
            GameObject m = Marker();
            Assert.True(m.activeSelf);
            Assert.Equal(new Vector3(1.5f, 0, -2), m.transform.position);
            // The 2D type puts the marker on the "2DUX" layer; switching to 3D later returns it to
            // layer 0.
            Assert.Equal(LayerMask.NameToLayer("2DUX"), m.layer);
            Vector3[] vs = m.GetComponent<MeshFilter>().mesh.vertices;
            // With the centre anchor the third vertex mirrors the first about y = 0, so the quad
            // is centred on its pivot. With the bottom anchor the third vertex sits at y = 0.
            Assert.Equal(-vs[0].y, vs[2].y, 4);
            // Assert.Single catches a refit that adds a new BoxCollider without removing the old
            // one.
            BoxCollider box = Assert.Single(m.GetComponents<BoxCollider>());
            Assert.Equal(0f, box.center.y, 4);
            // Anchor, type and visibility are all reversed in one send. Afterwards one collider
            // remains, with its centre below y = 0, and the marker is back on layer 0 and hidden.
            v.Send("setMyPositionAnchor {\"Param1\":\"bottom\"}", "setMyPositionType {\"Param1\":\"3D\"}", "showMyPosition {\"Param1\":\"0\"}");
            Assert.Equal(0f, m.GetComponent<MeshFilter>().mesh.vertices[2].y, 4);
            Assert.True(Assert.Single(m.GetComponents<BoxCollider>()).center.y < 0);
            Assert.Equal(0, m.layer);
            Assert.False(m.activeSelf);
        }
    }

    [Fact]
    public void TapOnTheShownMarkerReportsIt()
    {
        using (Viewer v = new Viewer())
        {
            // One frame is run after showing and anchoring, before the marker's world position is
            // projected to screen coordinates for the touch.
            v.Open().Send(Load, "showMyPosition {\"Param1\":\"1\"}", "setMyPositionAnchor {\"Param1\":\"center\"}", "frames 1");
            Vector3 p = Camera.main.WorldToScreenPoint(Marker().transform.position);
            // A Began and an Ended touch at the same screen point form the tap. The test expects
            // callback_onSelectMyPosition() among the viewer's recorded calls.
            v.Send("touch " + p.x + " " + p.y + " Began", "touch " + p.x + " " + p.y + " Ended");
            Assert.Contains("callback_onSelectMyPosition()", v.Calls);
        }
    }

    [Fact]
    public void LoadWithABadNumberIsLoggedAndBuildsNothing()
    {
        using (Viewer v = new Viewer())
        {
            // "x21" makes uvStartPosX unparsable. The test expects an error line in the log, no
            // build and a null marker field.
            v.Open().Send(Load.Replace("\"21\"", "\"x21\""));
            Assert.Contains("error loadMyPosition", v.Log);
            Assert.False(KSMyIcon.Instance.IsBuild());
            Assert.Null(Marker());
        }
    }
}

/// <summary>
/// Tests for dynamic POIs. State is read from two private dictionaries of the KSDynamicPOI
/// singleton: DictObject maps an ID to its marker, and DictObjectText maps it to a label root whose
/// first child carries the text.
/// </summary>
public class DynamicPoiTests
{
    /// <summary>
    /// Builds an addDynamicPoi command at (x, 0.5, 0) with the same UV rectangle and atlas as the
    /// position marker. x and text are strings, so a test can pass an unparsable number such as
    /// "one".
    /// </summary>
    static string Add(string id, string x = "1", string text = "hello")
    {
        return "addDynamicPoi {\"ID\":\"" + id + "\",\"pos_x\":\"" + x + "\",\"pos_y\":\"0.5\",\"pos_z\":\"0\",\"uvStartPosX\":\"21\",\"uvStartPosY\":\"11\"," +
               "\"uvEndPosX\":\"77\",\"uvEndPosY\":\"90\",\"texName\":\"MyIconAtlas.png\",\"type\":\"3d\",\"text\":\"" + text + "\"}";
    }

    static Dictionary<string, GameObject> Dict(string name)
    {
        // Same reflection pattern as the marker lookup. Indexing by an unknown ID throws
        // KeyNotFoundException, so the release test checks ContainsKey instead.
        return (Dictionary<string, GameObject>)typeof(KSDynamicPOI).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(KSDynamicPOI.Instance);
    }
    static GameObject Icon(string id) { return Dict("DictObject")[id]; }
    /// <summary>
    /// The root carries position and active state; its child 0 is where the TextMesh, layer and
    /// colour are checked.
    /// </summary>
    static GameObject Label(string id) { return Dict("DictObjectText")[id].transform.GetChild(0).gameObject; }

    /// <summary>
    /// Two markers, d1 at (1, 0.5, 0) and d2 at (-1, 0.5, 0). The viewer is returned so each test
    /// can wrap it in a using block.
    /// </summary>
    static Viewer Two() { return new Viewer().Open().Send(Add("d1"), Add("d2", "-1")); }

    [Fact]
    public void AddBuildsAHiddenMarkerOncePerId()
    {
        using (Viewer v = Two())
        {
            GameObject icon = Icon("d1");
            Assert.False(icon.activeSelf);
            Assert.False(Dict("DictObjectText")["d1"].activeSelf);
            Assert.Equal("hello", Label("d1").GetComponent<TextMesh>().text);
            // 128 is the atlas width and also the UV divisor: 21/128 = 0.1640625 and 1 - 90/128 =
            // 0.296875.
            Assert.Equal(128, icon.GetComponent<Renderer>().sharedMaterial.mainTexture.width);
            Vector2[] uv = icon.GetComponent<MeshFilter>().sharedMesh.uv;
            Assert.Equal(21 / 128f, uv[0].x, 4); Assert.Equal(1 - 90 / 128f, uv[3].y, 4);
            // A second add for d1 with a new x and text must change nothing. The test expects the
            // same object, still two entries, the old position (1, 0.5, 0) and the old text.
            v.Send(Add("d1", "5", "other"));
            Assert.Same(icon, Icon("d1"));
            Assert.Equal(2, Dict("DictObject").Count);
            Assert.Equal(new Vector3(1, 0.5f, 0), icon.transform.position);
            Assert.Equal("hello", Label("d1").GetComponent<TextMesh>().text);
        }
    }

    [Fact]
    public void ShowShowsAndHidesTheNamedMarkers()
    {
        using (Viewer v = Two())
        {
            v.Send("showDynamicPoi {\"Param1\":\"1\",\"Param2\":\"d1,d2\"}");
            // activeInHierarchy is true only if the label and all its parents, the root included,
            // are active.
            Assert.True(Icon("d1").activeSelf && Icon("d2").activeSelf && Label("d2").activeInHierarchy);
            // Only d1 is named in the hide, so d2 must stay shown.
            v.Send("showDynamicPoi {\"Param1\":\"0\",\"Param2\":\"d1\"}");
            Assert.False(Icon("d1").activeSelf || Label("d1").activeInHierarchy);
            Assert.True(Icon("d2").activeSelf);
        }
    }

    [Fact]
    public void AnchorMovesThePivotAndRefitsTheCollider()
    {
        using (Viewer v = Two())
        {
            v.Send("setDynamicPoiAnchor {\"Param1\":\"d1\",\"Param2\":\"center\"}");
            GameObject icon = Icon("d1");
            Vector3[] vs = icon.GetComponent<MeshFilter>().mesh.vertices;
            // The centre anchor on d1 gives symmetric vertices and a collider centred at y = 0. d2
            // keeps its own anchor with a collider below the pivot, showing the change applies per
            // ID.
            Assert.Equal(-vs[0].y, vs[2].y, 4);
            Assert.Equal(0f, Assert.Single(icon.GetComponents<BoxCollider>()).center.y, 4);
            Assert.True(Assert.Single(Icon("d2").GetComponents<BoxCollider>()).center.y < 0);
            // Two anchor changes that run in one frame still leave one collider, fitted to the last.
            KSAndroidPluginManager manager = KSAndroidPluginManager.GetInstance();
            foreach (string a in new[] { "center", "bottom" })
            {
                // Each command is sent as its type followed by its JSON body. Both anchor commands
                // are queued this way before any frame runs, and the single frame sent after them
                // processes both.
                manager.SendMapViewerMessageType("setDynamicPoiAnchor");
                manager.SendMapViewerMessage("{\"Param1\":\"d1\",\"Param2\":\"" + a + "\"}");
            }
            v.Send("frames 1");
            // After centre then bottom, the third vertex is at y = 0 and one collider has its
            // centre below 0, which matches the bottom anchor only.
            Assert.Equal(0f, icon.GetComponent<MeshFilter>().mesh.vertices[2].y, 4);
            Assert.True(Assert.Single(icon.GetComponents<BoxCollider>()).center.y < 0);
        }
    }

    [Fact]
    public void SetPositionMovesMarkerAndLabel()
    {
        using (Viewer v = Two())
        {
            // Params 2, 0, 3 move both d1's marker and its label root to (2, 0, 3); d2 stays at
            // (-1, 0.5, 0).
            v.Send("setPositionDynamicPoi {\"Param1\":\"d1\",\"Param2\":\"2\",\"Param3\":\"0\",\"Param4\":\"3\"}");
            Assert.Equal(new Vector3(2, 0, 3), Icon("d1").transform.position);
            Assert.Equal(new Vector3(2, 0, 3), Dict("DictObjectText")["d1"].transform.position);
            Assert.Equal(new Vector3(-1, 0.5f, 0), Icon("d2").transform.position);
        }
    }

    [Fact]
    public void SetTypePutsMarkersAndLabelsOnALayer()
    {
        using (Viewer v = Two())
        {
            int ux = LayerMask.NameToLayer("2DUX");
            // 2D puts both markers and both label children on 2DUX. Switching only d2 to 3D resets
            // its marker and label to layer 0, while d1 keeps 2DUX.
            v.Send("setTypeDynamicPoi {\"Param1\":\"d1,d2\",\"Param2\":\"2D\"}");
            Assert.All(new[] { Icon("d1"), Icon("d2"), Label("d1"), Label("d2") }, g => Assert.Equal(ux, g.layer));
            v.Send("setTypeDynamicPoi {\"Param1\":\"d2\",\"Param2\":\"3D\"}");
            Assert.Equal(0, Icon("d2").layer); Assert.Equal(0, Label("d2").layer); Assert.Equal(ux, Icon("d1").layer);
        }
    }

    [Fact]
    public void SetTextAndColorChangeTheLabel()
    {
        using (Viewer v = Two())
        {
            // d1 is shown before its text and colour change, and one frame runs before the
            // material colour is read. "FF0000" is expected as Color.red on KSPOIProp.m_color and
            // on the material's _Color; d2's label keeps "hello".
            v.Send("showDynamicPoi {\"Param1\":\"1\",\"Param2\":\"d1\"}", "setTextDynamicPoi {\"Param1\":\"d1\",\"Param2\":\"new text\"}",
                   "setColorTextDynamicPoi {\"Param1\":\"d1\",\"Param2\":\"FF0000\"}", "frames 1");
            Assert.Equal("new text", Label("d1").GetComponent<TextMesh>().text);
            Assert.Equal(Color.red, Label("d1").GetComponent<KSPOIProp>().m_color);
            Assert.Equal(Color.red, Label("d1").GetComponent<Renderer>().material.GetColor("_Color"));
            Assert.Equal("hello", Label("d2").GetComponent<TextMesh>().text);
        }
    }

    [Fact]
    public void ReleaseRemovesItAndLaterCommandsDoNothing()
    {
        using (Viewer v = Two())
        {
            // Both references are taken before the release. Unity's overloaded == reports a
            // destroyed object as null, which is how the test sees that the marker and label root
            // were destroyed.
            GameObject icon = Icon("d1"), root = Dict("DictObjectText")["d1"];
            v.Send("releaseDynamicPoi {\"Param1\":\"d1\"}");
            Assert.True(icon == null && root == null);
            Assert.False(Dict("DictObject").ContainsKey("d1"));
            // Every command aimed at the released ID, a second release among them, is sent with
            // two frames after. None may log an exception or error, and d2 must remain the single
            // entry.
            v.Send("showDynamicPoi {\"Param1\":\"1\",\"Param2\":\"d1\"}", "setDynamicPoiAnchor {\"Param1\":\"d1\",\"Param2\":\"center\"}",
                   "setPositionDynamicPoi {\"Param1\":\"d1\",\"Param2\":\"2\",\"Param3\":\"0\",\"Param4\":\"3\"}",
                   "setTypeDynamicPoi {\"Param1\":\"d1\",\"Param2\":\"2D\"}", "setTextDynamicPoi {\"Param1\":\"d1\",\"Param2\":\"x\"}",
                   "setColorTextDynamicPoi {\"Param1\":\"d1\",\"Param2\":\"00FF00\"}", "releaseDynamicPoi {\"Param1\":\"d1\"}", "frames 2");
            Assert.DoesNotContain("Exception", v.Log);
            Assert.DoesNotContain("error", v.Log);
            Assert.Single(Dict("DictObject"));
        }
    }

    [Fact]
    public void EachFrameMarkersFaceTheCameraAndKeepTheirScreenSize()
    {
        using (Viewer v = Two())
        {
            // Moving d2 to y = -6 gives it a different depth from d1, so equal scale-to-depth
            // ratios show the scale tracks depth rather than staying fixed.
            v.Send("setPositionDynamicPoi {\"Param1\":\"d2\",\"Param2\":\"-1\",\"Param3\":\"-6\",\"Param4\":\"0\"}", "frames 1");
            Transform cam = Camera.main.transform;
            Plane plane = new Plane(cam.forward, cam.position);
            float[] perDepth = new float[2];
            for (int i = 0; i < 2; i++)
            {
                Transform t = Icon(i == 0 ? "d1" : "d2").transform;
                // Facing the camera means each marker's forward points opposite the camera's
                // forward, within 1e-3.
                Assert.True(Vector3.Distance(-cam.forward, t.forward) < 1e-3f);
                Assert.True(t.localScale.x < 0);
                // Depth is the distance to a plane through the camera with its forward as normal,
                // i.e. depth along the view direction rather than straight-line distance.
                perDepth[i] = t.localScale.x / plane.GetDistanceToPoint(t.position);
            }
            Assert.Equal(perDepth[0], perDepth[1], 5);
            // Expected ratio: 2·tan(fov/2) is the view height at unit depth, times camera_aspect
            // over camera_width, times 56 and 0.5. The leading minus matches the negative x scale
            // checked above.
            float expected = -2 * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad) * KSMain.Instance.camera_aspect / KSMain.Instance.camera_width * 56 * 0.5f;
            Assert.Equal(expected, perDepth[0], 5);
        }
    }

    [Fact]
    public void AddWithABadNumberIsLoggedAndAddsNothing()
    {
        // "one" cannot be parsed as pos_x. The test expects an error log, an empty dictionary and
        // IsBuild false.
        using (Viewer v = new Viewer().Open().Send(Add("d1", "one")))
        {
            Assert.Contains("error addDynamicPoi", v.Log);
            Assert.Empty(Dict("DictObject"));
            Assert.False(KSDynamicPOI.Instance.IsBuild());
        }
    }
}
