/*
 * Tests the viewer's POI handling through its text commands: each test opens a viewer, sends
 * commands and checks either the callback strings it records or the GameObjects under "Root_POI"
 * and "Root_Beacon". Icons are found by child name "poi_" plus an index and labels under "poi_" +
 * index + "txt_root"; in these tests indexes 0 to 3 go with P1 to P4. Separate tests cover
 * filtering, category listing, show and hide, layers and colour, per-frame facing and LOD bands,
 * beacons, and moving the camera target to a POI.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PoiTests
{
    /// <summary>
    /// The null-conditional returns null when no child has that name, which is how the fourth POI's
    /// missing icon is checked. Label instead throws when the text root is missing.
    /// </summary>
    static GameObject Icon(int index) { return GameObject.Find("Root_POI").transform.Find("poi_" + index)?.gameObject; }
    static GameObject Label(int index) { return GameObject.Find("Root_POI").transform.Find("poi_" + index + "txt_root").GetChild(0).gameObject; }
    /// <summary>
    /// Pulls POIID values in order from a callback's JSON with a regex, so ID lists are compared
    /// without parsing the JSON. \w+ stops at the closing quote.
    /// </summary>
    static string[] Ids(string json) { return Regex.Matches(json, "\"POIID\":\"(\\w+)\"").Select(m => m.Groups[1].Value).ToArray(); }

    [Fact]
    public void GetPoiInfoFiltersByCategorySubCategoryParentAndMap()
    {
        using (Viewer v = new Viewer())
        {
            // Sent before Open, getPoiInfo must produce no callback. Open itself is then expected
            // to produce exactly one, which Single enforces.
            v.Send("getPoiInfo {\"Param1\":\"-1\",\"Param2\":\"-1\"}");
            Assert.DoesNotContain(v.Calls, c => c.StartsWith("callback_getPoiInfo"));
            v.Open();
            string all = v.Calls.Single(c => c.StartsWith("callback_getPoiInfo"));
            Assert.StartsWith("callback_getPoiInfo(\"{\"body\":{\"PoiList\":[{\"POIID\":\"P1\",\"SceneID\":\"1F\",\"NameKO\":", all);
            Assert.Equal(new[] { "P1", "P2", "P3", "P4" }, Ids(all));
            Assert.Contains("\"CategorySubID\":\"110\",\"PosX\":\"-20\",\"PosY\":\"0\",\"PosZ\":\"-20\",\"Tag\":\"cafe\"", all);
            // Sub-category 120 gives P3 and P4 only. Parent 100 on map 1F gives all four, so a
            // parent ID matches its sub-categories. 110 on map B1 gives none.
            v.Send("getPoiInfo {\"Param1\":\"120\",\"Param2\":\"-1\"}");
            Assert.Equal(new[] { "P3", "P4" }, Ids(v.Calls.Last()));
            v.Send("getPoiInfo {\"Param1\":\"100\",\"Param2\":\"1F\"}");
            Assert.Equal(new[] { "P1", "P2", "P3", "P4" }, Ids(v.Calls.Last()));
            v.Send("getPoiInfo {\"Param1\":\"110\",\"Param2\":\"B1\"}");
            Assert.Empty(Ids(v.Calls.Last()));
        }
    }

    [Fact]
    public void GetCategoryInfoSendsEveryCategory()
    {
        using (Viewer v = new Viewer().Open())
        {
            v.Send("getCategoryInfo {}");
            // Exact string match: the parent 100, then sub-categories 110 and 120, each with
            // ParentID 100.
            Assert.Equal("callback_getCategoryInfo(\"{\"body\":{\"CategoryList\":[{\"CategoryID\":\"100\",\"IsSubCategory\":\"0\",\"NameKO\":\"쇼핑\",\"NameEN\":\"Shopping\",\"ParentID\":\"0\"},"
                + "{\"CategoryID\":\"110\",\"IsSubCategory\":\"1\",\"NameKO\":\"음식\",\"NameEN\":\"Food\",\"ParentID\":\"100\"},"
                + "{\"CategoryID\":\"120\",\"IsSubCategory\":\"1\",\"NameKO\":\"패션\",\"NameEN\":\"Fashion\",\"ParentID\":\"100\"}]}}\")", v.Calls.Last());
        }
    }

    [Fact]
    public void ShowAndHideByIdCategoryAndAll()
    {
        using (Viewer v = new Viewer().Open())
        {
            Assert.Null(Icon(3));
            // Before any show command, both the icon and the label root are expected to be
            // inactive.
            Assert.False(Icon(0).activeSelf || Label(0).transform.parent.gameObject.activeSelf);
            v.Send("showPoiById {\"Param1\":\"1\",\"Param2\":\"P1,P3\"}");
            Assert.True(Icon(0).activeSelf && Label(0).transform.parent.gameObject.activeSelf && Icon(2).activeSelf);
            Assert.False(Icon(1).activeSelf);
            // "-1" as the ID list covers every POI, so hiding with it clears P1 and P3.
            v.Send("showPoiById {\"Param1\":\"0\",\"Param2\":\"-1\"}");
            Assert.False(Icon(0).activeSelf || Icon(2).activeSelf);
            v.Send("showPoiByCategory {\"Param1\":\"1\",\"Param2\":\"110\",\"Param3\":\"-1\"}");
            Assert.True(Icon(0).activeSelf && Icon(1).activeSelf);
            Assert.False(Icon(2).activeSelf);
            v.Send("showAllPoi {\"Param1\":\"1\"}");
            Assert.True(Icon(2).activeSelf);
            // The capitalised command name showAllPOI is expected to hide all icons just as
            // showAllPoi would.
            v.Send("showAllPOI {\"Param1\":\"0\"}");
            Assert.False(Icon(0).activeSelf || Icon(2).activeSelf);
            // showCategory hides every icon, then shows the category's; P4 has no icon, which the branch logs.
            v.Send("showAllPoi {\"Param1\":\"1\"}", "showCategory {\"Param1\":\"1\",\"Param2\":\"110\"}");
            Assert.True(Icon(0).activeSelf && Icon(1).activeSelf);
            Assert.False(Icon(2).activeSelf);
            v.Send("showCategory {\"Param1\":\"1\",\"Param2\":\"120\"}");
            Assert.Contains("error showCategory", v.Log);
        }
    }

    [Fact]
    public void ShowPoiByCategoryWithABadFlagIsLoggedAndTheNextCommandRuns()
    {
        using (Viewer v = new Viewer().Open())
        {
            // A non-numeric flag is expected to log an error while the next command in the same
            // send still runs.
            v.Send("showPoiByCategory {\"Param1\":\"yes\",\"Param2\":\"110\",\"Param3\":\"-1\"}", "showAllPoi {\"Param1\":\"1\"}");
            Assert.Contains("error showPoiByCategory", v.Log);
            Assert.True(Icon(0).activeSelf);
        }
    }

    [Fact]
    public void SetTypeAndTextColour()
    {
        using (Viewer v = new Viewer().Open())
        {
            // Labels are checked on the text child; the 2D type moves both icon and label to 2DUX,
            // and 3D returns them to layer 0.
            v.Send("setTypePoi {\"Param1\":\"P1,P2\",\"Param2\":\"2D\"}");
            Assert.Equal(LayerMask.NameToLayer("2DUX"), Icon(0).layer);
            Assert.Equal(LayerMask.NameToLayer("2DUX"), Label(1).layer);
            v.Send("setTypePoi {\"Param1\":\"P1\",\"Param2\":\"3D\"}");
            Assert.Equal(0, Icon(0).layer);
            Assert.Equal(0, Label(0).layer);
            // The camera is set and all POIs shown before the colour command, and the label's
            // material colour is read after one frame.
            v.Send("setInitCameraParam {\"angle\":\"45\",\"rotation\":\"0\",\"zoom\":\"100\",\"zoom_min\":\"60\",\"zoom_max\":\"1000\"}",
                   "showAllPoi {\"Param1\":\"1\"}", "setColorTextPoi {\"Param1\":\"FF0000\"}", "frames 1");
            Assert.Equal(Color.red, Label(0).GetComponent<Renderer>().material.GetColor("_Color"));
        }
    }

    [Fact]
    public void IconsFaceTheCameraAndFollowTheLodBands()
    {
        using (Viewer v = new Viewer().Open())
        {
            v.Send("setInitCameraParam {\"angle\":\"45\",\"rotation\":\"0\",\"zoom\":\"100\",\"zoom_min\":\"60\",\"zoom_max\":\"1000\"}",
                   "showAllPoi {\"Param1\":\"1\"}", "frames 60");
            Transform cam = Camera.main.transform;
            // A dot product of -1 within 3 decimals means the icon's forward points straight back
            // at the camera.
            Assert.Equal(-1f, Vector3.Dot(Icon(0).transform.forward, cam.forward), 3);
            // Near band: sub-category 110 shows icon and label (type 3); 120 hides the icon and centres the label (type 1).
            Assert.True(Icon(0).GetComponent<Renderer>().enabled && Label(0).GetComponent<Renderer>().enabled);
            Assert.False(Icon(2).GetComponent<Renderer>().enabled);
            // The sub-category 120 label sits at the zero local position with its BoxCollider
            // enabled while its icon renderer is off.
            Assert.Equal(Vector3.zero, Label(2).transform.localPosition);
            Assert.True(Label(2).GetComponent<BoxCollider>().enabled);
            float nearScale = Icon(0).transform.localScale.x;
            // The same icon keeps its size on screen: its scale grows with its distance from the camera plane.
            float depth = new Plane(cam.forward, cam.position).GetDistanceToPoint(Icon(0).transform.position);
            // Worked number: 2·tan 30° = 1.1547, times 0.5625 / 720 × 48 × 0.5, gives about
            // 0.021651 per unit of depth. At depth 50 the expected scale is about -1.083, negative
            // like the dynamic POI markers.
            Assert.Equal(-depth * 2f * Mathf.Tan(30f * Mathf.Deg2Rad) * 0.5625f / 720f * 48f * 0.5f, nearScale, 3);
            // Middle band: 110 keeps the icon and hides the label (type 2).
            v.Send("setCameraZoom {\"Param1\":\"700\"}", "frames 60");
            Assert.True(Icon(0).GetComponent<Renderer>().enabled);
            Assert.False(Label(0).GetComponent<Renderer>().enabled);
            // Far band: type 4 hides both.
            v.Send("setCameraZoom {\"Param1\":\"1000\"}", "frames 60");
            Assert.False(Icon(0).GetComponent<Renderer>().enabled || Label(0).GetComponent<Renderer>().enabled);
        }
    }

    [Fact]
    public void ShowBeaconShowsIconsThatFaceTheCamera()
    {
        using (Viewer v = new Viewer().Open())
        {
            Transform beacons = GameObject.Find("Root_Beacon").transform;
            // Two beacons are expected. The first is hidden until showBeacon 1, has a
            // 32-pixel-wide texture and, after one frame, faces the camera.
            Assert.Equal(2, beacons.childCount);
            Assert.False(beacons.GetChild(0).gameObject.activeSelf);
            v.Send("showBeacon {\"Param1\":\"1\"}", "frames 1");
            GameObject beacon = beacons.GetChild(0).gameObject;
            Assert.True(beacon.activeSelf);
            Assert.Equal(32, beacon.GetComponent<Renderer>().sharedMaterial.mainTexture.width);
            Assert.Equal(-1f, Vector3.Dot(beacon.transform.forward, Camera.main.transform.forward), 3);
            v.Send("showBeacon {\"Param1\":\"0\"}");
            Assert.False(beacon.activeSelf);
        }
    }

    [Fact]
    public void LoadMapWithPoiIdMovesTheTargetToThePoi()
    {
        using (Viewer v = new Viewer().Open())
        {
            // P3 is expected to move the touch control's target to (20, 0, 20) and to be answered
            // with callback_loadMapPoiID("1", "1").
            v.Send("loadMapWithPoiId {\"Param1\":\"P3\"}");
            Assert.Equal(new Vector3(20, 0, 20), KSTouchControl.Instance.GetTargetCameraPos());
            Assert.Equal("callback_loadMapPoiID(\"1\", \"1\")", v.Calls.Last());
        }
    }
}
