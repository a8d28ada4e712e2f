using UnityEngine;

namespace NordeNex
{
    public interface IScreenCapture
    {
        string GetScreenshotsFolderPath();
        ScreenRecordingResult TakeScreenshot();
        void StartRecording();
        ScreenRecordingResult StopRecording(bool save);
        Sprite[] GetSnapshotSprites(string snapshotFolder);
        string[] GetAllSnapshotFolders();
    }
}
