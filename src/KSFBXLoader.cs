/*
 * Builds Unity GameObject hierarchies from model files read through the Assimp importer wrapper,
 * and caches each root object by file path so that a repeated Load returns the same object. Load
 * copies the file bytes to unmanaged memory for the importer. CacheMaterials and CacheMeshes then
 * fill per-load lists that line up index for index with the scene's material and mesh arrays, and
 * CreateNode walks the node tree attaching copies of those meshes and materials. The per-load
 * lists are emptied after every load, while the material and texture dictionaries persist until
 * Clear. ToMatrix transposes importer matrices into Unity layout, and Decompose splits them into
 * position, rotation and scale.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/*! @brief KSFBXLoader class
 */
public class KSFBXLoader : KSSingleton<KSFBXLoader> {

    /// <summary>
    /// Public parameterless constructor, which the new() constraint of KSSingleton requires to
    /// create Instance.
    /// </summary>
    public KSFBXLoader() {}

    private Importer importer = new Importer();
    /// <summary>
    /// Base post-processing flags; on each call Load adds normal generation, large-mesh splitting,
    /// triangulation, left-handed conversion and sorting by primitive type.
    /// </summary>
    private static aiPostProcessSteps ppsteps = aiPostProcessSteps.aiProcess_CalcTangentSpace | aiPostProcessSteps.aiProcess_JoinIdenticalVertices |
                                                aiPostProcessSteps.aiProcess_ValidateDataStructure | aiPostProcessSteps.aiProcess_ImproveCacheLocality |
                                                aiPostProcessSteps.aiProcess_RemoveRedundantMaterials | aiPostProcessSteps.aiProcess_FindDegenerates |
                                                aiPostProcessSteps.aiProcess_FindInvalidData | aiPostProcessSteps.aiProcess_FindInstances;
    /// <summary>
    /// Set by Load for one import and read by CreateNode to resolve a node's mesh indices; null
    /// between loads.
    /// </summary>
    private aiScene scene;
    private GameObject oRootObj;

    public const float ZeroTolerance = 1e-6f;

	// Caching
	private List<MeshCashInfo>                  ListMeshCashInfo    = new List<MeshCashInfo>();
	/// <summary>
	/// Materials keyed by material name, kept across loads until Clear; when two scene materials
	/// share a name, the first one stored wins.
	/// </summary>
	private Dictionary<string, Material>        m_DictMeterialInfo  = new Dictionary<string, Material>();
	/// <summary>
	/// Material names in scene material order, rebuilt on every load so CreateNode can turn
	/// aiMesh.mMaterialIndex into a key for m_DictMeterialInfo.
	/// </summary>
	private List<string>                        m_ListMaterialCache = new List<string>();
	/// <summary>
	/// Decoded textures keyed by texture file name and kept across loads, so a later file naming
	/// the same texture takes the lookup branch in CacheMaterials.
	/// </summary>
	private Dictionary<string, Texture2D>       m_DictTextureCache  = new Dictionary<string, Texture2D>();
	private Vector3                             m_vCash_LocalScale_0001 = new Vector3(0.001f, 0.001f, 0.001f);

	/*! @brief Clear
	 */
	public void Clear() {
        // Loaded roots are only deactivated, not removed from m_DictObject, so a later Load of the
        // same path returns the inactive object without importing again.
        AllSetActive(false);

		foreach(MeshCashInfo elem in ListMeshCashInfo) {
			elem.Clear();
		}
		ListMeshCashInfo.Clear();
		m_DictMeterialInfo.Clear();
		m_ListMaterialCache.Clear();
		m_DictTextureCache.Clear();
	}

    /*! @brief destroy
     */
    public void DestroyObject() {

        // Destroys each cached root hierarchy at once, then empties the path cache and drops the
        // importer reference.
        foreach(KeyValuePair<string, GameObject> elem in m_DictObject) 
        {
            if (elem.Value != null)
            {
                GameObject.DestroyImmediate(elem.Value);
            }
        }
        m_DictObject.Clear();
        importer = null;
    }

