/*
 * Drives a fresh host scene through text commands (mouse moves, button presses, device and ball
 * selection, frames), then checks scene objects, string variables, cursor quads and the physics
 * world for drawing, erasing, cursor states, input devices, screen anchors and button events.
 * HostTest supplies the shared helpers: Var and Pos read scene objects by name, Drag turns pixel
 * pairs into frames with the button held, and LoggedBy captures console output. Most steps end
 * with a frame command before the assertions that read its result.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Origin;
using UnityEngine;
using Xunit;

/// <summary>
/// A fresh host scene a test. The main camera maps world (x, y) to screen pixels (640 + 72x, 360 + 72y).
/// </summary>
public abstract class HostTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own Host instead of sharing
    /// one across the class.
    /// </summary>
    protected Host mHost = new Host();

    /// <summary>
    /// Reads the value of the orVar on the named object; GameObject.Find returns null for an
    /// unknown name, so a misspelled name fails with a NullReferenceException instead of a failed
    /// assertion.
    /// </summary>
    protected static string Var(string name)
    {
        return GameObject.Find(name).GetComponent<orVar>().m_VarValue;
    }

    /// <summary>
    /// Returns the world position, not the local one; tests compare its ToString text, which rounds
    /// each axis to one decimal.
    /// </summary>
    protected static Vector3 Pos(string name)
    {
        return GameObject.Find(name).transform.position;
    }

    /// <summary>
    /// Presses the left button at the first point, then moves through the others, a frame each.
    /// </summary>
    protected void Drag(params int[] xy)
    {
        // Takes x, y pixel pairs; an odd count throws IndexOutOfRangeException on the missing y.
        // Each pair sends down 0 again, so the button stays held for the whole drag and is never
        // released here, and callers send up 0 themselves. Example: Drag(300, 200, 400, 200) gives
        // world (-4.72, -2.22), then (-3.33, -2.22), under the camera mapping above.
        for (int i = 0; i < xy.Length; i += 2)
        {
            mHost.Run("mouse " + xy[i] + " " + xy[i + 1], "down 0", "frame");
        }
    }

    protected string LoggedBy(Action action)
    {
        // Console output is process-wide, so the previous writer is kept and restored in finally,
        // even when the action throws; otherwise later tests would write into this discarded log.
        TextWriter _out = Console.Out;
        StringWriter _log = new StringWriter();
        Console.SetOut(_log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(_out);
        }
        // Only text written while the action ran is returned; if the action throws, the exception
        // propagates and this return is skipped.
        return _log.ToString();
    }
}

/// <summary>
/// One test for each thing the game does, through the host's scene and input.
/// </summary>
public class PlayTests : HostTest
{
    [Fact]
    public void DrawnLineBecomesAnInkWithABodyAlongIt()
    {
        mHost.Run("frame", "select Light", "frame");
        Assert.Equal("select_inkball", Var("InkOper"));
        // Under the camera mapping, the drag runs along y -2.22 from x -4.72 to x -1.94, a length
        // of 2.78 world units, with the button still held.
        Drag(300, 200, 400, 200, 500, 200);
        Assert.Equal("drawing", Var("InkOper"));
        Assert.Equal("true", Var("DrawInkSFX"));
        float _fill = GameObject.Find("blueCircle").GetComponent<UISprite>().fillAmount;
        Assert.InRange(_fill, 0.6f, 0.9f);
        // Releasing the button turns the path into an Ink; until up 0 the state stays drawing.
        mHost.Run("up 0", "frame");
        Assert.Equal("draw_done", Var("InkOper"));
        Assert.Equal("LIGHT", Var("DrawnInk"));

        // Single also asserts that exactly one Ink exists, and throws on none or several.
        Ink _ink = UnityEngine.Object.FindObjectsOfType<Ink>().Single();
        Assert.Equal(InkType.LIGHT, _ink.GetInkType());
        FarseerPhysics.Dynamics.Body _body = _ink.GetComponent<FSBodyComponent>().PhysicsBody;
        Assert.Contains(_body, FSWorldComponent.PhysicsWorld.BodyList);
        // Three dragged points make two segments, and the body is expected to carry two fixtures.
        Assert.Equal(2, _body.FixtureList.Count);
        // A point on the line, and one beside it.
        Assert.True(HitsInk(-2.5f, -2.22f));
        // The point (-2.5, -2.5) lies 0.28 units below the line at y -2.22, so no Cat1 fixture may
        // reach that far.
        Assert.False(HitsInk(-2.5f, -2.5f));

        // The draw sound flag must still be set 17 frames after release and must be cleared within
        // the next two.
        mHost.Run("frame 17");
        Assert.Equal("true", Var("DrawInkSFX"));
        mHost.Run("frame 2");
        Assert.Equal("false", Var("DrawInkSFX"));
    }

    /// <summary>
    /// True when the point lies inside the shape of some Cat1 fixture in the physics world.
    /// </summary>
    static bool HitsInk(float x, float y)
    {
        Microsoft.Xna.Framework.FVector2 _point = new Microsoft.Xna.Framework.FVector2(x, y);
        FarseerPhysics.Collision.AABB _box = new FarseerPhysics.Collision.AABB(_point, _point);
        bool _isHit = false;
        // QueryAABB reports fixtures whose broad-phase boxes overlap the point, so TestPoint does
        // the exact check. The callback returns true so the query visits every candidate instead
        // of stopping at the first.
        FSWorldComponent.PhysicsWorld.QueryAABB(_fixture =>
        {
            _fixture.Body.GetTransform(out FarseerPhysics.Common.Transform _transform);
            _isHit |= _fixture.CollisionCategories == FarseerPhysics.Dynamics.Category.Cat1 && _fixture.Shape.TestPoint(ref _transform, ref _point);
            return true;
        }, ref _box);
        return _isHit;
    }

    [Fact]
    public void CancelCommandEndsTheDrawingWithParticles()
    {
        mHost.Run("frame", "select Heavy", "frame");
        Drag(300, 200, 400, 200, 500, 200);
        // Cancelling mid-drag, with the button still held, must consume the command, restore the
        // ball, hide the path, leave particles in the scene and deselect the ball.
        mHost.Run("set InkOperCmd cancel", "frame");
        Assert.Equal("canceled", Var("InkOper"));
        Assert.Equal(string.Empty, Var("InkOperCmd"));
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<ParticleSystem>());
        Assert.True(GameObject.Find("InkBalls/Heavy").GetComponent<Renderer>().enabled);
        Assert.False(GameObject.Find("InkPath_Heavy").GetComponent<Renderer>().enabled);
        Assert.False(mHost.m_InkComponent.IsInkBallSelected());
    }

    [Fact]
    public void ClickOnAnInkHighlightsAndErasesIt()
    {
        mHost.Run("frame", "select Timing", "frame");
        Drag(300, 200, 400, 200, 500, 200);
        // The point 450, 200 is world (-2.64, -2.22), on the finished ink, so hovering swaps its
        // base materials: the first fades to alpha 0 and the second shows at alpha 1.
        mHost.Run("up 0", "frame", "mouse 450 200", "frame");
        Ink _ink = UnityEngine.Object.FindObjectsOfType<Ink>().Single();
        Material[] _materials = _ink.transform.FindChild("base").GetComponent<MeshRenderer>().materials;
        Assert.Equal(0, _materials[0].color.a);
        Assert.Equal(1, _materials[1].color.a);

        // A full click on the hovered ink erases it, and its body must leave the physics world.
        mHost.Run("down 0", "frame", "up 0", "frame");
        Assert.Equal("erased", Var("InkOper"));
        Assert.Equal("true", Var("EraseInkSFX"));
        // The _ink reference was taken before the erase; only its body is checked against the
        // world's list.
        Assert.DoesNotContain(_ink.GetComponent<FSBodyComponent>().PhysicsBody, FSWorldComponent.PhysicsWorld.BodyList);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Ink>());
        // The ball is back: the cursor over it shows NODRAW.
        mHost.Run("mouse 316 648", "frame");
        // The point 316, 648 is world (-4.5, 4).
        Assert.Equal(InkComponent.CursorState.NODRAW, mHost.m_InkComponent.GetCursorState());
    }

    [Fact]
    public void CursorShowsWhatItIsOver()
    {
        // The point 640, 100 is world (0, -3.61), open space; 208, 648 is (-6, 4), over a ball;
        // 928, 360 is (4, 0), inside the no-draw area at x 3 to 5.
        mHost.Run("mouse 640 100", "frame");
        AssertCursor(InkComponent.CursorState.NORMAL, "NormalCursor");
        mHost.Run("mouse 208 648", "frame");
        AssertCursor(InkComponent.CursorState.NODRAW, "NoDrawInkCursor");
        mHost.Run("mouse 928 360", "frame");
        AssertCursor(InkComponent.CursorState.NODRAW, "NoDrawInkCursor");

        // With a ball selected, the cursor stays DRAWING even over the no-draw area; only
        // DrawingState switches to disable and back to enable.
        mHost.Run("select Light", "mouse 640 100", "frame");
        AssertCursor(InkComponent.CursorState.DRAWING, "DrawInkCursor");
        mHost.Run("mouse 928 360", "frame");
        Assert.Equal("disable", Var("DrawingState"));
        AssertCursor(InkComponent.CursorState.DRAWING, "DrawInkCursor");
        mHost.Run("mouse 640 100", "frame");
        Assert.Equal("enable", Var("DrawingState"));

        // Selecting the ball again deselects it and gives the other balls back.
        mHost.Run("select Light", "mouse 208 648", "frame");
        AssertCursor(InkComponent.CursorState.NODRAW, "NoDrawInkCursor");
    }

    /// <summary>
    /// Checks the cursor state and that only the named cursor quad renders while the other three
    /// are hidden; a name outside the four would expect all four hidden.
    /// </summary>
    void AssertCursor(InkComponent.CursorState state, string cursor)
    {
        Assert.Equal(state, mHost.m_InkComponent.GetCursorState());
        foreach (string _name in new[] { "NormalCursor", "DrawInkCursor", "NoDrawInkCursor", "EraseInkCursor" })
        {
            Assert.Equal(_name == cursor, GameObject.Find(_name + "/Quad").GetComponent<Renderer>().enabled);
        }
    }

    [Theory]
    [InlineData("mouse", "Circle_Mouse")]
    [InlineData("pen", "Circle_Pen")]
    [InlineData("finger", "Circle_Finger")]
    public void InputDevicePicksOperatorAndGauge(string device, string circle)
    {
        mHost.Run("device " + device, "frame", "select Light", "frame");
        // Pixels 280 to 424 are world x -5 to -3, two units along y 0.
        Drag(280, 360, 352, 360, 424, 360);
        // Only the mouse device is expected to get an InkOperatorMouse; pen and finger must get
        // some other operator.
        Assert.Equal(device == "mouse", mHost.m_InkComponent.GetInkOperator() is InkOperatorMouse);
        Assert.InRange(GameObject.Find(circle + "/blueCircle").GetComponent<UISprite>().fillAmount, 0.7f, 0.9f);
        // The mouse's gauge follows the cursor (x -3); pen and finger keep it at the first point (x -5).
        Assert.Equal(device == "mouse" ? -3f : -5f, Pos(circle).x, 3);
    }

    [Fact]
    public void MouseStateIsWrittenToVars()
    {
        // The point 640, 540 is world (0, 2.5) under the camera mapping; world z -10 equals the
        // main camera's z.
        mHost.Run("mouse 640 540", "frame");
        Assert.Equal(new[] { "640", "540", "0" }, new[] { Var("ScreenX"), Var("ScreenY"), Var("ScreenZ") });
        Assert.Equal(new[] { "0", "2.5", "-10" }, new[] { Var("WorldX"), Var("WorldY"), Var("WorldZ") });
        // The UI camera sits at x 50 (see AnchorRootMovesOnceToTheUICamera), and its y of 0.5 for
        // the same pixel shows it maps pixels on a different scale from the main camera.
        Assert.Equal(new[] { "50", "0.5", "-10" }, new[] { Var("UIWorldX"), Var("UIWorldY"), Var("UIWorldZ") });
        mHost.Run("down 0", "frame");
        // MouseRight stays empty until the right button is first pressed.
        Assert.Equal(new[] { "down", "" }, new[] { Var("MouseLeft"), Var("MouseRight") });
        mHost.Run("up 0", "down 1", "frame");
        Assert.Equal(new[] { "up", "down" }, new[] { Var("MouseLeft"), Var("MouseRight") });
    }

    [Fact]
    public void ObjectStaysAtItsViewportPoint()
    {
        mHost.Run("frame");
        // Moving the camera by (1, 1) must move the anchored object by the same (1, 1), so it
        // keeps its viewport point.
        Assert.Equal("(7.1, 4.0, 2.0)", Pos("ViewportAnchor").ToString());
        GameObject.Find("Main Camera").transform.position = new Vector3(1, 1, -10);
        mHost.Run("frame");
        Assert.Equal("(8.1, 5.0, 2.0)", Pos("ViewportAnchor").ToString());
    }

    [Fact]
    public void WorldObjectsTakeTheScreenPointOfTheirUIObjects()
    {
        mHost.Run("frame");
        // Each wall sits at the world point under its UI object, and its kinematic body is placed
        // at the same x as its transform.
        Assert.Equal("(-8.0, 0.0, 0.0)", Pos("LeftWall").ToString());
        FarseerPhysics.Dynamics.Body _body = GameObject.Find("LeftWall").GetComponent<FSBodyComponent>().PhysicsBody;
        Assert.Equal(-8f, _body.Position.X, 3);
        Assert.Equal(FarseerPhysics.Dynamics.BodyType.Kinematic, _body.BodyType);
        Assert.Equal("(8.0, 0.0, 0.0)", Pos("RightWall").ToString());
        Assert.Equal("(-6.0, -2.5, 0.0)", Pos("LevelSwitch").ToString());
        Assert.Equal("(0.0, 4.0, 0.0)", Pos("CustomAnchored").ToString());
    }

    [Fact]
    public void AnchorRootMovesOnceToTheUICamera()
    {
        mHost.Run("frame");
        // The root is placed at the UI camera (x 50, z -10) on the first frame only; moving the
        // camera to x 60 afterwards leaves it at 50.
        Assert.Equal("(50.0, 0.0, -10.0)", Pos("WorldObjAnchorByUIObj_Root").ToString());
        GameObject.Find("CameraMainUI").transform.position = new Vector3(60, 0, -10);
        mHost.Run("frame");
        Assert.Equal("(50.0, 0.0, -10.0)", Pos("WorldObjAnchorByUIObj_Root").ToString());
    }

    [Fact]
    public void TransformsAreShownAsText()
    {
        // The text is read after two frames; each entry is [name:position] followed by two spaces,
        // trailing ones included.
        mHost.Run("frame", "frame");
        Assert.Equal("[Player:(0.0, -4.0, 0.0)]  [LeftWall:(-8.0, 0.0, 0.0)]  ", GameObject.Find("TransformText").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void ButtonsFireTheirEventsOnceUntilEscape()
    {
        // Pressing button 0 writes true; overwriting that with seen while the button stays down
        // must not fire the event again.
        mHost.Run("down 0", "frame");
        Assert.Equal("true", Var("PlayEventFired"));
        Assert.Equal(string.Empty, Var("StopEventFired"));
        mHost.Run("set PlayEventFired seen", "frame");
        Assert.Equal("seen", Var("PlayEventFired"));
        mHost.Run("down 1", "frame");
        Assert.Equal("true", Var("StopEventFired"));

        // Escape resets both event flags to false and re-arms them, so the next press of button 0
        // fires again.
        mHost.Run("up 0", "up 1", "key Escape", "frame");
        Assert.Equal("false", Var("PlayEventFired"));
        Assert.Equal("false", Var("StopEventFired"));
        mHost.Run("down 0", "frame");
        Assert.Equal("true", Var("PlayEventFired"));
    }
}
