// Stand-in for the NGUI toolkit, a Unity asset that can't be had here: only the members that the
// project's scripts call. Nothing is drawn; a sprite only keeps its fill.
using UnityEngine;

public class UISprite : MonoBehaviour
{
    public float fillAmount = 1f;
}

/// <summary>
/// The frame's unscaled time step, set by UnityEngine.EngineLoop.
/// </summary>
public static class RealTime
{
    public static float deltaTime;
}
