/*
 * Drives the map viewer with text commands sent to a Viewer, then checks the camera pose, touch
 * reports and POI selection against the scene and the callback list. Each test owns a Viewer in a
 * using block. Most tests start from Opened, which sets the first camera pose, zooms to 100, shows
 * all POIs and runs 60 frames so the easing camera settles before any world point is projected to
 * the screen. Taps are built from world points through Camera.main, so they depend on that settled
 * pose. Results come from v.Calls, v.Log and the KSTouchControl singleton.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraTouchTests
{
    /// <summary>
    /// The values are given as quoted strings: pitch 45, yaw 0 and zoom 300 within 60..1000.
    /// InitializeMapPutsTheFirstPoseBack expects exactly these numbers back.
    /// </summary>
    const string Init = "setInitCameraParam {\"angle\":\"45\",\"rotation\":\"0\",\"zoom\":\"300\",\"zoom_min\":\"60\",\"zoom_max\":\"1000\"}";
    /// <summary>
    /// This is a property, not a cached field, so each assertion reads KSTouchControl.Instance at
    /// the moment it runs.
    /// </summary>
    static KSTouchControl Control { get { return KSTouchControl.Instance; } }

    static Viewer Opened()
    {
        // Zoom 100 lies inside the 60..1000 range. The 60 frames let the rig ease to that pose
        // before tests compute screen points.
        return new Viewer().Open().Send(Init, "setCameraZoom {\"Param1\":\"100\"}", "showAllPoi {\"Param1\":\"1\"}", "frames 60");
    }

    static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    static void Tap(Viewer v, Vector3 screen)
    {
        // There is no Moved between Began and Ended at the same point, so the touch never leaves
        // the tap square and counts as a tap.
        v.Send("touch " + screen.x + " " + screen.y + " Began", "touch " + screen.x + " " + screen.y + " Ended");
    }

    static Vector3 IconCentre(string name)
    {
        GameObject icon = GameObject.Find(name);
        // The collider centre is in the icon's local space, and TransformPoint turns it into a
        // world point at the middle of the clickable box.
        return icon.transform.TransformPoint(icon.GetComponent<BoxCollider>().center);
    }

    /// <summary>
    /// "callback_onTouch(" is 17 characters long, so Substring(17, 1) is the first argument. The
    /// tap tests read that argument as 0 for press and 1 for release.
    /// </summary>
    static string[] TouchFlags(Viewer v) { return v.Calls.Where(c => c.StartsWith("callback_onTouch(")).Select(c => c.Substring(17, 1)).ToArray(); }

    [Fact]
    public void CameraMessagesPlaceTheCameraWhereUpdateRotPutsIt()
    {
        using (Viewer v = new Viewer().Open())
        {
            // Angle 100 comes back as pitch 80. setZoomRange 100..500 brings the 2000 zoom down to
            // 500. The 200 frames let the rig finish easing.
            v.Send(Init, "setCameraAngle {\"Param1\":\"100\"}", "setCameraRotation {\"Param1\":\"90\"}", "setZoomRange {\"Param1\":\"100\",\"Param2\":\"500\"}",
                   "setCameraZoom {\"Param1\":\"2000\"}", "moveMap {\"Param1\":\"10\",\"Param2\":\"0\",\"Param3\":\"-10\"}", "frames 200");
            Transform root = GameObject.Find("Camera_Root").transform;
            // Worked pose: the rig sits 500 units back along local -z, turned by pitch 80 and yaw
            // 90, and offset by the moveMap target (10, 0, -10).
            Vector3 expected = new Vector3(10, 0, -10) + Quaternion.Euler(80, 90, 0) * new Vector3(0, 0, -500);
            Assert.True((root.position - expected).magnitude < 0.01f, root.position.ToString());
            v.Send("getCameraState {}");
            Assert.Equal("callback_getCameraState(80, 90, 500)", v.Calls.Last());
            // A zoom that is not a number is logged and the zoom stays.
            v.Send("setCameraZoom {\"Param1\":\"abc\"}", "getCameraState {}");
            Assert.Contains("error setCameraZoom", v.Log);
            Assert.Equal("callback_getCameraState(80, 90, 500)", v.Calls.Last());
        }
    }

    [Fact]
    public void InitializeMapPutsTheFirstPoseBack()
    {
        using (Viewer v = new Viewer().Open())
        {
            // The first setInitCameraParam sets the pose once; a second one changes nothing.
            v.Send(Init, Init.Replace("45", "10").Replace("300", "900"), "setCameraAngle {\"Param1\":\"20\"}", "setCameraRotation {\"Param1\":\"90\"}", "setCameraZoom {\"Param1\":\"800\"}",
                   "moveMap {\"Param1\":\"10\",\"Param2\":\"0\",\"Param3\":\"-10\"}", "initializeMap {}");
            // initializeMap restores the pose kept from the first init (45, 0, 300), not the later
            // set commands or the second init's 10 and 900, and it puts the target back at the
            // origin.
            Assert.Equal("callback_initializeMap(\"1\", \"1\")", v.Calls.Last());
            Assert.Equal(new[] { 45f, 0f, 300f }, new[] { Control.GetPitchValue(), Control.GetYawValue(), Control.GetCameraZoom() });
            Assert.Equal(Vector3.zero, Control.GetTargetCameraPos());
        }
    }

    [Fact]
    public void LoadMapByPositionLoadsTheFloorAndMovesTheTarget()
    {
        // Open(load: false) does not load a map, so loadMapByPosition makes the only load here.
        using (Viewer v = new Viewer().Open(load: false))
        {
            v.Send("loadMapByPosition {\"map_id\":\"1F\",\"pos_x\":\"5\",\"pos_y\":\"0\",\"pos_z\":\"-5\",\"use_current_cam\":\"0\"}");
            Assert.Equal("callback_loadMap(\"1\", \"1\")", v.Calls.Last());
            Assert.Equal(new Vector3(5, 0, -5), Control.GetTargetCameraPos());
            Assert.NotNull(GameObject.Find("shop"));
        }
    }

    [Fact]
    public void BackgroundColourPanningDeltaAndSpeeds()
    {
        using (Viewer v = Opened())
        {
            v.Send("setBackgroundColor {\"Param1\":\"FF8000\"}");
            // "FF8000" is read as hex RGB: FF gives 1, 80 gives 128/255 and 00 gives 0.
            Assert.Equal(new Color(1, 128 / 255f, 0), Camera.main.backgroundColor);
            // SetPanningDelta moves the target; below the ground it is put back on y = 0 and the zoom shrinks.
            v.Send("moveMap {\"Param1\":\"0\",\"Param2\":\"10\",\"Param3\":\"0\"}");
            float zoom = Control.GetCameraZoom();
            // From the target (0, 10, 0), the delta (3, -20, 4) would give y = -10, which is below
            // ground. The expected target is (3, 0, 4), with y held at 0.
            KSCommonAPI.Instance.SetPanningDelta(3, -20, 4);
            Assert.Equal(new Vector3(3, 0, 4), Control.GetTargetCameraPos());
            Assert.True(Control.GetCameraZoom() < zoom);
            v.Send("speedpitchyaw {\"Param1\":\"120\"}");
            float yaw = Control.GetYawValue();
            Control.SetStaticPitchYaw(1, 0);
            // After speed 120, a pitch-yaw input of (1, 0) is expected to raise the yaw by exactly
            // 2, checked to three decimals.
            Assert.Equal(yaw + 2, Control.GetYawValue(), 3);
        }
    }

    [Fact]
    public void TapOnGroundReportsPressAndReleaseAndOnABuildingOnlyTheRelease()
    {
        using (Viewer v = Opened())
        {
            // (-30, 0, 0) is open ground. The shop's collider spans 10..30 in x and z and 0..10 in
            // y, so (20, 10, 12) lies on its top face.
            Tap(v, Screen(new Vector3(-30, 0, 0)));
            Assert.Equal(new[] { "0", "1" }, TouchFlags(v));
            string call = v.Calls.First(c => c.StartsWith("callback_onTouch("));
            // Splitting the first onTouch call on commas must give ten fields.
            Assert.Equal(10, call.Split(',').Length);
            Tap(v, Screen(new Vector3(20, 10, 12)));
            // The building tap adds only a "1".
            Assert.Equal(new[] { "0", "1", "1" }, TouchFlags(v));
        }
    }

    [Fact]
    public void TapOnAPoiSelectsTheNearestHit()
    {
        using (Viewer v = Opened())
        {
            Tap(v, Screen(IconCentre("poi_0")));
            // Counting rather than checking for any match means the tap on poi_0 must select P1
            // exactly once.
            Assert.Equal(1, v.Calls.Count(c => c.StartsWith("callback_onSelectPoi(\"{\"body\":{\"PoiList\":[{\"POIID\":\"P1\",")));
            // P3's icon stands on the shop's roof, in front of it: the ray hits both, the nearer icon wins.
            v.Send("setCameraZoom {\"Param1\":\"700\"}", "moveMap {\"Param1\":\"20\",\"Param2\":\"0\",\"Param3\":\"20\"}", "frames 60");
            // This checks the setup: two colliders lie on the ray through poi_2's centre, so the
            // tap that follows really exercises the nearest-hit choice.
            Assert.Equal(2, Physics.RaycastAll(Camera.main.ScreenPointToRay(Screen(IconCentre("poi_2"))), float.PositiveInfinity).Length);
            Tap(v, Screen(IconCentre("poi_2")));
            Assert.Contains(v.Calls, c => c.StartsWith("callback_onSelectPoi(\"{\"body\":{\"PoiList\":[{\"POIID\":\"P3\","));
        }
    }

    [Fact]
    public void LeavingTheTapSquareMakesADragThatSelectsNothing()
    {
        using (Viewer v = Opened())
        {
            Vector3 p = Screen(IconCentre("poi_0"));
            // Moving 40 px right leaves the tap square. Coming back to the start point before
            // Ended still leaves a drag, so no POI is selected.
            v.Send("touch " + p.x + " " + p.y + " Began", "touch " + (p.x + 40) + " " + p.y + " Moved",
                   "touch " + p.x + " " + p.y + " Moved", "touch " + p.x + " " + p.y + " Ended");
            Assert.DoesNotContain(v.Calls, c => c.StartsWith("callback_onSelectPoi"));
        }
    }

    [Fact]
    public void DragPansInsideTheWorldBoundsAndTwoFingersZoomAndTurn()
    {
        using (Viewer v = Opened())
        {
            // A one-finger drag up from screen y 640 to 500. The target must end at positive z, no
            // further than the world bound's max z.
            v.Send("touch 360 640 Began", "touch 360 500 Moved", "touch 360 500 Ended");
            Vector3 target = Control.GetTargetCameraPos();
            Bounds world = KSMain.Instance.GetWorldBound();
            Assert.True(target.z > 0 && target.z <= world.max.z, target.ToString());
            v.Send("speedzoom {\"Param1\":\"60\"}");
            float zoom = Control.GetCameraZoom(), yaw = Control.GetYawValue();
            // Fingers 120 px apart come to 80 px: pinching in zooms out by 40 px * 1920 / 720 * 1.3 * speed / 60.
            v.Send("touch 300 640 Began 420 640 Began", "touch 320 640 Moved 400 640 Moved");
            // With speed 60 the speed / 60 factor is 1, which leaves 40 × 1920 / 720 × 1.3 ≈
            // 138.7, checked to one decimal.
            Assert.Equal(zoom + 40 * 1920f / 720f * 1.3f, Control.GetCameraZoom(), 1);
            // Both fingers stay on one horizontal line, so only their spread changes and the yaw
            // stays put.
            Assert.Equal(yaw, Control.GetYawValue());
            // One finger moves 40 px down while the other holds still, which tilts the line
            // between them and turns the yaw.
            v.Send("touch 320 680 Moved 400 640 Stationary", "touch 320 680 Ended 400 640 Ended");
            Assert.NotEqual(yaw, Control.GetYawValue());
        }
    }

    [Fact]
    public void TouchesOnAShownUXRectDoNotReachTheMap()
    {
        using (Viewer v = Opened())
        {
            // While the fr_panel rectangle from the main UX is shown, the tap at the screen point
            // (360, 640) produces no onTouch. Param1 0 hides the panel, and the same tap then gets
            // through.
            v.Send("loadUX {\"Param1\":\"main\"}", "showUXById {\"Param1\":\"1\",\"Param2\":\"fr_panel\"}");
            Tap(v, new Vector3(360, 640, 0));
            Assert.Empty(TouchFlags(v));
            v.Send("showUXById {\"Param1\":\"0\",\"Param2\":\"fr_panel\"}");
            Tap(v, new Vector3(360, 640, 0));
            Assert.NotEmpty(TouchFlags(v));
        }
    }

    [Fact]
    public void BackKeyAndDebugMode()
    {
        // This Viewer is never opened, so the back key and debug mode are checked without a map.
        using (Viewer v = new Viewer())
        {
            v.Send("key back");
            Assert.Equal("onBackExitButton()", v.Calls.Last());
            v.Send("setDebugMode {\"Param1\":\"0\"}", "setProjectId {\"Param1\":\"quiet\"}");
            Assert.DoesNotContain("project_id : quiet", v.Log);
            // With debug mode 0 the project_id line is not logged; after debug mode 1 it is.
            v.Send("setDebugMode {\"Param1\":\"1\"}", "setProjectId {\"Param1\":\"loud\"}");
            Assert.Contains("project_id : loud", v.Log);
        }
    }
}
