/*
 * Holds the plan's objects in millimetres at m_mmPerPixel and maps screen points to plan points
 * through the view offset MoveScenePos. Selection is kept as a flag on each object. Hit tests turn
 * the point back by the object's angle so an axis-aligned rectangle can be tested, and they store
 * the hit point in m_lastPt, which Move measures its first step from. Edits act on selected
 * objects that are not locked, and draw renders every object into a new bitmap shown in m_view.
 * Operators are kept by name, and the constructor registers two ObjOperater instances.
 */
namespace ScenseBase
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using MelveTor;

    /// <summary>
    /// A plan in millimetres shown in a PictureBox. A screen point p stands for
    /// (ScreenXtoMM(p.X) - MoveScenePos.X, ScreenYtoMM(p.Y) - MoveScenePos.Y).
    /// </summary>
    public class Scene
    {
        public bool isSelectGroup;
        public bool YYF_MoveHouse;
        public bool isMoveScene;
        public OP_STATE OpState;
        /// <summary>
        /// Screen points of the last press and move, set by the window.
        /// </summary>
        public PointF Down_OriginalPT;
        public PointF Move_OriginalPT;
        /// <summary>
        /// View offset in millimetres.
        /// </summary>
        public PointF MoveScenePos;
        public ClickMessage ClickMessage = new ClickMessage();
        public List<SceneObj> m_objs = new List<SceneObj>();
        /// <summary>
        /// Millimetres per screen pixel: 120 px is 1200 mm, and draw divides by this to get back to
        /// pixels.
        /// </summary>
        public float m_mmPerPixel = 10;
        public PictureBox m_view;

        private Dictionary<string, BaseOperate> m_operates = new Dictionary<string, BaseOperate>();
        private BaseOperate m_curOperate;
        private Pen m_selectPen = new Pen(Color.Blue, 3);

        /// <summary>
        /// Screen point of the last hit or move.
        /// </summary>
        private PointH m_lastPt;

        public Scene()
        {
            // Both names get an ObjOperater, so rooms and furniture are edited by the same code.
            new ObjOperater(this, "ObjOperater");
            new ObjOperater(this, "RoomOperater");
        }

        public void addOperator(string name, BaseOperate op)
        {
            // The indexer replaces any operator already stored under name.
            m_operates[name] = op;
        }

        public BaseOperate getOperator(string name)
        {
            // An unknown name throws KeyNotFoundException.
            return m_operates[name];
        }

        public void setcuroperate(string name)
        {
            m_curOperate = getOperator(name);
        }

        public BaseOperate getcuroperate()
        {
            return m_curOperate;
        }

        public string getOpClassName(string className)
        {
            // "Room" gives "RoomOperater", which is registered. A class such as "Sofa" has no
            // "SofaOperater" and falls back to "ObjOperater".
            string name = className + "Operater";
            return m_operates.ContainsKey(name) ? name : "ObjOperater";
        }

        public float ScreenXtoMM(float x)
        {
            // This only scales; callers subtract MoveScenePos themselves.
            return x * m_mmPerPixel;
        }

        public float ScreenYtoMM(float y)
        {
            return y * m_mmPerPixel;
        }

        /// <summary>
        /// The plan point under a screen point, turned by -Angle about the centre of obj.
        /// </summary>
        private PointF toLocal(SceneObj obj, PointH pt)
        {
            RectangleF r = obj.Rect;
            float cx = r.X + r.Width / 2;
            float cy = r.Y + r.Height / 2;
            // With an offset of (200,-100) mm, screen x 155 gives 1550 - 200 = 1350 mm before the
            // centre is subtracted.
            float dx = ScreenXtoMM(pt.X) - MoveScenePos.X - cx;
            float dy = ScreenYtoMM(pt.Y) - MoveScenePos.Y - cy;
            // Turning the point back by the object's angle lets the unturned Rect be tested. For
            // the sofa turned 90 degrees about (1200,1100), screen (138,110) becomes (1200,920),
            // which is outside it.
            double a = -obj.Angle * Math.PI / 180;
            return new PointF((float)(cx + dx * Math.Cos(a) - dy * Math.Sin(a)),
                              (float)(cy + dx * Math.Sin(a) + dy * Math.Cos(a)));
        }

        private static bool within(SceneObj obj, PointF p, float grow)
        {
            RectangleF r = obj.Rect;
            // A positive grow widens the rectangle by that much on every side, and a negative one
            // shrinks it.
            r.Inflate(grow, grow);
            return r.Contains(p);
        }

        private IEnumerable<SceneObj> topFirst()
        {
            // OrderBy keeps list order among equal layers, so after Reverse the highest layer
            // comes first and, within a layer, the last listed object.
            return m_objs.OrderBy(o => o.CengJi).Reverse();
        }

        /// <summary>
        /// Hit test of furniture within tol mm; without isSelect only of the selection.
        /// </summary>
        public Hitinfo isHit(PointH pt, float tol, bool isSelect)
        {
            // Rooms are left out, and without isSelect only furniture that is already selected can
            // be hit.
            SceneObj hit = topFirst().FirstOrDefault(o => o.ClassName != "Room"
                && (isSelect || o.Selected) && within(o, toLocal(o, pt), tol));
            if (isSelect)
            {
                // When selecting, the hit object alone ends up selected, and a miss clears the
                // whole selection.
                m_objs.ForEach(o => o.Selected = o == hit);
            }
            if (hit == null)
            {
                return null;
            }
            // m_lastPt changes only on a hit.
            m_lastPt = pt;
            return new Hitinfo { m_hitobject = hit };
        }

        /// <summary>
        /// Whether pt lies within tol mm of the outline of a room.
        /// </summary>
        public bool isInselectRoom(PointH pt, float tol, bool isSelect)
        {
            // The point must be inside the rectangle grown by tol but not inside the one shrunk by
            // tol, a band 2·tol wide along the walls, so a press well inside the room misses it.
            SceneObj room = topFirst().FirstOrDefault(o => o.ClassName == "Room"
                && within(o, toLocal(o, pt), tol) && !within(o, toLocal(o, pt), -tol));
            if (room == null)
            {
                return false;
            }
            if (isSelect)
            {
                // Unlike isHit, a miss here leaves the selection as it was.
                m_objs.ForEach(o => o.Selected = o == room);
            }
            m_lastPt = pt;
            return true;
        }

        public void clearSelectRooms()
        {
            foreach (SceneObj o in m_objs.Where(r => r.ClassName == "Room"))
            {
                o.Selected = false;
            }
        }

        public void cancelSelect()
        {
            m_objs.ForEach(o => o.Selected = false);
            OpState = OP_STATE.NONE_STATE;
        }

        /// <summary>
        /// Selects the objects that lie wholly inside a screen rectangle.
        /// </summary>
        public void onhitrect(RectangleF rect)
        {
            // The box is converted like a point; its width and height are only scaled, since the
            // offset cancels out of a size.
            RectangleF mm = new RectangleF(ScreenXtoMM(rect.X) - MoveScenePos.X,
                ScreenYtoMM(rect.Y) - MoveScenePos.Y, ScreenXtoMM(rect.Width), ScreenYtoMM(rect.Height));
            // Only objects whose unturned Rect lies wholly inside the box are selected; partial
            // overlap and the angle are ignored.
            m_objs.ForEach(o => o.Selected = mm.Contains(o.Rect));
            OpState = m_objs.Any(o => o.Selected) ? OP_STATE.SELECT_STATE : OP_STATE.NONE_STATE;
            draw();
        }

        private static void offset(SceneObj obj, float dx, float dy)
        {
            RectangleF r = obj.Rect;
            // RectangleF is a value type, so a copy is moved and then assigned back.
            r.Offset(dx, dy);
            obj.Rect = r;
        }

        private IEnumerable<SceneObj> unlocked()
        {
            return selected().Where(o => !o.Locked);
        }

        public void Move(PointH p)
        {
            foreach (SceneObj o in unlocked())
            {
                // Each step adds the pixel change since m_lastPt, converted to mm (10 px gives 100
                // mm), and m_lastPt then moves on so no step is counted twice.
                offset(o, ScreenXtoMM(p.X - m_lastPt.X), ScreenYtoMM(p.Y - m_lastPt.Y));
            }
            m_lastPt = p;
        }

        public void YYF_MoveAllObj(PointH startPT, PointH endPT)
        {
            // Locked and unselected objects move as well.
            m_objs.ForEach(o => offset(o, ScreenXtoMM(endPT.X - startPT.X), ScreenYtoMM(endPT.Y - startPT.Y)));
        }

        public void rotate(float angle)
        {
            foreach (SceneObj o in unlocked())
            {
                // Angles add up without being wrapped.
                o.Angle += angle;
            }
            draw();
        }

        public void scale(float scale)
        {
            foreach (SceneObj o in unlocked())
            {
                RectangleF r = o.Rect;
                // Scaling keeps the centre fixed: (1000,1000,400,200) scaled by 2 gives x = 1000 +
                // 400·(1-2)/2 = 800, y = 900, and a size of 800 by 400.
                o.Rect = new RectangleF(r.X + r.Width * (1 - scale) / 2, r.Y + r.Height * (1 - scale) / 2,
                    r.Width * scale, r.Height * scale);
            }
            draw();
        }

        public void delSelectObject(bool isAll)
        {
            // With isAll set, locked objects are removed too.
            m_objs.RemoveAll(o => o.Selected && (isAll || !o.Locked));
            draw();
        }

        public List<SceneObj> selected()
        {
            // Returns a new list, so callers can change flags or m_objs while walking it.
            return m_objs.Where(o => o.Selected).ToList();
        }

        public void draw()
        {
            if (m_view == null)
            {
                return;
            }
            // Bitmap rejects a zero size, which a minimized view would give.
            Bitmap bmp = new Bitmap(Math.Max(1, m_view.Width), Math.Max(1, m_view.Height));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                // The lowest layer is drawn first so higher layers paint over it, the reverse of
                // the order the hit tests use.
                foreach (SceneObj o in m_objs.OrderBy(s => s.CengJi))
                {
                    RectangleF r = o.Rect;
                    g.ResetTransform();
                    // Moves the origin to the object's centre in pixels, the inverse of the
                    // mapping in toLocal.
                    g.TranslateTransform((r.X + r.Width / 2 + MoveScenePos.X) / m_mmPerPixel,
                                         (r.Y + r.Height / 2 + MoveScenePos.Y) / m_mmPerPixel);
                    g.RotateTransform(o.Angle);
                    // The flip is applied in the turned frame, mirroring across the object's own
                    // vertical axis.
                    g.ScaleTransform(o.Mirror ? -1 : 1, 1);
                    float w = r.Width / m_mmPerPixel;
                    float h = r.Height / m_mmPerPixel;
                    // Rooms get only an outline, with no fill.
                    if (o.ClassName != "Room")
                    {
                        g.FillRectangle(Brushes.BurlyWood, -w / 2, -h / 2, w, h);
                    }
                    g.DrawRectangle(o.Selected ? m_selectPen : Pens.Black, -w / 2, -h / 2, w, h);
                    g.DrawString(o.Name, SystemFonts.DefaultFont, Brushes.Black, new RectangleF(-w / 2, -h / 2, w, h));
                }
            }
            // The old image is disposed only after the new one is in place.
            Image old = m_view.Image;
            m_view.Image = bmp;
            if (old != null)
            {
                old.Dispose();
            }
        }

        /// <summary>
        /// Adds the objects of a plan file: one a line, "ClassName Name X Y Width Height" in
        /// millimetres; a line with fewer fields is skipped.
        /// </summary>
        public void Load(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                // Runs of spaces count as a single separator.
                string[] f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 6)
                {
                    continue;
                }
                // Fields after the sixth are ignored. InvariantCulture reads "450.5" with a
                // decimal point in any locale, and a field that is not a number throws
                // FormatException.
                float[] n = f.Skip(2).Take(4).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                // Angle, layer, lock and selection start at their defaults.
                m_objs.Add(new SceneObj { ClassName = f[0], Name = f[1], Rect = new RectangleF(n[0], n[1], n[2], n[3]) });
            }
        }
    }
}
