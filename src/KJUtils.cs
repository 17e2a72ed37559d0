using UnityEngine;
using JsonFx.Json;

public static class KJUtils
{
    /// <summary>
    /// Creates a basic GameObject with a position of 0,0,0, rotation of 0,0,0 and a scale of 1,1,1
    /// </summary>
    /// <param name="gPrefab"></param>
    /// <param name="tParent"></param>
    /// <returns>the created GameObject</returns>
    public static GameObject CreateBasicGameObject(GameObject gPrefab, Transform tParent = null)
    {
        return CreateGameObject(gPrefab, tParent, Vector3.zero, Quaternion.identity, Vector3.one);
    }


    /// <summary>
    /// Creates a GameObject and applies a position, rotation and scale
    /// </summary>
    /// <param name="gPrefab"></param>
    /// <param name="tParent"></param>
    /// <param name="vPos"></param>
    /// <param name="qRot"></param>
    /// <param name="vScale"></param>
    /// <returns>the created GameObject</returns>
    public static GameObject CreateGameObject(GameObject gPrefab, Transform tParent, Vector3 vPos, Quaternion qRot, Vector3 vScale)
    {
        // The parent is set before the local values so they apply relative to it; with no parent
        // they are world values.
        GameObject gGameObj = Object.Instantiate(gPrefab);
        if (tParent != null)
        {
            gGameObj.transform.parent = tParent;
        }
        gGameObj.transform.localPosition = vPos;
        gGameObj.transform.localRotation = qRot;
        gGameObj.transform.localScale = vScale;

        return gGameObj;
    }

    /// <summary>
    /// Unix epoch in UTC.
    /// </summary>
    private static readonly System.DateTime Epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

    /// <summary>
    /// Milliseconds since the epoch, truncated toward zero. The value's Kind is not converted, so
    /// pass UTC; 1970-01-01 00:00:01 UTC gives 1000.
    /// </summary>
    public static long ConvertToTimestamp(System.DateTime value)
    {
        return (long)(value - Epoch).TotalMilliseconds;
    }

    /// <summary>
    /// Current UTC time in milliseconds. Two calls in the same millisecond return the same number.
    /// </summary>
    public static long ConvertToTimestamp()
    {
        System.DateTime value = System.DateTime.Now.ToUniversalTime();
        System.TimeSpan elapsedTime = value - Epoch;

        return (long)elapsedTime.TotalMilliseconds;
    }
}

public static class Extensions
{
    /// <summary>
    /// Sets one component of localPosition and keeps the others.
    /// </summary>
    public static void SetLocalPositionX(this Transform t, float x)
    {
        Vector3 pos = t.localPosition;
        pos.x = x;
        t.localPosition = pos;
    }

    public static void SetLocalPositionY(this Transform t, float y)
    {
        Vector3 pos = t.localPosition;
        pos.y = y;
        t.localPosition = pos;
    }
}
