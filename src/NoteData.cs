namespace TinyTrax {
    /// <summary>
    /// One row of a pattern. It is a class, so TrackList edits a row through a local variable.
    /// </summary>
    class NoteData {
        // 0 is no note; n is semitone n - 1.
        internal byte m_Note;
        internal byte m_Waveform;
        internal byte m_Envelope;
        internal byte m_Volume;
        internal bool m_Hold;
        internal byte m_Command;
        internal byte m_CommandData;
    }
}