    /*! @brief set active
     */
    public Dictionary<string, GameObject> m_DictObject = new Dictionary<string, GameObject>();
    public void SetActive(string file_path, bool bActive)
    {
        if (m_DictObject.ContainsKey(file_path))
        {
            m_DictObject[file_path].SetActive(bActive);
        }
    }

    /*! @brief allset active
     */
    public void AllSetActive(bool bActive)
    {
        foreach(KeyValuePair<string, GameObject> elem in m_DictObject) 
        {
            // A null value is stored when an import produced no scene, so each entry is checked
            // before use.
            if (elem.Value != null)
            {
                elem.Value.SetActive(bActive);
            }
        }
    }

    //cashe
    private Vector3 vCash_Position = new Vector3();
    private Quaternion vCash_Rotation = new Quaternion();
    private Vector3 vCash_Scale = new Vector3();

    /*! @brief Load
     */
    public GameObject Load(string file_path, int IsStatic, out bool IsExist) {

        // Cache hit: returns the stored root, which is null if an earlier import of that path
        // produced no scene.
        if(m_DictObject.ContainsKey(file_path) == true) {
            IsExist = true;
            return m_DictObject[file_path];
        }
        IsExist = false;

        oRootObj = null;

        aiPostProcessSteps uiflags = ppsteps | aiPostProcessSteps.aiProcess_GenSmoothNormals | aiPostProcessSteps.aiProcess_SplitLargeMeshes |
                                            aiPostProcessSteps.aiProcess_Triangulate | aiPostProcessSteps.aiProcess_ConvertToLeftHanded |
                                            aiPostProcessSteps.aiProcess_SortByPType;
        // A missing file returns null here before anything is cached, so a later call with the
        // same path tries again.
        byte[] FileByte = KSFileUtilAPI.readByteFromFile(file_path);

        if (FileByte == null) {
            return null;
        }

		// Byte count of the file, since each element is one byte; a zero-length file throws here
		// because FileByte[0] is read.
		int size = Marshal.SizeOf(FileByte[0]) * FileByte.Length;
		IntPtr FileByte_mem = Marshal.AllocHGlobal(size);
		Marshal.Copy(FileByte, 0, FileByte_mem, FileByte.Length);

		// The importer reads the unmanaged copy, which is freed right after the call whether or
		// not a scene came back.
		scene = importer.ReadFileEX(FileByte_mem, (uint)FileByte.Length, uiflags);

		Marshal.FreeHGlobal(FileByte_mem);

        if (scene != null) {

            string fileName = System.IO.Path.GetFileNameWithoutExtension(file_path);

            // The root is named from the file name alone, so "models/house.fbx" gives "house".
            oRootObj = new GameObject(fileName);

			// Both caches must be filled before CreateNode, which indexes m_ListMaterialCache and
			// ListMeshCashInfo by the scene's material and mesh indices.
			CacheMaterials (scene.mMaterials, IsStatic);
			CacheMeshes (scene.mMeshes);

			Matrix4x4 rootMatrix = Matrix4x4.identity;
			CreateNode (scene.mRootNode, rootMatrix, oRootObj);

			// Euler(0,0,0) is the identity rotation, so the product below leaves the top child's
			// rotation unchanged.
			Quaternion noRotation = Quaternion.Euler (new Vector3 (0,0,0));
            // The first child of the root object is the GameObject made for the scene's root node,
            // unless that node's name carries the marker that CreateNode skips.
            GameObject topChild = oRootObj.transform.GetChild(0).transform.gameObject;
			topChild.transform.rotation = topChild.transform.rotation * noRotation;

            Transform[] nodeTransforms = topChild.GetComponentsInChildren<Transform> ();
            foreach( Transform nodeTransform in nodeTransforms){
				// Unity's Vector3 equality allows tiny float differences, so any node whose local
				// scale is about 0.001 on every axis is reset to 1. The array also holds topChild
				// itself, whose scale is then overwritten below.
				if(nodeTransform.localScale == m_vCash_LocalScale_0001) {
					nodeTransform.localScale = Vector3.one;
				}
            }

            // Shrinks the whole model a thousandfold; for example, a mesh 2500 units wide under
            // unit-scale nodes ends up 2.5 units wide.
            topChild.transform.localScale = new Vector3 (0.001f, 0.001f, 0.001f);
        }

        // Runs after successful and failed imports alike; built nodes hold their own mesh copies,
        // so destroying the cached meshes here leaves those nodes intact.
        foreach(MeshCashInfo elem in ListMeshCashInfo) {
			elem.Clear();
		}
		ListMeshCashInfo.Clear ();
		m_ListMaterialCache.Clear ();
        
        FileByte = null;
        scene = null;
        // No duplicate key is possible because a cached path returned early; a null root is stored
        // when the import failed.
        m_DictObject.Add(file_path, oRootObj);

        return oRootObj;
    }

