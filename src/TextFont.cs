namespace TinyTrax {
    using System;
    using System.Drawing;

    /// <summary>
    /// Text of both lists: each character is drawn in its own 8-pixel-wide cell, so the lists'
    /// pixel offsets and 9x9 highlight boxes line up with the characters.
    /// </summary>
    class TextFont {
        private Font m_Font;
        private SolidBrush m_Brush;

        internal TextFont() {
            m_Font = new Font(FontFamily.GenericMonospace, 11, GraphicsUnit.Pixel);
            m_Brush = new SolidBrush(Color.Black);
        }

        internal void RenderString(String text, int x, int y, Graphics gx) {
            for (int i = 0; i < text.Length; ++i)
                gx.DrawString(text[i].ToString(), m_Font, m_Brush, x + (i * 8), y, StringFormat.GenericTypographic);
        }
    }
}
