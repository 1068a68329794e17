// Plain stand-in for the shadow volume renderer plug-in's light component: it holds its values, draws nothing.
using UnityEngine;

/// <summary>
/// Casts shadow volumes from the light it sits on; here only its switch and colour are kept.
/// </summary>
public class ShadowVolumeSource : MonoBehaviour
{
    /// <summary>Colour (and, in alpha, strength) of the shadows.</summary>
    public Color ShadowColor = new Color(0f, 0f, 0f, 0.5f);
}
