using System;
using UnityEngine;

namespace NordeNex
{
    public interface IShrinkManager
    {
        void ShrinkObject(GameObject target, bool positionEnabled = false, Vector2 startPos = new Vector2(),
                          Vector2 targetPos = new Vector2(),
                          bool scaleEnabled = false, Vector2 startScale = new Vector2(),
                          Vector2 targetScale = new Vector2(),
                          float duration = 1.0f, Action callback = null);
    }
}
