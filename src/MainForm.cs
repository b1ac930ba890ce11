/*
 * Builds the editor window around one Scene and one Operator, turning menu items, mouse presses,
 * drags and keys into Operator calls. After each press, release, key or menu command, updateView
 * redraws the scene and brings the status line and property grid in line with the scene's
 * ClickMessage. The scene is loaded before the Operator is made, and it draws into the PictureBox
 * it is given. Mouse moves are passed on only while a button is held, and they do not refresh the
 * status line or the grid.
 */
namespace MelveTor
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ScenseBase;

    /// <summary>
    /// The main window: shows the plan and hands the mouse, keys and menus to the Operator.
    /// </summary>
    public class MainForm : Form
    {
        private Scene m_scene = new Scene();
        private Operator m_operator;
        private PictureBox m_view = new PictureBox { Dock = DockStyle.Fill };
        private PropertyGrid m_property = new PropertyGrid { Dock = DockStyle.Right, Width = 260, Visible = false };
        private Label m_status = new Label { Dock = DockStyle.Bottom, Height = 20 };

        /// <summary>
        /// Opens the plan file at path, if any.
        /// </summary>
        public MainForm(string path)
        {
            // With no path the scene starts empty; Load adds its objects to whatever the scene
            // already holds.
            if (path != null)
            {
                m_scene.Load(path);
            }
            m_operator = new Operator(m_scene);
            // Scene.draw returns at once while m_view is null, so nothing is shown until this is
            // set.
            m_scene.m_view = m_view;
            Text = "MelveTor";
            ClientSize = new Size(1100, 500);
            // KeyPreview lets the form's KeyDown handler see keys before the focused child control
            // does.
            KeyPreview = true;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem mode = new ToolStripMenuItem("Mode");
            // The strings go to ActCommand unchanged, and it matches them case-sensitively, so
            // "Move" would leave the mode as it was.
            foreach (string command in new[] { "select", "move", "Ration", "Scale" })
            {
                // Each iteration's command is captured separately, so each menu item sends its own
                // string.
                add(mode, command, () => m_operator.ActCommand(command));
            }
            // Sets move mode first, then the flag that makes the next move drag shift every
            // object; the flag is cleared once that drag ends.
            add(mode, "Move house", () =>
            {
                m_operator.ActCommand("move");
                m_scene.YYF_MoveHouse = true;
            });
            ToolStripMenuItem edit = new ToolStripMenuItem("Edit");
            add(edit, "Mirror", m_operator.JinXiang);
            add(edit, "Copy", m_operator.CopyObj);
            add(edit, "Bring to front", () => m_operator.SetCengJi(1));
            add(edit, "Send to back", () => m_operator.SetCengJi(-1));
            add(edit, "Lock", () => m_operator.AddLock(true));
            add(edit, "Unlock", () => m_operator.AddLock(false));
            add(edit, "Delete object", m_operator.DeleteObj);
            add(edit, "Delete selection", m_operator.delSelected);
            add(edit, "Rotate 90", () => m_operator.rotate(90));
            add(edit, "Scale x2", () => m_operator.scale(2));
            add(edit, "Scale x0.5", () => m_operator.scale(0.5f));
            add(edit, "Apply properties", () => m_operator.UpObjValue(false));
            add(edit, "Apply and close", () => m_operator.UpObjValue(true));
            menu.Items.Add(mode);
            menu.Items.Add(edit);

            // The view, added first, is docked last and fills what is left.
            Controls.Add(m_view);
            Controls.Add(m_property);
            Controls.Add(m_status);
            Controls.Add(menu);
            MainMenuStrip = menu;

            Shown += (s, e) => updateView();
            m_view.Resize += (s, e) => m_scene.draw();
            m_view.MouseDown += (s, e) =>
            {
                m_scene.Down_OriginalPT = e.Location;
                m_operator.mousedown(button(e), e.X, e.Y);
                updateView();
            };
            m_view.MouseMove += (s, e) =>
            {
                // Hover moves with no button held never reach the Operator. No redraw happens
                // here, so a drag is seen only through scene calls that draw for themselves.
                if (e.Button != MouseButtons.None)
                {
                    m_scene.Move_OriginalPT = e.Location;
                    m_operator.mousemove(button(e), e.X, e.Y);
                }
            };
            m_view.MouseUp += (s, e) =>
            {
                m_operator.mouseup(button(e), e.X, e.Y);
                updateView();
            };
            KeyDown += (s, e) =>
            {
                // Keys typed into the property window are its own.
                if (!m_property.ContainsFocus)
                {
                    m_operator.KeyDown(e.KeyCode.ToString());
                    updateView();
                }
            };
        }

        private void add(ToolStripMenuItem menu, string text, Action command)
        {
            menu.DropDownItems.Add(text, null, (s, e) =>
            {
                command();
                updateView();
            });
        }

        /// <summary>
        /// Any button that is neither right nor middle, extra buttons included, counts as LEFT.
        /// </summary>
        private static MOUSE_TYPE button(MouseEventArgs e)
        {
            return e.Button == MouseButtons.Right ? MOUSE_TYPE.RIGHT
                : e.Button == MouseButtons.Middle ? MOUSE_TYPE.MIDDLE : MOUSE_TYPE.LEFT;
        }

        /// <summary>
        /// Shows the mode and the picked object, and redraws the plan.
        /// </summary>
        private void updateView()
        {
            m_status.Text = m_operator.getoptype() + "   " + m_scene.ClickMessage.optype;
            m_property.SelectedObject = m_scene.ClickMessage.obj;
            // The grid hides when optype is empty, which closing the properties or deleting the
            // object brings about.
            m_property.Visible = m_scene.ClickMessage.optype != "";
            m_property.Refresh();
            m_scene.draw();
        }

        [STAThread]
        static void Main(string[] args)
        {
            // Only the first argument is used, and it is taken as the plan path.
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }
}
