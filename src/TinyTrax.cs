namespace TinyTrax {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Main window: draws the sequence list above the track list and hands each key to the list
    /// that has the focus. Tab moves the focus, Space shows or hides the command columns, Ctrl+S
    /// saves the song and Ctrl+O opens one.
    /// </summary>
    class TinyTrax : Form {
        // Files at or below version 0x01000000 have no stored last-row byte.
        private const uint m_FileVersion = 0x01000001;

        internal static TextFont m_TrackTextFont = new TextFont();

        internal SequenceList m_SequenceList;
        internal TrackList m_TrackList;
        internal bool m_IsTrackListFocused;

        internal TinyTrax() {
            m_SequenceList = new SequenceList(8);
            m_TrackList = new TrackList();
            m_IsTrackListFocused = false;

            Text = "TinyTrax";
            ClientSize = new Size(640, 480);
            BackColor = Color.White;
            DoubleBuffered = true;
        }

        [STAThread]
        static void Main() {
            Application.Run(new TinyTrax());
        }

        protected override void OnPaint(PaintEventArgs e) {
            m_SequenceList.Render(e.Graphics, !m_IsTrackListFocused);
            m_TrackList.Render(e.Graphics, m_SequenceList.CurrentEntry(), m_IsTrackListFocused);
        }

        // Every key is an input key, so arrows, Tab and Return reach OnKeyDown instead of moving
        // between controls.
        protected override bool IsInputKey(Keys key_data) {
            return true;
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            HandleInput(e);
        }

        internal void HandleInput(KeyEventArgs e) {
            switch (e.KeyData) {
            case Keys.Tab:
                m_IsTrackListFocused = !m_IsTrackListFocused;
                break;
            case Keys.Space:
                m_TrackList.m_IsViewingCommand = !m_TrackList.m_IsViewingCommand;
                break;
            case Keys.Control | Keys.S:
                using (SaveFileDialog dialog = new SaveFileDialog()) {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        SaveSong(dialog.FileName);
                }
                break;
            case Keys.Control | Keys.O:
                using (OpenFileDialog dialog = new OpenFileDialog()) {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        OpenSong(dialog.FileName);
                }
                break;
            default:
                if (m_IsTrackListFocused)
                    m_TrackList.HandleInput(e, m_SequenceList.CurrentEntry());
                else
                    m_SequenceList.HandleInput(e);
                break;
            }
            Invalidate();
        }

        /// <summary>
        /// The file is the version, then the sequence list, then the track list.
        /// </summary>
        internal void SaveSong(String path) {
            using (BinaryWriter w = new BinaryWriter(File.Create(path))) {
                w.Write(m_FileVersion);
                m_SequenceList.Save(w);
                m_TrackList.Save(w);
            }
        }

        internal void OpenSong(String path) {
            using (BinaryReader r = new BinaryReader(File.OpenRead(path))) {
                uint version = r.ReadUInt32();
                m_SequenceList.Load(r, version);
                m_TrackList.Load(r, version);
            }
        }
    }
}