    /*! @brief CacheMaterials
     */
	private void CacheMaterials(aiMaterialVector materials, int IsStatic) {

		int numMaterials = materials.Count;

		for (int materialIndex = 0; materialIndex < numMaterials; materialIndex++) {
			aiMaterial aiMaterial = materials[materialIndex];
			Material newMaterial = null;

            // The path of the material's first diffuse texture is cut to its last segment once
            // backslashes become slashes, so C:\tex\wall.jpg gives wall.jpg. The extension is
            // taken first, from the full path.
            string name = aiMaterial.TextureDiffuse0;
			string extension = Path.GetExtension(name);
			name = name.Replace("\\", "/");
			var pathParts = name.Split('/');
			name = pathParts [pathParts.Length - 1];

            // Any material whose name contains "shadow" uses the shared shadow.png from the
            // resource folder, which CreateTexture puts in front of the name. The extension is
            // still taken from the original texture name.
            if (aiMaterial.MaterialName.Contains("shadow"))
            {
                name = "shadow.png";
            }

            KSUtilAPI.Log("KSFBXLoader CacheMaterials 01" + name);

			// A texture already in the cache, or an empty name, goes to the lookup branch below.
			// There the material comes from KSTextureSystem by name; a material without a texture
			// gets a new one, so every material keeps its index in m_ListMaterialCache.
			if((string.IsNullOrEmpty(name) == false) && (m_DictTextureCache.ContainsKey(name) == false)) {

                string key = name;
                // A material registered by an earlier file under the same texture name is reused
                // instead of building a new one.
                newMaterial = KSTextureSystem.Instance.GetMaterial(key);

                if(newMaterial == null)
				{
                    // The check is case-sensitive: ".jpg" gets the Diffuse shader, while ".JPG",
                    // ".png" or no extension get the transparent unlit shader.
                    if(extension.Contains("jpg")) 
					{
                        newMaterial = new Material (Shader.Find ("Diffuse"));
                    }
                    else
					{
                        newMaterial = new Material(Shader.Find("Unlit/Transparent_Depth0"));
                    }
                    
                    KSUtilAPI.Log("KSFBXLoader CacheMaterials 02 " + name);

				    if(string.IsNullOrEmpty(name) == false)
				    {
                        KSUtilAPI.Log("KSFBXLoader CacheMaterials 03 " + name);
                        // The texture is looked up relative to the scene resource folder; if it
                        // fails to load, the material is still registered below without a texture.
                        Texture2D texture = CreateTexture (name);
                        KSUtilAPI.Log("KSFBXLoader CacheMaterials 04 " + name);

                        if(texture != null)
                        {
                            KSUtilAPI.Log("KSFBXLoader CacheMaterials 05 " + name);
                            // Only decoded textures are cached, so a name that failed to load
                            // comes back to this branch on the next load.
                            m_DictTextureCache.Add (name, texture);
                            newMaterial.mainTexture = texture;
                        }

                        KSTextureSystem.Instance.RegMaterial(key, texture, newMaterial);
                    }
                    else
                    {
                        KSTextureSystem.Instance.RegMaterial(key, null, newMaterial);
                    }
                }
			}
			else 
			{
                // Reached for an empty name or an already cached texture; a name unknown to
                // KSTextureSystem falls back to a new Diffuse material.
                newMaterial = KSTextureSystem.Instance.GetMaterial(name);
                if(newMaterial == null)
                    newMaterial = new Material(Shader.Find("Diffuse"));
			}

            // Set Material
			if(newMaterial != null)
			{
                // A copy, so two materials that share a texture keep their own name and colour.
                newMaterial = new Material(newMaterial);
                // Red, green and blue are clamped to 0..1 through the 0..255 scale. For example, r
                // = 1.3 gives 331.5, which is clamped to 255 and returns as 1.0, while r = -0.2
                // gives 0; alpha passes through unchanged.
                Color diffuse = aiMaterial.Diffuse.ToColor();
                // Every path above leaves newMaterial non-null, so each scene material adds
                // exactly one name to m_ListMaterialCache, and its index there matches the scene
                // material index.
                newMaterial.name = aiMaterial.MaterialName;

                float rValue = diffuse.r * 255;
                rValue = Mathf.Clamp(rValue, 0, 255.0f);
                float gValue = diffuse.g * 255;
                gValue = Mathf.Clamp(gValue, 0, 255.0f);
                float bValue = diffuse.b * 255;
                bValue = Mathf.Clamp(bValue, 0, 255.0f);

                diffuse.r = rValue / 255.0f;
                diffuse.g = gValue / 255.0f;
                diffuse.b = bValue / 255.0f;
                newMaterial.SetColor ("_Color", diffuse);
                
                // Add Cache List
                m_ListMaterialCache.Add(newMaterial.name);

                // With a repeated name the first material stays: if two scene materials are both
                // named Wall, one red and one blue, both render with the red copy.
                if(!m_DictMeterialInfo.ContainsKey(newMaterial.name))
                {
                    m_DictMeterialInfo.Add(newMaterial.name, newMaterial);
                }
            }
        }
    }

