// Stands in for the Assimp .NET binding that src/KSFBXLoader.cs calls. It has only the members
// KSFBXLoader uses, and it hands on to Debian's libassimp5 (libassimp.so.5) through its C API.
// Importer.ReadFileEX imports the file, copies everything KSFBXLoader reads into the managed
// objects below, then releases the native scene, so nothing returned points into native memory.

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Post-processing flags, with the bit values from assimp/postprocess.h.
/// </summary>
[Flags]
public enum aiPostProcessSteps : uint
{
    aiProcess_CalcTangentSpace = 0x1,
    aiProcess_JoinIdenticalVertices = 0x2,
    aiProcess_Triangulate = 0x8,
    aiProcess_GenSmoothNormals = 0x40,
    aiProcess_SplitLargeMeshes = 0x80,
    aiProcess_ValidateDataStructure = 0x400,
    aiProcess_ImproveCacheLocality = 0x800,
    aiProcess_RemoveRedundantMaterials = 0x1000,
    aiProcess_SortByPType = 0x8000,
    aiProcess_FindDegenerates = 0x10000,
    aiProcess_FindInvalidData = 0x20000,
    aiProcess_FindInstances = 0x100000,

    // MakeLeftHanded (0x4) | FlipUVs (0x800000) | FlipWindingOrder (0x1000000), as in the header.
    aiProcess_ConvertToLeftHanded = 0x1800004,
}

/// <summary>
/// Primitive types of a mesh (assimp/mesh.h). After aiProcess_SortByPType a mesh has one bit set.
/// </summary>
[Flags]
public enum aiPrimitiveType : uint
{
    aiPrimitiveType_POINT = 0x1,
    aiPrimitiveType_LINE = 0x2,
    aiPrimitiveType_TRIANGLE = 0x4,
    aiPrimitiveType_POLYGON = 0x8,
}

/// <summary>
/// 4x4 matrix as assimp stores it: row-major, with the translation in a4, b4, c4.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct aiMatrix4x4
{
    public float a1, a2, a3, a4;
    public float b1, b2, b3, b4;
    public float c1, c2, c3, c4;
    public float d1, d2, d3, d4;
}

[StructLayout(LayoutKind.Sequential)]
public struct aiColor4D
{
    public float r, g, b, a;
}

[StructLayout(LayoutKind.Sequential)]
public struct aiVector3D
{
    public float x, y, z;
}

public class aiString
{
    private readonly string value;

    internal aiString(string value)
    {
        this.value = value;
    }

    public string C_Str()
    {
        return value;
    }
}

public class aiScene
{
    internal aiScene(aiMaterialVector materials, aiMeshVector meshes, aiNode rootNode)
    {
        mMaterials = materials;
        mMeshes = meshes;
        mRootNode = rootNode;
    }

    public aiMaterialVector mMaterials { get; }
    public aiMeshVector mMeshes { get; }
    public aiNode mRootNode { get; }
}

public class aiNode
{
    public aiString mName { get; internal set; }
    public aiMatrix4x4 mTransformation { get; internal set; }
    public uint mNumChildren { get; internal set; }
    public aiNodeVector mChildren { get; internal set; }

    /// <summary>
    /// Indexes into the scene's mesh list.
    /// </summary>
    public UintVector mMeshes { get; internal set; }
}

public class aiMesh
{
    // Copies of the native arrays that the Get_*_immediately methods hand out.
    internal float[] vertices;
    internal float[] normals;
    internal float[] textureCoords;
    internal int[] indices;

    public aiPrimitiveType mPrimitiveTypes { get; internal set; }
    public uint mNumFaces { get; internal set; }
    public uint mNumVertices { get; internal set; }

    /// <summary>
    /// One entry per texture coordinate channel; null where the mesh has no such channel.
    /// </summary>
    public aiVector3DVectorVector mTextureCoords { get; internal set; }
    public uint mMaterialIndex { get; internal set; }
    public aiString mName { get; internal set; }

