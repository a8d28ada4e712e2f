using UnityEngine;
using System.IO;
using System;
using Random = UnityEngine.Random;


namespace NordeNex
{
    // A class to handle the displaying and hiding of a camera with a render texture and taking screenshots
    public class ScreenCapture : MonoBehaviour, IScreenCapture
    {

        /// <summary>
        /// Seconds between captured frames while recording; copied into each ScreenRecordingResult
        /// so playback can match the capture rate.
        /// </summary>
        public static float frameRate = .1f;  
        public bool isRecording;
        public int frameNumber = 0;
        private string screenshotsFolder;

        public static bool loggingEnabled = false;
        public Camera cameraWithRenderTexture;
        private string curVideoFolder;
        public static IScreenCapture Instance;

        /// <summary>
        /// Starts at -1 so the first folder created in an empty screenshots directory is numbered
        /// 0.
        /// </summary>
        private int highestExistingFolderName = -1;
        private int imageNamePaddingSize = 5;
        private int videoFolderPaddingSize = 5;

        public string GetScreenshotsFolderPath()
        {
            // Resolves to a folder beside the data folder rather than inside it.
            return $"{Application.dataPath}/../Screenshots";
        }

        //------------------------------------------
        // Start / Awake
        //------------------------------------------

        private void Awake()
        {
            // Last one to wake wins; only a single instance is reachable through this static.
            Instance = this;
        }
        // Start is called before the first frame update
        void Start()
        {
            // Make sure that the existing camera is not visible or enabled while we're not recording
            if(cameraWithRenderTexture != null)
            {
                // Kept disabled until a screenshot or recording needs the render texture.
                cameraWithRenderTexture.enabled = false;
            }

            screenshotsFolder = GetScreenshotsFolderPath();

            // if the folder doesn't exist, create it
            if (!Directory.Exists(screenshotsFolder))
            {
                Directory.CreateDirectory(screenshotsFolder);
            }

            // Get all the existing directories
            string[] existingFolderPaths = Directory.GetDirectories(screenshotsFolder);

            // Search for the highest existing directory number. The folders are number from 0 - infinity
            foreach (string snapshotDirectory in existingFolderPaths)
            {
                // We'll trim off the base part of the string so that we only see
                // the name of the immediate folder that this screenshot is in
                // (Otherwise we might accidentally read in a number from the parent folders)
                string folderName = Path.GetFileName(snapshotDirectory);
                int newFolderNumber;
                // Folders whose names are not plain integers are ignored, so they never affect
                // numbering.
                if (int.TryParse(folderName, out newFolderNumber))
                {
                    highestExistingFolderName = Mathf.Max(highestExistingFolderName, newFolderNumber);
                }
            }
            // Scanned only once here, so folders created by other processes later are not seen and
            // numbers could collide.
            Debug.Log(loggingEnabled, "Screen capture: Highest existing folder number: {0}", highestExistingFolderName);
        }

        //------------------------------------------
        // Update
        //------------------------------------------

        // Update is called once per frame
        void Update()
        {
            // See if we're recording. If we are, capture screenshots at regular intervals
            if(isRecording)
            {
                // The interval is keyed by name, so any other caller using the same key shares
                // this timer.
                if (Util.TriggerOnInterval("screen-capture-camera", frameRate))
                {
                    // Post-increment: the first saved frame is 0, and frameNumber ends as the
                    // count of saved frames.
                    string filename = GetScreenshotFilename(curVideoFolder, frameNumber++);
                    SaveScreenshot(filename);
                }
            }
        }

        //------------------------------------------
        // Public function API
        //------------------------------------------
        public ScreenRecordingResult TakeScreenshot()
        {
            // Each single screenshot gets its own new numbered folder, holding one frame named
            // image-00000.png.
            string screenshotFolder  = CreateFolderForRecording();
            string filename = GetScreenshotFilename(screenshotFolder, 0);

            // Make sure the camera is visible so it renders the new render texture
            if(cameraWithRenderTexture != null)
            {
                cameraWithRenderTexture.enabled = true;
            }

            // Wait a moment for the camera to render before taking the snapshot
            Action tempCallback = () => {
                SaveScreenshot(filename);

                if (cameraWithRenderTexture != null)
                {
                    // Leave the camera on if a recording started before this deferred save ran.
                    if (!isRecording)
                    {
                        cameraWithRenderTexture.enabled = false;
                    }
                }
            };
            // Zero delay still defers the save, giving the just-enabled camera a chance to render
            // first.
            Util.ExecuteCallbackAfterDelay(this, tempCallback, 0);
            
            ScreenRecordingResult result = new ScreenRecordingResult()
            {
                directory = screenshotFolder,
                frameRate = frameRate
            };
            // Returned before the file exists; the image is written only when the deferred
            // callback runs.
            return result;
        }


        public void StartRecording()
        {
            if(isRecording)
            {
                // A second start is ignored so the current folder and frame count are not reset.
                Debug.Log(loggingEnabled, "ScreenCapture: Recording is already started. Cannot call StartRecording a second time.");
                return;
            }

            // Make sure the camera is visible so it renders the new render texture
            if(cameraWithRenderTexture != null)
            {
                cameraWithRenderTexture.enabled = true;
            }

            // Reset these variables
            curVideoFolder = CreateFolderForRecording();
            isRecording = true;
            frameNumber = 0;
        }