    /*! @brief CreateTexture
     */
    public Texture2D CreateTexture(string fileName) {

        // Reads fileName relative to the scene resource folder. The 1x1 texture is resized by
        // LoadImage, and null is returned when the file is missing or its bytes do not decode.
        string curfilePath = (KSMain.Instance.s_Path_Scene_Resource + fileName);

        byte[] fileByte = KSFileUtilAPI.readByteFromFile(curfilePath);
        if(fileByte == null) {
            return null;
        }

        Texture2D texture = new Texture2D(1, 1);
        bool bIsLoad = texture.LoadImage(fileByte);

        if(bIsLoad == false) {
            return null;
        }

        return texture;
    }

    /*! @brief cashMeshs
     */
    private void CacheMeshes(aiMeshVector meshes) {
        // One MeshCashInfo is added per scene mesh whatever its type, which keeps ListMeshCashInfo
        // aligned with scene.mMeshes; meshes that are not purely triangles stay unbuilt, and
        // CreateNode skips them.
        for (int meshIndex = 0; meshIndex < meshes.Count; meshIndex++) {
            aiMesh aMesh = meshes[meshIndex];
            MeshCashInfo meshCash = new MeshCashInfo();

            switch(aMesh.mPrimitiveTypes) {
            case aiPrimitiveType.aiPrimitiveType_TRIANGLE:
                    CreateMesh(aMesh, meshCash);
                break;
            case aiPrimitiveType.aiPrimitiveType_POINT:
                break;
            }
            ListMeshCashInfo.Add(meshCash);
        }
    }

