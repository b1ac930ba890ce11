namespace MelveTor
{
    using System.Drawing;
    using System.Linq;
    using ScenseBase;

    /// <summary>
    /// Operator of objects and rooms: edits the scene's selected objects.
    /// </summary>
    public class ObjOperater : BaseOperate
    {
        /// <summary>
        /// X of the last press or move.
        /// </summary>
        private int m_lastX;

        public ObjOperater(Scene sc, string name) :
            base(sc, name)
        {
        }

        /// <summary>
        /// A left press picks the first selected object.
        /// </summary>
        public override void mousedown(MOUSE_TYPE mousetype, int x, int y)
        {
            SceneObj obj = m_scene.selected().FirstOrDefault();
            if (mousetype == MOUSE_TYPE.LEFT && obj != null)
            {
                m_scene.ClickMessage.optype = obj.ClassName;
                m_scene.ClickMessage.obj = obj;
            }
            m_lastX = x;
        }

        /// <summary>
        /// A left drag edits the selection by the mode of the scene's Operator.
        /// </summary>
        public override void mousemove(MOUSE_TYPE mousetype, int x, int y)
        {
            if (mousetype != MOUSE_TYPE.LEFT)
            {
                return;
            }
            switch (((Operator)m_scene.getOperator("Operator")).getoptype())
            {
                case Operator_Type.OPT_MOVE:
                    m_scene.Move(new PointH(x, y));
                    m_scene.draw();
                    break;
                case Operator_Type.OPT_ROTATE:
                    m_scene.rotate(x - m_lastX);
                    break;
                case Operator_Type.OPT_SCALE:
                    m_scene.scale(1 + (x - m_lastX) / 100f);
                    break;
            }
            m_lastX = x;
        }

        /// <summary>
        /// 镜像
        /// </summary>
        public override void JinXiang()
        {
            m_scene.selected().ForEach(o => o.Mirror = !o.Mirror);
            m_scene.draw();
        }

        /// <summary>
        /// 克隆: the copies, 100 mm right and down, become the selection.
        /// </summary>
        public override void CopyObj()
        {
            foreach (SceneObj o in m_scene.selected())
            {
                SceneObj copy = o.Clone();
                RectangleF r = o.Rect;
                r.Offset(100, 100);
                copy.Rect = r;
                o.Selected = false;
                m_scene.m_objs.Add(copy);
            }
            m_scene.draw();
        }

        /// <summary>
        /// 设置层级
        /// </summary>
        public override void SetCengJi(int i)
        {
            m_scene.selected().ForEach(o => o.CengJi = i);
            m_scene.draw();
        }

        /// <summary>
        /// 添加/取消锁定
        /// </summary>
        public override void AddLock(bool isadd)
        {
            m_scene.selected().ForEach(o => o.Locked = isadd);
            m_scene.draw();
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        public override void DeleteObj()
        {
            m_scene.delSelectObject(false);
            m_scene.ClickMessage.optype = "";
        }

        /// <summary>
        /// 更新属性: the property window edits the object itself, so this only redraws.
        /// </summary>
        public override void UpObjValue(bool isClose)
        {
            if (isClose)
            {
                m_scene.ClickMessage.optype = "";
            }
            m_scene.draw();
        }

        public override void KeyDown(string keydown)
        {
            if (keydown == "Delete")
            {
                DeleteObj();
            }
        }
    }
}
