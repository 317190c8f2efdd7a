/*
 * Holds 256 patterns of 32 note rows each and edits the eight patterns named by one order-table
 * row. Render and HandleInput both take a SequenceListEntry and look up each column's pattern
 * through its m_SequenceTrack bytes, so the display matches the edits only when both receive the
 * same entry. The cursor's X / 4 picks the column and X & 3 picks the field: the note, then three
 * hex fields. Depending on m_IsViewingCommand, those fields are waveform, envelope and volume, or
 * command and the two nibbles of command data. Notes come from a piano-style key layout above the
 * base octave m_Octive, and Ctrl+C / Ctrl+V copy whole patterns.
 */
namespace TinyTrax {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    class TrackList {
        /// <summary>
        /// 256 entries, so any pattern byte from an order-table row is a valid index.
        /// </summary>
        internal Track[] m_TrackList;

        internal Point m_CursorPosition;
        private SolidBrush m_RowHilightBrush;
        private SolidBrush m_EntryHilightBrush;

        /// <summary>
        /// Pattern number recorded by Ctrl+C and used as the source by Ctrl+V; starts at 1.
        /// </summary>
        private int m_CopyTrack;
        /// <summary>
        /// Base octave for note keys, kept in 0..8 by Home/End.
        /// </summary>
        private int m_Octive;

        /// <summary>
        /// Switches both display and editing of fields 1-3 between waveform/envelope/volume and
        /// command/command data.
        /// </summary>
        internal bool m_IsViewingCommand;

        internal TrackList() {
            m_TrackList = new Track[256];
            for (int i = 0; i < m_TrackList.Length; ++i) {
                m_TrackList[i] = new Track();
            }

            m_CursorPosition = new Point(0, 0);
            m_RowHilightBrush = new SolidBrush(Color.FromArgb(57, 180, 74));
            m_EntryHilightBrush = new SolidBrush(Color.FromArgb(155, 216, 163));

            m_CopyTrack = 1;
            m_Octive = 3;

            m_IsViewingCommand = false;
        }

        ~TrackList() {
            m_RowHilightBrush.Dispose();
            m_EntryHilightBrush.Dispose();
        }

        internal void Render(Graphics gx, SequenceListEntry sle, bool focus) {
            {
                String t;
                for (int j = 0; j < 32; ++j) {
                    t = String.Format("{0:X2}", j);
                    TinyTrax.m_TrackTextFont.RenderString(t, 57, 126 + (j * 11), gx);
                }
            }

            for (int i = 0; i < 8; ++i) {
                RenderPattern(gx, sle.m_SequenceTrack[i], i, focus);
            }
        }

        /// <summary>
        /// position is the column 0..7, drawn 64 pixels apart starting at x 82.
        /// </summary>
        private void RenderPattern(Graphics gx, uint pattern_number, int position, bool focus) {
            String[] note_names = new String[] { "C-", "C#", "D-", "D#", "E-", "F-", "F#", "G-", "G#", "A-", "A#", "B-" };

            Track track = m_TrackList[pattern_number];
            int x = 82 + (position * 64);

            // Carries across rows: a non-zero envelope sets the flag and a hold row toggles it,
            // and the flag shows as "!". Example: envelope on row 0 marks rows 0 onward, until a
            // hold row clears it; a row with both set ends up unflagged.
            bool just_set_env = false;

            int cursor_track = m_CursorPosition.X / 4;
            if (cursor_track == position && focus) {
                // Field highlight offsets from x: field 0 spans the note text. In command view
                // field 2 starts at 37, because command data is drawn at x + 38 after the single
                // command digit.
                int[] hilite_start = new int[] { -1, 27, 35, 45 };
                int[] hilite_start_com = new int[] { -1, 27, 37, 45 };
                int[] hilite_length = new int[] { 25, 9, 9, 9 };

                int p = m_CursorPosition.X & 3;
                // The highlight sits one pixel above the text row, which is drawn at 126 + j * 11.
                int y = 125 + (m_CursorPosition.Y * 11);
                Rectangle rect = new Rectangle(x - 1, y, 55, 9);
                gx.FillRectangle(m_RowHilightBrush, rect);
                if (m_IsViewingCommand) {
                    rect = new Rectangle(x + hilite_start_com[p], y, hilite_length[p], 9);
                    gx.FillRectangle(m_EntryHilightBrush, rect);
                } else {
                    rect = new Rectangle(x + hilite_start[p], y, hilite_length[p], 9);
                    gx.FillRectangle(m_EntryHilightBrush, rect);
                }
            }

            for (int j = 0; j < 32; ++j) {
                NoteData nd = track.m_TrackEntry[j];
                int y = 126 + (j * 11);

                String text;
                // Note 0 means empty. Note n is semitone n - 1, so note 38 gives index 37, which
                // is "C#" with octave digit '3'.
                if (nd.m_Note == 0) {
                    text = "---";
                } else {
                    int note_index = nd.m_Note - 1;
                    int level = note_index / 12;
                    text = note_names[note_index % 12];
                    text += (char)('0' + level);
                }

                if (nd.m_Envelope != 0)
                    just_set_env = true;

                if (nd.m_Hold)
                    just_set_env = !just_set_env;

                // The note is padded to three characters, followed by the flag character.
                text = String.Format("{0,-3}{1}", text, just_set_env ? "!" : " ");
                TinyTrax.m_TrackTextFont.RenderString(text, x, y, gx);

                if (m_IsViewingCommand) {
                    text = String.Format("{0:X}", nd.m_Command);
                    TinyTrax.m_TrackTextFont.RenderString(text, x + 28, y, gx);
                    text = String.Format("{0:X2}", nd.m_CommandData);
                    TinyTrax.m_TrackTextFont.RenderString(text, x + 38, y, gx);
                } else {
                    text = String.Format("{0:X}{1:X}", nd.m_Waveform, nd.m_Envelope);
                    TinyTrax.m_TrackTextFont.RenderString(text, x + 28, y, gx);

                    text = String.Format("{0:X}", nd.m_Volume);
                    TinyTrax.m_TrackTextFont.RenderString(text, x + 46, y, gx);
                }
            }
        }

