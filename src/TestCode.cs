/*
 * Logs PASS or FAIL for Util.GetAngle on four axis and four diagonal directions, expecting degrees
 * counterclockwise from +x in the range 0 to 360.
 */
using UnityEngine;

namespace NordeNex
{
    public static class TestCode
    {
        public static void TestUtilGetAngle()
        {
            RunUtilGetAngleTest(new Vector2(1, 0), 0);
            RunUtilGetAngleTest(new Vector2(0, 1), 90);
            RunUtilGetAngleTest(new Vector2(-1, 0), 180);
            RunUtilGetAngleTest(new Vector2(0, -1), 270);
            RunUtilGetAngleTest(new Vector2(1, 1), 45);
            RunUtilGetAngleTest(new Vector2(-1, 1), 135);
            RunUtilGetAngleTest(new Vector2(-1, -1), 225);
            RunUtilGetAngleTest(new Vector2(1, -1), 315);
        }

        static void RunUtilGetAngleTest(Vector2 direction, float expectedAngle)
        {
            float angle = Util.GetAngle(direction);
            // Mathf.Approximately allows only float rounding error, so an angle returned as -90
            // instead of 270 is logged as FAIL.
            Debug.Log("{0} - Test Util.GetAngle: Dir: {1}, Expected: {2}, Actual: {3}", (!Mathf.Approximately(expectedAngle, angle)) ? "FAIL" : "PASS", direction, expectedAngle, angle);

        }
    }
}
