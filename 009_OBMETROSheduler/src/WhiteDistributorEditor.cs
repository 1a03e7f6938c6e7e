/*
 * Shows the current distributor ids in a modal text box, one per line, and on OK returns a new
 * list built from the lines that parse as whole numbers; any other dialog result returns the value
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

namespace OBMETRO.Sheduler
{
    /// <summary>
    /// Edits the white list of distributors in the settings grid: one distributor id per line;
    /// lines that are not numbers are dropped.
    /// </summary>
    public class WhiteDistributorEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A value that is not a sequence of long, including null, opens with an empty text
            // box.
            var list = value as IEnumerable<long> ?? new List<long>();
            using (var form = new Form { Text = "Дистрибьюторы", Width = 300, Height = 400, StartPosition = FormStartPosition.CenterParent })
            {
                var text = new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Text = string.Join(Environment.NewLine, list) };
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(text);
                form.Controls.Add(ok);
                // Closing the window without pressing OK returns the value exactly as it was
                // passed in.
                if (form.ShowDialog() != DialogResult.OK)
                    return value;
                long id = 0;
                // Each line is trimmed, kept only if TryParse accepts it, and then parsed again.
                // Order and duplicates are kept, so the lines " 12", "abc" and "12" give [12, 12].
                return text.Lines.Where(line => long.TryParse(line.Trim(), out id)).Select(line => long.Parse(line.Trim())).ToList();
            }
        }
    }
}
