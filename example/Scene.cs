/*
 * Makes every object the Origin scripts expect, as plain GameObjects, and fills in their public
 * fields. Most objects are created at the root, so GameObject.Find and the host's commands reach
 * them by name. The order matters in a few places. Each body is made after its object is placed.
 * "LeftWall" exists before GameObject.Find looks it up. The gauge sprites exist before FindChild
 * reads them. The orGameObjRef holds the collision categories that orInkBall.DrawDone reads
 * through orGameObjRef.Instance(). Build returns the InkComponent that Host drives.
 */
using UnityEngine;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Origin;

namespace Example
{
    /// <summary>
    /// Builds in code the one scene that the editor would hold, with blank placeholders for art.
    /// The main camera shows x -8.9..8.9 and y -5..5 on a 1280x720 screen.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Sets the parent before localPosition, so x, y and z are relative to the parent. For
        /// example, ball "Heavy" at local (0, 0) under InkBalls at (-6, 4) ends up at world (-6,
        /// 4).
        /// </summary>
        static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
        {
            GameObject _obj = new GameObject(name);
            _obj.transform.parent = parent;
            _obj.transform.localPosition = new Vector3(x, y, z);
            return _obj;
        }

        /// <summary>
        /// Made at the root, so "set" and "show" find it by the bare name.
        /// </summary>
        static orVar Var(string name)
        {
            return Make(name, null).AddComponent<orVar>();
        }

        /// <summary>
        /// FSBodyComponent makes its body at the object's position the first time PhysicsBody is
        /// read. Call this only after Make has placed the object.
        /// </summary>
        static Body MakeBody(GameObject obj)
        {
            return obj.AddComponent<FSBodyComponent>().PhysicsBody;
        }

        static GameObject Cursor(string name)
        {
            // z -1 puts the cursor between the main camera at z -10 and the scene at z 0.
            GameObject _cursor = Make(name, null, 0, 0, -1);
            Make("Quad", _cursor.transform).AddComponent<MeshRenderer>();
            return _cursor;
        }

        static UISprite Sprite(string name, Transform parent)
        {
            return Make(name, parent).AddComponent<UISprite>();
        }

        static ParticleSystem Particle(string name)
        {
            // Deactivated before the component is added.
            GameObject _obj = Make(name, null);
            _obj.SetActive(false);
            return _obj.AddComponent<ParticleSystem>();
        }

        static InkPathRenderer PathRenderer(string name)
        {
            GameObject _obj = Make(name, null);
            // InkPathRenderer reaches the LineRenderer through GetComponent, so both must sit on
            // the same object.
            _obj.AddComponent<LineRenderer>().enabled = false;
            return _obj.AddComponent<InkPathRenderer>();
        }

        static orSetScreenPosByUIObj Placed(string name, Transform parent, orSetScreenPosByUIObj.BindObjType type)
        {
            orSetScreenPosByUIObj _placed = Make(name, parent).AddComponent<orSetScreenPosByUIObj>();
            _placed.m_BindObjType = type;
            // Update is the default; LevelSwitch below switches to Once.
            _placed.m_Mode = orSetScreenPosByUIObj.Mode.Update;
            return _placed;
        }

        /// <summary>
        /// Event("PlayEvent") makes the event, an output orVar "PlayEventFired" and a child
        /// "PlayEventCondition". The child and the event point at each other. It returns the
        /// condition, so whoever calls its SetBool(true) fires the event, since the condition is
        /// the event's only one.
        /// </summary>
        static orConditionEvent_Var Event(string name)
        {
            orConditionEvent _event = Make(name, null).AddComponent<orConditionEvent>();
            _event.m_Output = Var(name + "Fired");
            orConditionEvent_Var _condition = Make(name + "Condition", _event.transform).AddComponent<orConditionEvent_Var>();
            _condition.m_ConditionEvent = _event;
            _event.m_Conditions = new[] { _condition };
            return _condition;
        }

