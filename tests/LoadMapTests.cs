/*
 * Checks map loading: loadMap waiting until the viewer is opened, the models, colliders,
 * materials, icons and tables a load builds, the world bounds, and the paths for an unknown map
 * and for a reload. Several tests edit a copy made by Viewer.CopyMap as text before opening it, so
 * the loader reads the edited files. MapWithShop and ShopMaterial serve those tests, and results
 * are read from scene objects by name and from the callback list.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LoadMapTests
{
    [Fact]
    public void LoadMapWaitsForTheMapPathAndTheAppFiles()
    {
        using (Viewer v = new Viewer())
        {
            // The message is sent before Open, so no loadMap callback comes until Open(load:
            // false) runs the waiting message.
            v.Send("loadMap {\"Param1\":\"1F\",\"Param2\":\"0\"}");
            Assert.DoesNotContain("callback_loadMap(\"1\", \"1\")", v.Calls);
            v.Open(load: false);
            Assert.Equal("callback_loadMap(\"1\", \"1\")", v.Calls.Last());
        }
    }

    [Fact]
    public void LoadMapReadsTheModelsAndTablesThenReports()
    {
        using (Viewer v = new Viewer().Open())
        {
            GameObject shop = GameObject.Find("shop"), floor = GameObject.Find("floor");
            Assert.Equal(new Vector3(20, 5, 20), shop.transform.position);
            Assert.NotNull(shop.GetComponent<BoxCollider>());
            // The shop gets a collider and the floor does not.
            Assert.Null(floor.GetComponent<BoxCollider>());
            MeshFilter mesh = shop.GetComponentsInChildren<MeshFilter>().Single();
            Assert.Equal(24, mesh.sharedMesh.vertexCount);
            Assert.Equal(8, mesh.GetComponent<Renderer>().sharedMaterial.mainTexture.width);
            Assert.Equal(KSModel.eModelType.building, shop.GetComponent<KSModel>().eType);
            Assert.False(GameObject.Find("shop_open") != null);
            Assert.Equal(new Vector3(10, 0, 10), shop.GetComponent<BoxCollider>().bounds.min);
            // Worked fit: the shop sits at (20, 5, 20) and its collider spans 10..30 in x and z
            // and 0..10 in y, a 20 × 10 × 20 box around the model.
            Assert.Equal(new Vector3(30, 10, 30), shop.GetComponent<BoxCollider>().bounds.max);
            // The world bounds hold the models where the scene puts them, and no more.
            Assert.Equal(new Vector3(-50, -0.5f, -50), KSMain.Instance.GetWorldBound().min);
            Assert.Equal(new Vector3(50, 10, 50), KSMain.Instance.GetWorldBound().max);
            Assert.True(KSSingleton<KSPOIIcon>.Instance.IsBuild() && KSSingleton<KSBeaconIcon>.Instance.IsBuild());
            Assert.Equal(4, KSSingleton<KSTablePOI>.Instance.TablePOIInfo.GetCount());
            // Exactly two callbacks arrive: load start first, then the load result.
            Assert.Equal(new[] { "callback_OnLoadStart(\"\")", "callback_loadMap(\"1\", \"1\")" }, v.Calls);
            v.Send("getCurrentMapId {}");
            Assert.Equal("callback_getCurrentMapId(\"1F\")", v.Calls.Last());
        }
    }

    [Fact]
    public void UnknownMapIsLoggedAndKeepsTheMapAndReloadingKeepsTheCollider()
    {
        using (Viewer v = new Viewer().Open())
        {
            // B9 is not part of the map, so the load is refused with a log line and 1F stays
            // current.
            v.Send("loadMap {\"Param1\":\"B9\",\"Param2\":\"0\"}", "getCurrentMapId {}");
            Assert.Contains("not add map :B9", v.Log);
            // Single shows that the only loadMap callback is the one from Open.
            Assert.Single(v.Calls, "callback_loadMap(\"1\", \"1\")");
            Assert.Equal("callback_getCurrentMapId(\"1F\")", v.Calls.Last());
            Assert.NotNull(GameObject.Find("shop"));
            v.Send("loadMap {\"Param1\":\"1F\",\"Param2\":\"0\"}");
            Assert.Equal(2, v.Calls.Count(c => c == "callback_loadMap(\"1\", \"1\")"));
            // The second load finds the model cached at its pose; the collider still fits it.
            Bounds box = GameObject.Find("shop").GetComponent<BoxCollider>().bounds;
            Assert.Equal(new Vector3(10, 0, 10), box.min);
            Assert.Equal(new Vector3(30, 10, 30), box.max);
        }
    }

    [Fact]
    public void WorldBoundsOfAMapAwayFromTheOriginHoldOnlyTheMap()
    {
        string dir = Viewer.CopyMap(), nsf = dir + "Scenes/1F/1F.nsf";
        // Both PosX values move by 1000, so the floor goes to x 1000 and the shop to 1020. The min
        // x of 950 = 1000 − 50 shows the bounds follow the map instead of stretching back to the
        // origin.
        File.WriteAllText(nsf, File.ReadAllText(nsf).Replace("<PosX>0</PosX>", "<PosX>1000</PosX>").Replace("<PosX>20</PosX>", "<PosX>1020</PosX>"));
        using (Viewer v = new Viewer().Open(dir))
            Assert.Equal(new Vector3(950, -0.5f, -50), KSMain.Instance.GetWorldBound().min);
    }

    /// <summary>A copy of the test map whose shop model is changed by edit.</summary>
    static string MapWithShop(System.Func<string, string> edit)
    {
        string dir = Viewer.CopyMap();
        string shop = dir + "Scenes/1F/Resource/shop.fbx";
        // The fbx is rewritten in place as text before any Viewer opens the copy.
        File.WriteAllText(shop, edit(File.ReadAllText(shop)));
        return dir;
    }

    static Material ShopMaterial()
    {
        // Single throws unless the shop has exactly one Renderer.
        return GameObject.Find("shop").GetComponentsInChildren<Renderer>().Single().sharedMaterial;
    }

    [Fact]
    public void ShadowMaterialLoadsShadowPngFromTheSceneResourceFolder()
    {
        string map = MapWithShop(fbx => fbx.Replace("shop_mat", "shop_shadow"));
        // The material is renamed shop_shadow, and an 8-px-wide PNG is placed beside the models as
        // shadow.png. The material is expected to carry that texture.
        File.Copy(map + "Scenes/1F/Resource/shop_open.png", map + "Scenes/1F/Resource/shadow.png");
        using (Viewer v = new Viewer().Open(map))
            Assert.Equal(8, ShopMaterial().mainTexture.width);
    }

    [Fact]
    public void MaterialsSharingATextureKeepTheirOwnNames()
    {
        string map = Viewer.CopyMap(), floor = map + "Scenes/1F/Resource/floor.fbx";
        // The floor now points at shop.png, so two materials use one image. The texture object
        // must be shared while each material keeps its own name.
        File.WriteAllText(floor, File.ReadAllText(floor).Replace("floor.png", "shop.png"));
        using (Viewer v = new Viewer().Open(map))
        {
            Material floorMaterial = GameObject.Find("floor").GetComponentsInChildren<Renderer>().Single().sharedMaterial;
            Assert.Equal("floor_mat", floorMaterial.name);
            Assert.Equal("shop_mat", ShopMaterial().name);
            Assert.Same(floorMaterial.mainTexture, ShopMaterial().mainTexture);
        }
    }

    [Fact]
    public void MaterialWithoutTextureKeepsItsIndex()
    {
        // This removes the connection that ties a texture to the shop material's DiffuseColor. The
        // load must still finish, with the name kept and no texture.
        string map = MapWithShop(fbx => fbx.Replace("C: \"OP\", 1000005, 1000003, \"DiffuseColor\"", ""));
        using (Viewer v = new Viewer().Open(map))
        {
            Assert.Contains("callback_loadMap(\"1\", \"1\")", v.Calls);
            Assert.Equal("shop_mat", ShopMaterial().name);
            Assert.Null(ShopMaterial().mainTexture);
        }
    }
}
