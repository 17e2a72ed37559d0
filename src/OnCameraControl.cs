/*
 * Makes OnCameraControl a KSSingleton; it adds only an empty constructor.
 */
using UnityEngine;

public class OnCameraControl : KSSingleton<OnCameraControl>
{
    public OnCameraControl ()
    {}
}
