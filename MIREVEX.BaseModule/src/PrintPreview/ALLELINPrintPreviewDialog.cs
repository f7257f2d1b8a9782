using System;
using System.Windows.Forms;

namespace MIREVEX.UserControls.PrintPreview
{
    /// <summary>
    /// A print preview whose Print button doesn't print: it tells the owner (OnPrintSelected, to start its pages
    /// anew) and closes with DialogResult.OK, for the owner to print the document.
    /// </summary>
    public class ALLELINPrintPreviewDialog : PrintPreviewDialog
    {
        public delegate void OnPrintSelectedDelegate();

        private readonly OnPrintSelectedDelegate _onPrintSelected;

        public ALLELINPrintPreviewDialog(OnPrintSelectedDelegate onPrintSelected)
        {
            _onPrintSelected = onPrintSelected;

            foreach (Control control in Controls)
            {
                ToolStrip toolStrip = control as ToolStrip;
                if (toolStrip != null && toolStrip.Items.Count > 0)
                {
                    // the first button of the preview's tool strip is its Print button
                    ToolStripItem printButton = toolStrip.Items[0];
                    ToolStripButton newPrintButton = new ToolStripButton(printButton.Text, printButton.Image, PrintButton_Click)
                    {
                        DisplayStyle = printButton.DisplayStyle,
                        ToolTipText = printButton.ToolTipText
                    };
                    toolStrip.Items.RemoveAt(0);
                    toolStrip.Items.Insert(0, newPrintButton);
                    break;
                }
            }
        }

        private void PrintButton_Click(object sender, EventArgs e)
        {
            if (_onPrintSelected != null)
            {
                _onPrintSelected();
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
