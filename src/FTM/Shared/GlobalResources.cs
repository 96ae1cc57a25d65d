using System.Drawing;
using System.IO;

namespace FTM.Shared
{
    /// <summary>
    /// The application's shared images. The art is not part of this library: each image is a blank
    /// 16 x 16 placeholder.
    /// </summary>
    public static class GlobalResources
    {
        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }

        public static Bitmap notes_bold_enabled => Blank();

        public static Bitmap notes_bullets_enabled => Blank();

        public static Bitmap notes_italic_enabled => Blank();

        public static Bitmap notes_lock_enabled => Blank();

        public static Bitmap notes_personal_note => Blank();

        public static Bitmap notes_personal_note_wText => Blank();

        public static Bitmap notes_research_note => Blank();

        public static Bitmap notes_research_note_wText => Blank();

        public static Bitmap notes_specialChar_enabled => Blank();

        public static Bitmap notes_spelling_enabled => Blank();

        public static Bitmap notes_underline_enabled => Blank();

        public static Bitmap print_sm => Blank();

        /// <summary>
        /// The grab (drag) cursor: the bytes of a blank 32 x 32 cursor file.
        /// </summary>
        public static byte[] grab
        {
            get
            {
                using (var stream = typeof(GlobalResources).Assembly.GetManifestResourceStream("FTM.Shared.grab.cur"))
                using (var bytes = new MemoryStream())
                {
                    stream.CopyTo(bytes);
                    return bytes.ToArray();
                }
            }
        }
    }
}
