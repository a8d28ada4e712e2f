// Stands in for the Camera Filter Pack image effects (nothing is drawn: they only keep their settings).
using UnityEngine;

public class CameraFilterPack_Blizzard : MonoBehaviour
{
}

public class CameraFilterPack_Atmosphere_Rain : MonoBehaviour
{
    public float Intensity = 0.5f;
}
