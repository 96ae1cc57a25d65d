/*
 * Declares an editor contract for preference-change notifications and a small value type that
 * holds two public integers.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using System.Media;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows;


namespace FTM.UI.Common
{
#pragma warning disable 0659 
	public interface INotesEditor
	{
		void PreferencesChanged(ProgramSettingsInfoChanged.SettingsChanged info);
	}

	/// <summary>
	/// Both fields are public and mutable, and a default instance holds zero in each.
	/// </summary>
	public struct IntPair { public int a; public int b; }
}
#pragma warning restore 0659
