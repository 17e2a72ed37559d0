/*
 * Tests route drawing. Route builds addRoutingPath commands, which are sent through a viewer with
 * showRoute and cleanRoutingPath. The built state is read back from the children of "Path_Root"
 * and, by reflection, from private fields of KSPassArrow and its path objects. Each addRoutingPath
 * is expected to add one path with an arrow and a shadow arrow. PathSectionUnit holds the curve in
 * ListPoint, its ribbon quads in m_ListBoundUnit and its show flag in m_bShow. The last test
 * builds a PathSectionUnit directly and measures its curve against the waypoint polyline with
 * DistanceToPolyline.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RouteTests
{
    const string Show = "showRoute {\"Param1\":\"1\"}", Hide = "showRoute {\"Param1\":\"0\"}";

    /// <summary>addRoutingPath with the sample style and one node per x, y, z triple.</summary>
    static string Route(params string[] xyz)
    {
        // NodeIds are 1-based: for nine strings, i = 0, 3, 6 gives 1, 2, 3. The length must be a
        // multiple of three, or xyz[i + 2] runs past the end.
        List<string> nodes = new List<string>();
        for (int i = 0; i < xyz.Length; i += 3)
            nodes.Add("{\"NodeId\":\"" + (i / 3 + 1) + "\",\"PosX\":\"" + xyz[i] + "\",\"PosY\":\"" + xyz[i + 1] + "\",\"PosZ\":\"" + xyz[i + 2] + "\"}");
        return "addRoutingPath {\"body\":{\"LineWidth\":\"1\",\"LinkColor\":\"FFFF00\",\"shadowoffx\":\"0.3\",\"shadowoffy\":\"-0.4\",\"shadowoffz\":\"0.3\"," +
               "\"shadowColor\":\"4D4D4D\",\"arrowsizewidth\":\"0.05\",\"arrowsizeheight\":\"0.05\",\"NodeList\":[" + string.Join(",", nodes) + "]}}";
    }

    static T Field<T>(object o, string name)
    {
        // Looks up a private instance field by name on the object's runtime type. An unknown name
        // makes GetField return null and the call throw NullReferenceException.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>The built routes (shadow false) or their shadows, as KSPassArrow holds them.</summary>
    static List<PathSectionUnit> Units(bool shadow)
    {
        IList paths = Field<IList>(KSPassArrow.Instance, shadow ? "m_ListPathArrowShadow" : "m_ListPathArrow");
        // The lists hold path objects whose type this file never names, so they are read as IList
        // and each one's SectUnit field is pulled out.
        return paths.Cast<object>().Select(p => Field<PathSectionUnit>(p, "SectUnit")).ToList();
    }

    static List<Transform> Arrows()
    {
        Transform root = Viewer.Find("Path_Root").transform;
        // Transforms come back in child order; the asserts rely on arrow then shadow arrow for
        // each path.
        return Enumerable.Range(0, root.childCount).Select(root.GetChild).ToList();
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
    }

    [Fact]
    public void ShowRouteBuildsRibbonArrowAndShadowForTwoNodesAndMore()
    {
        using (Viewer v = new Viewer())
        {
            // Route one runs from (-20,0,-20) to (-20,0,20), and route two adds (20,0,20). Two
            // paths give four arrow objects.
            v.Open().Send(Route("-20", "0", "-20", "-20", "0", "20"), Route("-20", "0", "-20", "-20", "0", "20", "20", "0", "20"), Show);
            // Each addRoutingPath opens a path; each path has an arrow and a shadow arrow.
            List<Transform> arrows = Arrows();
            Assert.Equal(4, arrows.Count);
            Assert.All(arrows, a => Assert.True(a.gameObject.activeSelf));
            // The arrow sits on the last node raised to y 0.6 and points along the last segment,
            // +z here.
            Near(new Vector3(-20, 0.6f, 20), arrows[0].position);
            Near(Vector3.forward, arrows[0].forward);
            // Shadow worked out: (-20, 0.6, 20) plus the style offsets (0.3, -0.4, 0.3) gives
            // (-19.7, 0.2, 20.3).
            Near(new Vector3(-19.7f, 0.2f, 20.3f), arrows[1].position);
            Near(new Vector3(20, 0.6f, 20), arrows[2].position);
            // Route two's last segment runs from x -20 to 20, so its arrow points along +x.
            Near(Vector3.right, arrows[2].forward);
            Assert.Equal(2, Units(true).Count);

            // The ribbon: one quad of width 1 between each two neighbouring curve points.
            foreach (PathSectionUnit unit in Units(false).Concat(Units(true)))
            {
                Assert.True(Field<bool>(unit, "m_bShow"));
                List<Vector3> curve = Field<List<Vector3>>(unit, "ListPoint");
                List<PathBoundUnit> quads = Field<List<PathBoundUnit>>(unit, "m_ListBoundUnit");
                // One quad per neighbouring pair, so n curve points give n - 1 quads. The
                // midpoints of corners 0–1 and 2–3 sit on the two points, and both edges are 1
                // long, the LineWidth in Route.
                Assert.Equal(curve.Count - 1, quads.Count);
                for (int i = 0; i < quads.Count; i++)
                {
                    List<Vector3> c = quads[i].m_ListVector;
                    Near(curve[i], (c[0] + c[1]) / 2);
                    Near(curve[i + 1], (c[2] + c[3]) / 2);
                    Assert.Equal(1f, (c[0] - c[1]).magnitude, 3);
                    Assert.Equal(1f, (c[2] - c[3]).magnitude, 3);
                }
            }
        }
    }

    [Fact]
    public void HideKeepsTheRouteAndShowAgainReusesIt()
    {
        using (Viewer v = new Viewer())
        {
            v.Open().Send(Route("-20", "0", "-20", "-20", "0", "20", "20", "0", "20"), Show);
            List<Transform> arrows = Arrows();
            List<PathSectionUnit> units = Units(false);

            v.Send(Hide);
            Assert.All(arrows, a => Assert.False(a.gameObject.activeSelf));
            Assert.False(Field<bool>(units[0], "m_bShow"));

            v.Send(Show);
            // Equal lists mean the same transforms and units are reused rather than rebuilt.
            Assert.Equal(arrows, Arrows());
            Assert.Equal(units, Units(false));
            Assert.All(arrows, a => Assert.True(a.gameObject.activeSelf));
            Assert.True(Field<bool>(units[0], "m_bShow"));
        }
    }

    [Fact]
    public void CleanRemovesTheRouteAndANewOneBuilds()
    {
        using (Viewer v = new Viewer())
        {
            // After the clean, the test expects arrows, built units and waypoint data all empty.
            v.Open().Send(Route("-20", "0", "-20", "-20", "0", "20", "20", "0", "20"), Show, "cleanRoutingPath {}");
            Assert.Empty(Arrows());
            Assert.Empty(Units(false));
            Assert.Empty(KSPassRouteSystem.Instance.ListWayPointData);

            // The new route runs from (20,0,-20) to (-20,0,-20): one arrow pair, with the arrow at
            // the end node facing -x.
            v.Send(Route("20", "0", "-20", "-20", "0", "-20"), Show);
            List<Transform> arrows = Arrows();
            Assert.Equal(2, arrows.Count);
            Near(new Vector3(-20, 0.6f, -20), arrows[0].position);
            Near(Vector3.left, arrows[0].forward);
        }
    }

    [Fact]
    public void NodeWithBadPositionIsLoggedAndEarlierNodesStay()
    {
        using (Viewer v = new Viewer())
        {
            // The third node's x is "x". The test expects an error log, the first two waypoints
            // kept, and a route ending at the second node (-20, 0.6, 20).
            v.Open().Send(Route("-20", "0", "-20", "-20", "0", "20", "x", "0", "0"));
            Assert.Contains("error addRoutingPath", v.Log);
            Assert.Equal(2, KSPassRouteSystem.Instance.ListWayPointData.Count);
            v.Send(Show);
            Near(new Vector3(-20, 0.6f, 20), Arrows()[0].position);
        }
    }

    static float DistanceToPolyline(Vector3 p, List<Vector3> line)
    {
        // Projects p onto each segment with t clamped to [0,1], so a point beyond an end is
        // measured to that end, and keeps the least distance. Example: p = (1,0,5) against
        // (0,0,0)-(0,0,10) gives t = 0.5 and distance 1. A line of fewer than two points returns
        // float.MaxValue.
        float best = float.MaxValue;
        for (int i = 0; i + 1 < line.Count; i++)
        {
            Vector3 d = line[i + 1] - line[i];
            float t = Mathf.Clamp01(Vector3.Dot(p - line[i], d) / d.sqrMagnitude);
            best = Mathf.Min(best, (line[i] + d * t - p).magnitude);
        }
        return best;
    }

    /// <summary>
    /// KSPassBezier, as PathSectionUnit uses it with handles a tenth of the neighbouring segment:
    /// an ordered curve from the first waypoint to exactly the last, through each waypoint, with
    /// no two equal neighbours, at least three points for two waypoints, rounding only corners.
    /// </summary>
    [Fact]
    public void CurvePassesEveryWaypointInOrderAndOnlyRoundsCorners()
    {
        using (Viewer v = new Viewer())
        {
            List<Vector3>[] cases = { new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 0, 10) },
                                      new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(10, 0, 10), new Vector3(10, 0, 0) } };
            foreach (List<Vector3> waypoints in cases)
            {
                PathSectionUnit unit = new PathSectionUnit();
                // Width 1 and sizes 0.05 match the LineWidth and arrow sizes in Route's style.
                unit.Build(waypoints, Color.red, 1f, 0.05f, 0.05f);
                List<Vector3> curve = Field<List<Vector3>>(unit, "ListPoint");

                Assert.True(curve.Count >= 3);
                Assert.Equal(waypoints[0], curve[0]);
                Assert.Equal(waypoints[waypoints.Count - 1], curve[curve.Count - 1]);
                int at = 0;
                foreach (Vector3 w in waypoints)
                {
                    // Searching from the previous match makes the check order-sensitive: a
                    // waypoint found only earlier gives -1.
                    at = curve.FindIndex(at, p => p == w);
                    Assert.True(at >= 0, "waypoint " + w + " missed or out of order");
                }
                for (int i = 1; i < curve.Count; i++)
                    Assert.True(curve[i] != curve[i - 1]);
                // Handles of 0.1 x 10 units keep the curve within 1 unit of the polyline, and the
                // corners do get rounded.
                float off = curve.Max(p => DistanceToPolyline(p, waypoints));
                Assert.True(off < 1f, "off by " + off);
                // The two-waypoint case is straight, so only the four-waypoint case must stray
                // from the polyline by more than 0.05.
                if (waypoints.Count > 2)
                    Assert.True(off > 0.05f, "no rounding");
            }
        }
    }
}
