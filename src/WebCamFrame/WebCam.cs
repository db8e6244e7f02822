/*
 * Turns the camera's continuous frame stream into one-shot captures. The constructor subscribes to
 * the device's frames and Run starts them. A volatile flag, set from any thread, arms the handler
 * for a single frame.
 */
using System;
using System.Drawing;

namespace WebCamFrame
{
    public class WebCam
    {
        public Bitmap capturedImage;
        public event EventHandler CaptureCompleted;

        CameraDevice device;
        volatile bool captureNext;

        public WebCam() : this(0)
        {
        }

        public WebCam(int index)
        {
            device = new CameraDevice(index);
            device.FrameSent += FrameSent;
        }

        public void Run()
        {
            device.Start();
        }

        // The next frame that the camera sends is copied and handed to CaptureCompleted on the
        // camera's thread.
        public void CaptureSentFrame()
        {
            captureNext = true;
        }

        public void Stop()
        {
            device.Stop();
        }

        void FrameSent(Bitmap frame)
        {
            if (!captureNext)
                return;
            // The flag is cleared before the copy, so frames arriving later return early until
            // another capture is requested.
            captureNext = false;
            // The frame must be copied because the device disposes it as soon as its handlers
            // return.
            capturedImage = new Bitmap(frame);
            if (CaptureCompleted != null)
                CaptureCompleted(this, EventArgs.Empty);
        }
    }
}
