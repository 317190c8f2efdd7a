/*
 * Drives a window by feeding key presses straight to HandleInput, then checks the rows, cursors
 * and saved files that result. Each test starts from a new window, and the rows it reads back are
 * the same objects the keys edited.
 */
namespace TinyTrax {
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using Xunit;

    public class TinyTraxTests {
        /// <summary>
        /// Calls HandleInput directly, with no window shown, and returns the same window so presses
        /// can be chained.
        /// </summary>
        private static TinyTrax Press(TinyTrax window, params Keys[] keys) {
            foreach (Keys key in keys)
                window.HandleInput(new KeyEventArgs(key));
            return window;
        }

        [Fact]
        public void SequenceKeysEditTheRowUnderTheCursor() {
            // Digits and letters set one hex nibble each: 3 then A in the pattern column give
            // 0x3A, and 7 in the transpose column gives 0x70 with the low nibble left at 0.
            TinyTrax window = Press(new TinyTrax(), Keys.D3, Keys.Right, Keys.A, Keys.Right, Keys.D7, Keys.Down);
            SequenceListEntry row = window.m_SequenceList.m_SequenceList[0];
            Assert.Equal(0x3A, row.m_SequenceTrack[0]);
            Assert.Equal(0x70, row.m_SequenceTranspose[0]);
            // Down stops at the last shown row until PageDown shows another.
            Assert.Equal(0, window.m_SequenceList.m_CursorPosition.Y);
            // After PageDown shows a second row, Down reaches it and 5 writes 0x50 into its
            // transpose.
            Press(window, Keys.PageDown, Keys.Down, Keys.D5);
            Assert.Same(window.m_SequenceList.m_SequenceList[1], window.m_SequenceList.CurrentEntry());
            Assert.Equal(0x50, window.m_SequenceList.CurrentEntry().m_SequenceTranspose[0]);
        }

        [Fact]
        public void PageUpKeepsHiddenRowsAndPullsTheCursorBack() {
            // Row 1 gets pattern 0x40, then PageUp hides it and moves the cursor from row 1 back
            // to row 0.
            TinyTrax window = Press(new TinyTrax(), Keys.PageDown, Keys.Down, Keys.D4, Keys.PageUp);
            Assert.Equal(0, window.m_SequenceList.m_CursorPosition.Y);
            // Showing the row again finds 0x40 still there, so hiding a row keeps its data.
            Press(window, Keys.PageUp, Keys.PageDown, Keys.Down);
            Assert.Equal(0x40, window.m_SequenceList.CurrentEntry().m_SequenceTrack[0]);
        }

        [Fact]
        public void TabSendsKeysToThePatternOfTheCurrentRow() {
            // Digit 2 lands in the low nibble, so the track list edits pattern 2; Q enters note 49
            // and Return sets hold.
            TinyTrax window = Press(new TinyTrax(), Keys.Right, Keys.D2, Keys.Tab, Keys.Q, Keys.Return);
            NoteData row = window.m_TrackList.m_TrackList[2].m_TrackEntry[0];
            Assert.Equal(49, row.m_Note);
            Assert.True(row.m_Hold);
            // C sets waveform 12 and 9 sets envelope 9; Up from row 0 wraps to row 31.
            Press(window, Keys.Right, Keys.C, Keys.Right, Keys.D9, Keys.Up);
            Assert.Equal(12, row.m_Waveform);
            Assert.Equal(9, row.m_Envelope);
            Assert.Equal(31, window.m_TrackList.m_CursorPosition.Y);
            // Back in the sequence list the cursor still sits on the low nibble, so Left then 1
            // makes 0x12.
            Press(window, Keys.Tab, Keys.Left, Keys.D1);
            Assert.Equal(0x12, window.m_SequenceList.CurrentEntry().m_SequenceTrack[0]);
        }

        [Fact]
        public void NoteKeysFollowTheOctaveAndStopBelow120() {
            TinyTrax window = Press(new TinyTrax(), Keys.Tab, Keys.Home, Keys.Z);
            NoteData row = window.m_TrackList.m_TrackList[0].m_TrackEntry[0];
            // Note 49 is semitone 48, since 0 means no note.
            Assert.Equal(49, row.m_Note);
            // Octave 8 is the highest; there U would give 120 and is dropped.
            Press(window, Keys.Home, Keys.Home, Keys.Home, Keys.Home, Keys.Home, Keys.U);
            Assert.Equal(49, row.m_Note);
            // Y is accepted at octave 8 because its note, 118, is still below 120.
            Press(window, Keys.Y);
            Assert.Equal(118, row.m_Note);
            // The tenth octave is drawn as the digit 9.
            using (Bitmap shown = new Bitmap(640, 480), expected = new Bitmap(640, 480)) {
                // Row 0's note text starts at x 82, y 126, and the loop compares 24 by 11 pixels
                // against the same string drawn directly. That area is three 8-pixel cells wide
                // and one 11-pixel font high.
                using (Graphics gx = Graphics.FromImage(shown))
                    window.m_TrackList.Render(gx, window.m_SequenceList.CurrentEntry(), false);
                using (Graphics gx = Graphics.FromImage(expected))
                    TinyTrax.m_TrackTextFont.RenderString("A-9", 82, 126, gx);
                for (int x = 82; x < 106; ++x)
                    for (int y = 126; y < 137; ++y)
                        Assert.Equal(expected.GetPixel(x, y), shown.GetPixel(x, y));
            }
            // Backspace clears the note back to 0, the no-note value.
            Press(window, Keys.Back);
            Assert.Equal(0, row.m_Note);
        }