    /// <summary>
    /// Writes 3 floats per vertex (x, y, z) to buffer.
    /// </summary>
    public void Get_mVertices_immediately(IntPtr buffer)
    {
        Marshal.Copy(vertices, 0, buffer, vertices.Length);
    }

    /// <summary>
    /// Writes 3 floats per vertex (x, y, z) to buffer; zeros when the mesh has no normals.
    /// </summary>
    public void Get_mNormals_immediately(IntPtr buffer)
    {
        Marshal.Copy(normals, 0, buffer, normals.Length);
    }

    /// <summary>
    /// Writes 2 floats per vertex (u, v of channel 0) to buffer; zeros when the mesh has no UVs.
    /// </summary>
    public void Get_mTextureCoords_immediately(IntPtr buffer)
    {
        Marshal.Copy(textureCoords, 0, buffer, textureCoords.Length);
    }

    /// <summary>
    /// Writes 3 int32 indices per face to buffer.
    /// </summary>
    public void Get_mIndices_immediately(IntPtr buffer)
    {
        Marshal.Copy(indices, 0, buffer, indices.Length);
    }
}

public class aiMaterial
{
    /// <summary>
    /// Path of the first diffuse texture, "" when there is none.
    /// </summary>
    public string TextureDiffuse0 { get; internal set; }

    /// <summary>
    /// "" when the material has no name.
    /// </summary>
    public string MaterialName { get; internal set; }

    /// <summary>
    /// White (1, 1, 1, 1) when the material has no diffuse colour.
    /// </summary>
    public aiColor4D Diffuse { get; internal set; }
}

/// <summary>
/// The binding's lists: a count and an indexer over what the import copied out.
/// </summary>
public class aiVectorOf<T>
{
    private readonly List<T> items;

    internal aiVectorOf(List<T> items)
    {
        this.items = items;
    }

    public int Count => items.Count;

    public T this[int index] => items[index];
}

public class aiMaterialVector : aiVectorOf<aiMaterial> { internal aiMaterialVector(List<aiMaterial> items) : base(items) { } }
public class aiMeshVector : aiVectorOf<aiMesh> { internal aiMeshVector(List<aiMesh> items) : base(items) { } }
public class aiNodeVector : aiVectorOf<aiNode> { internal aiNodeVector(List<aiNode> items) : base(items) { } }
public class UintVector : aiVectorOf<uint> { internal UintVector(List<uint> items) : base(items) { } }
public class aiVector3DVector : aiVectorOf<aiVector3D> { internal aiVector3DVector(List<aiVector3D> items) : base(items) { } }
public class aiVector3DVectorVector : aiVectorOf<aiVector3DVector> { internal aiVector3DVectorVector(List<aiVector3DVector> items) : base(items) { } }

public class Importer
{
    private const string Library = "libassimp.so.5";
    private const int MaxTextureCoords = 8;   // AI_MAX_NUMBER_OF_TEXTURECOORDS
    private const int MaxColorSets = 8;       // AI_MAX_NUMBER_OF_COLOR_SETS
    private const int aiTextureType_DIFFUSE = 1;
    private const int aiReturn_SUCCESS = 0;

    /// <summary>
    /// Imports a file held in native memory. Returns null when assimp cannot read it. The returned
    /// scene is a managed copy, so the buffer may be freed as soon as this returns.
    /// </summary>
    public aiScene ReadFileEX(IntPtr buffer, uint length, aiPostProcessSteps flags)
    {
        IntPtr scenePtr = aiImportFileFromMemory(buffer, length, (uint)flags, "fbx");
        if (scenePtr == IntPtr.Zero)
        {
            return null;
        }

        try
        {
            NativeScene scene = Marshal.PtrToStructure<NativeScene>(scenePtr);

            List<aiMaterial> materials = ReadEach(scene.mMaterials, scene.mNumMaterials, ReadMaterial);
            List<aiMesh> meshes = ReadEach(scene.mMeshes, scene.mNumMeshes, ReadMesh);

            return new aiScene(new aiMaterialVector(materials), new aiMeshVector(meshes), ReadNode(scene.mRootNode));
        }
        finally
        {
            aiReleaseImport(scenePtr);
        }
    }

