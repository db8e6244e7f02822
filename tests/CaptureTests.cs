/*
 * Drives the program's entry point end to end. Each test writes two solid 40x30 PNGs, red a and
 * blue b, to a fresh temp folder and points WEBCAM_FRAMES at it, so camera 0 is red and camera 1
 * is blue. Run invokes the assembly's entry point with mode arguments, and AssertPicture checks
 * the saved file's size and centre colour.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using WebCamFrame;
using Xunit;

public class CaptureTests
{
    string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public CaptureTests()
    {
        Directory.CreateDirectory(dir);
        Draw("a.png", Color.Red);
        Draw("b.png", Color.Blue);
        // The variable is process-wide, so every camera opened afterwards reads this test's
        // folder.
        Environment.SetEnvironmentVariable("WEBCAM_FRAMES", dir);
    }

    void Draw(string name, Color color)
    {
        using (Bitmap picture = new Bitmap(40, 30))
        {
            using (Graphics g = Graphics.FromImage(picture))
                g.Clear(color);
            picture.Save(Path.Combine(dir, name), ImageFormat.Png);
        }
    }

    static void Run(params string[] args)
    {
        typeof(WebCam).Assembly.EntryPoint.Invoke(null, new object[] { args });
    }

    static void AssertPicture(string file, int width, int height, Color color)
    {
        using (Bitmap saved = new Bitmap(file))
        {
            Assert.Equal(new Size(width, height), saved.Size);
            Color pixel = saved.GetPixel(width / 2, height / 2);
            // A summed channel difference of up to 30 tolerates small colour shifts; for example,
            // a centre pixel of (250,3,2) against red (255,0,0) sums to 10.
            Assert.InRange(Math.Abs(pixel.R - color.R) + Math.Abs(pixel.G - color.G) + Math.Abs(pixel.B - color.B), 0, 30);
        }
    }

    [Fact]
    public void FirstCameraIntoNewFolder()
    {
        // This expects .jpg to be appended, the missing "new" folder to be created and camera 0 to
        // be saved at 160x120.
        Run("s", Path.Combine(dir, "new", "shot"));
        AssertPicture(Path.Combine(dir, "new", "shot.jpg"), 160, 120, Color.Red);
        // Changing the current directory checks that a bare name is saved relative to it.
        Directory.SetCurrentDirectory(dir);
        Run("s", "plain");
        AssertPicture(Path.Combine(dir, "plain.jpg"), 160, 120, Color.Red);
    }

    [Fact]
    public void CameraNCountsFromOne()
    {
        // Camera 2 is expected to mean the second picture, b, and -1 to save nothing.
        Run("m", Path.Combine(dir, "two.jpg"), "2");
        AssertPicture(Path.Combine(dir, "two.jpg"), 320, 240, Color.Blue);
        Run("m", Path.Combine(dir, "none.jpg"), "-1");
        Assert.False(File.Exists(Path.Combine(dir, "none.jpg")));
    }

    static void OnDialog(Action<Form> action)
    {
        // This is started before Run so it can act on the dialog while Run is still executing;
        // Invoke runs the action on the form's own thread.
        Thread thread = new Thread(() =>
        {
            while (Application.OpenForms.Count == 0)
                Thread.Sleep(50);
            Form form = Application.OpenForms[0];
            form.Invoke((Action)(() => action(form)));
        });
        // Background, so a poll that never finds a form cannot keep the process alive.
        thread.IsBackground = true;
        thread.Start();
    }

    [Fact]
    public void SelectorUsesRememberedCamera()
    {
        string cfg = Path.Combine(dir, "cfg");
        File.WriteAllText(cfg, "1");
        // Accepting with config 1 is expected to use camera b and save 1 back.
        OnDialog(form => form.AcceptButton.PerformClick());
        Run("l", Path.Combine(dir, "c"), "0", cfg);
        AssertPicture(Path.Combine(dir, "c.jpg"), 640, 480, Color.Blue);
        Assert.Equal("1", File.ReadAllText(cfg));

        // Closing without OK should write no picture.
        OnDialog(form => form.Close());
        Run("l", Path.Combine(dir, "d"), "0", cfg);
        Assert.False(File.Exists(Path.Combine(dir, "d.jpg")));
    }
}
