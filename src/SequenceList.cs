/*
 * Keeps the song's order table: 256 rows, where each row holds a pattern byte and a transpose byte
 * for each of eight columns. The keyboard moves a cursor over that table and types hex digits into
 * it. HandleInput changes the cursor and the row data, Render draws a 13-row window centred on the
 * cursor row, and Save/Load stream the whole table. m_LastSequenceEntry marks the last row in use,
 * and the cursor row is kept at or below it by Down, PageUp and Load.
 */
namespace TinyTrax {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    class SequenceList {
        /// <summary>
        /// All 256 rows are created up front, so indexing by cursor row never meets null; rows past
        /// m_LastSequenceEntry keep their data and are still saved.
        /// </summary>
        internal SequenceListEntry[] m_SequenceList;
        /// <summary>
        /// Inclusive index of the last row in use, kept in 0..255.
        /// </summary>
        internal int m_LastSequenceEntry;

        /// <summary>
        /// X picks one of 32 digit columns: X / 4 is the track column, and X &amp; 3 picks the
        /// pattern high nibble, pattern low nibble, transpose high nibble or transpose low nibble.
        /// Y is the row.
        /// </summary>
        internal Point m_CursorPosition;
        private SolidBrush m_EntryHilightBrush;

        internal SequenceList(int track_count) {
            m_SequenceList = new SequenceListEntry[256];
            for (int i = 0; i < m_SequenceList.Length; ++i)
                m_SequenceList[i] = new SequenceListEntry(track_count);
            m_LastSequenceEntry = 0;

            m_CursorPosition = new Point(0, 0);
            m_EntryHilightBrush = new SolidBrush(Color.FromArgb(155, 216, 163));
        }

        ~SequenceList() {
            m_EntryHilightBrush.Dispose();
        }

        internal SequenceListEntry CurrentEntry() {
            return m_SequenceList[m_CursorPosition.Y];
        }

        internal void HandleInput(KeyEventArgs e) {
            // -1 means no hex key was pressed; 0-9 and A-F map to 0..15 below and do not set
            // e.Handled.
            int number_read = -1;

            switch (e.KeyData) {
            case Keys.Up:
                if (m_CursorPosition.Y > 0)
                    m_CursorPosition.Y = m_CursorPosition.Y - 1;
                e.Handled = true;
                break;
            case Keys.Down:
                // Down stops at the last row in use, so the cursor never enters rows beyond it.
                if (m_CursorPosition.Y < m_LastSequenceEntry)
                    m_CursorPosition.Y = m_CursorPosition.Y + 1;
                e.Handled = true;
                break;

            case Keys.Left:
                if (m_CursorPosition.X > 0)
                    m_CursorPosition.X = m_CursorPosition.X - 1;
                e.Handled = true;
                break;
            case Keys.Right:
                // 31 is the last of 32 digit columns (8 tracks times 4 nibbles).
                if (m_CursorPosition.X < 31)
                    m_CursorPosition.X = m_CursorPosition.X + 1;
                e.Handled = true;
                break;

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

            // PageUp drops the last row, never going below 0, then pulls the cursor back into
            // range. For example, last 3 with cursor 3 becomes last 2 with cursor 2; the dropped
            // row's bytes stay in the array.
            case Keys.PageUp:
                m_LastSequenceEntry = Math.Max(m_LastSequenceEntry - 1, 0);
                m_CursorPosition.Y = Math.Min(m_CursorPosition.Y, m_LastSequenceEntry);
                break;
            case Keys.PageDown:
                // PageDown exposes one more row, up to 255, showing whatever data that row already
                // holds.
                m_LastSequenceEntry = Math.Min(m_LastSequenceEntry + 1, 255);
                break;
            }

            if (number_read != -1) {
                SequenceListEntry current_entry = m_SequenceList[m_CursorPosition.Y];
                int track_index = m_CursorPosition.X / 4;
                byte new_data;
                // Example: X = 6 gives track 1 and X & 3 = 2, the transpose high nibble. The low
                // nibble is kept and the digit is shifted in, so typing A over 0x05 gives 0xA5.
                switch (m_CursorPosition.X & 3) {
                case 0:
                    new_data = (byte)(current_entry.m_SequenceTrack[track_index] & 0x0F);
                    new_data += (byte)(number_read << 4);
                    current_entry.m_SequenceTrack[track_index] = new_data;
                    break;
                case 1:
                    new_data = (byte)(current_entry.m_SequenceTrack[track_index] & 0xF0);
                    new_data += (byte)number_read;
                    current_entry.m_SequenceTrack[track_index] = new_data;
                    break;
                case 2:
                    new_data = (byte)(current_entry.m_SequenceTranspose[track_index] & 0x0F);
                    new_data += (byte)(number_read << 4);
                    current_entry.m_SequenceTranspose[track_index] = new_data;
                    break;
                case 3:
                    new_data = (byte)(current_entry.m_SequenceTranspose[track_index] & 0xF0);
                    new_data += (byte)number_read;
                    current_entry.m_SequenceTranspose[track_index] = new_data;
                    break;
                }
            }
        }

