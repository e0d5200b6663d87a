/*
 * Turns pointer input into ink strokes that are checked against a Farseer physics world. Each
 * frame Update moves the cursor objects to the operator's world position and probes the fixtures
 * under the cursor to pick a cursor state. It then asks the current InkOperator for an operation
 * and extends, finishes, cancels or erases ink. Stroke points build up in mPoints, and their
 * length is capped by the selected ink ball's m_MaxLength. SelectInkBall must run before drawing:
 * it picks the renderer and length circle and blocks point capture for one frame. Results are
 * written to orVar outputs as keyword strings.
 */
using UnityEngine;
using FarseerPhysics;
using System;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using System.Collections.Generic;
using FarseerPhysics.Collision;

namespace Origin
{
    public class InkComponent : MonoBehaviour
    {
        /// <summary>
        /// Recomputed every frame in Update. DRAWING means an ink ball is selected. ERASEING means
        /// the cursor is over ink, NODRAW means it is over a no-draw or ink ball fixture, and
        /// NORMAL covers everything else.
        /// </summary>
        public enum CursorState
        {
            NORMAL,
            READYFORDRAW,
            DRAWING,
            NODRAW,
            ERASEING
        };

        protected const float physScale = 30.0f;

        const float mInkDetectInterationStep = 0.1f;
        const int mInkMiniPointsCount = 2;  // inkpoint's count <2, inkcancel
        /// <summary>
        /// Keywords written to m_Output_InkOper through OutputVar_InkOper as the drawing moves
        /// through selection, growth, completion, cancel and erase.
        /// </summary>
        const string mKW_InkOper_SelectInkBall = "select_inkball";
        const string mKW_InkOper_Canceled = "canceled";
        const string mKW_InkOper_Drawing = "drawing";
        const string mKW_InkOper_DrawDone = "draw_done";
        const string mKW_InkOper_Erased = "erased";
        /// <summary>
        /// Seconds between the last length change and the draw SFX flag going back to "false".
        /// CancelDrawingInk also uses it as the lower bound of particle lifetime.
        /// </summary>
        const float mStopDrawingSFXCountDown_C = 0.3f;
        /// <summary>
        /// World-space stroke points in drawing order, starting where drawing began. Cleared on
        /// finish or cancel.
        /// </summary>
        protected List<Vector2> mPoints = new List<Vector2>();
        /// <summary>
        /// True at startup and after every SelectInkBall call. While it is set, the drawing branch
        /// of Update adds no points. Update resets it at the end of the frame, so the first frame
        /// after a selection is skipped.
        /// </summary>
        private bool mIsInkPrefabChanged = true;
        private World mWorld;
        public InkPathRenderer m_InkPathRenderer_Light;
        public InkPathRenderer m_InkPathRenderer_Heavy;
        public InkPathRenderer m_InkPathRenderer_Timing;
        /// <summary>
        /// Set in SelectInkBall from the cursor mesh. Used as the side offset of the crossing test
        /// lines and as the renderer width. DrawDone receives it reduced by 0.05.
        /// </summary>
        private float m_InkLineWidth = 0.1f;

        /// <summary>
        /// Ink balls whose stroke DrawDone accepted. AwakeActiveInk wakes their ink, and KillInkObj
        /// removes an entry when its ink is erased.
        /// </summary>
        List<orInkBall> mApplyInkBalls = new List<orInkBall>();        
        /// <summary>
        /// Ink object currently highlighted for erasing. An IOT_ERASE operation kills it through
        /// EraseSelectedInkObj.
        /// </summary>
        GameObject mSelectedInkForErase = null;
        /// <summary>
        /// Renderer that matches the selected ink type. It stays null until the first SelectInkBall
        /// call, and the hide paths depend on it being set.
        /// </summary>
        private InkPathRenderer m_InkPathRenderer_Cur = null;
        /// <summary>
        /// Non-null exactly while a ball is selected, which puts Update into the DRAWING state and
        /// enables length tracking.
        /// </summary>
        private orInkBall mCurSelInkBall = null;
        private InkOperator mCurInkOperator;
        private CursorState mCursorState = CursorState.NORMAL;
        public GameObject eraseInkCursor;
        public GameObject m_NoDrawInkCursor;
        public GameObject drawInkCursor;
        public GameObject normalCursor;
        public UISprite m_DrawInk_InkLenCircle;
        /// <summary>
        /// External command channel. A value of "cancel" is consumed in Update and cancels the
        /// current stroke.
        /// </summary>
        public orVar m_Input_InkOperCmd;
        public orVar m_Output_InkOper;
        public orVar m_Output_DrawInk_IsSFXOn;
        public orVar m_Output_EraseInk_IsSFXOn;
        public orVar m_Output_DrawingState;
        public ParticleSystem m_CancelInkParticle_Heavy;
        public ParticleSystem m_CancelInkParticle_Light;
        public ParticleSystem m_CancelInkParticle_Timing;
        private orCollisionGroupsDef mCollisionGroupsDef;
        Category mInkObjCategory;
        /// <summary>
        /// Object and collision category found under the cursor by UpdateSelObjByCursor. Both are
        /// reset at the start of every probe.
        /// </summary>
        GameObject mCursorSelObj = null;
        Category mCursorSelObjCategory = 0;
        private orPlayerControl2D mPlayer;
        public TextMesh m_InkLengthText;
        /// <summary>
        /// Every orInkBall under the "InkBalls" object, gathered once in Start and toggled by
        /// EnableVisibleInkBalls.
        /// </summary>
        orInkBall[] mInkBallObjs;        
        /// <summary>
        /// The colored circle for the selected type. Its fillAmount shows the share of ink still
        /// left.
        /// </summary>
        UISprite mCurDrawInkLenCircle;
        UISprite mDrawInkLenCircle_Yellow;
        UISprite mDrawInkLenCircle_Blue;
        UISprite mDrawInkLenCircle_Purple;
        private GameObject mDrawingCursor_Normal=null;
        private GameObject mDrawingCursor_NoDraw=null;
        /// <summary>
        /// Becomes true only when Start finishes every lookup. Otherwise SelectInkBall never
        /// activates a circle.
        /// </summary>
        private bool mIsShow_InkLenCircle = false;
        /// <summary>
        /// Parking position that moves the length circle off screen while no stroke exists.
        /// </summary>
        Vector3 mOutOfScreenPos = new Vector3(99999f, 99999f, 0);
        Vector2 mFingerCursorOffset = new Vector2(0,0);
        Vector3 mCursor_InkLengthCircle_Offset = Vector3.zero;
        /// <summary>
        /// Stroke length at the last "drawing" output, used to throttle that output. Reset to 0 on
        /// cancel and on creation.
        /// </summary>
        float mPrevInkLeng = 0;
        private float mStopDrawingSFXCountDown = mStopDrawingSFXCountDown_C;

        public InkOperator GetInkOperator()
        {
            return mCurInkOperator;
        }