    /*! @brief 
     */
    private void CreateMesh(aiMesh aMesh, MeshCashInfo MeshCash) {

        int numFaces = (int)aMesh.mNumFaces;
        int numVertices = (int)aMesh.mNumVertices;
        aiVector3DVectorVector tex_coords = aMesh.mTextureCoords;
        // texCoords is null when the mesh returns no coordinate channel list, and then the UVs
        // stay at (0,0).
        aiVector3DVector texCoords = (tex_coords != null ? tex_coords[0] : null);

        //load verts immediately
        float[] vertArray = new float[numVertices * 3];
		{
            // Each native getter fills an unmanaged block sized in bytes (100 vertices × 3 floats
            // × 4 bytes = 1200), which is copied into the managed array and then freed.
            int size = Marshal.SizeOf(vertArray[0]) * vertArray.Length;
            IntPtr pnt = Marshal.AllocHGlobal(size);
            aMesh.Get_mVertices_immediately(pnt);
            Marshal.Copy(pnt, vertArray, 0, numVertices * 3);
            Marshal.FreeHGlobal(pnt);
        }

        //load normals immediately
        float[] normArray = new float[numVertices * 3];
		{
            int size = Marshal.SizeOf(normArray[0]) * normArray.Length;
            IntPtr pnt = Marshal.AllocHGlobal(size);
            aMesh.Get_mNormals_immediately(pnt);
            Marshal.Copy(pnt, normArray, 0, numVertices * 3);
            Marshal.FreeHGlobal(pnt);
        }

        //load texture coords immediately
        float[] uvArray = new float[numVertices * 2];
		{
            // Two floats per vertex; they are copied into UVs only when texCoords is not null.
            int size = Marshal.SizeOf(uvArray[0]) * uvArray.Length;
            IntPtr pnt = Marshal.AllocHGlobal(size);
            aMesh.Get_mTextureCoords_immediately(pnt);
            Marshal.Copy(pnt, uvArray, 0, numVertices * 2);
            Marshal.FreeHGlobal(pnt);
        }

        MeshCash.CreateVerts(numVertices);
        MeshCash.CreateNorms(numVertices);
        MeshCash.CreateUVs(numVertices);
        // Triangulation gives three indices per face, so 12 faces need 36 indices.
        MeshCash.CreateIndices(numFaces * 3);
        
        Vector3[] verts = MeshCash.GetVerts();
        Vector3[] norms = MeshCash.GetNorms();
        Vector2[] UVs = MeshCash.GetUVs();

        // verts, norms, and uv set
        for (int i = 0; i < numVertices; i++) {
            verts[i].x = vertArray[i * 3];
            verts[i].y = vertArray[i * 3 + 1];
            verts[i].z = vertArray[i * 3 + 2];

            norms[i].x = normArray[i * 3];
            norms[i].y = normArray[i * 3 + 1];
            norms[i].z = normArray[i * 3 + 2];

            if (texCoords != null){
                UVs[i].x = uvArray[i * 2];
                UVs[i].y = uvArray[i * 2 + 1];
            }
        }

        // Faces indices
        {
            int[] faceIndices = MeshCash.GetIndices();
            int size = Marshal.SizeOf(faceIndices[0]) * faceIndices.Length;
            IntPtr pnt = Marshal.AllocHGlobal(size);
            aMesh.Get_mIndices_immediately(pnt);
            Marshal.Copy(pnt, faceIndices, 0, numFaces*3);
            Marshal.FreeHGlobal(pnt);
        }

        MeshCash.BuildMesh(aMesh.mName.C_Str());
    }

