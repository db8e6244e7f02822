/*
 * A fixed dialog that lists camera names, in the order CameraDevice.Names returns them, and runs a
 * live WebCam for the selected entry. Setting SelectedIndex in the constructor fires the selection
 * handler, so a camera is already running when the dialog appears. On OK, the selected index is
 * saved to the config file and the running WebCam passes to the caller through _selectedWebcam.
 * Closing any other way stops it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WebCamFrame
{
    public class WebCamSelector : Form
    {
        public WebCam _selectedWebcam;

        string configPath;
        WebCam runningWebcam;
        ComboBox cameraList = new ComboBox();
        Button okButton = new Button();

        public WebCamSelector(string configPath)
        {
            this.configPath = configPath;
            Text = "Select a webcam";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(284, 80);
            cameraList.DropDownStyle = ComboBoxStyle.DropDownList;
            cameraList.SetBounds(12, 12, 260, 21);
            cameraList.Items.AddRange(CameraDevice.Names());
            cameraList.SelectedIndexChanged += cameraList_SelectedIndexChanged;
            okButton.Text = "OK";
            okButton.SetBounds(197, 45, 75, 23);
            okButton.Click += okButton_Click;
            Controls.Add(cameraList);
            Controls.Add(okButton);
            AcceptButton = okButton;

            // The config file holds the 0-based index of the camera chosen last time.
            int index = 0;
            try
            {
                // A missing file or non-numeric text leaves index at 0. An out-of-range value,
                // such as 5 with two cameras, also falls back to 0 below.
                index = int.Parse(File.ReadAllText(configPath).Trim());
            }
            catch { }
            // With no cameras, nothing is selected and no WebCam starts, so OK leaves
            // _selectedWebcam null and writes no config.
            if (cameraList.Items.Count > 0)
                cameraList.SelectedIndex = index >= 0 && index < cameraList.Items.Count ? index : 0;
        }

        void cameraList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stopping the previous camera keeps one device sending frames; its thread exits after
            // its current sleep.
            if (runningWebcam != null)
                runningWebcam.Stop();
            runningWebcam = new WebCam(cameraList.SelectedIndex);
            runningWebcam.Run();
        }

        void okButton_Click(object sender, EventArgs e)
        {
            if (runningWebcam != null)
            {
                File.WriteAllText(configPath, cameraList.SelectedIndex.ToString());
                _selectedWebcam = runningWebcam;
            }
            DialogResult = DialogResult.OK;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // After OK the camera keeps running, because the caller now owns it through
            // _selectedWebcam.
            if (DialogResult != DialogResult.OK && runningWebcam != null)
                runningWebcam.Stop();
            base.OnFormClosed(e);
        }
    }
}
