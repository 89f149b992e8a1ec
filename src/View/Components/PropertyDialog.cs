/*
 * A fixed-size, centered dialog that lists property and value pairs in a two-column, single-select
 * details list. Callers clear it with ClearList and fill it row by row with AddProperty; the close
 * button shuts it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Minolio.SoundProcessor.View.Components
{
    public class PropertyDialog : Form
    {
        public Button CloseButton;
        public ListView Table;

        public PropertyDialog()
        {
            ClientSize = new Size(359, 276);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            Table = new ListView();
            // The columns get widths but no header text; 140 + 180 = 320 fits inside the 335-pixel
            // list.
            ColumnHeader propertyColumn = new ColumnHeader();
            propertyColumn.Width = 140;
            ColumnHeader valueColumn = new ColumnHeader();
            valueColumn.Width = 180;
            Table.Columns.Add(propertyColumn);
            Table.Columns.Add(valueColumn);
            Table.FullRowSelect = true;
            Table.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            Table.Location = new Point(12, 12);
            Table.MultiSelect = false;
            Table.TabIndex = 1;
            Table.ShowItemToolTips = true;
            Table.Size = new Size(335, 223);
            Table.UseCompatibleStateImageBehavior = false;
            // Details view is what makes the two columns and each row's sub-item visible.
            Table.View = System.Windows.Forms.View.Details;
            Controls.Add(Table);

            CloseButton = new Button();
            CloseButton.Location = new Point(272, 241);
            CloseButton.Size = new Size(75, 23);
            CloseButton.TabIndex = 0;
            CloseButton.Click += (sender, e) =>
            {
                Close();
            };
            Controls.Add(CloseButton);
        }

        public void ClearList()
        {
            Table.Items.Clear();
        }

        public void AddProperty(string property, string value)
        {
            // The property fills the first column and the value becomes the second-column
            // sub-item; rows are appended in call order and duplicate names are not merged.
            ListViewItem lvItem = new ListViewItem(property);
            lvItem.SubItems.Add(value);
            Table.Items.Add(lvItem);
        }
    }
}