        public bool IsInkBallSelected()
        {
            return (mCurSelInkBall != null) ? true : false;
        }

        /// <summary>
        /// Picks the operator from the device string and fetches the physics world and player. It
        /// then finds the ink balls and checks the inspector references. For finger and pen it
        /// swaps the length circle for a device-specific sibling and locates its child sprites.
        /// Each failed lookup logs and returns early, leaving later fields unset and
        /// mIsShow_InkLenCircle false.
        /// </summary>
        void Start()
        {
            
            if (orGlobalData.GetCurInputDevice() == "pen")
            {
                SetInputMode(orGlobalData.InputMode.Pen);
            }
            else if (orGlobalData.GetCurInputDevice() == "finger")
            {
                SetInputMode(orGlobalData.InputMode.Finger);
                // Applies only to finger input, on the touch operator that SetInputMode just
                // created.
                mCurInkOperator.SetRightHand(false);
            }
            else
            {
                SetInputMode(orGlobalData.InputMode.Mouse);
            }
            // Every ray cast and AABB query in this component runs against this shared world.
            mWorld = FSWorldComponent.PhysicsWorld;
            mPlayer = orGameObjRef.Instance().GetInkScenePlayer();

            GameObject _inkBallRoot = GameObject.Find("InkBalls");
            if (_inkBallRoot == null)
            {
                Debug.LogError("Error: orInkComponent.Can't find obj name: [InkBalls]");
                return;
            }
            mInkBallObjs = _inkBallRoot.GetComponentsInChildren<orInkBall>();

            if (m_DrawInk_InkLenCircle == null)
            {
                Debug.LogError("Error: orInkComponent.m_DrawInk_InkLenCircle == null");
                return;
            }
            if (m_CancelInkParticle_Heavy == null || m_CancelInkParticle_Light == null || m_CancelInkParticle_Timing == null)
            {
                Debug.LogError("Error: orInkComponent.m_CancelInkPartlces == null");
                return;
            }
            if (m_InkPathRenderer_Light == null || m_InkPathRenderer_Heavy == null || m_InkPathRenderer_Timing == null)
            {
                Debug.LogError("Error: orInkComponent.m_InkPathRenderer == null");
                return;
            }
            mCollisionGroupsDef = orGameObjRef.Instance().GetCollisionGroupDef();
            mInkObjCategory = mCollisionGroupsDef.GetInkCategory();
            // Normal sprite of the draw cursor. UpdateSelObjByCursor swaps it with NoDrawSprite
            // while drawing.
            mDrawingCursor_Normal = drawInkCursor.transform.FindChild("Quad_Normal").gameObject;
            if (orGlobalData.GetCurInputDevice() == "finger")
            {
                // For finger input, the circle field is replaced by its sibling Circle_Finger
                // under the same parent. NoDrawSprite and the colored circles are then searched
                // under the replacement. Mouse input keeps the circle set in the inspector.
                Transform _transform_Circle_p = m_DrawInk_InkLenCircle.transform.parent.FindChild("Circle_Finger");
                if (_transform_Circle_p == null)
                {
                    Debug.LogError("Error: orInkComponent.can't find [Circle_Finger]");
                    return;
                }
                else
                {
                    m_DrawInk_InkLenCircle = _transform_Circle_p.GetComponent<UISprite>();
                    if (m_DrawInk_InkLenCircle == null)
                    {
                        Debug.LogError("Error: orInkComponent.can't find [Circle_Finger]");
                        return;
                    }
                }
            }
            else if (orGlobalData.GetCurInputDevice() == "pen")
            {
                Transform _transform_Circle_p = m_DrawInk_InkLenCircle.transform.parent.FindChild("Circle_Pen");
                if (_transform_Circle_p == null)
                {
                    Debug.LogError("Error: orInkComponent.can't find [Circle_Pen]");
                    return;
                }
                else
                {
                    m_DrawInk_InkLenCircle = _transform_Circle_p.GetComponent<UISprite>();
                    if (m_DrawInk_InkLenCircle == null)
                    {
                        Debug.LogError("Error: orInkComponent.can't find [Circle_Pen]");
                        return;
                    }
                }
            }
            // Found under the chosen circle, so it follows that circle rather than the cursor when
            // Update repositions things.
            mDrawingCursor_NoDraw = m_DrawInk_InkLenCircle.transform.FindChild("NoDrawSprite").gameObject;
            
           

            if (mDrawingCursor_NoDraw == null || mDrawingCursor_Normal == null)
            {
                Debug.LogError("Error: orInkComponent.Start(). failed....");
                return;
            }

            // One circle per ink type. SelectInkBall activates only the one that matches the
            // selected ball.
            Transform _transform_Yellow = m_DrawInk_InkLenCircle.transform.FindChild("yellowCircle");
            Transform _transform_Purple = m_DrawInk_InkLenCircle.transform.FindChild("purpleCircle");
            Transform _transform_Blue = m_DrawInk_InkLenCircle.transform.FindChild("blueCircle");
            if (_transform_Blue == null || _transform_Purple == null || _transform_Yellow == null)
            {
                Debug.LogError("Error: orInkComponent.Start(). "
                             + "can't find ink length circle objs: [yellowCircle] or [blueCircle] or [purpleCircle]");
                return;
            }
            mDrawInkLenCircle_Yellow = _transform_Yellow.GetComponent<UISprite>();
            mDrawInkLenCircle_Blue = _transform_Blue.GetComponent<UISprite>();
            mDrawInkLenCircle_Purple = _transform_Purple.GetComponent<UISprite>();
            if (mDrawInkLenCircle_Yellow == null || mDrawInkLenCircle_Blue == null || mDrawInkLenCircle_Purple == null)
            {
                Debug.LogError("Error: orInkComponent.Start(). "
                             + "can't get component<UISprite> in ink length circle objs: [yellowCircle] or [blueCircle] or [purpleCircle]");
                return;
            }
            mIsShow_InkLenCircle = true;
        }

        /// <summary>
        /// Replaces the operator outright. Pen and finger share InkOperatorTouch with
        /// mFingerCursorOffset, and any other mode falls back to InkOperatorMouse.
        /// </summary>
        public void SetInputMode(orGlobalData.InputMode mode)
        {
            if (mode == orGlobalData.InputMode.Pen || mode == orGlobalData.InputMode.Finger)
            {
                mCurInkOperator = new InkOperatorTouch();
                mCurInkOperator.SetCursorOffset(mFingerCursorOffset);
            }
            else
            {
                mCurInkOperator = new InkOperatorMouse();
            }
        }
        
        /// <summary>
        /// Only the Quad renderers are hidden, and the cursor objects stay active. Update shows
        /// exactly one of them again right after this call.
        /// </summary>
        private void HideAllCursors()
        {
            ShowCursor(normalCursor, false);
            ShowCursor(drawInkCursor, false);
            ShowCursor(m_NoDrawInkCursor, false);
            ShowCursor(eraseInkCursor, false);
        }
        
