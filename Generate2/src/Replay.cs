/*
 * A tool window that loads a recorded file on Play, splits it into messages that each end at a
 * line feed, and hands them out one at a time through NextReplayMessage, going back to the first
 * after the last. The list, the read index and the playing flag are shared between the UI thread
 * and whichever thread reads NextReplayMessage, so every access to them is under m_lock. Play
 * replaces the list and restarts at the first message. Stop only clears the flag, so playback
 * resumes only from the start of a new Play.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Replays a recorded file: Play reads the chosen file and splits it into messages, each
    /// ending with its line feed; while playing, NextReplayMessage gives them in turn, starting
    /// again after the last. Closing the window only hides it.
    /// </summary>
    public class Replay : Form
    {
        /// <summary>
        /// Guards m_messages, m_nNext and m_bPlaying together, so a reader never sees a new list
        /// with an old index.
        /// </summary>
        private readonly object m_lock = new object();
        private List<byte[]> m_messages = new List<byte[]>();
        /// <summary>
        /// The index of the message NextReplayMessage returns next.
        /// </summary>
        private int m_nNext;
        /// <summary>
        /// This is true only while a non-empty list is loaded, which is what keeps the index in
        /// NextReplayMessage valid.
        /// </summary>
        private bool m_bPlaying;

        private Label lblFile;
        private TextBox txtbxFile;
        private Button btnBrowse;
        private Button btnPlay;
        private Button btnStop;
        private Label lblStatus;

        /// <summary>
        /// Stopped, with no file chosen.
        /// </summary>
        public Replay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The next message of the file while playing; null while stopped.
        /// </summary>
        public byte[] NextReplayMessage
        {
            get
            {
                lock (m_lock)
                {
                    if (!m_bPlaying)
                        return null;

                    byte[] message = m_messages[m_nNext];
                    // The index wraps: with 3 messages it goes 0, 1, 2, 0 and so on.
                    m_nNext = (m_nNext + 1) % m_messages.Count;
                    return message;
                }
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // Browsing only fills in the path; nothing is read until Play.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "All files (*.*)|*.*";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                txtbxFile.Text = dlg.FileName;
            }
        }

        private void btnPlay_Click(object sender, EventArgs e)
        {
            List<byte[]> messages = new List<byte[]>();
            try
            {
                // The whole file is read at once. Any failure shows a message and leaves the
                // previous list and state untouched.
                byte[] data = File.ReadAllBytes(txtbxFile.Text);
                int nStart = 0;
                for (int i = 0; i < data.Length; i++)
                {
                    // A message ends at a line feed, or at the end of the file.
                    if (data[i] == (byte)'\n' || i == data.Length - 1)
                    {
                        // The length includes the line feed, so "\r\n" endings keep both bytes.
                        // For example, "AB\nC" gives "AB\n" and then "C", which is the last byte
                        // and has no line feed. An empty file gives no messages.
                        byte[] message = new byte[i + 1 - nStart];
                        Array.Copy(data, nStart, message, 0, message.Length);
                        messages.Add(message);
                        nStart = i + 1;
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to open file " + txtbxFile.Text);
                return;
            }

            lock (m_lock)
            {
                m_messages = messages;
                m_nNext = 0;
                // An empty file leaves playing off, so NextReplayMessage never indexes an empty
                // list.
                m_bPlaying = messages.Count > 0;
            }
            lblStatus.Text = m_bPlaying ? "Playing " + messages.Count + " messages" : "The file is empty";
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            lock (m_lock)
            {
                // The list and index are kept, but Play rereads the file and starts again at zero.
                m_bPlaying = false;
            }
            lblStatus.Text = "Stopped";
        }

        private void Replay_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The main form keeps this window and shows it again, so it is hidden, not disposed.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Only a user close becomes a hide; other close reasons, such as the application
                // exiting, are let through.
                e.Cancel = true;
                Hide();
            }
        }

        private void InitializeComponent()
        {
            this.lblFile = new Label();
            this.txtbxFile = new TextBox();
            this.btnBrowse = new Button();
            this.btnPlay = new Button();
            this.btnStop = new Button();
            this.lblStatus = new Label();
            this.SuspendLayout();
            // 
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new Point(12, 15);
            this.lblFile.Name = "lblFile";
            this.lblFile.Text = "File";
            // 
            // txtbxFile
            // 
            this.txtbxFile.Location = new Point(45, 12);
            this.txtbxFile.Name = "txtbxFile";
            this.txtbxFile.Size = new Size(280, 20);
            this.txtbxFile.TabIndex = 0;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new Point(331, 10);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(30, 23);
            this.btnBrowse.TabIndex = 1;
            this.btnBrowse.Text = "...";
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.Location = new Point(45, 42);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new Size(75, 23);
            this.btnPlay.TabIndex = 2;
            this.btnPlay.Text = "Play";
            this.btnPlay.Click += new EventHandler(this.btnPlay_Click);
            // 
            // btnStop
            // 
            this.btnStop.Location = new Point(126, 42);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new Size(75, 23);
            this.btnStop.TabIndex = 3;
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new EventHandler(this.btnStop_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new Point(210, 47);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Text = "Stopped";
            // 
            // Replay
            // 
            this.ClientSize = new Size(373, 76);
            this.Controls.Add(this.lblFile);
            this.Controls.Add(this.txtbxFile);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnPlay);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "Replay";
            this.Text = "File Replay";
            this.FormClosing += new FormClosingEventHandler(this.Replay_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
