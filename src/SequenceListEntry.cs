namespace TinyTrax {
    using System.IO;

    /// <summary>
    /// One row of the sequence list: a pattern number and a transpose byte for each track.
    /// </summary>
    class SequenceListEntry {
        internal byte[] m_SequenceTrack;
        internal byte[] m_SequenceTranspose;

        internal SequenceListEntry(int track_count) {
            m_SequenceTrack = new byte[track_count];
            m_SequenceTranspose = new byte[track_count];
        }

        internal void Save(BinaryWriter w) {
            w.Write(m_SequenceTrack);
            w.Write(m_SequenceTranspose);
        }
        internal void Load(BinaryReader r, uint version) {
            m_SequenceTrack = r.ReadBytes(m_SequenceTrack.Length);
            m_SequenceTranspose = r.ReadBytes(m_SequenceTranspose.Length);
        }
    }
}