        [Fact]
        public void CommandViewKeysSetCommandAndKeepTheOtherNibble() {
            // Space switches to command view: 7 sets command 7, A and 3 fill the data as 0xA3, and
            // Left then B rewrites only the high nibble to give 0xB3.
            TinyTrax window = Press(new TinyTrax(), Keys.Tab, Keys.Space, Keys.Right, Keys.D7, Keys.Right, Keys.A, Keys.Right, Keys.D3, Keys.Left, Keys.B);
            NoteData row = window.m_TrackList.m_TrackList[0].m_TrackEntry[0];
            Assert.Equal(7, row.m_Command);
            Assert.Equal(0xB3, row.m_CommandData);
            // Edits made in command view leave the envelope untouched.
            Assert.Equal(0, row.m_Envelope);
            // Outside command view the same cursor column edits the envelope, and E gives 14.
            Press(window, Keys.Space, Keys.E);
            Assert.Equal(14, row.m_Envelope);
        }

        [Fact]
        public void PastedPatternSharesNoRows() {
            // Five Rights and then 1 set track 1 of row 0 to pattern 1. Q goes into pattern 0,
            // which Ctrl+C copies, and Ctrl+V pastes it into pattern 1 four columns to the right.
            TinyTrax window = Press(new TinyTrax(), Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.D1, Keys.Tab,
                Keys.Q, Keys.Control | Keys.C, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Control | Keys.V);
            Track copied = window.m_TrackList.m_TrackList[0];
            Track pasted = window.m_TrackList.m_TrackList[1];
            Assert.Equal(49, pasted.m_TrackEntry[0].m_Note);
            // Editing the pasted note to 51 leaves the copied one at 49.
            Press(window, Keys.W);
            Assert.Equal(51, pasted.m_TrackEntry[0].m_Note);
            Assert.Equal(49, copied.m_TrackEntry[0].m_Note);
        }

        [Fact]
        public void SavedSongOpensTheSame() {
            // Row 1 gets pattern 0x10 and transpose 0x50. Row 0 of pattern 0x10 gets note 49 with
            // hold, command 4 and data 0xF0, since F fills the high nibble.
            TinyTrax window = Press(new TinyTrax(), Keys.PageDown, Keys.Down, Keys.D1, Keys.Right, Keys.Right, Keys.D5,
                Keys.Tab, Keys.Q, Keys.Return, Keys.Space, Keys.Right, Keys.D4, Keys.Right, Keys.F);
            string path = Path.GetTempFileName();
            window.SaveSong(path);
            // The cursor sits below the opened song's last row and is pulled back to it.
            TinyTrax opened = Press(new TinyTrax(), Keys.PageDown, Keys.PageDown, Keys.Down, Keys.Down);
            opened.OpenSong(path);
            File.Delete(path);
            // The opened list ends at row 1, so the cursor that sat on row 2 comes back to 1.
            Assert.Equal(1, opened.m_SequenceList.m_LastSequenceEntry);
            Assert.Equal(1, opened.m_SequenceList.m_CursorPosition.Y);
            SequenceListEntry row = opened.m_SequenceList.m_SequenceList[1];
            Assert.Equal(0x10, row.m_SequenceTrack[0]);
            Assert.Equal(0x50, row.m_SequenceTranspose[0]);
            NoteData note = opened.m_TrackList.m_TrackList[0x10].m_TrackEntry[0];
            Assert.Equal(49, note.m_Note);
            Assert.True(note.m_Hold);
            Assert.Equal(4, note.m_Command);
            Assert.Equal(0xF0, note.m_CommandData);
        }

        [Theory]
        [InlineData(3, 3)]
        [InlineData(256, 255)]
        public void OldFileTakesItsLastRowFromTheFirstEmptyRow(int filled_rows, int last_row) {
            // This version has no last-row byte. Each sequence row is 8 pattern bytes followed by
            // 8 transpose bytes, one for each track of SequenceList(8).
            string path = Path.GetTempFileName();
            using (BinaryWriter w = new BinaryWriter(File.Create(path))) {
                w.Write(0x01000000u);
                w.Write((byte)0);
                for (int i = 0; i < 256; ++i) {
                    // Filled rows get pattern 1 in their first track, and the other rows are all
                    // zero.
                    w.Write(new byte[] { (byte)(i < filled_rows ? 1 : 0), 0, 0, 0, 0, 0, 0, 0 });
                    w.Write(new byte[8]);
                }
                w.Write((byte)0);
                // 256 patterns of 32 rows at 7 bytes each, 57344 zero bytes, in the layout
                // Track.Save writes.
                w.Write(new byte[256 * 32 * 7]);
            }
            TinyTrax window = new TinyTrax();
            window.OpenSong(path);
            File.Delete(path);
            // With three filled rows, row 3 is the first empty one. With all 256 filled there is
            // no empty row, and the last row is 255.
            Assert.Equal(last_row, window.m_SequenceList.m_LastSequenceEntry);
        }
    }
}
