// Stand-in for the webcam device, which these machines lack. Each picture file in the folder
// named by the environment variable WEBCAM_FRAMES is one camera, in file-name order, named by
// its file name without extension. A started camera sends its picture as a new frame about
// every 40 ms on a background thread until it is stopped.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace WebCamFrame
{
    public class CameraDevice
    {
        public event Action<Bitmap> FrameSent;
        string file;
        volatile bool running;

        public CameraDevice(int index)
        {
            file = Files()[index];
        }

        public static string[] Files()
        {
            string folder = Environment.GetEnvironmentVariable("WEBCAM_FRAMES");
            if (folder == null || !Directory.Exists(folder))
                return new string[0];
            string[] pictures = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };
            return Directory.GetFiles(folder).Where(f => pictures.Contains(Path.GetExtension(f).ToLower()))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        public static string[] Names()
        {
            return Files().Select(f => Path.GetFileNameWithoutExtension(f)).ToArray();
        }

        public void Start()
        {
            running = true;
            Thread thread = new Thread(() =>
            {
                while (running)
                {
                    using (Bitmap frame = new Bitmap(file))
                    {
                        if (FrameSent != null)
                            FrameSent(frame);
                    }
                    Thread.Sleep(40);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            running = false;
        }
    }
}
