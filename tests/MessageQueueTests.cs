/*
 * Checks how messages sent to the viewer are queued and run: a new Viewer reports OnLoadStart,
 * messages wait until the viewer is ready, messages of one type run as a batch in send order, and
 * a parameter that does not parse is logged while the queue goes on. Some tests call
 * KSAndroidPluginManager directly, sending the type and then its JSON body, and run one frame so
 * the queue is processed. PathWorkSpaceTests checks name lookup without a Viewer.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MessageQueueTests
{
    [Fact]
    public void StartReportsLoadStart()
    {
        using (Viewer v = new Viewer())
            Assert.Equal(new[] { "callback_OnLoadStart(\"\")" }, v.Calls);
    }

    [Fact]
    public void MessageWaitsUntilCheckMessageLetsItThrough()
    {
        using (Viewer v = new Viewer())
        {
            // This is sent before Open, and the message is held until Open lets it run.
            v.Send("getCurrentMapId {}");
            Assert.DoesNotContain(v.Calls, c => c.StartsWith("callback_getCurrentMapId"));
            v.Open();
            Assert.Equal("callback_getCurrentMapId(\"1F\")", v.Calls.Last());
        }
    }

    [Fact]
    public void MessagesOfOneTypeRunTogetherInTheOrderSent()
    {
        using (Viewer v = new Viewer())
        {
            KSAndroidPluginManager manager = KSAndroidPluginManager.GetInstance();
            // Each message is made of two calls: the type first, then its body.
            manager.SendMapViewerMessageType("setUXText");
            manager.SendMapViewerMessage("{\"Param1\":\"a\",\"Param2\":\"1\"}");
            manager.SendMapViewerMessageType("setProjectId");
            manager.SendMapViewerMessage("{\"Param1\":\"first\"}");
            manager.SendMapViewerMessageType("setProjectId");
            manager.SendMapViewerMessage("{\"Param1\":\"second\"}");
            v.Send("frames 1");
            // setUXText waits for a UX; both setProjectId messages ran in one batch, oldest first.
            Assert.Equal("second", manager.m_messageExt.Param1);
        }
    }

    [Fact]
    public void ABatchRunsOldestFirstWhenTheOlderMessageHadToWait()
    {
        using (Viewer v = new Viewer().Open())
        {
            // The first setMyPosition waits for the marker, which loadMyPosition builds in the same frame.
            KSAndroidPluginManager manager = KSAndroidPluginManager.GetInstance();
            manager.SendMapViewerMessageType("setMyPosition");
            manager.SendMapViewerMessage("{\"Param1\":\"1\",\"Param2\":\"0\",\"Param3\":\"1\"}");
            manager.SendMapViewerMessageType("loadMyPosition");
            manager.SendMapViewerMessage("{\"uvStartPosX\":\"21\",\"uvStartPosY\":\"11\",\"uvEndPosX\":\"77\",\"uvEndPosY\":\"90\",\"texName\":\"MyIconAtlas.png\"}");
            manager.SendMapViewerMessageType("setMyPosition");
            manager.SendMapViewerMessage("{\"Param1\":\"2\",\"Param2\":\"0\",\"Param3\":\"2\"}");
            v.Send("frames 1");
            // The marker is a private field, so it is read by reflection. The position (2, 0, 2)
            // shows that the newer setMyPosition ran after the waiting older one.
            GameObject marker = (GameObject)typeof(KSMyIcon).GetField("m_oMyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(KSMyIcon.Instance);
            Assert.Equal(new Vector3(2, 0, 2), marker.transform.position);
        }
    }

    [Fact]
    public void ACommandWhoseParameterDoesNotParseIsLoggedAndTheQueueGoesOn()
    {
        using (Viewer v = new Viewer().Open())
        {
            string[] types = { "speedzoom", "speedpitchyaw", "setDebugMode", "showAllPOI", "showMapUI", "setShowUX",
                               "setBackgroundColor", "setColorTextPoi" };
            foreach (string type in types)
                v.Send(type + " {\"Param1\":\"x\",\"Param2\":\"x\"}");
            // This is sent after all the bad messages, so its log line proves the queue kept
            // running.
            v.Send("setProjectId {\"Param1\":\"next\"}");
            foreach (string type in types)
                Assert.Contains("error " + type + " : ", v.Log);
            Assert.Contains("project_id : next", v.Log);
        }
    }
}

public class PathWorkSpaceTests
{
    [Fact]
    public void FindsSceneAndUXByBareFileName()
    {
        PathWorkSpace ws = new PathWorkSpace();
        ws.ListScenePath.Add("Scenes/B1/B1.nsf");
        ws.ListScenePath.Add("Scenes/1F/1F.nsf");
        ws.ListUXPath.Add("UX/main.uxf");
        Assert.Equal("Scenes/1F/1F.nsf", ws.FindPathScene("1F"));
        Assert.Equal("UX/main.uxf", ws.FindUX("main"));
        // Lookup compares bare file names exactly: "1f" differs in case and "UX/main" carries a
        // folder, so both return the empty string.
        Assert.Equal(string.Empty, ws.FindPathScene("1f"));
        Assert.Equal(string.Empty, ws.FindUX("UX/main"));
    }
}
