using System;
using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// A clip and the volume scale to play it at.
    /// </summary>
    [Serializable]
    public class AudioClipSettings
    {
        public AudioClip audioClip;
        public float volumeScale = 1f;
    }
}
