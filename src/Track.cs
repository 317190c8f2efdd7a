/*
 * Holds one pattern as 32 NoteData rows and turns it into a fixed block of bytes and back. Save
 * writes seven bytes per row, so each pattern takes 32 × 7 = 224 bytes. Load reads the same fields
 * in the same order into the rows that already exist, and CopyFrom chains the two through memory.
 */
namespace TinyTrax {
    using System.IO;

    /// <summary>
    /// One pattern of 32 rows.
    /// </summary>
    class Track {
        internal NoteData[] m_TrackEntry;

        internal Track() {
            // Every slot gets a NoteData here because Load writes into existing rows and never
            // creates them.
            m_TrackEntry = new NoteData[32];
            for (int i = 0; i < m_TrackEntry.Length; ++i)
                m_TrackEntry[i] = new NoteData();
        }

        /// <summary>
        /// Copies the values of every row through Save and Load, so the two patterns share no
        /// rows afterwards.
        /// </summary>
        internal void CopyFrom(Track track) {
            MemoryStream stream = new MemoryStream();
            track.Save(new BinaryWriter(stream));
            // Rewind after writing, or Load would start at the end of the stream and fail.
            stream.Position = 0;
            Load(new BinaryReader(stream), 0);
        }

        internal void Save(BinaryWriter w) {
            foreach (NoteData nd in m_TrackEntry) {
                w.Write(nd.m_Note);
                w.Write(nd.m_Waveform);
                w.Write(nd.m_Envelope);
                w.Write(nd.m_Volume);
                // The bool takes one byte, which keeps each row at seven bytes.
                w.Write(nd.m_Hold);
                w.Write(nd.m_Command);
                w.Write(nd.m_CommandData);
            }
        }
        internal void Load(BinaryReader r, uint version) {
            foreach (NoteData nd in m_TrackEntry) {
                nd.m_Note = r.ReadByte();
                nd.m_Waveform = r.ReadByte();
                nd.m_Envelope = r.ReadByte();
                nd.m_Volume = r.ReadByte();
                nd.m_Hold = r.ReadBoolean();
                nd.m_Command = r.ReadByte();
                nd.m_CommandData = r.ReadByte();
            }
        }
    }
}
