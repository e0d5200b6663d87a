/*
 * Checks the edge rules of drawing and anchoring through the same host: the maximum ink length, a
 * click without movement, a scribble that winds too long, and no-draw areas met during and after
 * drawing. It also covers the preset bind types and their one-time placement, and the errors
 * logged when a binding lacks its UI object or camera. Each test starts from its own fresh Host
 * scene.
 */
using System.Linq;
using Example;
using Origin;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that drawing, erasing and the anchors rest on.
/// </summary>
public class RuleTests : HostTest
{
    /// <summary>
    /// Returns the named object's path renderer; its positionCount is zero when no point was kept.
    /// </summary>
    LineRenderer Path(string name)
    {
        return GameObject.Find(name).GetComponent<LineRenderer>();
    }

    [Fact]
    public void LineReachingMaxLengthIsClampedAndFinished()
    {
        mHost.Run("frame", "select Light", "frame");
        // From x -7.5 in steps of 2.78: the fifth point lies past 10.
        Drag(100, 150, 300, 150, 500, 150, 700, 150, 900, 150, 1100, 150);
        Assert.Equal("draw_done", Var("InkOper"));
        Assert.Equal("inkLen: 10", GameObject.Find("InkLengthText").GetComponent<TextMesh>().text);
        Ink _ink = Object.FindObjectsOfType<Ink>().Single();
        // The cast assumes every fixture is a PolygonShape and throws InvalidCastException
        // otherwise; the furthest vertex x must equal the clamped end.
        float _end = _ink.GetComponent<FSBodyComponent>().PhysicsBody.FixtureList
            .SelectMany(_f => ((FarseerPhysics.Collision.Shapes.PolygonShape)_f.Shape).Vertices).Max(_v => _v.X);
        Assert.Equal(2.5f, _end, 3);
    }

    [Fact]
    public void ClickWithoutDragIsDroppedQuietly()
    {
        mHost.Run("frame", "select Light", "frame");
        // Moving from 300 to 301 pixels covers 0.014 world units. Unlike a cancel, releasing here
        // must keep the ball selected, show no particles and leave the path empty.
        Drag(300, 200, 301, 200);
        mHost.Run("up 0", "frame");
        Assert.Equal("select_inkball", Var("InkOper"));
        Assert.True(mHost.m_InkComponent.IsInkBallSelected());
        Assert.Empty(Object.FindObjectsOfType<ParticleSystem>());
        Assert.Equal(0, Path("InkPath_Light").positionCount);
    }

    [Fact]
    public void ScribbleOfSixtyPointsIsCanceled()
    {
        // Both counts run one after the other in the same scene, so the ball is selected again at
        // the start of each pass.
        foreach (int _count in new[] { 60, 59 })
        {
            mHost.Run("frame", "select Light", "frame");
            // Points around a circle of radius 0.3, 0.09 apart.
            for (int i = 0; i < _count; i++)
            {
                // A radius of 21.6 pixels is 0.3 world units and each step turns 0.3 radians, so
                // neighbouring points are about 0.09 apart. Sixty points wind round about 2.9
                // times and are canceled, while 59 are kept; the cast truncates each pixel
                // coordinate.
                Drag((int)(640 + 21.6 * System.Math.Cos(i * 0.3)), (int)(200 + 21.6 * System.Math.Sin(i * 0.3)));
            }
            mHost.Run("up 0", "frame");
            Assert.Equal(_count == 60 ? "canceled" : "draw_done", Var("InkOper"));
        }
    }

    [Fact]
    public void LineStopsJustBeforeANoDrawArea()
    {
        mHost.Run("frame", "select Light", "frame");
        // x 0, 0.9, then a jump across the area at x 3..5 to x 6.
        Drag(640, 360, 705, 360, 1072, 360);
        LineRenderer _path = Path("InkPath_Light");
        // The last kept point must lie between x 2.6 and 3, short of the area's edge, and the drag
        // stays in progress.
        float _last = _path.GetPosition(_path.positionCount - 1).x;
        Assert.InRange(_last, 2.6f, 3f);
        Assert.Equal("drawing", Var("InkOper"));
    }

    [Fact]
    public void FinishedPathThatANoDrawAreaMovedAcrossIsCanceled()
    {
        mHost.Run("frame", "select Heavy", "frame");
        Drag(300, 200, 400, 200, 500, 200);
        // The point (-3.3, -2.2) lies on the finished line, which runs along y -2.22 from x -4.72
        // to -1.94, so the area now crosses the path before release.
        GameObject.Find("NoDrawArea").GetComponent<FSBodyComponent>().PhysicsBody.Position = new Microsoft.Xna.Framework.FVector2(-3.3f, -2.2f);
        mHost.Run("up 0", "frame");
        Assert.Equal("canceled", Var("InkOper"));
        Assert.Empty(Object.FindObjectsOfType<Ink>());
    }

    [Fact]
    public void PresetBindTypesFindTheirAnchorsAndOnceStops()
    {
        // SwitchLevel_Right must place the new object at (6, -2.5), the mirror of LevelSwitch.
        orSetScreenPosByUIObj _right = new GameObject("RightLevelSwitch").AddComponent<orSetScreenPosByUIObj>();
        _right.transform.parent = GameObject.Find("World").transform;
        _right.m_BindObjType = orSetScreenPosByUIObj.BindObjType.SwitchLevel_Right;
        mHost.Run("frame");
        Assert.Equal("(6.0, -2.5, 0.0)", Pos("RightLevelSwitch").ToString());

        // After LeftLevel and RightBorder move, LevelSwitch must keep its earlier place while
        // RightWall follows to the origin.
        GameObject.Find("LeftLevel").transform.localPosition = new Vector3(0, 0, 10);
        GameObject.Find("RightBorder").transform.localPosition = new Vector3(0, 0, 10);
        mHost.Run("frame");
        Assert.Equal("(-6.0, -2.5, 0.0)", Pos("LevelSwitch").ToString());
        Assert.Equal("(0.0, 0.0, 0.0)", Pos("RightWall").ToString());
    }

    [Fact]
    public void MissingUIObjectOrCameraLogsAnErrorAndMovesNothing()
    {
        GameObject _world = GameObject.Find("World");
        // One binding has no UI object; the other names a custom camera type but gets no camera.
        // Parenting under World gives the logged names World/NoUIObj and World/NoCamera, and both
        // must stay at (1, 1, 0).
        orSetScreenPosByUIObj _noObj = new GameObject("NoUIObj").AddComponent<orSetScreenPosByUIObj>();
        orSetScreenPosByUIObj _noCamera = new GameObject("NoCamera").AddComponent<orSetScreenPosByUIObj>();
        _noCamera.m_UICameraType = orSetScreenPosByUIObj.CameraType.CustomCamera;
        _noCamera.m_UIObj = GameObject.Find("CustomUIAnchor");
        foreach (orSetScreenPosByUIObj _placed in new[] { _noObj, _noCamera })
        {
            _placed.transform.parent = _world.transform;
            _placed.transform.position = new Vector3(1, 1, 0);
        }
        // The frame's console output is captured so the two error lines can be checked.
        string _log = LoggedBy(() => mHost.Run("frame"));
        Assert.Contains("Error: orSetScreenPosByUIObj.m_UIObj == null, name: World/NoUIObj", _log);
        Assert.Contains("Error: orSetScreenPosByUIObj.m_CustomUICamera == null, name: World/NoCamera", _log);
        Assert.Equal("(1.0, 1.0, 0.0)", Pos("NoUIObj").ToString());
        Assert.Equal("(1.0, 1.0, 0.0)", Pos("NoCamera").ToString());
    }
}
