/*
 * Unity component that keeps a name-keyed registry of texture and material pairs and frees them
 * when destroyed. Start registers a default diffuse material. Other code adds pairs through
 * RegMaterial and reads them back with GetMaterial or GetTexture, which return null for unknown
 * names. OnDestroy releases the stored objects, empties the registry and unloads unused assets.
 */
using UnityEngine;
using System.Collections.Generic;

public class KSTextureSystem : MonoBehaviour {

    
    public class ResourceData {
        public Texture2D tex;
        public Material mat;
    }
    static KSTextureSystem m_Singleton = null;
    Dictionary<string, ResourceData> m_DictTexture = new Dictionary<string, ResourceData>();
    public static KSTextureSystem Instance {
        get {
            // Looks up the object named MainSystem; if it is absent, GetComponent is called on
            // null and throws. If the component is missing, null is returned and the lookup
            // repeats on the next call.
            if(m_Singleton == null){
                GameObject managerObj = GameObject.Find("MainSystem");
                m_Singleton = managerObj.GetComponent(typeof(KSTextureSystem)) as KSTextureSystem;
            }
            return m_Singleton;
        }
    }

    void Start () {
        Material mat = new Material(Shader.Find( "Diffuse"  ));
        // No texture is stored with this entry, so GetTexture returns null for this key.
        RegMaterial("mat_defalut_diffuse", null, mat);
    }
    
    void Update () {
    
    }

    public Material GetMaterial(string name) {
        if(m_DictTexture.ContainsKey(name))
            return m_DictTexture[name].mat;
        return null;
    }

    public Material GetMaterial_DefaultDiffuse() {
        return GetMaterial("mat_defalut_diffuse");
    }

    public Texture2D GetTexture(string name) {
        if(m_DictTexture.ContainsKey(name))
            return m_DictTexture[name].tex;
        return null;
    }

    public void RegMaterial(string name, Texture2D tex, Material mat) {
        ResourceData rd = new ResourceData();
        rd.tex = tex;
        rd.mat = mat;
        // Dictionary.Add throws ArgumentException when the name is already registered, so each
        // name can be registered only once per instance.
        m_DictTexture.Add(name, rd);
    }

    void OnDestroy() {
        
        KSUtilAPI.Log("KSTextureSystem  OnDestory : start ");
        foreach(KeyValuePair<string, ResourceData> kvp in m_DictTexture) {
            ResourceData rd = kvp.Value;
            if(rd.tex != null) {
                KSUtilAPI.Log("KSTextureSystem  OnDestory : Texture " + kvp.Key);
                DestroyImmediate(rd.tex);
            }
                
            // Only materials with a negative instance ID are destroyed; the others are left in
            // place.
            if(rd.mat != null && rd.mat.GetInstanceID() < 0) {
                KSUtilAPI.Log("KSTextureSystem  OnDestory : Material " + kvp.Key);
                Destroy(rd.mat);
            }
             
        }
        m_DictTexture.Clear();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        KSUtilAPI.Log("KSTextureSystem  OnDestory : end ");
    }
}