        internal void Render(Graphics gx, bool focus) {
            // Pixel offsets of the four digits inside a 43-pixel column: pattern digits at 0 and
            // 8, transpose digits at 19 and 27.
            int[] font_spaces = new int[] { 0, 8, 19, 27 };

            if (focus) {
                int ofs = font_spaces[m_CursorPosition.X & 3];
                ofs += (m_CursorPosition.X / 4) * 43;

                // The y position is fixed because the cursor row is always drawn on the centre
                // line. Example: X = 5 gives ofs 8 + 43 = 51, so the box sits at x 342.
                Rectangle rect = new Rectangle(291 + ofs, 60, 9, 9);
                gx.FillRectangle(m_EntryHilightBrush, rect);
            }

            // i = 0 is the cursor row at y 61; rows outside 0..m_LastSequenceEntry are skipped,
            // leaving blank lines at the ends.
            for (int i = -6; i < 7; ++i) {
                int seq_entry = m_CursorPosition.Y + i;
                if (seq_entry >= 0 && seq_entry <= m_LastSequenceEntry) {
                    SequenceListEntry sle = m_SequenceList[seq_entry];
                    int y = 61 + (i * 8);

                    String t = String.Format("{0:X2}", seq_entry);
                    TinyTrax.m_TrackTextFont.RenderString(t, 268, y, gx);

                    for (int j = 0; j < 8; ++j) {
                        int ofs = j * 43;

                        t = String.Format("{0:X2}", sle.m_SequenceTrack[j]);
                        TinyTrax.m_TrackTextFont.RenderString(t, 292 + ofs, y, gx);

                        t = String.Format("{0:X2}", sle.m_SequenceTranspose[j]);
                        TinyTrax.m_TrackTextFont.RenderString(t, 311 + ofs, y, gx);
                    }
                }
            }
        }

        internal void Save(BinaryWriter w) {
            // Header is a count byte, then the last-row byte, then every row regardless of how
            // many are in use.
            w.Write((byte)m_SequenceList.Length);
            w.Write((byte)m_LastSequenceEntry);

            for (int i = 0; i < m_SequenceList.Length; ++i)
                m_SequenceList[i].Save(w);
        }
        internal void Load(BinaryReader r, uint version) {
            // Files at or below version 0x01000000 have no last-row byte, so that value is
            // inferred; either way the cursor is clamped afterwards.
            if (version <= 0x01000000)
                LoadV01000000(r, version);
            else
                LoadCurrent(r, version);
            m_CursorPosition.Y = Math.Min(m_CursorPosition.Y, m_LastSequenceEntry);
        }

        private void LoadCurrent(BinaryReader r, uint version) {
            r.ReadByte(); // Ignore length
            m_LastSequenceEntry = r.ReadByte();
            for (int i = 0; i < m_SequenceList.Length; ++i)
                m_SequenceList[i].Load(r, version);
        }

        /// <summary>
        /// The last row in use is inferred as the first row whose eight pattern bytes are all zero;
        /// only pattern bytes are checked, not transpose. Example: rows 0-4 non-zero and row 5 all
        /// zero gives 5. If no row is empty, it stays 255.
        /// </summary>
        private void LoadV01000000(BinaryReader r, uint version) {
            r.ReadByte(); // Ignore length
            m_LastSequenceEntry = 255;
            for (int i = 0; i < m_SequenceList.Length; ++i) {
                m_SequenceList[i].Load(r, version);

                // Once an empty row has set the value below 255, later rows are still loaded but
                // no longer tested.
                if (m_LastSequenceEntry == 255) {
                    bool is_empty_row = true;

                    for (int j = 0; j < 8; ++j) {
                        if (m_SequenceList[i].m_SequenceTrack[j] != 0) {
                            is_empty_row = false;
                            break;
                        }
                    }

                    if (is_empty_row)
                        m_LastSequenceEntry = i;
                }
            }
        }
    }
}