    /*! @brief createNode
     */
    private void CreateNode(aiNode node, Matrix4x4 parentMatrix, GameObject oParent) {

        // ToMatrix output is transposed, so node * parent applies the node's own transformation
        // first and then its parent's. The product is the node's world matrix and becomes the
        // parent matrix of its children.
        Matrix4x4 nodeMatrix     = node.mTransformation.ToMatrix();
        Matrix4x4 positionMatrix = nodeMatrix * parentMatrix;

        uint numChildren = node.mNumChildren;

        //either link to an empty go OR assign a mesh
        //(I don't want any extraneous objects created)
        //.. if no children and no meshes, or we have children, then we pretty much
        //have no choice but to represent our location using a GameObject
        GameObject thisNodeHolder = null;
        string strCheckName = node.mName.C_Str();
        bool needGO = true;

        // A node whose name contains this marker gets no GameObject: its children and meshes
        // attach to the current parent, while its matrix is still folded into positionMatrix.
        if(strCheckName.Contains("_$AssimpFbx$_") == false) 
		{
			// Creat Node Object
            thisNodeHolder = new GameObject();
            thisNodeHolder.name = strCheckName;
            // The world pose is set while the object has no parent; assigning the parent
            // afterwards keeps that pose, so Unity works out the local values.
            TransformFromMatrix(positionMatrix, thisNodeHolder.transform, oParent);
            thisNodeHolder.transform.parent = oParent.transform;
            oParent = thisNodeHolder; //change parent for children and meshes

            // A leaf node's first built mesh goes on this GameObject instead of a new child.
            if (numChildren == 0) //no point going further
                needGO = false;
        }

        //get the children
        aiNodeVector children = node.mChildren;

        for (int i = 0; i < numChildren; i++) {
            aiNode child = children[i];

            CreateNode(child, positionMatrix, oParent);
        }

        //add any meshes if there are any
        UintVector meshList = node.mMeshes;
        int numMeshes = meshList.Count;
		GameObject curMeshGameObject = null;

		if( numMeshes>0 )
		{
			for (int i = 0; i < numMeshes; i++ ) 
			{
				// The same index reaches both scene.mMeshes and ListMeshCashInfo, which
				// CacheMeshes keeps aligned.
				int meshIndex = (int)meshList[i];
				aiMesh aMesh = scene.mMeshes[meshIndex];
				int materialIndex = (int)aMesh.mMaterialIndex;
				MeshCashInfo meshCash = ListMeshCashInfo[meshIndex];

                // Don't have to be built Mesh
                if(meshCash.bBuild == false) {   
                    continue;
                }

                // For example, a leaf node with three built meshes keeps the first on its own
                // GameObject and gets two children of the same name and world pose for the others.
                if(needGO == false)
				{
					curMeshGameObject = oParent;
					needGO = true;
				} 
				else 
				{
					curMeshGameObject = new GameObject (node.mName.C_Str());
					TransformFromMatrix (positionMatrix, curMeshGameObject.transform, oParent);
					curMeshGameObject.transform.parent = oParent.transform;
				}

				curMeshGameObject.AddComponent<MeshRenderer>();
				MeshFilter meshFilter = curMeshGameObject.AddComponent<MeshFilter>();

				// SetMesh
				Mesh curMesh = meshFilter.sharedMesh;
				if( curMesh == null )
					curMesh =new Mesh();
				// Each node gets its own copy of the cached mesh, because oResMesh is released
				// when the cache is cleared after the load. The mesh it replaces is freed.
				UnityEngine.Object.Destroy(curMesh);
				curMesh = UnityEngine.Object.Instantiate<Mesh>(meshCash.oResMesh);
				meshFilter.sharedMesh = curMesh;

				//Set MeshFilter
				Mesh mesh = meshFilter.sharedMesh;
				if( mesh == null )
				{
					meshFilter.mesh = new Mesh();
					mesh = meshFilter.sharedMesh;
				}

				// Scene material index leads to a name, and the name to a material; repeated names
				// resolve to the first material stored.
				string key = m_ListMaterialCache [materialIndex];
                var go_renderer = curMeshGameObject.GetComponent<Renderer>();
                go_renderer.sharedMaterial = m_DictMeterialInfo[key];
			}
		}
    }

    /*! @brief TransformFromMatrix
     */
    public void TransformFromMatrix(Matrix4x4 matrix, Transform trans, GameObject oParent) {

        Decompose(matrix, out vCash_Scale, out vCash_Rotation, out vCash_Position);

		trans.position = vCash_Position;
		trans.rotation = vCash_Rotation;
		trans.localScale = vCash_Scale;
    }

    /*! @brief Determinant
     */
    public float Determinant(Matrix4x4 m) {

        // Cofactor expansion along the first row; a to f are the 2×2 minors of the last two rows,
        // reused by the four 3×3 terms.
        float a = m.m22 * m.m33 - m.m23 * m.m32;
        float b = m.m21 * m.m33 - m.m23 * m.m31;
        float c = m.m21 * m.m32 - m.m22 * m.m31;
        float d = m.m20 * m.m33 - m.m23 * m.m30;
        float e = m.m20 * m.m32 - m.m22 * m.m30;
        float f = m.m20 * m.m31 - m.m21 * m.m30;

        return m.m00 * (m.m11 * a - m.m12 * b + m.m13 * c) - m.m01 * (m.m10 * a - m.m12 * d + m.m13 * e) 
             + m.m02 * (m.m10 * b - m.m11 * d + m.m13 * f) - m.m03 * (m.m10 * c - m.m11 * e + m.m12 * f);
    }

