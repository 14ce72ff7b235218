/*
 * Shows an about box whose license area switches between a trial state and an activated state. The
 * constructor (when already licensed) and a successful online activation both hide the trial
 * links, show the activation label and call CheckActivationStatus. That method fetches activation
 * counts on a worker thread and rewrites the label. The borderless window draws its own frame and
 * is dragged by its top panel.
 */
using MindFusion.Runtime;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MindFusion.Applications.XmlViewer
{
    public partial class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();
            
            if (Licensing.IsLicensed)
            {
                _linkTrialStatus.Visible = false;
                _labelActivateThisComputer.Visible = true;
                _labelActivateThisComputer.Text = Resources.Intl.ActivatedWithKey;
                _linkActivateOnline.Visible = false;

                CheckActivationStatus();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle r = ClientRectangle;
            // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the right
            // and bottom edges of the frame inside the client area.
            r.Width -= 1;
            r.Height -= 1;
            using (Pen pen = new Pen(Color.FromArgb(82, 82, 82)))
            {
                e.Graphics.DrawRectangle(pen, r);
            }
        }

        private void _buttonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void _linkWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://www.mindfusion.eu");
        }

        private void _linkLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("http://www.mindfusion.eu/licensing.html#trialslimitations");
        }

        private void _panel_MouseDown(object sender, MouseEventArgs e)
        {
            // Releasing capture and then posting a non-client left-button-down on the caption
            // makes Windows drag the borderless form as if its title bar were pressed.
            Interop.ReleaseCapture();
            _ = Interop.SendMessage(Handle, 0xA1 /*WM_NCLBUTTONDOWN*/, 0x0002 /*HTCAPTION*/, 0);
        }

        private void _linkActivateOnline_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ActivateForm form = new ActivateForm();
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // FileMode.Create truncates an existing license file, so the new key replaces any
                // earlier one.
                using (var stream = new StreamWriter(new FileStream(MainForm.GetLicensePath(true), FileMode.Create, FileAccess.Write, FileShare.Read)))
                    stream.Write(form.LicenseKey);

                _linkTrialStatus.Visible = false;
                _labelActivateThisComputer.Visible = true;
                _linkActivateOnline.Visible = false;

                CheckActivationStatus();
            }
        }

        private async void CheckActivationStatus()
        {
            try
            {
                // The lambda captures these locals, so values written on the worker thread are
                // read here once the await completes.
                int current = -1, max = -1;
                string licensee = null;

                await Task.Run(() => { Licensing.GetActivationInfo(out current, out max, out licensee); });

                // For example, current 3 and max 2 selects the red over-limit message, while 2 of
                // 2 counts as within the limit.
                if (current > max)
                {
                    _labelActivateThisComputer.Text = string.Format(Resources.Intl.ActivatedOnMoreThanMax, licensee, current, max);
                    _labelActivateThisComputer.ForeColor = Color.Red;
                }
                else
                {
                    _labelActivateThisComputer.Text = string.Format(Resources.Intl.ActivatedOnThisComputerWithKey, licensee);
                }
            }
            catch (InvalidOperationException exc)
            {
                // Only InvalidOperationException is handled here, and the label then shows its
                // message in red.
                _labelActivateThisComputer.Text = string.Format(Resources.Intl.FailedActivationStatus, exc.Message);
                _labelActivateThisComputer.ForeColor = Color.Red;
            }
        }
    }
}
