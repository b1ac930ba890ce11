/*
 * Drives an Operator through the same press, move and release calls the window makes, over a scene
 * at 10 mm per pixel holding a room, a sofa and a bed. The tests check selection, ClickMessage,
 * object rectangles and the view offset. The helpers set the scene's original points before each
 * Operator call, in the window's order. A drag moves in two steps, so its horizontal and vertical
 * parts arrive separately.
 */
namespace MelveTor.Tests
{
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using ScenseBase;
    using Xunit;

    /// <summary>
    /// On screen the room is at (50,50)-(350,350), the sofa at (100,100)-(140,120) and the bed
    /// at (200,200)-(240,220).
    /// </summary>
    public class OperatorTests
    {
        private Scene m_scene = new Scene();
        private Operator m_op;
        /// <summary>
        /// obj places each object at (at, at) mm, so the sofa's 1000 mm becomes 100 px on screen.
        /// </summary>
        private SceneObj m_room = obj("Room", 500, 3000, 3000);
        private SceneObj m_sofa = obj("Sofa", 1000, 400, 200);
        private SceneObj m_bed = obj("Bed", 2000, 400, 200);

        public OperatorTests()
        {
            m_scene.m_objs.AddRange(new[] { m_room, m_sofa, m_bed });
            m_op = new Operator(m_scene);
        }

        private static SceneObj obj(string name, float at, float width, float height)
        {
            return new SceneObj { ClassName = name, Name = name, Rect = new RectangleF(at, at, width, height) };
        }

        private void press(int x, int y)
        {
            m_scene.Down_OriginalPT = new PointF(x, y);
            m_op.mousedown(MOUSE_TYPE.LEFT, x, y);
        }

        private void click(int x, int y)
        {
            press(x, y);
            m_op.mouseup(MOUSE_TYPE.LEFT, x, y);
        }

        private void move(int x, int y)
        {
            m_scene.Move_OriginalPT = new PointF(x, y);
            m_op.mousemove(MOUSE_TYPE.LEFT, x, y);
        }

        /// <summary>
        /// Drags across, then down.
        /// </summary>
        private void drag(int x, int y, int toX, int toY)
        {
            press(x, y);
            move(toX, y);
            move(toX, toY);
            m_op.mouseup(MOUSE_TYPE.LEFT, toX, toY);
        }

        [Fact]
        public void ModeCommandsAreCaseSensitive()
        {
            m_op.ActCommand("move");
            // An unrecognised spelling leaves the current mode unchanged.
            m_op.ActCommand("Move");
            Assert.Equal(Operator_Type.OPT_MOVE, m_op.getoptype());
            m_op.ActCommand("select");
            Assert.Equal(Operator_Type.OPT_SELECT, m_op.getoptype());
        }

        [Fact]
        public void ClickSelectsAndEmptyFloorDeselects()
        {
            click(120, 110);
            Assert.Equal(new[] { m_sofa }, m_scene.selected());
            Assert.Equal("Sofa", m_scene.ClickMessage.optype);
            Assert.Same(m_sofa, m_scene.ClickMessage.obj);
            // (300,300) px is 3000 mm, inside the room but 500 mm from its walls and on no
            // furniture, so the selection and the pick are cleared.
            click(300, 300);
            Assert.Empty(m_scene.selected());
            Assert.Equal("", m_scene.ClickMessage.optype);
        }

        [Fact]
        public void WallPressPicksTheRoomAndInnerPressItsFurniture()
        {
            // x 50 px is 500 mm, on the room's left wall, so the room is picked; (120,110) lies
            // inside the room and picks the sofa instead.
            click(50, 200);
            Assert.Equal(new[] { m_room }, m_scene.selected());
            Assert.Equal("Room", m_scene.ClickMessage.optype);
            click(120, 110);
            Assert.Equal(new[] { m_sofa }, m_scene.selected());
        }

        [Fact]
        public void BoxSelectionUpLeftThenAPressOffItLeavesGroupMode()
        {
            // Dragged up-left, the box still spans 900 to 1600 mm on both axes, which holds the
            // whole sofa and none of the bed.
            drag(160, 160, 90, 90);
            Assert.Equal(new[] { m_sofa }, m_scene.selected());
            Assert.True(m_op.isGroup);
            click(220, 210);
            Assert.False(m_op.isGroup);
            Assert.Empty(m_scene.selected());
        }

        [Fact]
        public void MoveDragsTheGroupOrOneObjectButNoLockedOne()
        {
            // This box spans 900 to 2600 mm and selects both the sofa and the bed.
            drag(260, 260, 90, 90);
            m_op.ActCommand("move");
            // 10 px across and 20 px down add 100 and 200 mm to each selected object.
            drag(120, 110, 130, 130);
            Assert.Equal(new PointF(1100, 1200), m_sofa.Rect.Location);
            Assert.Equal(new PointF(2100, 2200), m_bed.Rect.Location);
            m_bed.Locked = true;
            drag(130, 130, 120, 110);
            Assert.Equal(new PointF(1000, 1000), m_sofa.Rect.Location);
            Assert.Equal(new PointF(2100, 2200), m_bed.Rect.Location);
            click(300, 300);
            // Once the empty click has cleared the selection, only the pressed sofa moves, 10 px
            // up to 900 mm.
            drag(120, 110, 120, 100);
            Assert.Equal(new PointF(1000, 900), m_sofa.Rect.Location);
        }