    private static aiMaterial ReadMaterial(IntPtr materialPtr)
    {
        aiMaterial material = new aiMaterial();

        NativeString text;
        material.MaterialName = aiGetMaterialString(materialPtr, "?mat.name", 0, 0, out text) == aiReturn_SUCCESS
            ? ToManagedString(text) : "";

        material.TextureDiffuse0 = aiGetMaterialTexture(materialPtr, aiTextureType_DIFFUSE, 0, out text,
            IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) == aiReturn_SUCCESS
            ? ToManagedString(text) : "";

        aiColor4D diffuse;
        if (aiGetMaterialColor(materialPtr, "$clr.diffuse", 0, 0, out diffuse) != aiReturn_SUCCESS)
        {
            diffuse = new aiColor4D { r = 1, g = 1, b = 1, a = 1 };
        }
        material.Diffuse = diffuse;

        return material;
    }

    private static aiMesh ReadMesh(IntPtr meshPtr)
    {
        NativeMesh native = Marshal.PtrToStructure<NativeMesh>(meshPtr);
        int numVertices = (int)native.mNumVertices;
        int numFaces = (int)native.mNumFaces;

        aiMesh mesh = new aiMesh();
        mesh.mPrimitiveTypes = (aiPrimitiveType)native.mPrimitiveTypes;
        mesh.mNumVertices = native.mNumVertices;
        mesh.mNumFaces = native.mNumFaces;
        mesh.mMaterialIndex = native.mMaterialIndex;
        mesh.mName = new aiString(ToManagedString(native.mName));

        mesh.vertices = new float[numVertices * 3];
        if (native.mVertices != IntPtr.Zero)
        {
            Marshal.Copy(native.mVertices, mesh.vertices, 0, mesh.vertices.Length);
        }

        mesh.normals = new float[numVertices * 3];
        if (native.mNormals != IntPtr.Zero)
        {
            Marshal.Copy(native.mNormals, mesh.normals, 0, mesh.normals.Length);
        }

        // Texture coordinates are stored as aiVector3D (u, v, w) per vertex.
        List<aiVector3DVector> channels = new List<aiVector3DVector>();
        float[] uvw = new float[numVertices * 3];
        for (int channel = 0; channel < MaxTextureCoords; channel++)
        {
            IntPtr coordsPtr = native.mTextureCoords[channel];
            if (coordsPtr == IntPtr.Zero)
            {
                channels.Add(null);
                continue;
            }

            Marshal.Copy(coordsPtr, uvw, 0, uvw.Length);
            List<aiVector3D> coords = new List<aiVector3D>(numVertices);
            for (int i = 0; i < numVertices; i++)
            {
                coords.Add(new aiVector3D { x = uvw[i * 3], y = uvw[i * 3 + 1], z = uvw[i * 3 + 2] });
            }
            channels.Add(new aiVector3DVector(coords));
        }
        mesh.mTextureCoords = new aiVector3DVectorVector(channels);

        mesh.textureCoords = new float[numVertices * 2];
        aiVector3DVector channel0 = channels[0];
        if (channel0 != null)
        {
            for (int i = 0; i < numVertices; i++)
            {
                mesh.textureCoords[i * 2] = channel0[i].x;
                mesh.textureCoords[i * 2 + 1] = channel0[i].y;
            }
        }

        // Three indices per face; faces with fewer indices (points, lines) leave the rest at zero.
        mesh.indices = new int[numFaces * 3];
        int faceSize = Marshal.SizeOf<NativeFace>();
        int[] faceIndices = new int[3];
        for (int f = 0; f < numFaces; f++)
        {
            NativeFace face = Marshal.PtrToStructure<NativeFace>(native.mFaces + f * faceSize);
            int count = (int)Math.Min(face.mNumIndices, 3u);
            if (count > 0)
            {
                Marshal.Copy(face.mIndices, faceIndices, 0, count);
                Array.Copy(faceIndices, 0, mesh.indices, f * 3, count);
            }
        }

        return mesh;
    }