        public InkComponent.CursorState GetCursorState()
        {
            return mCursorState;
        }

        /// <summary>
        /// Runs the per-frame pipeline: place cursors, classify what is under them, show one cursor
        /// and ask the operator for an operation. It then measures and caps stroke length, applies
        /// an external cancel and acts on the resulting operation.
        /// </summary>
        void Update()
        {
            // Set when a stroke ends through discard, cancel or successful creation. When set,
            // bodies listed in mBodies are removed from the world at the end of the frame.
            bool _is_ink_op_update = false;

            Vector3 _pos = mCurInkOperator.GetCursorWorldPos();
            // Keeps the z of normalCursor, so moving the cursors never changes their depth.
            _pos.z = normalCursor.transform.position.z;
            normalCursor.transform.position = _pos;
            drawInkCursor.transform.position = _pos;
            mDrawingCursor_NoDraw.transform.position = _pos;
            m_NoDrawInkCursor.transform.position = _pos;
            eraseInkCursor.transform.position = _pos;
            // With a mouse, the circle trails the cursor by an offset while a stroke has points.
            // For touch and pen it stays pinned at the stroke's first point, where the press
            // began. With no points it is parked off screen.
            if (orGlobalData.GetCurInputDevice() == "mouse")
            {
                if (mPoints.Count > 0)
                {
                    m_DrawInk_InkLenCircle.transform.position = _pos + mCursor_InkLengthCircle_Offset;
                }
                else
                {
                    m_DrawInk_InkLenCircle.transform.position = mOutOfScreenPos;
                }
            }
            else
            {
                if (mPoints.Count > 0)
                {
                    m_DrawInk_InkLenCircle.transform.position = mPoints[0];
                }
                else
                {
                    m_DrawInk_InkLenCircle.transform.position = mOutOfScreenPos;
                }

            }
            // The state is rebuilt from scratch every frame. UpdateSelObjByCursor reads it to
            // decide which cursor's child points to test, so it must be set before that call.
            mCursorState = CursorState.NORMAL;
            if (mCurSelInkBall != null)
            {
                mCursorState = CursorState.DRAWING;
            }
            UpdateSelObjByCursor();
            // Hits under the cursor only change the state when no ball is selected. An ink hit
            // wins over a no-draw or ink ball hit, because the probe records ink first.
            if (mCursorState == CursorState.NORMAL)
            {
                if (mCursorSelObj != null)
                {
                    if (mCursorSelObjCategory == mInkObjCategory)
                    {
                        mCursorState = CursorState.ERASEING;
                    }else if (mCollisionGroupsDef.IsNoDrawInkCategory(mCursorSelObjCategory) || mCollisionGroupsDef.IsInkBallCategory(mCursorSelObjCategory))
                    {
                        mCursorState = CursorState.NODRAW;
                    }
                }
                HighLightSelectedInkObj();
            }
            HideAllCursors();
            switch (mCursorState)
            {
                case CursorState.ERASEING:
                    ShowCursor(eraseInkCursor, true);
                    break;
                case CursorState.NODRAW:
                    ShowCursor(m_NoDrawInkCursor, true);
                    break;
                case CursorState.DRAWING:
                    ShowCursor(drawInkCursor, true);
                    // Refills the circle each drawing frame. Once the stroke has two or more
                    // points, the length-based fill further down overwrites this value in the same
                    // frame.
                    m_DrawInk_InkLenCircle.fillAmount = 1.0f;
                    break;
                case CursorState.NORMAL:
                    ShowCursor(normalCursor, true);
                    break;
                default:
                    break;
            }

            // Tells the operator that the cursor is over erasable ink. This is never reported
            // while drawing.
            bool _is_cursor_in_ink = false;
            if(mCursorSelObj != null)
            {
                if(mCursorSelObjCategory == mInkObjCategory && mCursorState != CursorState.DRAWING)
                {
                    _is_cursor_in_ink = true;
                }
                else
                {
                    _is_cursor_in_ink = false;
                }
            }
            // The operator's answer can still be replaced below by the length cap or by an
            // external cancel.
            InkOperType _oper_type = mCurInkOperator.Update(_is_cursor_in_ink);
            // The countdown runs on RealTime.deltaTime and is only decremented while positive, so
            // "false" is sent once per pause. For example, each growth step resets it to 0.3, and
            // 0.3 seconds without growth turns the SFX flag off.
            if (mStopDrawingSFXCountDown > 0)
            {
                mStopDrawingSFXCountDown -= RealTime.deltaTime;
                if (mStopDrawingSFXCountDown <= 0 && m_Output_DrawInk_IsSFXOn != null)
                {
                    m_Output_DrawInk_IsSFXOn.SetValueWithEEX("false");
                }
            }

            // Length is the sum of segment lengths. For example, points (0,0), (3,0) and (3,4)
            // give 3 + 4 = 7.
            float _curInkLen = 0;
            if (mCurSelInkBall != null && (mPoints.Count >= mInkMiniPointsCount))
            {
                for (int i = 1; i < mPoints.Count; i++)
                {
                    _curInkLen += Vector2.Distance(mPoints[i], mPoints[i - 1]);
                }
                // Outputs "drawing" only after the length moves by more than 0.5 since the last
                // report. With a previous value of 2.0, a length of 2.4 sends nothing, while 2.6
                // sends it and stores 2.6.
                if(Mathf.Abs(mPrevInkLeng - _curInkLen) > 0.5f)
                {
                    OutputVar_InkOper(mKW_InkOper_Drawing);
                    if (m_Output_DrawInk_IsSFXOn != null)
                    {
                        m_Output_DrawInk_IsSFXOn.SetValueWithEEX("true");
                    }
                    mStopDrawingSFXCountDown = mStopDrawingSFXCountDown_C;
                    mPrevInkLeng = _curInkLen;
                }
                if(mCurSelInkBall != null && mCurSelInkBall.m_MaxLength > 0)
                {
                    // The fill shows the ink left. For example, length 7 with m_MaxLength 10 gives
                    // 1 - 0.7 = 0.3.
                    float _inkAmount = _curInkLen / mCurSelInkBall.m_MaxLength;
                    if (m_DrawInk_InkLenCircle != null)
                    {
                        if (orGlobalData.GetCurInputDevice() == "mouse")
                        {
                            mCurDrawInkLenCircle.fillAmount = 1 - _inkAmount;
                        }
                        else
                        {
                            mCurDrawInkLenCircle.fillAmount = 1- _inkAmount;
                        }
                    }
                }
                
                // Forces the stroke to finish and pulls the last point back along its segment so
                // the total equals the maximum. For example, with max 10, length 10.6 and a last
                // segment of 2, the overshoot is 0.6 and the last point is placed 1.4 from its
                // predecessor.
                if (_curInkLen >= mCurSelInkBall.m_MaxLength)
                {
                    float _delta_len = _curInkLen - mCurSelInkBall.m_MaxLength;
                    _curInkLen = mCurSelInkBall.m_MaxLength;
                    _oper_type = InkOperType.IOT_DRAWING_FINISHED;
                    float _dis = Vector2.Distance(mPoints[mPoints.Count - 1], mPoints[mPoints.Count - 2]);
                    Vector2 _dir = mPoints[mPoints.Count - 1] - mPoints[mPoints.Count - 2];
                    _dir.Normalize();
                    mPoints[mPoints.Count - 1] = mPoints[mPoints.Count - 2] + _dir * (_dis - _delta_len);
                }
            }
            // is cancel from outside...
            if (m_Input_InkOperCmd != null)
            {
                // Clearing the value makes a single cancel command act once. The cancel overrides
                // both the operator's result and the length cap.
                if (m_Input_InkOperCmd.m_VarValue == "cancel")
                {
                    m_Input_InkOperCmd.m_VarValue = string.Empty;
                    _oper_type = InkOperType.IOT_DRAWING_CANCEL;
                }
            }

            switch (_oper_type)
            {
                // Adds no point while the cursor is over any classified object, while no ball is
                // selected, or on the frame right after a selection.
                case InkOperType.IOT_DRAWING:
                    {
                        if (mCursorSelObj != null)
                        {
                            break;
                        }

                        if (mCurSelInkBall == null)
                        {
                            break;
                        }
                        if(mIsInkPrefabChanged)
                        {
                            break;
                        }
                        bool _is_render_path_update = false;
                        // The first point is always stored. Later points need at least 0.03
                        // distance from the last one, so a resting cursor adds nothing.
                        if (mPoints.Count == 0)
                        {
                            mPoints.Add(_pos);
                            _is_render_path_update = true;

                        }
                        else
                        {
                            float _min_point_dis = 0.03f;
                            Microsoft.Xna.Framework.FVector2 _cur_p = new Microsoft.Xna.Framework.FVector2(_pos.x, _pos.y);
                            Microsoft.Xna.Framework.FVector2 _last_p = new Microsoft.Xna.Framework.FVector2(mPoints[mPoints.Count - 1].x, mPoints[mPoints.Count - 1].y);
                            float _point_dis = Microsoft.Xna.Framework.FVector2.Distance(_cur_p, _last_p);
                            if (_point_dis >= _min_point_dis)
                            {
                                mPoints.Add(_pos);
                                _is_render_path_update = true;
                            }
                        }
                        // step the ink back to the last position before the no-draw area
                        if (CheckIsInkCrossOtherObj())
                        {
                            // Drops trailing points until the stroke is clear of no-draw fixtures.
                            // It then re-extends the stroke in 0.4 steps along the direction of
                            // the last dropped segment, discarding the first step that crosses.
                            // The stroke therefore ends within 0.4 of the obstacle.
                            while (mPoints.Count > 0)
                            {
                                float _step = 0.4f;
                                Vector2 _last_dir = mPoints[mPoints.Count - 1] - mPoints[mPoints.Count - 2];
                                mPoints.RemoveAt(mPoints.Count - 1);
                                if (!CheckIsInkCrossOtherObj())
                                {
                                    while (true)
                                    {
                                        Vector2 _new_p = mPoints[mPoints.Count - 1] + _last_dir.normalized * _step;
                                        mPoints.Add(_new_p);
                                        if (CheckIsInkCrossOtherObj())
                                        {
                                            mPoints.RemoveAt(mPoints.Count - 1);
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        // The renderer gets the path only when this frame appended a point.
                        // Trimming alone does not set this flag.
                        if (_is_render_path_update)
                        {
                            UpdateInkRenderPath(mPoints);
                        }
                        // Passes the current length, which the cap may already have limited.
                        mCurSelInkBall.Drawing(_curInkLen);
                    }
                    break;
                case InkOperType.IOT_DRAWING_FINISHED:
                    {
                        if(mCurSelInkBall == null)
                        {
                            break;
                        }
                        // Strokes of two points or fewer are dropped quietly, with no particles
                        // and no "canceled" output. The ball stays selected, so drawing can start
                        // again.
                        if (mPoints.Count <= 2)
                        {
                            mPoints.Clear();
                            HideInkPathRenderObj();
                            _is_ink_op_update = true;
                        }
                        else
                        {
                            // A stroke that crosses a no-draw fixture, or a dense scribble, is
                            // cancelled instead of being built.
                            if (CheckIsInkCrossOtherObj() || IsHighDensityPoints())
                            {
                                CancelDrawingInk();
                                _is_ink_op_update = true;
                            }
                            else
                            {
                                bool _isOK = CreateInkObj(mPoints, _curInkLen);
                                if (_isOK)
                                {
                                    // A local copy is kept because the selection is cleared before
                                    // the listeners run. With the selection null,
                                    // EnableVisibleInkBalls also re-enables this ball's body if
                                    // its collider is enabled.
                                    orInkBall _drawnInkBall = mCurSelInkBall;
                                    mCurSelInkBall = null;
                                    mPoints.Clear();
                                    HideInkPathRenderObj();
                                    _is_ink_op_update = true;

                                    orInkOperListner[] _inkListeners = FindObjectsOfType<orInkOperListner>();
                                    for (int i = 0; i < _inkListeners.Length; i++)
                                    {
                                        if (_inkListeners[i].isActiveAndEnabled)
                                        {
                                            _inkListeners[i].DrawInkDone(_drawnInkBall);
                                        }
                                    }
                                    EnableVisibleInkBalls(true);
                                }
                                else
                                {
                                    // A rejected stroke is cancelled, but _is_ink_op_update stays
                                    // false on this path.
                                    CancelDrawingInk();
                                }
                                break;
                            }
                            
                        }
                    }
                    break;
                case InkOperType.IOT_DRAWING_CANCEL:
                    CancelDrawingInk();
                    _is_ink_op_update = true;
                    break;
                case InkOperType.IOT_ERASE:
                    {
                        // Kills the ink highlighted by HighLightSelectedInkObj, if there is one.
                        if (EraseSelectedInkObj())
                        {
                        }
                    }
                    break;
                default:
                    break;
            }
            // Every body listed in mBodies is removed from the world and the list is emptied,
            // after any stroke ends.
            if (_is_ink_op_update)
            {
                for (int i = 0; i < mBodies.Count; i++)
                {
                    mWorld.RemoveBody(mBodies[i]);
                }
                mBodies.Clear();
            }
            // Cleared at the end of the frame, so the drawing branch sees the flag only on the
            // frame after SelectInkBall.
            if (mIsInkPrefabChanged)
            {
                mIsInkPrefabChanged = false;
            }
        }
        List<Body> mBodies = new List<Body>();
        /// <summary>
        /// Casts one ray from start to end. The callback returns 0 at the first no-draw fixture,
        /// which ends the cast in Farseer. It returns 1 for other fixtures so the ray continues.
        /// </summary>
        bool CheckIsCrossNoDrawObj(Vector2 start, Vector2 end)
        {
            bool isCrossOtherObj = false;
            mWorld.RayCast((f, p, n, fr) =>
            {
                if (mCollisionGroupsDef.IsNoDrawInkCategory(f.CollisionCategories))
                {
                    isCrossOtherObj = true;
                    return 0;
                }
                return 1;
            }, new Microsoft.Xna.Framework.FVector2(start.x, start.y), new Microsoft.Xna.Framework.FVector2(end.x, end.y));
            return isCrossOtherObj;
        }

        public orInkBall GetCurSelInkBall()
        {
            return mCurSelInkBall;
        }
        /// <summary>
        /// Sets the physics Enabled flag on every ink ball except the selected one. Balls whose
        /// Collider is disabled are left alone, so hidden balls keep their body state.
        /// </summary>
        private void EnableVisibleInkBalls(bool enable)
        {
            for (int i = 0; i < mInkBallObjs.Length; i++)
            {
                if (mInkBallObjs[i] == mCurSelInkBall)
                {
                    continue;
                }
                if (!mInkBallObjs[i].GetComponent<Collider>().enabled)
                {
                    continue;
                }
                mInkBallObjs[i].GetComponent<FSBodyComponent>().PhysicsBody.Enabled = enable;
            }
        }
        /// <summary>
        /// Null does nothing. Selecting the already-selected ball toggles it off: the ball is shown
        /// again and the other bodies are re-enabled. Any other ball becomes the hidden selection,
        /// disables the others and outputs "select_inkball". Points already in mPoints are left as
        /// they are.
        /// </summary>
        public void SelectInkBall(orInkBall ball)
        {
            
            if(ball == null)
            {
                return;
            }
            if (mCurSelInkBall != null)
            {
                mCurSelInkBall.ShowInkBall(true);
                if (ball == mCurSelInkBall)
                {
                    mCurSelInkBall = null;
                    EnableVisibleInkBalls(true);
                    return;
                }
            }
            mCurSelInkBall = ball;
            mCurSelInkBall.ShowInkBall(false);
            EnableVisibleInkBalls(false);
            OutputVar_InkOper(mKW_InkOper_SelectInkBall);

            // All three circles are turned off first, so only the new type's circle can be
            // visible.
            mDrawInkLenCircle_Blue.gameObject.SetActive(false);
            mDrawInkLenCircle_Yellow.gameObject.SetActive(false);
            mDrawInkLenCircle_Purple.gameObject.SetActive(false);

            // LIGHT maps to the blue circle, HEAVY to yellow, and every other type to the purple
            // circle with the timing renderer.
            if (mCurSelInkBall.m_Type == InkType.LIGHT)
            {
                m_InkPathRenderer_Cur = m_InkPathRenderer_Light;
                mCurDrawInkLenCircle = mDrawInkLenCircle_Blue;
                mCurDrawInkLenCircle.fillAmount = 1.0f;
                if (mIsShow_InkLenCircle)
                {
                    mCurDrawInkLenCircle.gameObject.SetActive(true);
                }
            }
            else if(mCurSelInkBall.m_Type == InkType.HEAVY)
            {
                m_InkPathRenderer_Cur = m_InkPathRenderer_Heavy;
                mCurDrawInkLenCircle = mDrawInkLenCircle_Yellow;
                mCurDrawInkLenCircle.fillAmount = 1.0f;
                if (mIsShow_InkLenCircle)
                {
                    mCurDrawInkLenCircle.gameObject.SetActive(true);
                }
            }
            else
            {
                m_InkPathRenderer_Cur = m_InkPathRenderer_Timing;
                mCurDrawInkLenCircle = mDrawInkLenCircle_Purple;
                mCurDrawInkLenCircle.fillAmount = 1.0f;
                if (mIsShow_InkLenCircle)
                {
                    mCurDrawInkLenCircle.gameObject.SetActive(true);
                }
            }

            // Uses the half-width of the cursor mesh, since extents is half the bounds, times the
            // world x scale. For example, extents.x 0.5 at lossy scale 0.3 gives a width of 0.15.
            m_InkLineWidth = drawInkCursor.GetComponent<MeshFilter>().mesh.bounds.extents.x *
                             drawInkCursor.transform.lossyScale.x;
            m_InkPathRenderer_Cur.SetLineWidth(m_InkLineWidth);
            // Blocks point capture on the next Update so the selecting press does not start a
            // stroke.
            mIsInkPrefabChanged = true;
        }
        /// <summary>
        /// Plays particles along the stroke when it has at least two points. It then clears the
        /// points, hides the path and restores the selected ball. It re-enables the other balls'
        /// bodies and resets the length tracker.
        /// </summary>
        public void CancelDrawingInk()
        {
            if(mPoints.Count >= mInkMiniPointsCount)
            {
                Vector2 sp = mPoints[0];
                Vector2 ep = Vector2.zero;
                // A segment shorter than 0.4 is skipped without moving sp, so the next point is
                // measured from the same start. For example, from sp (0,0), a point at 0.2 is
                // skipped. A point at 0.5 then spawns particles at 0.4 and 0.8, because the loop
                // runs while 0.5, then 0.1, stays positive.
                for (int i = 0; i < mPoints.Count - 1; i++)
                {
                    ep = mPoints[i + 1];
                    Vector2 dir = ep - sp;
                    float _dis = Vector2.Distance(sp, ep);
                    if (_dis >= 0.4f)
                    {
                        // Spawns one particle system per 0.4 of distance, each 0.4 further along
                        // the segment.
                        while(_dis>0)
                        {
                            Vector2 _pos = sp + dir.normalized * 0.4f;
                            ParticleSystem _particleSys = null;
                            if (mCurSelInkBall.m_Type == InkType.HEAVY)
                            {
                                _particleSys = Instantiate(m_CancelInkParticle_Heavy);
                            }
                            else if (mCurSelInkBall.m_Type == InkType.TIMING)
                            {
                                _particleSys = Instantiate(m_CancelInkParticle_Timing);
                            }
                            else
                            {
                                _particleSys = Instantiate(m_CancelInkParticle_Light);
                            }
                            if (_particleSys != null)
                            {
                                // Each copy gets a random seed, a size from 1 to 2, a lifetime
                                // from 0.3 to 0.8 and a random rotation. TransformPoint maps _pos
                                // from this object's local space into world space.
                                _particleSys.randomSeed = (uint)UnityEngine.Random.Range(0f, 100000f);
                                _particleSys.startSize = UnityEngine.Random.Range(1f, 2f);
                                _particleSys.startLifetime = UnityEngine.Random.Range(mStopDrawingSFXCountDown_C, 0.8f);
                                _particleSys.startRotation = UnityEngine.Random.Range(0f, 360f);
                                _particleSys.transform.position = this.transform.TransformPoint(_pos);
                                _particleSys.gameObject.SetActive(true);
                            }
                            _dis -= 0.4f;
                            sp = _pos;
                        }
                       
                        // The next segment starts at the end of this one.
                        sp = ep;
                    }
                    else
                    {
                        continue;
                    }
                   
                }
            }
            
            mPoints.Clear();
            if (m_InkPathRenderer_Cur != null && m_InkPathRenderer_Cur.GetComponent<Renderer>().enabled)
            {
                HideInkPathRenderObj();
            }
            // Records whether a ball was selected before it is cleared below, so that "canceled"
            // is sent only when a real selection existed.
            bool isInkTypeOk=false;
            if (mCurSelInkBall != null)
            {
                isInkTypeOk = true;
            }
            if (mCurSelInkBall != null)
            {
                mCurSelInkBall.ShowInkBall(true);
                mCurSelInkBall = null;
            }
            EnableVisibleInkBalls(true);
            // Sends "canceled" only when the operator reports enabled and a ball was selected.
            if(mCurInkOperator.IsEnable() && isInkTypeOk)
                OutputVar_InkOper(mKW_InkOper_Canceled);
            mPrevInkLeng = 0;
        }
        /// <summary>
        /// Hands the points to the ball with the width reduced by 0.05, so 0.15 becomes 0.1.
        /// Accepted balls are recorded. Active ink is always woken and the player unfrozen, while
        /// "draw_done" is sent only on success.
        /// </summary>
        private bool CreateInkObj(List<Vector2> linePoints, float inkLength)
        {
            bool _isOk = mCurSelInkBall.DrawDone(linePoints, inkLength, m_InkLineWidth - 0.05f);
            if(_isOk)
            {
                mApplyInkBalls.Add(mCurSelInkBall);
                if(m_InkLengthText != null)
                {
                    m_InkLengthText.text = "inkLen: " + inkLength;
                }
            }
            AwakeActiveInk();
            if (mPlayer)
            {
               
                mPlayer.Unfreeze();
            }

            if (_isOk)
            {
                OutputVar_InkOper(mKW_InkOper_DrawDone);
            }
            mPrevInkLeng = 0;
            return _isOk;
        }

        private void OutputVar_InkOper(string oper)
        {
            if (m_Output_InkOper != null)
            {
                m_Output_InkOper.SetValueWithEEX(oper);
            }
        }

        /// <summary>
        /// Wakes the body of each recorded ink whose object is active, so the ink reacts to the
        /// stroke just added or removed.
        /// </summary>
        private void AwakeActiveInk()
        {
            foreach (var ba in mApplyInkBalls)
            {
                if(!ba.m_Ink.gameObject.activeSelf)
                {
                    continue;
                }
                ba.m_Ink.AwakeBody();
            }
        }
        // not only delete but also change the state to kill
        public void KillInkObj(GameObject obj, bool isPlaySfx=true)
        {
            if (obj == null)
            {
                return;
            }
            Ink _ori_ink = obj.GetComponent<Ink>();
            if (_ori_ink == null)
            {
                return;
            }
            InkType _type = _ori_ink.GetInkType();
            // The range test depends on the order of the InkType values, with LIGHT first and
            // INVALID as the end bound.
            if (_type < InkType.LIGHT ||  _type >= InkType.INVALID)
            {
                Debug.LogWarning("Warring: InkComponent.KillInkObj(obj), obj dose not cotain Ink Component, obj: "
                            + obj.transform.parent.name + "/" + obj.name);
                return;
            }
            // change the state to kill....
            foreach (orInkBall _ba in mApplyInkBalls)
            {
                if (obj == _ba.GetInkObj()) 
                {
                    _ba.KillInk();
                    // Leaving the loop right after Remove is required, because changing a List
                    // during foreach makes the next iteration throw.
                    mApplyInkBalls.Remove(_ba);
                    break;
                }
            }
            
            OutputVar_InkOper(mKW_InkOper_Erased);
            if (m_Output_EraseInk_IsSFXOn != null && isPlaySfx)
            {
                m_Output_EraseInk_IsSFXOn.SetValueWithEEX("true");
            }
            if (mPlayer)
            {
               mPlayer.Unfreeze();
            }
            AwakeActiveInk();
        }
        /// <summary>
        /// Returns whether highlighted ink existed and was killed. The reference is cleared
        /// afterwards, so each highlight is erased at most once.
        /// </summary>
        private bool EraseSelectedInkObj()
        {
            if (mSelectedInkForErase == null)
            {
                return false;
            }
            KillInkObj(mSelectedInkForErase);
            mSelectedInkForErase = null;
            
            return true;
        }
        /// <summary>
        /// Moves the highlight to the ink under the cursor and removes it from the previous one.
        /// When the cursor is not over ink, only the highlight is removed, and the object stays in
        /// mSelectedInkForErase.
        /// </summary>
        private void HighLightSelectedInkObj()
        {
            if(mCursorSelObj != null && mCursorSelObjCategory == mInkObjCategory)
            {
                if (mSelectedInkForErase != null)
                {
                    SetInkSelectedByEraseCursor(mSelectedInkForErase, false);
                }
                SetInkSelectedByEraseCursor(mCursorSelObj, true);
                mSelectedInkForErase = mCursorSelObj;
            }else
            {
                if(mSelectedInkForErase != null)
                {
                    SetInkSelectedByEraseCursor(mSelectedInkForErase, false);
                }
            }
        }
        
        /// <summary>
        /// Toggles only the renderer of the "Quad" child and does nothing if that child is missing.
        /// The cursor object stays active, so its child points still drive UpdateSelObjByCursor.
        /// </summary>
        private void ShowCursor(GameObject obj, bool show)
        {
            if (obj == null)
            {
                return;
            }
            Transform _quad = obj.transform.FindChild("Quad");
            if (_quad == null)
            {
                return;
            }
            _quad.GetComponent<Renderer>().enabled = show;
        }
        /// <summary>
        /// Highlights by swapping alpha between the two materials of the "base" child. Selected ink
        /// hides material 0 and shows material 1, and deselected ink does the reverse. Reading
        /// materials gives this renderer its own material copies.
        /// </summary>
        private void SetInkSelectedByEraseCursor(GameObject ink, bool isSelected)
        {
            Ink _inkComp = ink.GetComponent<Ink>();

            if (_inkComp == null)
            {
                return;
            }
            MeshRenderer _renderer = ink.transform.FindChild("base").GetComponent<MeshRenderer>();
            if (_renderer == null)
            {
                return;
            }

            if (isSelected)
            {
                Color _alpha_color = _renderer.materials[0].color;
                _alpha_color.a = 0;
                _renderer.materials[0].color = _alpha_color;
                _alpha_color = _renderer.materials[1].color;
                _alpha_color.a = 1;
                _renderer.materials[1].color = _alpha_color;
            }
            else
            {
                Color _alpha_color = _renderer.materials[0].color;
                _alpha_color.a = 1;
                _renderer.materials[0].color = _alpha_color;
                _alpha_color = _renderer.materials[1].color;
                _alpha_color.a = 0;
                _renderer.materials[1].color = _alpha_color;
            }
        }

        /// <summary>
        /// The renderer is enabled and updated only once the stroke has more than two points.
        /// </summary>
        private void UpdateInkRenderPath(List<Vector2> linePoints)
        {
            if (linePoints.Count > 2)
            {
                m_InkPathRenderer_Cur.GetComponent<Renderer>().enabled = true;
                m_InkPathRenderer_Cur.UpdatePath(linePoints);
            }
            
        }
        /// <summary>
        /// Passes an empty path as well as disabling the renderer, so an old stroke cannot reappear
        /// when it is enabled again. Requires m_InkPathRenderer_Cur to be set.
        /// </summary>
        private void HideInkPathRenderObj()
        {
            m_InkPathRenderer_Cur.GetComponent<Renderer>().enabled = false;
            List<Vector2> _points = new List<Vector2>();
            m_InkPathRenderer_Cur.UpdatePath(_points);
        }
        /// <summary>
        /// Queries a box of pos ± size and point-tests each fixture, skipping static bodies unless
        /// includeStatic is set. The first no-draw fixture containing pos supplies the result and
        /// stops the query. For example, pos (2,3) with size (0.15,0.15) queries (1.85,2.85) to
        /// (2.15,3.15).
        /// </summary>
        private Body GetBodyAtPoint(Vector2 pos, Vector2 size, bool includeStatic = true, bool includeWater = false, bool includeSensor = false)
        {
            Microsoft.Xna.Framework.FVector2 mousePVec = new Microsoft.Xna.Framework.FVector2(pos.x, pos.y);
            Microsoft.Xna.Framework.FVector2 lowerBound = new Microsoft.Xna.Framework.FVector2(pos.x - size.x, pos.y - size.y);
            Microsoft.Xna.Framework.FVector2 upperBound = new Microsoft.Xna.Framework.FVector2(pos.x + size.x, pos.y + size.y);
            AABB aabb = new AABB(lowerBound, upperBound);

            Body foundBody = null;
            Func<Fixture, bool> _getObjAtPointFun = fixture0 =>
             {
                 FarseerPhysics.Collision.Shapes.Shape shape = fixture0.Shape;
                 FarseerPhysics.Common.Transform transform;
                 if (fixture0.Body.BodyType != BodyType.Static || includeStatic)
                 {

                     fixture0.Body.GetTransform(out transform);
                     bool fixture0TestPoint = shape.TestPoint(ref transform, ref mousePVec);
                     if (fixture0TestPoint)
                     {
                         if (!mCollisionGroupsDef.IsNoDrawInkCategory(fixture0.CollisionCategories))
                         {
                             return true;
                         }
                         else
                         {
                             foundBody = fixture0.Body;
                             return false;
                         }
                     }
                 }
                 return true;
             };
            mWorld.QueryAABB(_getObjAtPointFun, ref aabb);
            return foundBody;
        }

        private bool CheckIsCursorInOtherObj()
        {
            // Reads the mouse through the main camera directly rather than through the operator,
            // and uses the line width as the query half-size.
            Vector3 v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Body _body = GetBodyAtPoint(new Vector2(v3.x, v3.y), 
                                                        new Vector2(m_InkLineWidth, m_InkLineWidth), true);
            return (_body == null) ? false : true;
        }
        /// <summary>
        /// Detects a dense scribble: at least 60 points whose bounding box diagonal is 1 or less.
        /// For example, 60 points inside a 0.6 by 0.8 box give a diagonal of 1.0, which counts as a
        /// scribble. Fewer than 20 points return early.
        /// </summary>
        private bool IsHighDensityPoints()
        {
            if(mPoints.Count < 20)
            {
                return false;
            }
            Vector2 _upper_right = mPoints[0];
            Vector2 _lower_left = mPoints[0];
            for (int i = 1; i < mPoints.Count ; i++ )
            {
                _upper_right.x = Mathf.Max(_upper_right.x, mPoints[i].x);
                _upper_right.y = Mathf.Max(_upper_right.y, mPoints[i].y);
                _lower_left.x = Mathf.Min(_lower_left.x, mPoints[i].x);
                _lower_left.y = Mathf.Min(_lower_left.y, mPoints[i].y);
            }
            float _diagonal = Vector2.Distance(_upper_right, _lower_left);
            if (mPoints.Count >= 60 && _diagonal <= 1.0f)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// For each segment, two parallel edges are built at line-width offsets on either side and
        /// each edge is ray-cast. The method returns true as soon as any edge meets a no-draw
        /// fixture. Segments for which ComputeBoneLine returns false are skipped, and fewer than
        /// two points always give false.
        /// </summary>
        private bool CheckIsInkCrossOtherObj()
        {
            if(mPoints.Count < mInkMiniPointsCount)
            {
                return false;
            }
            List<Microsoft.Xna.Framework.FVector2> _fvs = new List<Microsoft.Xna.Framework.FVector2>();
            bool isCrossNoDrawObj = false;
            Microsoft.Xna.Framework.FVector2 _start_p = new Microsoft.Xna.Framework.FVector2(0, 0);
            Microsoft.Xna.Framework.FVector2 _end_p = new Microsoft.Xna.Framework.FVector2(0, 0);

            for (int i = 0; i < mPoints.Count - 1; i++)
            {
                _start_p.X = mPoints[i].x;
                _start_p.Y = mPoints[i].y;
                _end_p.X = mPoints[i + 1].x;
                _end_p.Y = mPoints[i + 1].y;
                _fvs.Clear();
                if (!ComputeBoneLine(_start_p, _end_p, m_InkLineWidth, ref _fvs))
                {
                    continue;
                }
                // The list holds start/end pairs: entries 0 and 1 form one edge and entries 2 and
                // 3 the other.
                for (int j = 0; j < _fvs.Count; j += 2)
                {
                    mWorld.RayCast((f, p, n, fr) =>
                    {
                        if (mCollisionGroupsDef.IsNoDrawInkCategory(f.CollisionCategories))
                        {
                            isCrossNoDrawObj = true;
                            return 0;
                        }
                        return 1;
                    }, _fvs[j], _fvs[j + 1]);
                }
                if (isCrossNoDrawObj)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Offsets the segment sideways by boneLength on both sides, using Farseer's Cross(v, s) =
        /// (s·v.Y, -s·v.X). For example, direction (1,0) with length 0.15 gives offsets (0,0.15)
        /// and (0,-0.15), which produce edges at y = +0.15 and y = -0.15. Points are appended to
        /// vs, which the caller clears.
        /// </summary>
        private bool ComputeBoneLine(Microsoft.Xna.Framework.FVector2 startPoint, Microsoft.Xna.Framework.FVector2 endPoint, float boneLength, ref List<Microsoft.Xna.Framework.FVector2> vs)
        {
            if (vs == null)
            {
                return false;
            }
            Microsoft.Xna.Framework.FVector2 _dir = new Microsoft.Xna.Framework.FVector2();
            Microsoft.Xna.Framework.FVector2 _p0 = new Microsoft.Xna.Framework.FVector2();
            Microsoft.Xna.Framework.FVector2 _p1 = new Microsoft.Xna.Framework.FVector2();

            _dir = endPoint - startPoint;
            _dir.Normalize();
            if (_dir.Length() <= 0)
            {
                return false;
            }
            _p0 = FarseerPhysics.Common.MathUtils.Cross(_dir, -1 * boneLength);
            _p1 = FarseerPhysics.Common.MathUtils.Cross(_dir, boneLength);
            vs.Add(startPoint + _p0);
            vs.Add(endPoint + _p0);
            vs.Add(startPoint + _p1);
            vs.Add(endPoint + _p1);
            return true;
        }

        /// <summary>
        /// Removes last frame's highlight, resets the selection, and picks the probing cursor from
        /// the state Update has just set, either NORMAL or DRAWING. The positions of that cursor's
        /// children are tested against nearby fixtures. An unknown state returns before probing.
        /// </summary>
        private void UpdateSelObjByCursor()
        {
            if(mCursorSelObj != null)
            {
                SetInkSelectedByEraseCursor(mCursorSelObj, false);
            }
            mCursorSelObj = null;
            mCursorSelObjCategory = 0;

            GameObject _cursor = null;
            switch (mCursorState)
            {
                case CursorState.NORMAL:
                    _cursor = normalCursor;
                    break;
                case CursorState.DRAWING:
                    _cursor = drawInkCursor;
                    break;
                case CursorState.ERASEING:
                    _cursor = eraseInkCursor;
                    break;
                case CursorState.NODRAW:
                    _cursor = m_NoDrawInkCursor;
                    break;
                default:
                    return;
            }

            // The bounds start at zero and are grown by Min/Max, so the box always includes the
            // world origin as well as the child points. Every fixture is still point-tested below.
            FarseerPhysics.Collision.AABB _aabb = new FarseerPhysics.Collision.AABB();
            for (int i = 0; i < _cursor.transform.childCount; i++)
            {
                Vector3 _p = _cursor.transform.GetChild(i).transform.position;
                _aabb.LowerBound.X = Mathf.Min(_aabb.LowerBound.X, _p.x);
                _aabb.LowerBound.Y = Mathf.Min(_aabb.LowerBound.Y, _p.y);
                _aabb.UpperBound.X = Mathf.Max(_aabb.UpperBound.X, _p.x);
                _aabb.UpperBound.Y = Mathf.Max(_aabb.UpperBound.Y, _p.y);
            }

            bool isCursorInNoDrawInkArea = false;

            // Fixtures without an FSBodyComponent are skipped. A no-draw hit sets the flag and the
            // query continues. An ink hit records the object and category and stops the query, so
            // the flag reflects only fixtures visited before that.
            Func<Fixture, bool> _queryInkFun = fixture0 =>
            {
                FarseerPhysics.Collision.Shapes.Shape shape = fixture0.Shape;
                FarseerPhysics.Common.Transform transform;
                fixture0.Body.GetTransform(out transform);
                FSBodyComponent _bodyComp = fixture0.Body.UserFSBodyComponent;
                if (_bodyComp == null)
                {
                    return true;
                }
                GameObject _bodyObj = _bodyComp.gameObject;
                for (int i = 0; i < _cursor.transform.childCount; i++)
                {
                    Vector3 _p = _cursor.transform.GetChild(i).transform.position;
                    Microsoft.Xna.Framework.FVector2 mousePVec = new Microsoft.Xna.Framework.FVector2(_p.x, _p.y);
                    bool _is_test = shape.TestPoint(ref transform, ref mousePVec);
                    if (_is_test)
                    {
                        if(mCollisionGroupsDef.IsNoDrawInkCategory(fixture0.CollisionCategories))
                        {
                            isCursorInNoDrawInkArea = true;
                        }
                        if (mCollisionGroupsDef.IsInkCategory(fixture0.CollisionCategories))
                        {

                            mCursorSelObj = _bodyObj;
                            mCursorSelObjCategory = fixture0.CollisionCategories;
                            return false;
                        }
                    }
                }

                return true;
            };
            mWorld.QueryAABB(_queryInkFun, ref _aabb);

            // While drawing, shows the NoDrawSprite or the normal sprite. "disable" or "enable" is
            // output only when the normal sprite actually changes visibility.
            if (mCursorState == CursorState.DRAWING)
            {
                if (isCursorInNoDrawInkArea)
                {
                    if(mDrawingCursor_Normal.activeSelf && m_Output_DrawingState != null)
                    {
                        m_Output_DrawingState.SetValueWithEEX("disable");
                    }
                    mDrawingCursor_Normal.SetActive(false);
                    mDrawingCursor_NoDraw.SetActive(true);
                }
                else
                {
                    if(!mDrawingCursor_Normal.activeSelf && m_Output_DrawingState != null)
                    {
                        m_Output_DrawingState.SetValueWithEEX("enable");
                    }
                    mDrawingCursor_Normal.SetActive(true);
                    mDrawingCursor_NoDraw.SetActive(false);
                    
                }
            }
            else
            {
                mDrawingCursor_Normal.SetActive(false);
                mDrawingCursor_NoDraw.SetActive(false);
            }
            // The second pass runs only when no ink was found. It records the first no-draw or ink
            // ball fixture under a child point, which gives ink priority over those categories.
            if (mCursorSelObj == null)
            {
                Func<Fixture, bool> _queryNoDrawOrInkBallFun = fixture0 =>
                {
                    FarseerPhysics.Collision.Shapes.Shape shape = fixture0.Shape;
                    FarseerPhysics.Common.Transform transform;
                    fixture0.Body.GetTransform(out transform);
                    FSBodyComponent _bodyComp = fixture0.Body.UserFSBodyComponent;
                    if (_bodyComp == null)
                    {
                        return true;
                    }
                    GameObject _bodyObj = _bodyComp.gameObject;
                    for (int i = 0; i < _cursor.transform.childCount; i++)
                    {
                        Vector3 _p = _cursor.transform.GetChild(i).transform.position;
                        Microsoft.Xna.Framework.FVector2 mousePVec = new Microsoft.Xna.Framework.FVector2(_p.x, _p.y);
                        bool _is_test = shape.TestPoint(ref transform, ref mousePVec);
                        if (_is_test)
                        {
                            if (mCollisionGroupsDef.IsNoDrawInkCategory(fixture0.CollisionCategories) || mCollisionGroupsDef.IsInkBallCategory(fixture0.CollisionCategories))
                            {

                                mCursorSelObj = _bodyObj;
                                mCursorSelObjCategory = fixture0.CollisionCategories;
                                return false;
                            }
                        }
                    }

                    return true;
                };
                mWorld.QueryAABB(_queryNoDrawOrInkBallFun, ref _aabb);
            }
        }
    }
}
