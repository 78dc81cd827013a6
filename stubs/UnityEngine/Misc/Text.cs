// Part of the stand-in of the Unity engine: Font, FontStyle, TextAnchor, CharacterInfo (glyph widths are estimates).
namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance;
    }

    public sealed class Font : Object
    {
        // No glyphs to render: every character is available at once.
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

        // The same plain estimate as Text's sizes: a Latin character half the size wide, a CJK one the full size.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { index = ch, size = size, advance = ch >= 0x2E80 ? size : (size + 1) / 2 };
            return true;
        }
    }
}
