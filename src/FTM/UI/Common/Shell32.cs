using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows.Interop;
using System.Windows;

namespace FTM.UI.Common
{
	#region Shell32 Enums
	/// <summary>
	/// Unknown is 0, so a default-initialised value reads as Unknown.
	/// </summary>
	public enum FTMClipboardObjectFormat
	{
		Unknown = 0,
		Note = 1,
	}

	[Author( "Sample, Alex" )]
	public enum DefaultViewType : int
	{
		/// <summary>
		/// Values are the Windows FVM folder view codes. This enum repeats a subset of
		/// FolderViewMode with identical numbers.
		/// </summary>
		Icons = 0x7029,      // FVM_ICON
		List = 0x702B,      // FVM_LIST
		Details = 0x702C,      // FVM_DETAILS
		Thumbnails = 0x702D,      // FVM_THUMBNAIL 
		Tiles = 0x702E,      // FVM_TILE
	}

	[Author( "Sample, Alex" )]
	public enum FolderViewMode : int
	{
		Default = 0x7028,  // FVM_AUTO = FVM_DEFAULT
		Icon = 0x7029,           // FVM_ICON
		SmallIcon = 0x702A,           // FVM_SMALLICON
		List = 0x702B,           // FVM_LIST
		Details = 0x702C,           // FVM_DETAILS
		Thumbnails = 0x702D,           // FVM_THUMBNAIL
		/// <summary>
		/// Title carries FVM_TILE (0x702E), the same value as DefaultViewType.Tiles.
		/// </summary>
		Title = 0x702E,           // FVM_TILE
		Thumbstrip = 0x702F,           // FVM_THUMBSTRIP
	}

	[Author( "Sample, Alex" )]
	public enum ChildFromPointFlags : int
	{
		/// <summary>
		/// Bit flags, combined with bitwise OR; CWP_ALL (0) skips nothing.
		/// </summary>
		CWP_ALL = 0x0000,
		CWP_SKIPINVISIBLE = 0x0001, // skips invisible children
		CWP_SKIPDISABLED = 0x0002, // skips disabled children
		CWP_SKIPTRANSPARENT = 0x0004, // skips transparent children
	}
	#endregion
}
