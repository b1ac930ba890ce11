/*
 * Turns mouse and command input into actions on a scene. A left press hit-tests the scene and then
 * does one of three things: it hands control to the operator the scene supplies for the hit
 * object's class, starts a rubber-band selection rectangle, or starts panning. The current
 * operator type, set by setOpType or ActCommand, decides what a left drag does; a left release
 * applies the rectangle as a selection through the scene. Calls must come as press, move, release,
 * because mousedown sets the anchor point, hit result and delegate operator that later events
 * read. Most editing commands are passed on to the delegate operator when one exists.
 */
namespace MelveTor
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using ScenseBase;
    
    /// <summary>
    /// 操作器
    /// </summary>
    public class Operator : BaseOperate
    {
        /// <summary>
        /// Anchor of the current left press. It is set in mousedown and advanced on each step of a
        /// whole-scene move, and calselectRect does nothing while it is null.
        /// </summary>
        private PointH m_downPoint;
       
        /// <summary>
        /// Rubber-band rectangle in mouse coordinates, with a non-negative width and height;
        /// mouseup resets it to empty once the scene has used it.
        /// </summary>
        private RectangleF m_selectrect = new RectangleF();
        
        private Color m_selectcolor = Color.Blue;

        /// <summary>
        /// Decides what a left drag does; new operators start in selection mode.
        /// </summary>
        private Operator_Type m_opType = Operator_Type.OPT_SELECT;
        
        /// <summary>
        /// Operator chosen by the last left press that hit an object, or the room operator; the
        /// forwarding methods below do nothing while it is null.
        /// </summary>
        private BaseOperate m_curOp = null;

        /// <summary>
        /// Result of the last left-press hit test; null means the press landed on empty space,
        /// which drives rectangle selection or panning.
        /// </summary>
        private Hitinfo m_hit = null;

        /// <summary>
        /// Stored on the scene rather than here, so other code sharing the scene sees the same
        /// group-selection flag.
        /// </summary>
        public bool isGroup
        {
            set { m_scene.isSelectGroup = value; }
            get { return m_scene.isSelectGroup; }
        }



        /// <summary>
        /// Set by a left press on empty space and cleared by a left release; while true, a left
        /// drag in move mode pans the view.
        /// </summary>
        public bool MoveScreen = false;


        public Operator() :
            base(null, "Operator")
        {
        }

        public Operator(Scene sc) :
            base(sc, "Operator")
        {
        }
        public void setOpType(Operator_Type opType)
        {
            m_opType = opType;
        }
        public Operator_Type getoptype()
        {
            return m_opType;
        }

        public void redraw()
        {
            if (m_scene != null)
            {
                m_scene.draw();
            }
        }

        /// <summary>
        /// 进入操作
        /// </summary>
        public override void OnBeginOp()
        {
        }
        /// <summary>
        /// 结束操作
        /// </summary>
        public override void OnFinishOp()
        {
        }

        /// <summary>
        /// Matches are exact and case-sensitive; any other string leaves the operator type
        /// unchanged.
        /// </summary>
        public override void ActCommand(string strcommand)
        {
            if (strcommand == "move")
            {
                m_opType= Operator_Type.OPT_MOVE;
            }
            else if (strcommand == "Ration")
            {
                m_opType= Operator_Type.OPT_ROTATE;
            }
            else if (strcommand == "Scale")
            {
                m_opType= Operator_Type.OPT_SCALE;
            }
            else if (strcommand == "select")
            {
                m_opType= Operator_Type.OPT_SELECT;
            }
        }

        /// <summary>
        /// Normalises the drag so the rectangle always has a non-negative size. Example: with a
        /// press at (10,20) and the mouse at (4,30), dw is -6 and dh is 10, which gives a location
        /// of (4,20) and a size of 6 by 10.
        /// </summary>
        public void calselectRect(PointH cur)
        {
            if (m_downPoint == null) return;
            RectangleF rect = new RectangleF();
            float dw = cur.X - m_downPoint.X;
            float dh = cur.Y - m_downPoint.Y;
            if (dw >= 0 && dh >= 0)
            {	
                rect.Location =m_downPoint;
                rect.Width = dw;
                rect.Height = dh;
            }
            else if (dw >= 0 && dh < 0)
            {
                dh = -dh;
                rect.Location = m_downPoint;
                rect.Y -= dh;
                rect.Width = dw;
                rect.Height = dh;
            }
            else if (dw < 0 && dh < 0)
            {
                dh = -dh;
                dw = -dw;
                // Both deltas are negative, so the current point is the top-left corner.
                rect.Location = cur;
                rect.Width = dw;
                rect.Height = dh;
            }
            else if (dw < 0 && dh >= 0)
            {
                dw = -dw;
                rect.Location = m_downPoint;
                rect.X -= dw;
                rect.Width = dw;
                rect.Height = dh;
            }
            m_selectrect = rect;
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="mousetype">鼠标类型</param>
        /// <param name="x">x坐标</param>
        /// <param name="y">y坐标</param>
        public override void mousemove(MOUSE_TYPE mousetype, int x, int y)
        {
            // If any step throws, the delegate is dropped before the exception is rethrown, so the
            // next press chooses a fresh operator.
            try 
            {
            PointH curpoint = new PointH(x, y);

            // Moves without the left button, such as hovering, go only to the delegate.
            if (mousetype != MOUSE_TYPE.LEFT)
            {
                if (m_curOp != null)
                {
                    m_curOp.mousemove(mousetype, x, y);
                }
                return;
            }
            switch (getoptype())
            {
                case Operator_Type.OPT_SELECT:
                    // Only a press that hit nothing grows the rectangle; setting isGroup here
                    // makes mouseup apply it.
                    if (m_hit == null)
                    {
                        isGroup = true;
                        calselectRect(curpoint);
                    }
                    break;
                case Operator_Type.OPT_MOVE:
                    if (m_hit == null)
                    { 
                        // The anchor moves forward after each step, so each event moves all
                        // objects only by the distance since the previous event.
                        if(m_scene.YYF_MoveHouse) 
                        {
                            YYF_MoveHouse(m_downPoint, curpoint);
                            m_downPoint = curpoint;
                            redraw();
                        }
                        if (MoveScreen)
                        {
                            // Pans by the scene's move point minus its press point, converted to
                            // millimetres. Example: 130 minus 100 gives 30 pixels, whose converted
                            // length is added to MoveScenePos.X. Copying the move point into the
                            // press point then uses up that delta, so the next event adds only new
                            // motion.
                            float f_Move_X = m_scene.ScreenXtoMM(m_scene.Move_OriginalPT.X 
                                                                    - m_scene.Down_OriginalPT.X);
                            float f_Move_Y = m_scene.ScreenYtoMM(m_scene.Move_OriginalPT.Y 
                                                                    - m_scene.Down_OriginalPT.Y);
                            m_scene.MoveScenePos.X += f_Move_X;
                            m_scene.MoveScenePos.Y += f_Move_Y;
                            m_scene.Down_OriginalPT = m_scene.Move_OriginalPT;
                            redraw();
                        }
                        return;
                    }
                    if (m_hit.m_hitobject != null)
                    {
                        // In selection state this operator moves the selection itself; otherwise
                        // the delegate handles the drag, or the scene is just redrawn when there
                        // is none.
                        if (m_scene.OpState==OP_STATE.SELECT_STATE)
                        {
                            Move(curpoint);
                            redraw();
                        }
                        else
                        {
                            if (m_curOp != null)
                            {
                                m_curOp.mousemove(mousetype, x, y);
                            }
                            else
                                redraw();
                        }
                    }
                    break;
                case Operator_Type.OPT_ROTATE:
                    // Rotate and scale modes drag a selection rectangle over empty space, and
                    // otherwise leave the drag to the delegate.
                    if (m_hit == null)
                    {
                        isGroup = true;
                        calselectRect(curpoint);
                    }
                    else
                    {
                        if (m_curOp != null)
                        {
                            m_curOp.mousemove(mousetype, x, y);
                        }
                    }
                    break;
                case Operator_Type.OPT_SCALE:
                    if (m_hit == null)
                    {
                        isGroup = true;
                        calselectRect(curpoint);
                    }
                    else
                    {
                        if (m_curOp != null)
                        {
                            m_curOp.mousemove(mousetype, x, y);
                        }
                    }
                    break;
                case Operator_Type.OPT_INSERT:
                    break;
                case Operator_Type.OPT_NEW:
                    break;
                default:break;
            }
            }
            catch (System.Exception)
            {
                ClearCurOp();
                throw;
            }
        }


        public void ClearCurOp()
        {
            m_curOp = null;
        }



        public void YYF_MoveHouse(PointH startPT, PointH endPT)
        {
            if (m_scene == null) return;
            m_scene.YYF_MoveAllObj(startPT, endPT);
        }

        /// <summary>
        /// 鼠标抬起
        /// </summary>
        /// <param name="mousetype">鼠标类型</param>
        /// <param name="x">x坐标</param>
        /// <param name="y">y坐标</param>
        public override void mouseup(MOUSE_TYPE mousetype, int x, int y)
        {
            if (mousetype == MOUSE_TYPE.LEFT)
            {
                // A left release always ends whole-scene moving and panning.
                m_scene.YYF_MoveHouse = false;
                MoveScreen = false;
                PointH curpoint = new PointH(x, y);
                // The rectangle is applied only when the press hit nothing and group mode is on;
                // it is recomputed first so it includes the release point.
                if (m_hit == null && isGroup)
                {
                    calselectRect(curpoint);
                    if(m_scene!=null)
                    {
                        m_scene.onhitrect(m_selectrect);
                        m_selectrect = new RectangleF();
                    }
                }
            }
            // The delegate gets every release, for any button, after the rectangle has been
            // handled.
            if (m_curOp != null)
            {
                m_curOp.mouseup(mousetype, x, y);

            }
        }
        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="mousetype">鼠标类型</param>
        /// <param name="x">x坐标</param>
        /// <param name="y">y坐标</param>
        public override void mousedown(MOUSE_TYPE mousetype, int x, int y)
        {
            if (mousetype == MOUSE_TYPE.LEFT)
            {
                m_scene.ClickMessage.optype = "";
                PointH curpoint = new PointH(x, y);
                m_downPoint = curpoint;
                // Outside group mode, a press near a selected room (tolerance 10) switches the
                // scene to its room operator. That operator takes the press, and the normal hit
                // test is skipped.
                if (!isGroup)
                {
                    if (m_scene.isInselectRoom(curpoint, 10, true))
                    {
                        m_scene.setcuroperate("RoomOperater");
                        m_curOp = m_scene.getcuroperate();
                        m_downPoint = curpoint;
                        m_curOp.mousedown(mousetype, x, y);
                        return;
                    }
                    // Otherwise the room selection is cleared before hit-testing objects with a
                    // tolerance of 50.
                    m_scene.clearSelectRooms();

                    m_hit = m_scene.isHit(curpoint, 50.0f, true);

                }
                else
                {
                    // In group mode a wider tolerance of 120 is used; a miss leaves group mode and
                    // cancels the selection.
                    m_hit = m_scene.isHit(curpoint, 120.0f, false);
                    if (m_hit == null)
                    {
                        isGroup = false;
                        m_scene.cancelSelect();
                    }
                }
                m_downPoint = curpoint;
                if (m_hit != null)
                {
                    if (m_hit.m_hitobject != null)
                    {
                        m_scene.YYF_MoveHouse = false;
                        m_scene.isMoveScene = false;
                        // The delegate is looked up from the hit object's class name. Whole-scene
                        // moving and scene moving are turned off, so the drag acts on the object.
                        m_curOp = m_scene.getOperator(m_scene.getOpClassName(m_hit.m_hitobject.ClassName));
                        m_curOp.OnBeginOp();
                    }
                    else
                    {
                        // A hit without an object leaves no delegate.
                        m_curOp = null;
                    }
                }
                else
                {
                    // A miss starts panning. m_curOp is not cleared on this path, so whatever
                    // operator the previous press chose also receives this press.
                    MoveScreen = true;
                    m_scene.ClickMessage.optype = "";
                    m_scene.draw();
                }
                // The delegate receives the same press that selected it, so it can record its own
                // start point.
                if (m_curOp != null)
                {
                    m_curOp.mousedown(mousetype, x, y);

                }
            }
            else if (mousetype == MOUSE_TYPE.RIGHT)
            {
                // Right and middle presses only go to the delegate; they never hit-test or change
                // the selection.
                if (m_curOp != null)
                {
                    m_curOp.mousedown(mousetype, x, y);
                    
                }
            }
            else if (mousetype == MOUSE_TYPE.MIDDLE)
            {
                if (m_curOp != null)
                {
                    m_curOp.mousedown(mousetype, x, y);
                    
                }
            }
            
        }



        /// <summary>
        /// 镜像
        /// </summary>
        public override void JinXiang()
        {
            // The commands from here to UpObjValue act on the object the delegate handles, and do
            // nothing when no object was picked.
            if (m_curOp != null)
            {
                m_curOp.JinXiang();
            }
        }

        /// <summary>
        /// 克隆
        /// </summary>
        public override void CopyObj()
        {
            if (m_curOp != null)
            {
                m_curOp.CopyObj();
            }
        }

        /// <summary>
        /// 设置层级
        /// </summary>
        /// <param name="i"></param>
        public override void SetCengJi(int i)
        {
            if (m_curOp != null)
            {
                m_curOp.SetCengJi(i);
            }
        }


        /// <summary>
        /// 添加/取消锁定
        /// </summary>
        /// <param name="isadd"></param>
        public override void AddLock(bool isadd)
        {
            if (m_curOp != null)
            {
                m_curOp.AddLock(isadd);
            }
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        public override void DeleteObj()
        {
            if (m_curOp != null)
            {
                m_curOp.DeleteObj();
            }
        }

        /// <summary>
        /// 更新属性
        /// </summary>
        /// <param name="isClose">是否关闭属性窗口</param>
        public override void UpObjValue(bool isClose)
        {
            if (m_curOp != null)
            {
                m_curOp.UpObjValue(isClose);
            }
        }
        /// <summary>
        /// 按键
        /// </summary>
        /// <param name="e"></param>
        public override void OnkeyDown(int e)
        {

        }
        /// <summary>
        /// Drap对象
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnDragDrop(object sender, DragEventArgs e)
        {
        }

        public void delSelected()
        {
            if (m_scene == null) return;
            m_scene.delSelectObject(false); 
        }

        /// <summary>
        /// Move, rotate and scale act on the scene's selection directly, not through the delegate,
        /// and do nothing without a scene.
        /// </summary>
        public void Move(PointH p)
        {
            if (m_scene == null) return;
            m_scene.Move(p);
        }

        public void rotate(float angle)
        {
            if (m_scene == null) return;
            m_scene.rotate(angle); 
        }

        public void scale(float scale)
        {
            if (m_scene == null) return;
            m_scene.scale(scale);
        }

        /// <summary>
        /// Passes the key to the delegate; with no delegate the key is dropped.
        /// </summary>
        public override void KeyDown(string keydown)
        {
            if (m_curOp != null)
            {
                m_curOp.KeyDown(keydown);
            }
        }

    }
}
