/*
 * Builds a child-form panel holding a toolbar with edit and delete buttons above a two-column
 * list. The user can change the panel's height by dragging its top edge. Each button's text is
 * painted grey unless the button is selected or the list has focus. The list's focus events switch
 * the inherited title and label between dark and light colours, then refresh the toolbar so the
 * buttons repaint. The 3-pixel top padding leaves a strip free of child controls, where the panel
 * itself gets the mouse events that set the sizing cursor and drive the resize.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Minolio.SoundProcessor.Properties;
using Minolio.SoundProcessor.GUI.Primitives;

namespace Minolio.SoundProcessor.GUI.Templates
{
    /// <summary>
    /// CommentsToolTemplate
    /// Шаблон панели инструментов с комментариями
    /// </summary>
    internal class CommentsToolTemplate : ChildFormTemplate
    {
        protected ToolStripButton editButton;

        protected ToolStripButton deleteButton;
        protected ToolStrip controls;

		protected Primitives.ListView listView;
		
        public CommentsToolTemplate()
        {
            //
            // CommentsToolTemplate
            // 
            TabStop = true;

            //
            // icon
            // 
            this.icon.Image = Resources.Document16x16;

            // 
            // editButton
            // 
            this.editButton = new ToolStripButton(Minolio.SoundProcessor.Properties.Resources.Pencil16x16);
            this.editButton.AutoToolTip = false;
            this.editButton.ForeColor = Color.Gray;
            this.editButton.Paint += 
			       delegate(System.Object sender, PaintEventArgs e) 
				   { 
					    // Recomputed on every paint, so the colour follows hover and list focus
					    // whenever the toolbar is repainted.
					    editButton.ForeColor = editButton.Selected ? Color.Black :
						    (listView.Focused ? Color.Black : Color.Gray);
				   };

            // 
            // deleteButton
            // 
            this.deleteButton = new ToolStripButton(Minolio.SoundProcessor.Properties.Resources.Delete16x16);
            this.deleteButton.AutoToolTip = false;
            this.deleteButton.ForeColor = System.Drawing.Color.Gray;
            this.deleteButton.Paint += 
			       delegate(System.Object sender, PaintEventArgs e) 
				   { 
					    deleteButton.ForeColor = deleteButton.Selected ? Color.Black :
						    (listView.Focused ? Color.Black : Color.Gray);
				   };

	        //
	        //controls
	        //
	        controls = new ToolStrip();
	        controls.GripStyle = ToolStripGripStyle.Hidden;
	        controls.RenderMode = ToolStripRenderMode.System;
	        controls.CanOverflow = false;
	        controls.Size = new Size(586, 25);
	        controls.Items.Add(editButton);
            controls.Items.Add(deleteButton);
	        Controls.Add(controls);

            // 
            // listView
            // 
			listView = new Primitives.ListView();
			listView.Columns.Add("", 500);
			listView.Columns.Add("", 200);
            listView.Dock = DockStyle.Fill;
            listView.FullRowSelect = true;
            listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            // Items can be renamed in place and only one can be selected at a time; both column
            // headers are empty strings.
            listView.LabelEdit = true;
            listView.MultiSelect = false;
            listView.Size = new Size(726, 178);
			listView.SmallImageList = new ImageList();
			listView.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
			listView.SmallImageList.ImageSize = new Size(16, 16);
            listView.SmallImageList.Images.Add(Resources.Right16x16);
            listView.UseCompatibleStateImageBehavior = false;
            listView.View = View.Details;
            listView.GotFocus += 
			       delegate(System.Object sender, EventArgs e) 
				   { 
					    title.BackColor = Color.Black;
						label.ForeColor = Color.White;
						// Refreshing the toolbar repaints both buttons, so their Paint handlers
						// pick up the new focus state.
						controls.Refresh();
				   };
            listView.LostFocus += 
			       delegate(System.Object sender, EventArgs e) 
				   { 
					    title.BackColor = Color.Silver;
						label.ForeColor = Color.Gray;
						controls.Refresh();
				   };
            Controls.Add(listView);

            //
            // CommentsToolTemplate
            // 
            Padding = new Padding(0, 3, 0, 0);
            Margin = new Padding(0);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Resize
            if (e.Button == MouseButtons.Left)
            {
                // Dragging with the left button resizes from the top edge: the new height grows as
                // the cursor moves up, clamped to the minimum and maximum sizes; a maximum height
                // of 0 sets no limit.
                int newHeight = Height - e.Location.Y;
                
                if (newHeight < MinimumSize.Height)
                    newHeight = MinimumSize.Height;
                
                if (MaximumSize.Height > 0 && newHeight > MaximumSize.Height)
                    newHeight = MaximumSize.Height;
                
                Size = new Size(Size.Width, newHeight);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            
            // Shows the vertical sizing cursor while the mouse is over the panel's uncovered
            // strip; leaving restores the default.
            Cursor = Cursors.SizeNS;
        }
        
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            
            Cursor = Cursors.Default;
        }
    }
}