    /*! @brief Decompose
     */
    public void Decompose(Matrix4x4 m, out Vector3 scale, out Quaternion rotation, out Vector3 translation) {
        // In the transposed layout from ToMatrix, the translation sits in the bottom row.
        translation.x = m.m30;
        translation.y = m.m31;
        translation.z = m.m32;

        // The scale of each axis is the length of one of the first three rows, so a first row of
        // (0, 2, 0) gives scale.x = 2.
        scale.x = (float)Math.Sqrt(m.m00 * m.m00 + m.m01 * m.m01 + m.m02 * m.m02);
        scale.y = (float)Math.Sqrt(m.m10 * m.m10 + m.m11 * m.m11 + m.m12 * m.m12);
        scale.z = (float)Math.Sqrt(m.m20 * m.m20 + m.m21 * m.m21 + m.m22 * m.m22);

        // Early return for a degenerate axis; scale and translation are already set, so only
        // rotation still needs a value.
        if(Math.Abs(scale.x) < ZeroTolerance || Math.Abs(scale.y) < ZeroTolerance || Math.Abs(scale.z) < ZeroTolerance) {
            rotation = Quaternion.identity;
            return;
        }

        // A mirroring matrix gets all three scales negated. For example, rows (-1,0,0), (0,1,0),
        // (0,0,1) give scale (-1,-1,-1) and a rotation matrix with diagonal (1,-1,-1), a half turn
        // about x; together they rebuild the mirror.
        if (Determinant(m) < 0) {
            scale.x = -scale.x;
            scale.y = -scale.y;
            scale.z = -scale.z;
        }
        
        Matrix4x4 temMtx;
        // Dividing the rows by their scales leaves a pure rotation; all other entries stay zero
        // except m33.
        temMtx               = new Matrix4x4();
        temMtx.m00           = m.m00 / scale.x;
        temMtx.m01           = m.m01 / scale.x;
        temMtx.m02           = m.m02 / scale.x;
        temMtx.m10           = m.m10 / scale.y;
        temMtx.m11           = m.m11 / scale.y;
        temMtx.m12           = m.m12 / scale.y;
        temMtx.m20           = m.m20 / scale.z;
        temMtx.m21           = m.m21 / scale.z;
        temMtx.m22           = m.m22 / scale.z;
        temMtx.m33           = 1;

        RotationMatrix(ref temMtx, out rotation);
    }

    /*! @brief RotationMatrix
     */
    public void RotationMatrix(ref Matrix4x4 matrix, out Quaternion result) {

        float a, b;

        // Trace of the rotation part; for the identity it gives 3, a = 2, w = 1 and x = y = z = 0.
        float sq = matrix.m00 + matrix.m11 + matrix.m22;

        if(sq > 0.0f) {
            a = (float)Math.Sqrt(sq + 1.0f);
            result.w = a * 0.5f;
            a = 0.5f / a;
            result.x = (matrix.m12 - matrix.m21) * a;
            result.y = (matrix.m20 - matrix.m02) * a;
            result.z = (matrix.m01 - matrix.m10) * a;
        }
        else if(matrix.m00 >= matrix.m11 && matrix.m00 >= matrix.m22) {
            // When the trace is not above zero, the branches pick the largest diagonal element so
            // that the square root and the divisor 0.5 / a stay away from zero.
            a = (float)Math.Sqrt(1.0f + matrix.m00 - matrix.m11 - matrix.m22);
            b = 0.5f / a;
            result.x = 0.5f * a;
            result.y = (matrix.m01 + matrix.m10) * b;
            result.z = (matrix.m02 + matrix.m20) * b;
            result.w = (matrix.m12 - matrix.m21) * b;
        }
        else if(matrix.m11 > matrix.m22) {
            a = (float)Math.Sqrt(1.0f + matrix.m11 - matrix.m00 - matrix.m22);
            b = 0.5f / a;
            result.x = (matrix.m10 + matrix.m01) * b;
            result.y = 0.5f * a;
            result.z = (matrix.m21 + matrix.m12) * b;
            result.w = (matrix.m20 - matrix.m02) * b;

        }
        else {
            a = (float)Math.Sqrt(1.0f + matrix.m22 - matrix.m00 - matrix.m11);
            b = 0.5f / a;
            result.x = (matrix.m20 + matrix.m02) * b;
            result.y = (matrix.m21 + matrix.m12) * b;
            result.z = 0.5f * a;
            result.w = (matrix.m01 - matrix.m10) * b;
        }
    }
}

