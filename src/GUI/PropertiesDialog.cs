/*
 * Shows a fixed-size dialog listing name and value pairs in a two-column list, with an OK button
 * that closes it. Callers clear the list, add rows with AddProperty, and call RefreshInterface.
 * That call replaces the English caption and column headers with the active language's strings.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Minolio.SoundProcessor.Settings;

namespace Minolio.SoundProcessor.GUI
{
    public class PropertiesDialog : Form
    {
        Button bOK;
        ListView properties;

        public PropertiesDialog()
        {
            ClientSize = new Size(359, 276);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            properties = new ListView();
            ColumnHeader property = new ColumnHeader();
            property.Text = "Property";
            property.Width = 140;
            ColumnHeader value = new ColumnHeader();
            value.Text = "Value";
            value.Width = 180;
            properties.Columns.Add(property);
            properties.Columns.Add(value);
            properties.FullRowSelect = true;
            properties.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            properties.Location = new Point(12, 12);
            properties.MultiSelect = false;
            // The list has tab index 1 and OK has 0, so OK takes focus first when the dialog
            // opens.
            properties.TabIndex = 1;
            properties.ShowItemToolTips = true;
            properties.Size = new Size(335, 223);
            properties.UseCompatibleStateImageBehavior = false;
            properties.View = View.Details;
            Controls.Add(properties);

            bOK = new Button();
            bOK.Location = new Point(272, 241);
            bOK.Size = new Size(75, 23);
            bOK.TabIndex = 0;
            bOK.Text = "OK";
            // OK only closes the form and sets no DialogResult, so a modal caller sees Cancel.
            bOK.Click += delegate (Object sender, EventArgs e)
            {
                Close();
            };
            Controls.Add(bOK);
        }
        
        public void RefreshInterface()
        {
            Text = Global.Languages[Global.LanguageIndex].PD_Properties;
            properties.Columns[0].Text = Global.Languages[Global.LanguageIndex].PD_Property;
            properties.Columns[1].Text = Global.Languages[Global.LanguageIndex].PD_Value;
        }
        
        public void ClearList()
        {
            properties.Items.Clear();
        }
        
        public void AddProperty(string property, string value)
        {
            // The property name fills the first column, and the value is added as a subitem shown
            // in the second.
            ListViewItem item = new ListViewItem(property);
            item.SubItems.Add(value);
            
            properties.Items.Add(item);
        }
    }
}
