/*
 * Grabs one frame from a webcam and saves it as a JPEG. Main reads a size code, an output path and
 * optionally a camera number and config path, and makes sure the target folder exists. It then
 * either starts a WebCam itself or lets a WebCamSelector dialog supply one. SavePicture handles
 * CaptureCompleted: it scales the captured image, writes it to fileName and stops the camera.
 * fileName and imageSize are static so that handler can read what Main parsed.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;

using WebCamFrame;

namespace WebCamImageCapture
{
    class Program
    {
        static string fileName = "";
        static string imageSize = "l";

        static void Main(string[] args)
        {
            // With exactly two arguments (size code, path), the default WebCam constructor is
            // used.
            if (args.Length == 2)
            {
                imageSize = args[0];
                fileName = args[1];
                // GetFullPath resolves a relative name against the current directory, so a bare
                // name like "shot" still yields a folder here.
                string savePath = Path.GetDirectoryName(Path.GetFullPath(fileName));
                if (!Directory.Exists(savePath))
                {
                    // A failed create is swallowed; the Exists check below then skips the capture
                    // with no message.
                    try
                    {
                        Directory.CreateDirectory(savePath);
                    }
                    catch { }
                }
                if (Directory.Exists(savePath))
                {
                    // The test is Contains, not EndsWith, so "shot" becomes "shot.jpg" but
                    // "a.jpg.txt" is left as is.
                    if (!fileName.Contains(".jpg"))
                        fileName += ".jpg";
                    WebCam webcam = new WebCam();
                    webcam.CaptureCompleted += SavePicture;
                    webcam.Run();
                    // The first pause follows Run before a frame is requested; the second gives
                    // SavePicture time to run before Main returns.
                    Thread.Sleep(1200);
                    webcam.CaptureSentFrame();
                    Thread.Sleep(400);
                }
            }
            else if (args.Length >= 3)
            {
                imageSize = args[0];
                fileName = args[1];
                string savePath = Path.GetDirectoryName(Path.GetFullPath(fileName));
                if (!Directory.Exists(savePath))
                {
                    try
                    {
                        Directory.CreateDirectory(savePath);
                    }
                    catch { }
                }
                if (Directory.Exists(savePath))
                {
                    if (!fileName.Contains(".jpg"))
                        fileName += ".jpg";
                    int camNbrInt = 0;
                    // TryParse leaves 0 on non-numeric input, which leads to the selector dialog;
                    // negative numbers capture nothing.
                    int.TryParse(args[2], out camNbrInt);
                    if (camNbrInt > 0)
                    {
                        // The camera number on the command line is 1-based, so "1" becomes index
                        // 0.
                        camNbrInt--;
                        WebCam webcam = new WebCam(camNbrInt);
                        webcam.CaptureCompleted += SavePicture;
                        webcam.Run();
                        Thread.Sleep(1200);
                        webcam.CaptureSentFrame();
                        Thread.Sleep(400);
                    }
                    else if (camNbrInt == 0)
                    {
                        string configPath = "";
                        if (args.Length >= 4)
                        {
                            configPath = args[3];
                        }
                        else if (args.Length == 3)
                        {
                            // With no fourth argument, the config path sits beside the executable.
                            configPath = Path.GetDirectoryName(Application.ExecutablePath) + @"\WebcamImageCaptureConfig";
                        }
                        WebCamSelector frm = new WebCamSelector(configPath);
                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            if (frm._selectedWebcam != null)
                            {
                                WebCam webcam = frm._selectedWebcam;
                                webcam.CaptureCompleted += SavePicture;
                                webcam.CaptureSentFrame();
                                Thread.Sleep(400);
                            }
                        }
                    }
                }
            }
        }

        private static void SavePicture(object sender, EventArgs e)
        {
            // This 10x10 bitmap is kept only when imageSize is not "s", "m" or "l", so an unknown
            // code saves a 10x10 JPEG.
            Bitmap SaveImage = new Bitmap(10, 10);
            switch (imageSize)
            {
                case "s":
                    SaveImage.Dispose();
                    SaveImage = new Bitmap(160, 120);
                    break;
                case "m":
                    SaveImage.Dispose();
                    SaveImage = new Bitmap(320, 240);
                    break;
                case "l":
                    SaveImage.Dispose();
                    SaveImage = new Bitmap(640, 480);
                    break;
            }

            WebCam webcam = (WebCam)sender;
            Bitmap SourceImage = webcam.capturedImage;
            using (Graphics g = Graphics.FromImage(SaveImage))
            {
                // The whole source is stretched to the target size, so its aspect ratio is lost
                // unless it is already 4:3.
                g.DrawImage(SourceImage, 0, 0, SaveImage.Width, SaveImage.Height);
            }
            SaveImage.Save(fileName, ImageFormat.Jpeg);
            SaveImage.Dispose();

            // The camera is stopped only after the file has been written.
            webcam.Stop();

            webcam = null;
            SaveImage = null;
            SourceImage = null;
        }
    }
}
