/*
 * Clears the engine's scene, sets the input device to "mouse", builds the scene with Scene.Build
 * and records the current value of every orVar. Main passes each line of the file named by its
 * first argument to Run. Run drops anything after '#', splits the rest on spaces and hands the
 * words to Command. Command changes input, variables or the selection, or steps frames. Every
 * Frame call advances EngineLoop by one fixed step and then compares the orVars and the cursor
 * with what was last printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using FarseerPhysics.Dynamics;
using Origin;

namespace Example
{
    /// <summary>
    /// Does the host's part of the engine: builds the scene and plays an input script a line at a
    /// time, printing after each frame the orVars that changed and the cursor state when it changed.
    /// </summary>
    public class Host
    {
        const float mFrameTime = 1f / 60f;
        public InkComponent m_InkComponent;
        private int mFrame = 0;
        /// <summary>
        /// The last printed value of each orVar. It starts as the values after Build, so frame 1
        /// prints only the variables that changed during that frame. An orVar made later is missing
        /// here and is printed on the first frame after it appears.
        /// </summary>
        private Dictionary<orVar, string> mVarValues = new Dictionary<orVar, string>();
        /// <summary>
        /// Null until a frame has run, so the first frame that sees a non-null cursor state prints
        /// it.
        /// </summary>
        private InkComponent.CursorState? mCursorState = null;

        public Host()
        {
            EngineLoop.ClearScene();
            orGlobalData.SetCurInputDevice("mouse");
            m_InkComponent = Scene.Build();
            foreach (orVar _var in UnityEngine.Object.FindObjectsOfType<orVar>())
            {
                mVarValues[_var] = _var.m_VarValue;
            }
        }

        public static void Main(string[] args)
        {
            Host _host = new Host();
            // With no argument, args[0] throws here, outside Run's catch, and the program stops.
            foreach (string _line in File.ReadAllLines(args[0]))
            {
                _host.Run(_line);
            }
        }

        static float Number(string text)
        {
            // Invariant culture makes "0.5" parse the same on every system locale; "0,5" gives a
            // FormatException.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        public void Run(params string[] lines)
        {
            foreach (string _line in lines)
            {
                // For example, "mouse 640 360   # centre" becomes ["mouse", "640", "360"]. A blank
                // line or a comment-only line gives no words and is skipped.
                string[] _words = _line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (_words.Length == 0)
                {
                    continue;
                }
                // These cases are reported and the script goes on: a missing word gives
                // IndexOutOfRangeException, a bad number gives FormatException, a bad key name
                // gives ArgumentException. A name that GameObject.Find can't find gives a null,
                // which is reported as "no such name". Any other exception ends the program.
                try
                {
                    Command(_words);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException || e is ArgumentException)
                {
                    Console.WriteLine("Error: Host.Run can't do [" + _line + "]: " + (e is NullReferenceException ? "no such name" : e.Message));
                }
            }
        }

        private void Command(string[] words)
        {
            switch (words[0])
            {
                case "device":
                    orGlobalData.SetCurInputDevice(words[1]);
                    break;
                case "select":
                    // The path picks a child of the "InkBalls" object that Scene builds, for
                    // example "select Heavy".
                    m_InkComponent.SelectInkBall(GameObject.Find("InkBalls/" + words[1]).GetComponent<orInkBall>());
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                    break;
                case "down":
                case "up":
                    // "down 0" holds button 0 and "up 0" lets it go.
                    Input.SetMouseButton(int.Parse(words[1]), words[0] == "down");
                    break;
                case "key":
                    Input.ReleaseKey(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "set":
                    // "set Name" with no value sets the empty string.
                    GameObject.Find(words[1]).GetComponent<orVar>().SetValueWithEEX(words.Length > 2 ? words[2] : string.Empty);
                    break;
                case "frame":
                    // "frame" alone runs one frame and "frame 30" runs thirty. Zero or a negative
                    // count runs none.
                    for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
                    {
                        Frame();
                    }
                    break;
                case "show":
                    Show(GameObject.Find(words[1]));
                    break;
                case "triangulate":
                    List<Vector2> _contour = new List<Vector2>();
                    // Reads the words after the command as x y pairs; a trailing odd number is
                    // ignored. "triangulate 0 0 1 0 0 1" gives three points.
                    for (int i = 1; i + 1 < words.Length; i += 2)
                    {
                        _contour.Add(new Vector2(Number(words[i]), Number(words[i + 1])));
                    }
                    List<int> _triangles = new List<int>();
                    bool _isOk = Triangulate.Process(ref _contour, ref _triangles, out bool _ccw);
                    Console.WriteLine("triangulate: " + (_isOk ? "ok" : "refused") + ", counterClockwise " + _ccw + ", triangles [" + string.Join(" ", _triangles) + "]");
                    break;
                default:
                    Console.WriteLine("Error: Host.Command unknown command [" + words[0] + "]");
                    break;
            }
        }

        private void Frame()
        {
            // Every frame advances by the same 1/60 s, whatever time really passes.
            EngineLoop.Frame(mFrameTime);
            mFrame++;
            string _line = "frame " + mFrame + ":";
            foreach (orVar _var in UnityEngine.Object.FindObjectsOfType<orVar>())
            {
                // Stores the new value after printing it, so each change is printed once. A frame
                // with no changes prints only "frame N:".
                if (!mVarValues.TryGetValue(_var, out string _old) || _old != _var.m_VarValue)
                {
                    _line += " " + _var.name + "=" + _var.m_VarValue;
                    mVarValues[_var] = _var.m_VarValue;
                }
            }
            // Calls GetCursorState again rather than reusing the value just compared.
            if (mCursorState != m_InkComponent.GetCursorState())
            {
                mCursorState = m_InkComponent.GetCursorState();
                _line += " cursor=" + mCursorState;
            }
            Console.WriteLine(_line);
        }

        private void Show(GameObject obj)
        {
            // A name that isn't found makes obj null, and this line throws; Run reports it as "no
            // such name".
            string _line = obj.name + " at " + obj.transform.position;
            if (obj.GetComponent<FSBodyComponent>() != null)
            {
                Body _body = obj.GetComponent<FSBodyComponent>().PhysicsBody;
                // Prints the Farseer body's position to one decimal, for example "body at (0.0,
                // -4.0) Dynamic"; it can differ from the transform's position.
                _line += string.Format(CultureInfo.InvariantCulture, ", body at ({0:F1}, {1:F1}) {2}", _body.Position.X, _body.Position.Y, _body.BodyType);
            }
            if (obj.GetComponent<TextMesh>() != null)
            {
                _line += ", text \"" + obj.GetComponent<TextMesh>().text + "\"";
            }
            if (obj.GetComponent<UISprite>() != null)
            {
                _line += ", fill " + obj.GetComponent<UISprite>().fillAmount;
            }
            if (obj.GetComponent<orVar>() != null)
            {
                _line += ", value \"" + obj.GetComponent<orVar>().m_VarValue + "\"";
            }
            if (obj.GetComponent<InkComponent>() != null)
            {
                _line += ", cursor " + obj.GetComponent<InkComponent>().GetCursorState();
            }
            Console.WriteLine(_line);
        }
    }
}
