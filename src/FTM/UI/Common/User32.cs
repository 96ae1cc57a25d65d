using System.Security;
using System.Windows.Interop;

namespace FTM.UI.Common
{
	#region user32

	public enum DialogChangeProperties
	{
		/// <summary>
		/// 0x0464 is 1124, which is WM_USER (0x0400) plus 100. CDM_FIRST shares this value with
		/// CDM_GETSPEC, and each later message adds one.
		/// </summary>
		CDM_FIRST = 0x0464, // WM_USER + 100
		CDM_GETSPEC = 0x0464, // implemented in parent dialog
		CDM_GETFILEPATH = 0x0465, // implemented in parent dialog
		CDM_GETFOLDERPATH = 0x0466, // implemented in parent dialog
		CDM_GETFOLDERIDLIST = 0x0467, // implemented in parent dialog
		CDM_SETCONTROLTEXT = 0x0468, // implemented in child dialog
		CDM_HIDECONTROL = 0x0469, // implemented in child dialog
		CDM_SETDEFEXT = 0x046A, // implemented in child dialog

	}


	/// <summary>
	/// 0xFFFFFDA7 is 2^32 minus 601, which is -601 as a 32-bit value. The long base type keeps
	/// these positive, and the codes count down from CDN_FIRST.
	/// </summary>
	public enum DialogChangeStatus : long
	{
		CDN_FIRST = 0xFFFFFDA7,
		CDN_INITDONE = 0xFFFFFDA7,
		CDN_SELCHANGE = 0xFFFFFDA6,
		CDN_FOLDERCHANGE = 0xFFFFFDA5,
		CDN_SHAREVIOLATION = 0xFFFFFDA4,
		CDN_HELP = 0xFFFFFDA3,
		CDN_FILEOK = 0xFFFFFDA2,
		CDN_TYPECHANGE = 0xFFFFFDA1,
	}

	#endregion

}
