using System;
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Shared.WinForms
{
    /// <summary>
    /// A dialog of special characters; clicking one raises SymbolSelected with it.
    /// </summary>
    public class SymbolsDialog2 : Form
    {
        private const string Symbols =
            "ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØŒÙÚÛÜÝÞß" +
            "àáâãäåæçèéêëìíîïðñòóôõöøœùúûüýþÿ" +
            "ĀāĂăĄąĆćČčĎďĘęĚěĞğŁłŃńŇňŐőŘřŚśŠšŢţŤťŮůŰűŹźŻżŽž" +
            "¡¿«»‹›„“”‘’–—…•†‡§¶©®™°±×÷¼½¾¹²³€£¥¢";

        public event EventHandler<EventArgs<string>> SymbolSelected;

        public SymbolsDialog2()
        {
            Text = GlobalStrings.SymbolsTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(32 * 16 + 16, 0);

            var grid = new FlowLayoutPanel { Location = new Point(8, 8), Width = 32 * 16, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            foreach (char symbol in Symbols)
            {
                var button = new Button { Text = symbol.ToString(), Size = new Size(30, 30), Margin = new Padding(1), Name = "symbol" + (int)symbol };
                button.Click += (sender, e) => SymbolSelected?.Invoke(this, new EventArgs<string>(((Button)sender).Text));
                grid.Controls.Add(button);
            }
            Controls.Add(grid);

            var close = new Button { Text = GlobalStrings.Close, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Controls.Add(close);
            CancelButton = close;
            ClientSize = new Size(ClientSize.Width, grid.PreferredSize.Height + close.Height + 24);
            close.Location = new Point(ClientSize.Width - close.Width - 8, ClientSize.Height - close.Height - 8);
        }
    }
}