    // Reads each entry of a native array of pointers.
    private static List<T> ReadEach<T>(IntPtr array, uint count, Func<IntPtr, T> read)
    {
        List<T> items = new List<T>();
        for (int i = 0; i < count; i++)
        {
            items.Add(read(Marshal.ReadIntPtr(array, i * IntPtr.Size)));
        }
        return items;
    }

    private static aiNode ReadNode(IntPtr nodePtr)
    {
        NativeNode native = Marshal.PtrToStructure<NativeNode>(nodePtr);

        List<aiNode> children = ReadEach(native.mChildren, native.mNumChildren, ReadNode);

        List<uint> meshIndices = new List<uint>();
        for (int i = 0; i < native.mNumMeshes; i++)
        {
            meshIndices.Add((uint)Marshal.ReadInt32(native.mMeshes, i * sizeof(uint)));
        }

        aiNode node = new aiNode();
        node.mName = new aiString(ToManagedString(native.mName));
        node.mTransformation = native.mTransformation;
        node.mNumChildren = native.mNumChildren;
        node.mChildren = new aiNodeVector(children);
        node.mMeshes = new UintVector(meshIndices);
        return node;
    }

    private static string ToManagedString(NativeString text)
    {
        int length = (int)Math.Min(text.length, (uint)(NativeString.MaxLength - 1));
        return Encoding.UTF8.GetString(text.data, 0, length);
    }

    // The structs below mirror the C structs in assimp/types.h, scene.h and mesh.h (5.2.5), up to
    // the last member read here.

    [StructLayout(LayoutKind.Sequential)]
    private struct NativeString
    {
        public const int MaxLength = 1024; // MAXLEN

        public uint length;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxLength)]
        public byte[] data;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct NativeScene
    {
        public uint mFlags;
        public IntPtr mRootNode;
        public uint mNumMeshes;
        public IntPtr mMeshes;
        public uint mNumMaterials;
        public IntPtr mMaterials;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct NativeNode
    {
        public NativeString mName;
        public aiMatrix4x4 mTransformation;
        public IntPtr mParent;
        public uint mNumChildren;
        public IntPtr mChildren;
        public uint mNumMeshes;
        public IntPtr mMeshes;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct NativeMesh
    {
        public uint mPrimitiveTypes;
        public uint mNumVertices;
        public uint mNumFaces;
        public IntPtr mVertices;
        public IntPtr mNormals;
        public IntPtr mTangents;
        public IntPtr mBitangents;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxColorSets)]
        public IntPtr[] mColors;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxTextureCoords)]
        public IntPtr[] mTextureCoords;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxTextureCoords)]
        public uint[] mNumUVComponents;
        public IntPtr mFaces;
        public uint mNumBones;
        public IntPtr mBones;
        public uint mMaterialIndex;
        public NativeString mName;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct NativeFace
    {
        public uint mNumIndices;
        public IntPtr mIndices;
    }

    [DllImport(Library)]
    private static extern IntPtr aiImportFileFromMemory(IntPtr pBuffer, uint pLength, uint pFlags, string pHint);

    [DllImport(Library)]
    private static extern void aiReleaseImport(IntPtr pScene);

    [DllImport(Library)]
    private static extern int aiGetMaterialString(IntPtr pMat, string pKey, uint type, uint index, out NativeString pOut);

    [DllImport(Library)]
    private static extern int aiGetMaterialColor(IntPtr pMat, string pKey, uint type, uint index, out aiColor4D pOut);

    [DllImport(Library)]
    private static extern int aiGetMaterialTexture(IntPtr mat, int type, uint index, out NativeString path,
        IntPtr mapping, IntPtr uvindex, IntPtr blend, IntPtr op, IntPtr mapmode, IntPtr flags);
}
