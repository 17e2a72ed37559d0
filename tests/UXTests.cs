using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class UXTests
{
    const string LoadUX = "loadUX {\"Param1\":\"main\"}";
    // bt_ok sits at (0,-400) under the centre anchor: pixel (360,240) from the bottom-left.
    const string Press = "touch 360 240 Began", Release = "touch 360 240 Ended";

    static string Show(string flag, string ids) { return "showUXById {\"Param1\":\"" + flag + "\",\"Param2\":\"" + ids + "\"}"; }
    static GameObject UX(string id) { return UXEditorManager.Instance.m_Dict[id]; }

    /// <summary>
    /// Opens the map without loading it, then loads the UX file.
    /// </summary>
    static Viewer OpenUX(string mapDir = null)
    {
        Viewer v = new Viewer();
        v.Open(mapDir, false);
        v.Send(LoadUX);
        return v;
    }

    /// <summary>A temporary copy of the tests' map whose UX/main.uxf is uxf.</summary>
    static string MapWith(string uxf)
    {
        // The returned folder ends with "/"; the caller deletes it after use.
        string dir = Viewer.CopyMap();
        File.WriteAllText(dir + "UX/main.uxf", uxf);
        return dir;
    }

    [Fact]
    public void LoadUXBuildsEveryObjectHiddenUnderItsAnchor()
    {
        using (Viewer v = new Viewer())
        {
            // Opened without loading, so the background objects can be found before loadUX hides
            // them.
            v.Open(load: false);
            GameObject bg = Viewer.Find("UI Root_bg"), sprite = Viewer.Find("Sprite_BG");
            v.Send(LoadUX);
            Assert.Equal("callback_loadUX(\"1\", \"1\")", v.Calls.Last());
            Assert.False(bg.activeSelf || sprite.activeSelf);
            // Keys follow the file's order. li_1F is left out of the anchor check because it
            // belongs to the list.
            Assert.Equal(new[] { "fr_panel", "lb_title", "bt_ok", "ls_floors", "li_1F" }, UXEditorManager.Instance.m_Dict.Keys);
            foreach (string id in new[] { "fr_panel", "lb_title", "bt_ok", "ls_floors" })
            {
                Assert.Same(UXEditorManager.Instance.m_Anchor[(int)UXAnchorType.CENTER].transform, UX(id).transform.parent);
                Assert.False(UX(id).activeSelf);
            }
            // Each channel rounds to the nearest byte: 0.1*255=25.5→26, 0.15*255=38.25→38,
            // 0.8*255=204.
            UITexture panel = UX("fr_panel").GetComponent<UITexture>();
            // bgColor (0.1, 0.1, 0.15, 0.8) in a texture's bytes.
            Assert.Equal(new Color32(26, 26, 38, 204), ((Texture2D)panel.mainTexture).GetPixel(0, 0));
            Assert.Equal((600, 900), (panel.width, panel.height));
            UILabel title = UX("lb_title").GetComponent<UILabel>();
            Assert.Equal(("Sample map", 40, Color.white, NGUIText.Alignment.Center), (title.text, title.fontSize, title.color, title.alignment));
            Assert.Equal(new Vector3(0, 500, 0), title.transform.localPosition);
            KJButton ok = UX("bt_ok").GetComponent<KJButton>();
            // ux_atlas.png is 64x64; the normal sprite is its top-left 32x32 quarter.
            Assert.Equal((64, 160, 96, "OK"), (ok.m_Texture.mainTexture.width, ok.m_Texture.width, ok.m_Texture.height, ok.m_Label.text));
            Assert.Equal(new Rect(0, 0.5f, 0.5f, 0.5f), ok.m_Texture.uvRect);
        }
    }

    [Fact]
    public void ShowUXByIdShowsMeasuresAndHooksAButtonOnce()
    {
        using (Viewer v = new Viewer())
        {
            v.Open();
            // The panel lies under the button, as in the README example.
            v.Send(LoadUX, Show("1", "fr_panel,lb_title,bt_ok"), Show("1", "bt_ok"));
            Assert.True(UX("fr_panel").activeSelf && UX("lb_title").activeSelf && UX("bt_ok").activeSelf);
            Rect rect = UXEditorManager.Instance.m_DictBoundRect["bt_ok"];
            // A 160-wide button centred on a 720-wide screen starts at x 360-80=280.
            Assert.Equal((280f, 160f), (rect.x, rect.width));
            // The rect's y counts from the top, so pixel row 240 from the bottom is 1280-240.
            Assert.True(rect.Contains(new Vector2(360, 1280 - 240)));
            // Only the calls made after this point are checked.
            int before = v.Calls.Length;
            v.Send(Press, Release);
            // One press and one release, and the map under the button hears nothing.
            Assert.Equal(new[] { "onPressButton(\"bt_ok\")", "onReleaseButton(\"bt_ok\")" }, v.Calls.Skip(before));
            // Hiding the button drops its bound rect, so the same touch now reaches the map as
            // callback_onTouch.
            v.Send(Show("0", "fr_panel,bt_ok"), Press, Release);
            Assert.False(UX("bt_ok").activeSelf || UXEditorManager.Instance.m_DictBoundRect.ContainsKey("bt_ok"));
            Assert.Contains(v.Calls.Skip(before + 2), c => c.StartsWith("callback_onTouch("));
            Assert.DoesNotContain(v.Calls.Skip(before + 2), c => c.StartsWith("onPressButton"));
        }
    }

    [Fact]
    public void ShowUXByIdLogsAFlagThatIsNotANumberAndSkipsUnknownIds()
    {
        using (Viewer v = OpenUX())
        {
            v.Send(Show("x", "bt_ok"), Show("1", "nothing,bt_ok"));
            // The log repeats the raw body after the command name.
            Assert.Contains("error showUXById : {\"Param1\":\"x\"", v.Log);
            Assert.True(UX("bt_ok").activeSelf);
            // The unknown id is skipped, and only bt_ok gets a bound rect.
            Assert.Equal(new[] { "bt_ok" }, UXEditorManager.Instance.m_DictBoundRect.Keys);
        }
    }

    [Fact]
    public void SetUXTextSetsALabelsAndAButtonsText()
    {
        using (Viewer v = OpenUX())
        {
            v.Send("setUXText {\"Param1\":\"lb_title\",\"Param2\":\"1F map\"}", "setUXText {\"Param1\":\"bt_ok\",\"Param2\":\"Go\"}");
            Assert.Equal("1F map", UX("lb_title").GetComponent<UILabel>().text);
            Assert.Equal("Go", UX("bt_ok").GetComponent<KJButton>().m_Label.text);
        }
    }

    [Fact]
    public void SetShowUXAndShowMapUIReadTheirOwnBody()
    {
        using (Viewer v = new Viewer())
        {
            // First messages of the run: no earlier body to fall back on.
            v.Send("showMapUI {\"Param1\":\"1\"}", "setShowUX {\"Param1\":\"lb_title\",\"Param2\":\"1\"}");
            v.Open(load: false);
            v.Send(LoadUX, "setShowUX {\"Param1\":\"lb_title\",\"Param2\":\"1\"}");
            Assert.True(UX("lb_title").activeSelf);
            v.Send("setShowUX {\"Param1\":\"lb_title\",\"Param2\":\"0\"}");
            Assert.False(UX("lb_title").activeSelf);
            // Neither message logs an error, before or after Open.
            Assert.DoesNotContain("ERROR", v.Log);
        }
    }

    [Fact]
    public void TouchOnAShownButtonReportsThePressThenTheRelease()
    {
        using (Viewer v = OpenUX())
        {
            v.Send(Show("1", "bt_ok"), "touch 100 100 Began", "touch 100 100 Ended", Press);
            // The touch beside the button reached the map only.
            Assert.Equal(new[] { "onPressButton(\"bt_ok\")" }, v.Calls.Where(c => c.StartsWith("on")));
            v.Send(Release);
            Assert.Equal("onReleaseButton(\"bt_ok\")", v.Calls.Last());
        }
    }

    [Fact]
    public void HoldingAPadButtonTurnsTheCameraEveryFrameUntilReleased()
    {
        // The pad button's id is read from the source rather than repeated, found relative to
        // MapDir.
        string source = File.ReadAllText(Viewer.MapDir + "../../../src/UXEditorManager.cs");
        string id = Regex.Match(source, "\"(\\w+_pad_left)\"").Groups[1].Value;
        // A 96x96 button at (-250,-500): pixel (110,140) from the bottom-left.
        string map = MapWith("<ArrayOfUXObject xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><UXObject xsi:type=\"UXButton\">"
            + "<id>" + id + "</id><name>" + id + "</name><pos><posX>-250</posX><posY>-500</posY></pos><size><width>96</width><height>96</height></size>"
            + "<spriteAtlasNormal>ux_atlas.png</spriteAtlasNormal><uv2Normal><x>32</x><y>32</y></uv2Normal></UXObject></ArrayOfUXObject>");
        using (Viewer v = OpenUX(map))
        {
            KSTouchControl control = KSTouchControl.Instance;
            Transform camera = Viewer.Find("Camera_Root").transform;
            v.Send(Show("1", id), "touch 110 140 Began");
            float yaw = control.GetYawValue();
            Quaternion turn = camera.rotation;
            v.Send("frames 3");
            // The yaw grows by 50/60 per frame while held, so 2.5 over three frames.
            Assert.Equal(yaw + 3 * 50f / 60f, control.GetYawValue(), 3);
            Assert.NotEqual(turn, camera.rotation);
            v.Send("touch 110 140 Ended");
            yaw = control.GetYawValue();
            v.Send("frames 3");
            // After the release the yaw stays put.
            Assert.Equal(yaw, control.GetYawValue());
            Assert.Equal("onReleaseButton(\"" + id + "\")", v.Calls.Last());
        }
        Directory.Delete(map, true);
    }

    [Fact]
    public void ListLaysOutItsItemsAndStretchesItsFrameAsTheFileSays()
    {
        string uxf = File.ReadAllText(Viewer.MapDir + "UX/main.uxf");
        int list = uxf.IndexOf("xsi:type=\"UXList\""), item = uxf.IndexOf("<UXObject xsi:type=\"UXListItem\""), end = uxf.IndexOf("</ArrayOfUXObject>");
        // A second floor in the list, and the list's background stretched to the screen's height.
        uxf = uxf.Insert(end, uxf.Substring(item, end - item).Replace("1F", "2F"));
        // Only the text from the list's tag to its first item is changed, so only the list's
        // stretchType becomes VERTICAL.
        uxf = uxf.Substring(0, list) + uxf.Substring(list, item - list).Replace("<stretchType>NONE", "<stretchType>VERTICAL") + uxf.Substring(item);
        // The panel stretched to the screen's width.
        uxf = uxf.Replace("<stretchType>NONE</stretchType>\n  <bgColor>", "<stretchType>HORIZONTAL</stretchType>\n  <bgColor>");
        string map = MapWith(uxf);
        using (Viewer v = OpenUX(map))
        {
            v.Send(Show("1", "ls_floors,li_1F,li_2F,fr_panel"), "frames 1");
            // Stretched horizontally, the panel spans the whole 720-pixel width.
            Assert.Equal((0f, 720f), (UXEditorManager.Instance.m_DictBoundRect["fr_panel"].x, UXEditorManager.Instance.m_DictBoundRect["fr_panel"].width));
            ListControl floors = UX("ls_floors").GetComponent<ListControl>();
            // The list's background takes the screen's full 1280 height.
            Assert.Equal((400, 1280), (floors.m_BackGround.m_Texture.width, floors.m_BackGround.m_Texture.height));
            Assert.Equal(new Vector4(0, 0, 400, 600), floors.m_ScrollView.baseClipRegion);
            Assert.Same(floors.m_RootGrid.transform, UX("li_2F").transform.parent);
            Assert.Equal(new Vector3(0, 640, 0), floors.m_RootGrid.transform.localPosition);
            Assert.Equal(new Vector3(0, 0, 0), UX("li_1F").transform.localPosition);
            // Items stack downward 80 apart, the height of one item.
            Assert.Equal(new Vector3(0, -80, 0), UX("li_2F").transform.localPosition);
            Assert.Equal((400, 80), (UX("li_2F").GetComponent<ListControlItem>().m_Background.m_Texture.width, UX("li_2F").GetComponent<ListControlItem>().m_Background.m_Texture.height));
        }
        Directory.Delete(map, true);
    }

    [Fact]
    public void ACheckButtonTogglesOncePerTapAndLivesWithoutItsSelectImage()
    {
        string uxf = File.ReadAllText(Viewer.MapDir + "UX/main.uxf");
        // The button's text is taken up to the list's tag, so the button must come before the list
        // in the file.
        int start = uxf.IndexOf("<UXObject xsi:type=\"UXButton\""), end = uxf.IndexOf("<UXObject xsi:type=\"UXList\"");
        string ok = uxf.Substring(start, end - start).Replace("<buttonType>BUTTON", "<buttonType>CHECK");
        // bt_on at (0,-200): pixel (360,440); bt_off at (250,-200), its select image missing: pixel (610,440).
        string on = ok.Replace("bt_ok", "bt_on").Replace("-400", "-200");
        string off = on.Replace("bt_on", "bt_off").Replace("<posX>0", "<posX>250").Replace("<spriteAtlasSelected>ux_atlas", "<spriteAtlasSelected>missing");
        string map = MapWith(uxf.Insert(end, on + off));
        using (Viewer v = OpenUX(map))
        {
            Assert.Equal("callback_loadUX(\"1\", \"1\")", v.Calls.Last());
            UIToggle toggleOn = UX("bt_on").GetComponent<UIToggle>(), toggleOff = UX("bt_off").GetComponent<UIToggle>();
            // CHECK buttons start in the on state.
            Assert.True(toggleOn.value && toggleOff.value);
            v.Send(Show("1", "bt_on,bt_off"), "touch 360 440 Began", "touch 360 440 Ended");
            Assert.False(toggleOn.value);
            Assert.Equal(new Rect(0, 0.5f, 0.5f, 0.5f), UX("bt_on").GetComponent<UITexture>().uvRect);
            // Two taps toggle twice, back to on. The missing select image raises no exception.
            v.Send("touch 610 440 Began", "touch 610 440 Ended", "touch 610 440 Began", "touch 610 440 Ended");
            Assert.True(toggleOff.value);
            Assert.DoesNotContain("Exception", v.Log);
        }
        Directory.Delete(map, true);
    }

    [Fact]
    public void ASavedLayoutWithACanvasLoadsAgainAndKeepsALabelsAlignment()
    {
        string map = Viewer.CopyMap(), id;
        using (Viewer v = OpenUX(map))
        {
            UXInfo title = UX("lb_title").GetComponent<UXInfo>();
            title.SetInfo(UXType.LABEL);
            id = title.GetInfo().id;
            XmlSerializationContainer<UXObject> saved = new XmlSerializationContainer<UXObject>();
            // The canvas is saved too, yet only the label becomes an entry when the file is loaded
            // again.
            saved.Add(new UXCanvas { id = "cv_main" });
            saved.Add(title.GetInfo());
            saved.Serialize(map + "UX/main.uxf");
        }
        using (Viewer v = OpenUX(map))
        {
            Assert.Equal("callback_loadUX(\"1\", \"1\")", v.Calls.Last());
            Assert.Equal(new[] { id }, UXEditorManager.Instance.m_Dict.Keys);
            Assert.Equal(NGUIText.Alignment.Center, UX(id).GetComponent<UILabel>().alignment);
        }
        Directory.Delete(map, true);
    }

    [Fact]
    public void ANewListGoesUnderTheSelectionAndANewItemOnlyUnderAList()
    {
        using (Viewer v = OpenUX())
        {
            UXEditorManager.Instance.m_SelectedUXGameObject = UX("fr_panel");
            // A new list is parented to the selected object.
            UXObject list = UXItem.CreateList().GetComponent<UXInfo>().GetInfo();
            Assert.Equal("fr_panel", list.parentId);
            // As read back from a saved layout.
            Assert.Same(UX("fr_panel").transform, UXItem.CreateItem(list).transform.parent);
            UXEditorManager.Instance.m_SelectedUXGameObject = UX("bt_ok");
            int children = UX("bt_ok").transform.childCount;
            // With a non-list selected, CreateListItem returns null and adds no child.
            Assert.Null(UXItem.CreateListItem());
            Assert.Equal(children, UX("bt_ok").transform.childCount);
        }
    }
}
