/*
 * Puts components on new GameObjects by hand inside a Viewer and steps frames with
 * Engine.RunFrame. The tests cover the FPS counter's per-second windows, a POI icon tracking its
 * target's screen point, and UIManager's POI toggling and FPS label. Each test sets the fields a
 * scene would wire and reads them back after frames or direct calls.
 */
using UnityEngine;
using Xunit;

// Components a scene places by hand; no message reaches them.
public class HandPlacedTests
{
    [Fact]
    public void FpsDisplayStoresTheFramesOfEachSecond()
    {
        using (new Viewer())
        {
            FPSDisplayScript fps = new GameObject("FPS").AddComponent<FPSDisplayScript>();
            int frames = 0, windows = 0;
            // 300 frames at about 61 frames per window close four or five windows.
            for (int i = 0; i < 300; i++)
            {
                Engine.RunFrame();
                frames++;
                // A zero in fps marks the frame on which a window closed. Every other frame only
                // adds to the local count.
                if (fps.fps != 0) continue;
                // A window ends on the first frame past one second; its frames, that one too, are stored.
                if (windows++ > 0) Assert.Equal(frames, fps.lastFPS);
                // At 60 frames a second, a window holds its 60 frames plus the one past the
                // second, so the allowed range is 60..62.
                Assert.InRange(fps.lastFPS, 60, 62);
                frames = 0;
            }
            Assert.InRange(windows, 4, 5);
        }
    }

    [Fact]
    public void PoiIconFollowsWhereItsTargetAppearsOnScreen()
    {
        using (new Viewer())
        {
            Camera iconCamera = new GameObject("IconCamera").AddComponent<Camera>();
            iconCamera.orthographic = true;
            iconCamera.transform.position = new Vector3(0, 0, 5000);
            GameObject target = new GameObject("Target");
            POIIcon icon = new GameObject("Icon").AddComponent<POIIcon>();
            icon.oTarget = target;
            icon.oTargetCamera = iconCamera;

            // Two viewport points, with x and y in 0..1 and depths 50 and 80 from Camera.main. The
            // icon, seen through the icon camera, must land on the same screen x and y to two
            // decimals.
            foreach (Vector3 viewport in new[] { new Vector3(0.25f, 0.75f, 50), new Vector3(0.6f, 0.1f, 80) })
            {
                target.transform.position = Camera.main.ViewportToWorldPoint(viewport);
                Engine.RunFrame();
                // The camera rig eases each frame, so the target's screen point is taken after the frame.
                Vector3 onScreen = Camera.main.WorldToScreenPoint(target.transform.position);
                Vector3 seen = iconCamera.WorldToScreenPoint(icon.transform.position);
                Assert.Equal(onScreen.x, seen.x, 2);
                Assert.Equal(onScreen.y, seen.y, 2);
            }
        }
    }

    [Fact]
    public void UIManagerTogglesAndHidesThePoiRootAndShowsTheFps()
    {
        using (new Viewer())
        {
            // Layer 5 is Unity's built-in UI layer.
            GameObject panel = new GameObject("Panel_ETC_UI") { layer = 5 };
            panel.transform.parent = Viewer.Find("UI Root").transform;
            UILabel label = new GameObject("LB_FPS").AddComponent<UILabel>();
            label.transform.parent = panel.transform;
            foreach (string name in new[] { "Button_POI", "Button_UP", "Button_Down", "Button_Left", "Button_Right" })
                new GameObject(name).AddComponent<UITexture>().transform.parent = panel.transform;
            GameObject rootPOI = new GameObject("Root_POI");
            UIManager manager = Viewer.Find("MainSystem").AddComponent<UIManager>();
            manager.m_oRootPOI = rootPOI;
            manager.m_oPanel_ETC_UI = panel;
            Engine.RunFrame();
            // After the first frame the POI root starts hidden.
            Assert.False(rootPOI.activeSelf);

            bool[] shown = new bool[4];
            UIManager.Instance.OnEvent_POI();
            shown[0] = rootPOI.activeSelf;
            UIManager.Instance.OnEvent_POI();
            shown[1] = rootPOI.activeSelf;
            UIManager.Instance.OnEvent_POI();
            // HidePOI hides the root that the third toggle showed. The fourth toggle then shows it
            // again, so after a hide the next toggle always means show.
            UIManager.Instance.HidePOI();
            shown[2] = rootPOI.activeSelf;
            UIManager.Instance.OnEvent_POI();
            shown[3] = rootPOI.activeSelf;
            Assert.Equal(new[] { true, false, false, true }, shown);

            UIManager.Instance.SetFPSNumber(57);
            Assert.Equal("57", label.text);
            // One bound rect exists for each of the five button textures placed under the panel.
            Assert.Equal(5, manager.m_uiBoundRect.Count);
        }
    }
}