/*! @brief MeshCashInfo
 */
public class MeshCashInfo {
    /// <summary>
    /// Per-mesh buffers that CreateMesh fills through the getters; each getter returns the array
    /// itself, not a copy.
    /// </summary>
    private Vector3[] Verts;
    private int[] Indices;
    private Vector3[] Norms;
    private Vector2[] UVs;

    /// <summary>
    /// Unity mesh built from the buffers; Load destroys it through Clear once the nodes have taken
    /// their copies.
    /// </summary>
    public Mesh oResMesh;

    // build mesh
    public bool bBuild = false;

    /*! @brief MeshCashInfo
     */
    public MeshCashInfo(){

    }

    /*! @brief CreateVerts
     */
    public void CreateVerts(int num) {
        Verts = new Vector3[num];
    }

    /*! @brief GetVerts
     */
    public Vector3[] GetVerts() {
        return Verts;
    }

    /*! @brief CreateIndices
     */
    public void CreateIndices(int num) {
        Indices = new int[num];
    }

    /*! @brief GetIndices
     */
    public int[] GetIndices() {
        return Indices;
    }

    /*! @brief CreateNorms
     */
    public void CreateNorms(int num) {
        Norms = new Vector3[num];
    }

    /*! @brief GetNorms
    */
    public Vector3[] GetNorms() {
        return Norms;
    }

    /*! @brief CreateUVs
     */
    public void CreateUVs(int num) {
        UVs = new Vector2[num];
    }

    /*! @brief GetUVs
    */
    public Vector2[] GetUVs() {
        return UVs;
    }

    /*! @brief BuildMesh
     */
    public void BuildMesh(string name) {

        oResMesh = new Mesh();
        oResMesh.name = name;

        // Vertices go in before triangles, because Unity checks triangle indices against the
        // vertex count when they are set.
        oResMesh.vertices = GetVerts();
        oResMesh.normals = GetNorms();
        oResMesh.uv = GetUVs();
        oResMesh.triangles = GetIndices();

        bBuild = true;
    }

    /*! @brief Clear
     */
    public void Clear() {
        Verts   = null;
        Indices = null;
        Norms   = null;
        UVs     = null;
        // The nodes hold their own copies, so the cached mesh itself is freed.
        if (oResMesh != null) UnityEngine.Object.Destroy(oResMesh);
        oResMesh = null;
    }
}

/*! @brief ExtensionMethods
 */
public static class ExtensionMethods
{
    /*! @brief ToVector3
     */
    public static Vector3 ToVector3(this aiVector3D v) {
        return new Vector3(v.x, v.y, v.z);
    }

    /*! @brief ToColor
     */
    public static Color ToColor(this aiColor4D c) {
        return new Color() {
            r = c.r,
            g = c.g,
            b = c.b,
            a = c.a
        };
    }

    /*! @brief ToMatrix
     */
    public static Matrix4x4 ToMatrix(this aiMatrix4x4 m) {
        // Unity element mRC takes the importer's element at row C, column R, which transposes the
        // matrix; the importer's translation column a4, b4, c4 thus lands in m30 to m32, where
        // Decompose reads it.
        return new Matrix4x4() {
            m00 = m.a1,
            m01 = m.b1,
            m02 = m.c1,
            m03 = m.d1,

            m10 = m.a2,
            m11 = m.b2,
            m12 = m.c2,
            m13 = m.d2,

            m20 = m.a3,
            m21 = m.b3,
            m22 = m.c3,
            m23 = m.d3,

            m30 = m.a4,
            m31 = m.b4,
            m32 = m.c4,
            m33 = m.d4
        };
    }
}
