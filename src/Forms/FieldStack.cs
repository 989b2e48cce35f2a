using System.Windows.Forms;

namespace TELRERIX.Forms
{
    /// <summary>
    /// Stacks captioned text boxes down a dialog, the way the request forms stack their fields.
    /// </summary>
    static class FieldStack
    {
        public static TextBox Add(Control parent, string caption, string name, ref int y)
        {
            Label label = new Label();
            label.Location = new System.Drawing.Point(15, y);
            label.AutoSize = true;
            label.Text = caption;
            TextBox box = new TextBox();
            box.Location = new System.Drawing.Point(15, y + 15);
            box.Name = name;
            box.Width = 250;
            parent.Controls.Add(label);
            parent.Controls.Add(box);
            y += 45;
            return box;
        }
    }
}