        public static InkComponent Build()
        {
            Screen.width = 1280;
            Screen.height = 720;
            GameObject _camera = Make("Main Camera", null, 0, 0, -10);
            _camera.tag = "MainCamera";
            // orthographicSize 5 shows y from -5 to 5; the width then follows from the 1280x720
            // aspect.
            _camera.AddComponent<Camera>().orthographicSize = 5;

            GameObject _player = Make("Player", null, 0, -4);
            _player.AddComponent<orPlayerControl2D>();
            MakeBody(_player).BodyType = BodyType.Dynamic;
            orGameObjRef _ref = Make("GameObjRef", null).AddComponent<orGameObjRef>();
            // orInkBall.DrawDone reads the ink category from this orCollisionGroupsDef, so it must
            // be set before any ink is drawn.
            _ref.m_CollisionGroupDef = _ref.gameObject.AddComponent<orCollisionGroupsDef>();
            _ref.m_InkScenePlayer = _player.GetComponent<orPlayerControl2D>();

            // The three balls top left, each with its inactive ink prefab.
            GameObject _balls = Make("InkBalls", null, -6, 4);
            // _types and _names are parallel: index i gives both the ball's ink type and its name.
            InkType[] _types = { InkType.LIGHT, InkType.HEAVY, InkType.TIMING };
            string[] _names = { "Light", "Heavy", "Timing" };
            for (int i = 0; i < 3; i++)
            {
                GameObject _prefab = Make("Ink_" + _names[i], null);
                // The prefab never gets a body itself. Its FSBodyComponent makes one only when
                // PhysicsBody is read, which DrawDone does on the copy it instantiates.
                _prefab.SetActive(false);
                _prefab.AddComponent<Ink>();
                _prefab.AddComponent<FSBodyComponent>();
                MeshRenderer _base = Make("base", _prefab.transform).AddComponent<MeshRenderer>();
                // Material 0 is the normal material; material 1 is white with alpha 0.
                _base.materials = new[] { new Material(), new Material { color = new Color(1, 1, 1, 0) } };

                // x = i * 1.5 - 1.5 gives -1.5, 0 and 1.5, so the balls sit at world x -7.5, -6
                // and -4.5, at y 4.
                GameObject _ball = Make(_names[i], _balls.transform, i * 1.5f - 1.5f, 0);
                orInkBall _inkBall = _ball.AddComponent<orInkBall>();
                _inkBall.m_Type = _types[i];
                _inkBall.m_MaxLength = 10;
                _inkBall.m_InkPrefab = _prefab;
                _ball.AddComponent<Collider>();
                _ball.AddComponent<MeshRenderer>();
                // The radius is 0.5. Cat2 matches orCollisionGroupsDef's default ink ball
                // category.
                FixtureFactory.AttachCircle(0.5f, 1, MakeBody(_ball)).CollisionCategories = Category.Cat2;
            }

            GameObject _noDraw = Make("NoDrawArea", null, 4, 0);
            // A 2 by 2 box centred at (4, 0), covering x 3..5 and y -1..1. Cat3 is the default
            // no-draw category.
            FixtureFactory.AttachRectangle(2, 2, 1, FVector2.Zero, MakeBody(_noDraw)).CollisionCategories = Category.Cat3;

            InkComponent _ink = Make("InkComponent", null).AddComponent<InkComponent>();
            _ink.normalCursor = Cursor("NormalCursor");
            _ink.m_NoDrawInkCursor = Cursor("NoDrawInkCursor");
            _ink.eraseInkCursor = Cursor("EraseInkCursor");
            _ink.drawInkCursor = Cursor("DrawInkCursor");
            Make("Quad_Normal", _ink.drawInkCursor.transform);
            // Its mesh is 1 wide and its scale 0.2, so the line reaches 0.1 to each side.
            _ink.drawInkCursor.AddComponent<MeshFilter>().mesh.bounds.extents = new Vector3(0.5f, 0.5f, 0);
            _ink.drawInkCursor.transform.localScale = new Vector3(0.2f, 0.2f, 1);

            GameObject _gauge = Make("InkLenGauge", null);
            // Makes three circles, each with four child sprites; only Circle_Mouse is handed to
            // InkComponent below.
            foreach (string _circle in new[] { "Circle_Mouse", "Circle_Pen", "Circle_Finger" })
            {
                UISprite _sprite = Sprite(_circle, _gauge.transform);
                foreach (string _child in new[] { "NoDrawSprite", "yellowCircle", "purpleCircle", "blueCircle" })
                {
                    Sprite(_child, _sprite.transform);
                }
            }
            _ink.m_DrawInk_InkLenCircle = _gauge.transform.FindChild("Circle_Mouse").GetComponent<UISprite>();
            _ink.m_CancelInkParticle_Light = Particle("CancelParticle_Light");
            _ink.m_CancelInkParticle_Heavy = Particle("CancelParticle_Heavy");
            _ink.m_CancelInkParticle_Timing = Particle("CancelParticle_Timing");
            _ink.m_InkPathRenderer_Light = PathRenderer("InkPath_Light");
            _ink.m_InkPathRenderer_Heavy = PathRenderer("InkPath_Heavy");
            _ink.m_InkPathRenderer_Timing = PathRenderer("InkPath_Timing");
            _ink.m_InkLengthText = Make("InkLengthText", null).AddComponent<TextMesh>();
            _ink.m_Input_InkOperCmd = Var("InkOperCmd");
            _ink.m_Output_InkOper = Var("InkOper");
            _ink.m_Output_DrawInk_IsSFXOn = Var("DrawInkSFX");
            _ink.m_Output_EraseInk_IsSFXOn = Var("EraseInkSFX");
            _ink.m_Output_DrawingState = Var("DrawingState");
            // The listener sits on the InkComponent's own object and writes the drawn ink's type
            // name to "DrawnInk".
            _ink.gameObject.AddComponent<orInkOperListner>().m_Output_InkType = Var("DrawnInk");

            // The UI camera and its anchors, as the base module would hold them.
            GameObject _mainUI = Make("(SysCall)MainUI(2D)", Make("(SysCall)BaseModule", null).transform);
            // The UI camera shows y -1..1 around x 50.
            GameObject _uiCamera = Make("CameraMainUI", _mainUI.transform, 50, 0, -10);
            _uiCamera.AddComponent<Camera>().orthographicSize = 1;
            GameObject _anchors = Make("WorldObjAnchorByUIObj_Root", _mainUI.transform);
            _anchors.AddComponent<orWorldObjAnchorByUIObj_Root>();
            // The anchors lie at z 10 inside the root, in front of the UI camera at z -10.
            Make("LeftBorder", _anchors.transform, -1.6f, 0, 10);
            Make("RightBorder", _anchors.transform, 1.6f, 0, 10);
            Make("LeftLevel", _anchors.transform, -1.2f, -0.5f, 10);
            Make("RightLevel", _anchors.transform, 1.2f, -0.5f, 10);
            GameObject _customUI = Make("CustomUIAnchor", _anchors.transform, 0, 0.8f, 10);

            orMouseStateToVar _mouse = Make("MouseState", null).AddComponent<orMouseStateToVar>();
            _mouse.m_LeftKeyState = Var("MouseLeft");
            _mouse.m_RightKeyState = Var("MouseRight");
            _mouse.m_CustomCamera = _uiCamera.GetComponent<Camera>();
            for (int i = 0; i < 3; i++)
            {
                // Index 0, 1 and 2 give X, Y and Z, making ScreenX..ScreenZ, WorldX..WorldZ and
                // UIWorldX..UIWorldZ.
                string _axis = "XYZ".Substring(i, 1);
                _mouse.m_ScreenPos[i] = Var("Screen" + _axis);
                _mouse.m_WorldPos[i] = Var("World" + _axis);
                _mouse.m_WorldPos_CustomCamera[i] = Var("UIWorld" + _axis);
            }

            GameObject _world = Make("World", null);
            // Only LeftWall gets a body: 0.5 wide and 10 tall. It is made where Placed leaves the
            // object, at World's origin, before orSetScreenPosByUIObj has moved it.
            FixtureFactory.AttachRectangle(0.5f, 10, 1, FVector2.Zero, MakeBody(Placed("LeftWall", _world.transform, orSetScreenPosByUIObj.BindObjType.Border_Left).gameObject));
            Placed("RightWall", _world.transform, orSetScreenPosByUIObj.BindObjType.Border_Right);
            Placed("LevelSwitch", _world.transform, orSetScreenPosByUIObj.BindObjType.SwitchLevel_Left).m_Mode = orSetScreenPosByUIObj.Mode.Once;
            Placed("CustomAnchored", _world.transform, orSetScreenPosByUIObj.BindObjType.CustomObj).m_UIObj = _customUI;

            orObjAnchorInViewport _viewport = Make("ViewportAnchor", _world.transform, 0, 0, 2).AddComponent<orObjAnchorInViewport>();
            _viewport.m_ViewportPos = new Vector2(0.9f, 0.9f);
            orUtil_TransformAttribToTextMesh _text = Make("TransformText", _world.transform).AddComponent<orUtil_TransformAttribToTextMesh>();
            // Needs "LeftWall" from the lines above; without it, Find returns null and this line
            // throws.
            _text.mT = new[] { _player.transform, GameObject.Find("LeftWall").transform };
            _text.mTextMesh = _text.gameObject.AddComponent<TextMesh>();

            testEventTrigger _trigger = Make("EventTrigger", null).AddComponent<testEventTrigger>();
            _trigger.m_EventConditions_Play = new[] { Event("PlayEvent") };
            _trigger.m_EventConditions_Stop = new[] { Event("StopEvent") };
            return _ink;
        }
    }
}