        public ScreenRecordingResult StopRecording(bool save)
        {
            // Hide the camera with the render texture - don't need to render it anymore
            if(cameraWithRenderTexture != null)
            {
                // Disabled even when no recording is running.
                cameraWithRenderTexture.enabled = false;
            }

            // Stays null when not recording or when save is false, so callers must check for null.
            ScreenRecordingResult result = null;

            if(!isRecording)
            {
                Debug.Log(loggingEnabled, "ScreenCapture: Recording is not in progress. Cannot call StopRecording.");
            }
            else
            {
                string recordingFolder = curVideoFolder;
                isRecording = false;

                // If we're not saving this recording, delete it, otherwise return the data to the caller to use
                if(!save)
                {
                    // Remove the current snapshot folder
                    Directory.Delete(recordingFolder, true);
                }
                else
                {
                    result = new ScreenRecordingResult()
                    {
                        directory = recordingFolder,
                        frameRate = frameRate
                    };
                }
            }

            return result;
        }


        public Sprite[] GetSnapshotSprites(string snapshotFolder)
        {
            // Sprites are created at 100 pixels per world unit.
            float pixelToWorldUnits = 100;
            // File order from GetFiles is not guaranteed, so the names, zero-padded for
            // ordering, are sorted; every file in the folder is loaded as a frame.
            string[] sprites = Directory.GetFiles(snapshotFolder);
            Array.Sort(sprites, StringComparer.Ordinal);
            Sprite[] spritesToLoad = new Sprite[sprites.Length];
            for(int i = 0; i < sprites.Length; i++)
            {
                spritesToLoad[i] = GetSnapshotFrameSprite(sprites[i], pixelToWorldUnits);
                Debug.Log(loggingEnabled, "Loading frame: \"{0}\"", sprites[i]);
            }

            return spritesToLoad;
        }

        //------------------------------------------
        // Internal functions
        //------------------------------------------

        private static Sprite GetSnapshotFrameSprite(string snapshotFramePath, float pixelsPerUnit)
        {
            // LoadTexture returns null for a missing or undecodable file, and the width read below
            // would then throw.
            Texture2D texture2D = LoadTexture(snapshotFramePath);
            // Full-image rect with the pivot at the bottom-left corner.
            Rect spriteRect = new Rect(0, 0, texture2D.width, texture2D.height);
            Vector2 spritePivot = new Vector2(0, 0);
            Sprite realtimeSprite = Sprite.Create(texture2D, spriteRect, spritePivot, pixelsPerUnit);
            return realtimeSprite;
        }        

        private static Texture2D LoadTexture(string filePath)
        {
            if (File.Exists(filePath))
            {
                byte[] fileData = File.ReadAllBytes(filePath);
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                Texture2D tex = new Texture2D(2, 2);
                if (tex.LoadImage(fileData))
                {
                    return tex;
                }
            }
            return null;
        }
        
        private string CreateFolderForRecording()
        {
            // Make sure this file path is unique
            highestExistingFolderName += 1;
            // Incremented before use, so folder numbers never repeat within a session.
            string folderName = $"{highestExistingFolderName}";
        
		    // Pad this string to preserve sort order when sending this to the cloud
		    folderName = folderName.PadLeft(videoFolderPaddingSize, '0');
		
            // Add the folder name to the path
            string screenshotFolder = $"{screenshotsFolder}/{folderName}";

            // Create this folder
            Directory.CreateDirectory(screenshotFolder);
            return screenshotFolder;
        }

        private string GetScreenshotFilename(string folder, int frameNumber)
        {
            string imageFilename = $"{frameNumber}";
            // Pad this string so image files sort accordingly
            imageFilename = imageFilename.PadLeft(imageNamePaddingSize, '0');

            return $"{folder}/image-{imageFilename}.png";
        }

        private void SaveScreenshot(string filename)
        {
            // Throws if cameraWithRenderTexture or its target texture is unassigned.
            RenderTexture targetTexture = cameraWithRenderTexture.targetTexture;
            int width = targetTexture.width;
            int height = targetTexture.height;
            Texture2D screenshot = new Texture2D(width, height, TextureFormat.ARGB32, false);
         
              //  Get the camera view
            RenderTexture.active = cameraWithRenderTexture.targetTexture;
            // Reads from RenderTexture.active, which must be the camera's target for the copy to
            // capture its view.
            screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
            // Apply is needed before encoding so the read pixels are committed to the texture.
            screenshot.Apply();

            // Save to disk
            byte[] bytes = screenshot.EncodeToPNG();
            // The texture is needed only for this frame's bytes, so it is released here.
            Destroy(screenshot);

            File.WriteAllBytes(filename, bytes);
            Debug.Log(loggingEnabled, "Taking screenshot \"{0}\"", filename);
        }

		public string[] GetAllSnapshotFolders()
		{
			// Throws if called before Start has set screenshotsFolder.
			string[] allSnapshotFolders = Directory.GetDirectories(screenshotsFolder);
			return allSnapshotFolders;
		}
    }

    [Serializable]
	public class ScreenRecordingResult
	{
		public string directory;
		public float frameRate;
	}
}
