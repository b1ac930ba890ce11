/*
 * Supplies empty virtual hooks for every event and command an operator can receive, so a subclass
 * overrides only the ones it handles and the rest do nothing. The constructor stores the scene and
 * registers the operator in it by name. A later operator under the same name replaces an earlier
 * one.
 */
namespace ScenseBase
{
    using System.Windows.Forms;

    /// <summary>
    /// An operator of a scene; each one overrides only what it does.
    /// </summary>
    public abstract class BaseOperate
    {
        protected Scene m_scene;

        /// <summary>
        /// Registers the operator on sc under name, when there is a scene.
        /// </summary>
        protected BaseOperate(Scene sc, string name)
        {
            m_scene = sc;
            // With a null scene nothing is registered and m_scene stays null.
            if (sc != null)
            {
                // Registration runs in the base constructor, before the derived constructor's
                // body.
                sc.addOperator(name, this);
            }
        }

        public virtual void OnBeginOp()

        {

        }

        public virtual void OnFinishOp()
        {
        }

        public virtual void ActCommand(string strcommand)
        {
        }

        public virtual void mousemove(MOUSE_TYPE mousetype, int x, int y)
        {
        }

        public virtual void mouseup(MOUSE_TYPE mousetype, int x, int y)
        {
        }

        public virtual void mousedown(MOUSE_TYPE mousetype, int x, int y)
        {
        }

        public virtual void JinXiang()
        {
        }

        public virtual void CopyObj()
        {
        }

        public virtual void SetCengJi(int i)
        {
        }

        public virtual void AddLock(bool isadd)
        {
        }

        public virtual void DeleteObj()
        {
        }

        public virtual void UpObjValue(bool isClose)
        {
        }

        public virtual void OnkeyDown(int e)
        {
        }

        public virtual void OnDragDrop(object sender, DragEventArgs e)
        {
        }

        public virtual void KeyDown(string keydown)
        {
        }
    }
}
