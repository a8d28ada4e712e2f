using System;
using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// One possible laser: its two endpoints in viewport space, and the world positions and
    /// facings LaserSpawner works out from them. The ghost and beam fields hold the objects of the
    /// event in progress.
    /// </summary>
    [Serializable]
    public class LaserOptionConfig
    {
        public Vector2 end1ScreenPoint;
        public Vector2 end2ScreenPoint;
        public Vector3 end1EndPos;
        public Vector3 end2EndPos;
        public Vector3 end1StartPos;
        public Vector3 end2StartPos;
        public Quaternion end1Rotation;
        public Quaternion end2Rotation;
        public LaserEndpoint endGhost1;
        public LaserEndpoint endGhost2;
        public Laser laserBeam;
    }
}
