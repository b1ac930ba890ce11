namespace ScenseBase
{
    using System.Drawing;

    /// <summary>
    /// Mouse button of an event.
    /// </summary>
    public enum MOUSE_TYPE { LEFT, RIGHT, MIDDLE }

    /// <summary>
    /// Mode of the operator.
    /// </summary>
    public enum Operator_Type { OPT_SELECT, OPT_MOVE, OPT_ROTATE, OPT_SCALE, OPT_INSERT, OPT_NEW }

    /// <summary>
    /// Whether the scene holds a box selection.
    /// </summary>
    public enum OP_STATE { NONE_STATE, SELECT_STATE }

    /// <summary>
    /// A point in screen coordinates.
    /// </summary>
    public class PointH
    {
        public float X;
        public float Y;

        public PointH(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static implicit operator PointF(PointH p)
        {
            return new PointF(p.X, p.Y);
        }
    }

    /// <summary>
    /// The object a press hit.
    /// </summary>
    public class Hitinfo
    {
        public SceneObj m_hitobject;
    }

    /// <summary>
    /// What the last press picked; the property window shows obj while optype is not empty.
    /// </summary>
    public class ClickMessage
    {
        public string optype = "";
        public SceneObj obj;
    }

    /// <summary>
    /// One object of the plan, in millimetres.
    /// </summary>
    public class SceneObj
    {
        public string ClassName { get; set; }
        public string Name { get; set; }
        public RectangleF Rect { get; set; }
        /// <summary>
        /// Rotation in degrees about the centre of Rect.
        /// </summary>
        public float Angle { get; set; }
        public bool Mirror { get; set; }
        /// <summary>
        /// Layer: higher layers are drawn over and hit before lower ones.
        /// </summary>
        public int CengJi { get; set; }
        public bool Locked { get; set; }
        public bool Selected { get; set; }

        public SceneObj Clone()
        {
            return (SceneObj)MemberwiseClone();
        }
    }
}
