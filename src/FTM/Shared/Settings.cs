/*
 * Gives the shared controls typed, user-scoped settings. Each property reads and writes the base
 * class's value store under its own property name, so renaming a property changes the stored key.
 * A value that was never set comes from the string in its DefaultSettingValue attribute.
 */
using System.Configuration;
using System.Drawing;

namespace FTM.Shared
{
    /// <summary>
    /// The application's user settings that the shared controls read and write.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One instance serves the whole program, wrapped by Synchronized. The toolbar colour table
        /// reads it each time a colour is asked for.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The default string gives red, green and blue, which the Color type converter turns into
        /// a Color.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("232, 238, 247")]
        public Color ControlLightColor
        {
            get { return (Color)this[nameof(ControlLightColor)]; }
            set { this[nameof(ControlLightColor)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("204, 220, 238")]
        public Color ControlColor
        {
            get { return (Color)this[nameof(ControlColor)]; }
            set { this[nameof(ControlColor)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("158, 178, 201")]
        public Color ControlDarkColor
        {
            get { return (Color)this[nameof(ControlDarkColor)]; }
            set { this[nameof(ControlDarkColor)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("128, 128, 128")]
        public Color ControlTextSoft
        {
            get { return (Color)this[nameof(ControlTextSoft)]; }
            set { this[nameof(ControlTextSoft)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public float NotesZoomFactor
        {
            get { return (float)this[nameof(NotesZoomFactor)]; }
            set { this[nameof(NotesZoomFactor)] = value; }
        }
    }
}
