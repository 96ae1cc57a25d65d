/*
 * A progress bar whose PerformStep wraps past Maximum instead of stopping. For example, Value 98
 * with Step 5 and Maximum 100 gives 3.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	[ToolboxItem(false)]
	public class RollingProgressBar : ProgressBar
	{
		#region Public interface.
		public RollingProgressBar()
		{
		}

		public void PerformStep()
		{
			int newVal = Value + Step;
			if(newVal > Maximum)
			{
				newVal -= Maximum;
			}
			Value = newVal;
		}
		#endregion
		
	}
}