        internal void HandleInput(KeyEventArgs e, SequenceListEntry sle) {
            // Edits go to the shared Track object, so every order-table row naming the same
            // pattern sees the change.
            int track = sle.m_SequenceTrack[m_CursorPosition.X / 4];
            Track track_data = m_TrackList[track];

            int track_cursor_point = m_CursorPosition.X & 3;

            switch (e.KeyData) {
            case Keys.Up:
                // Both axes wrap with & 31: Up from row 0 gives -1 & 31 = 31, and Right from 31
                // gives 32 & 31 = 0.
                m_CursorPosition.Y = m_CursorPosition.Y - 1;
                m_CursorPosition.Y = m_CursorPosition.Y & 31;
                e.Handled = true;
                break;
            case Keys.Down:
                m_CursorPosition.Y = m_CursorPosition.Y + 1;
                m_CursorPosition.Y = m_CursorPosition.Y & 31;
                e.Handled = true;
                break;

            case Keys.Left:
                m_CursorPosition.X = m_CursorPosition.X - 1;
                m_CursorPosition.X = m_CursorPosition.X & 31;
                e.Handled = true;
                break;
            case Keys.Right:
                m_CursorPosition.X = m_CursorPosition.X + 1;
                m_CursorPosition.X = m_CursorPosition.X & 31;
                e.Handled = true;
                break;

            case Keys.Home:
                // Home/End shift the base octave and leave e.Handled unset.
                m_Octive = Math.Min(m_Octive + 1, 8);
                break;
            case Keys.End:
                m_Octive = Math.Max(m_Octive - 1, 0);
                break;

            case Keys.Return:
                // NoteData is a class, so changing note_data changes the stored entry.
                NoteData note_data = track_data.m_TrackEntry[m_CursorPosition.Y];
                note_data.m_Hold = !note_data.m_Hold;
                break;

            // KeyData includes modifiers, so Ctrl+C and Ctrl+V never match the plain C and V note
            // keys below.
            case Keys.Control | Keys.C:
                m_CopyTrack = track;
                break;
            case Keys.Control | Keys.V:
                // Overwrites the pattern under the cursor with the recorded one.
                m_TrackList[track].CopyFrom(m_TrackList[m_CopyTrack]);
                break;
            }

            if (track_cursor_point == 0) {
                int note = -1;
                int octive = 0;
                // The Z row is the base octave and the Q row is one octave up, with the S/D/G/H/J
                // and digit keys as sharps.
                switch (e.KeyData) {
                case Keys.Z: note = 0; break;
                case Keys.S: note = 1; break;
                case Keys.X: note = 2; break;
                case Keys.D: note = 3; break;
                case Keys.C: note = 4; break;
                case Keys.V: note = 5; break;
                case Keys.G: note = 6; break;
                case Keys.B: note = 7; break;
                case Keys.H: note = 8; break;
                case Keys.N: note = 9; break;
                case Keys.J: note = 10; break;
                case Keys.M: note = 11; break;

                // The lower row continues one octave up from the comma key, and the upper row
                // starts there, so both reach the same pitches.
                case Keys.Oemcomma: octive = 1; note = 0; break;
                case Keys.L: octive = 1; note = 1; break;
                case Keys.OemPeriod: octive = 1; note = 2; break;
                case Keys.OemSemicolon: octive = 1; note = 3; break;
                case Keys.OemQuestion: octive = 1; note = 4; break;

                case Keys.Q: octive = 1; note = 0; break;
                case Keys.D2: octive = 1; note = 1; break;
                case Keys.W: octive = 1; note = 2; break;
                case Keys.D3: octive = 1; note = 3; break;
                case Keys.E: octive = 1; note = 4; break;
                case Keys.R: octive = 1; note = 5; break;
                case Keys.D5: octive = 1; note = 6; break;
                case Keys.T: octive = 1; note = 7; break;
                case Keys.D6: octive = 1; note = 8; break;
                case Keys.Y: octive = 1; note = 9; break;
                case Keys.D7: octive = 1; note = 10; break;
                case Keys.U: octive = 1; note = 11; break;

                case Keys.I: octive = 2; note = 0; break;
                case Keys.D9: octive = 2; note = 1; break;
                case Keys.O: octive = 2; note = 2; break;
                case Keys.D0: octive = 2; note = 3; break;
                case Keys.P: octive = 2; note = 4; break;

                case Keys.OemOpenBrackets: octive = 2; note = 5; break;
                case Keys.Oemplus: octive = 2; note = 6; break;
                case Keys.OemCloseBrackets: octive = 2; note = 7; break;

                // Backspace clears the note to 0, which renders as "---".
                case Keys.Back: note = -2; break;
                }

                if (note != -1) {
                    if (note == -2) {
                        track_data.m_TrackEntry[m_CursorPosition.Y].m_Note = 0;
                    } else {
                        // Example: base octave 3 and E (octave 1, note 4) give 4 * 12 + 4 + 1 =
                        // 53, rendered as "E-4". Values of 120 or more are ignored, which keeps
                        // the octave digit at 9 or below.
                        note = ((m_Octive + octive) * 12) + note + 1;
                        if (note < 120)
                            track_data.m_TrackEntry[m_CursorPosition.Y].m_Note = (byte)note;
                    }
                }
            } else {
                // Only fields 1-3 read hex digits, so digit keys that act as sharps on the note
                // field act as numbers here.
                int number_read = -1;
                switch (e.KeyData) {
                case Keys.D0: number_read = 0; break;
                case Keys.D1: number_read = 1; break;
                case Keys.D2: number_read = 2; break;
                case Keys.D3: number_read = 3; break;
                case Keys.D4: number_read = 4; break;
                case Keys.D5: number_read = 5; break;
                case Keys.D6: number_read = 6; break;
                case Keys.D7: number_read = 7; break;
                case Keys.D8: number_read = 8; break;
                case Keys.D9: number_read = 9; break;
                case Keys.A: number_read = 10; break;
                case Keys.B: number_read = 11; break;
                case Keys.C: number_read = 12; break;
                case Keys.D: number_read = 13; break;
                case Keys.E: number_read = 14; break;
                case Keys.F: number_read = 15; break;
                }

                if (number_read != -1) {
                    NoteData nd = track_data.m_TrackEntry[m_CursorPosition.Y];
                    if (m_IsViewingCommand) {
                        switch (track_cursor_point) {
                        case 1:
                            // Each of these fields takes one nibble, 0..15, stored as typed.
                            nd.m_Command = (byte)number_read;
                            break;
                        case 2:
                        {
                            // Replaces the high nibble of command data and keeps the low one, the
                            // same scheme as the order table.
                            byte new_data = (byte)(nd.m_CommandData & 0x0F);
                            new_data += (byte)(number_read << 4);
                            nd.m_CommandData = new_data;
                        }
                        break;
                        case 3:
                        {
                            byte new_data = (byte)(nd.m_CommandData & 0xF0);
                            new_data += (byte)number_read;
                            nd.m_CommandData = new_data;
                        }
                        break;
                        }
                    } else {
                        switch (track_cursor_point) {
                        case 1:
                            nd.m_Waveform = (byte)number_read;
                            break;
                        case 2:
                            nd.m_Envelope = (byte)number_read;
                            break;
                        case 3:
                            nd.m_Volume = (byte)number_read;
                            break;
                        }
                    }
                }
            }
        }

        internal void Save(BinaryWriter w) {
            // Writes a count byte, then every pattern; Load skips the count and always reads 256
            // patterns.
            w.Write((byte)m_TrackList.Length);
            for (int i = 0; i < m_TrackList.Length; ++i) {
                m_TrackList[i].Save(w);
            }
        }
        internal void Load(BinaryReader r, uint version) {
            r.ReadByte(); // Ignore length
            for (int i = 0; i < m_TrackList.Length; ++i) {
                m_TrackList[i].Load(r, version);
            }
        }
    }
}