        [Fact]
        public void PanningMovesWhereObjectsAreHit()
        {
            m_op.ActCommand("move");
            // Pressing off every object in move mode pans the view: 20 px right and 10 px up give
            // an offset of (200,-100) mm.
            drag(300, 300, 320, 290);
            Assert.Equal(new PointF(200, -100), m_scene.MoveScenePos);
            // (155,95) px is (1550,950) mm, which less the offset is (1350,1050), inside the sofa.
            click(155, 95);
            Assert.True(m_sofa.Selected);
            m_op.ActCommand("select");
            // The box from 115 to 170 px and 85 to 130 px becomes 950 to 1500 mm and 950 to 1400
            // mm in the plan.
            drag(170, 130, 115, 85);
            Assert.Equal(new[] { m_sofa }, m_scene.selected());
        }

        [Fact]
        public void MoveHouseMovesEveryObjectOnce()
        {
            m_op.ActCommand("move");
            m_scene.YYF_MoveHouse = true;
            // The 10 by 5 px drag shifts each object by 100 and 50 mm exactly once, even though it
            // arrives as two moves.
            drag(400, 400, 410, 405);
            Assert.False(m_scene.YYF_MoveHouse);
            Assert.Equal(new PointF(600, 550), m_room.Rect.Location);
            Assert.Equal(new PointF(1100, 1050), m_sofa.Rect.Location);
        }

        [Fact]
        public void RotateAndScaleDragsAndCommands()
        {
            m_op.ActCommand("Ration");
            // The 90 px drag turns the sofa by 90 degrees, and the second move adds nothing.
            drag(120, 110, 210, 110);
            Assert.Equal(90, m_sofa.Angle);
            // Turned, the sofa covers 1100 to 1300 mm across and 900 to 1300 mm down, so
            // (1380,1100) mm misses it even though that point lies inside the unturned rectangle.
            click(138, 110);
            Assert.Empty(m_scene.selected());
            m_op.ActCommand("Scale");
            // The press maps through toLocal to (980,1100) mm, 20 mm outside the unturned sofa;
            // the 100 px drag then scales by 2 about its centre, giving (800,900,800,400).
            drag(120, 88, 220, 88);
            Assert.Equal(new RectangleF(800, 900, 800, 400), m_sofa.Rect);
            m_op.rotate(-90);
            // Turning back by -90 and then halving restore the original rectangle.
            m_op.scale(0.5f);
            Assert.Equal(0, m_sofa.Angle);
            Assert.Equal(new RectangleF(1000, 1000, 400, 200), m_sofa.Rect);
        }

        [Fact]
        public void EditCommandsReachTheClickedObject()
        {
            click(120, 110);
            m_op.UpObjValue(false);
            Assert.Equal("Sofa", m_scene.ClickMessage.optype);
            m_op.UpObjValue(true);
            Assert.Equal("", m_scene.ClickMessage.optype);
            m_op.JinXiang();
            m_op.SetCengJi(1);
            // The copy sits 100 mm right and down, keeps the mirror flag, and is the only selected
            // object.
            m_op.CopyObj();
            SceneObj copy = m_scene.selected().Single();
            Assert.Equal(new RectangleF(1100, 1100, 400, 200), copy.Rect);
            Assert.True(copy.Mirror);
            m_op.SetCengJi(-1);
            // (1250,1150) mm lies in both the sofa and the copy, and the sofa's higher layer makes
            // it the one hit.
            click(125, 115);
            Assert.Equal(new[] { m_sofa }, m_scene.selected());
            m_op.AddLock(true);
            // Delete skips locked objects.
            m_op.DeleteObj();
            Assert.Contains(m_sofa, m_scene.m_objs);
            m_op.AddLock(false);
            m_op.KeyDown("Escape");
            Assert.Contains(m_sofa, m_scene.m_objs);
            m_op.KeyDown("Delete");
            Assert.DoesNotContain(m_sofa, m_scene.m_objs);
            // Only the copy is left under this point now.
            click(125, 115);
            m_op.delSelected();
            Assert.Equal(new[] { m_room, m_bed }, m_scene.m_objs);
        }

        [Fact]
        public void LoadedPlanIsSelectedFrom()
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "Room Hall 0 0 3000 2000", "Short line", "Chair C1 1000 500 450.5 400" });
            Scene scene = new Scene();
            scene.Load(path);
            File.Delete(path);
            Operator op = new Operator(scene);
            Assert.Equal(2, scene.m_objs.Count);
            Assert.Equal(new RectangleF(1000, 500, 450.5f, 400), scene.m_objs[1].Rect);
            // (120,70) px is (1200,700) mm, inside the chair's rectangle; the short line was
            // skipped, so the chair is at index 1.
            op.mousedown(MOUSE_TYPE.LEFT, 120, 70);
            Assert.True(scene.m_objs[1].Selected);
        }
    }
}
