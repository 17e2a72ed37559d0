// A fresh start of the viewer for each test, in this process: the scene is forgotten and the
// plug-in's static state is put back as at launch, then the start builds the scene again.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Viewer : IDisposable
{
    public static readonly string MapDir = FindMapDir();
    readonly StringWriter m_Calls = new StringWriter();
    readonly StringWriter m_Log = new StringWriter();
    readonly TextWriter m_OldError = Console.Error;

    public Viewer()
    {
        Engine.Reset();
        foreach (Type t in new[] { typeof(KSPOIIcon), typeof(KSBeaconIcon), typeof(KSDynamicPOI), typeof(KSFBXLoader),
                                   typeof(KSTablePOI), typeof(KSTableBeacon), typeof(KSTableCategory), typeof(KSTableSceneInfo) })
            typeof(KSSingleton<>).MakeGenericType(t).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (string queue in new[] { "m_MsgQueue", "m_MsgQueueProcess" })
            ((IList)typeof(KSAndroidPluginManager).GetField(queue, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        KJButton.m_dicTexture.Clear();
        KSUtilAPI.s_bShowDebugMode = true;
        AndroidJavaObject.Output = m_Calls;
        Console.SetError(m_Log);
        MapViewerHost.Start();
    }

    public void Dispose()
    {
        Console.SetError(m_OldError);
        AndroidJavaObject.Output = Console.Out;
    }

    static string FindMapDir()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "tests", "data", "map")))
                return Path.Combine(d.FullName, "tests", "data", "map") + "/";
        throw new DirectoryNotFoundException("tests/data/map");
    }

    /// <summary>A fresh temporary copy of the tests' map, for a test that changes a file of it.</summary>
    public static string CopyMap()
    {
        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
        foreach (string file in Directory.GetFiles(MapDir, "*", SearchOption.AllDirectories))
        {
            string copy = dir + Path.GetRelativePath(MapDir, file);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return dir;
    }

    /// <summary>The calls the activity received, one a line.</summary>
    public string[] Calls { get { return m_Calls.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray(); } }
    public string Log { get { return m_Log.ToString(); } }

    public Viewer Send(params string[] lines)
    {
        foreach (string line in lines) MapViewerHost.Command(line);
        return this;
    }

    /// <summary>The app's usual opening: the map folder, its files, then loadMap of the floor.</summary>
    public Viewer Open(string mapDir = null, bool load = true)
    {
        Send("setMapDataPath {\"Param1\":\"" + (mapDir ?? MapDir) + "\"}",
             "loadAppFiles {\"poi\":\"sample.pof\",\"ctg\":\"sample.cif\",\"beacon\":\"sample.bbf\",\"scenes\":[\"Scenes/1F/1F.nsf\"],\"ux\":[\"UX/main.uxf\"]}");
        if (load) Send("loadMap {\"Param1\":\"1F\",\"Param2\":\"0\"}");
        return this;
    }

    public static GameObject Find(string name) { return GameObject.Find(name); }
}
