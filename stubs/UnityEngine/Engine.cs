// Stand-in for the Unity engine's components, input and frame loop (UnityEngine.dll), which can't
// be had outside the Unity editor. Nothing is rendered: renderers only keep what they are given.
// EngineLoop is the engine's own part, for the host and tests: it runs frames and clears the scene.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
        public Material[] materials = new Material[0];
    }

    public class LineRenderer : Renderer
    {
        private List<Vector3> mPositions = new List<Vector3>();
        public float startWidth = 0;

        public int positionCount
        {
            get { return mPositions.Count; }
        }

        public void SetVertexCount(int count)
        {
            mPositions = new List<Vector3>(new Vector3[count]);
        }

        public void SetPosition(int index, Vector3 position)
        {
            mPositions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return mPositions[index];
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
        }
    }

    public class Material
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Mesh
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class ParticleSystem : Component
    {
        public uint randomSeed;
        public float startSize;
        public float startLifetime;
        public float startRotation;
    }

    public static class Screen
    {
        public static int width;
        public static int height;
    }

    /// <summary>
    /// Orthographic only. A point's z is its distance in front of the camera, which looks along +z.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (Camera _camera in FindObjectsOfType<Camera>())
                {
                    if (_camera.enabled && _camera.gameObject.tag == "MainCamera")
                    {
                        return _camera;
                    }
                }
                return null;
            }
        }

        private float HalfWidth
        {
            get { return orthographicSize * Screen.width / Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 _eye = transform.position;
            return new Vector3(_eye.x + (position.x * 2 - 1) * HalfWidth,
                               _eye.y + (position.y * 2 - 1) * orthographicSize,
                               _eye.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 _offset = position - transform.position;
            return new Vector3(_offset.x / HalfWidth / 2 + 0.5f, _offset.y / orthographicSize / 2 + 0.5f, _offset.z);
        }
    }

    /// <summary>
    /// The host writes the mouse through mousePosition, SetMouseButton and ReleaseKey; a button's
    /// down and up, and a key's release, hold for one frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        private static bool[] sHeld = new bool[3];
        private static bool[] sDown = new bool[3];
        private static bool[] sUp = new bool[3];
        private static HashSet<KeyCode> sKeysUp = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) { return sHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return sDown[button]; }
        public static bool GetMouseButtonUp(int button) { return sUp[button]; }
        public static bool GetKeyUp(KeyCode key) { return sKeysUp.Contains(key); }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed != sHeld[button])
            {
                (pressed ? sDown : sUp)[button] = true;
            }
            sHeld[button] = pressed;
        }

        public static void ReleaseKey(KeyCode key)
        {
            sKeysUp.Add(key);
        }

        internal static void EndFrame()
        {
            Array.Clear(sDown);
            Array.Clear(sUp);
            sKeysUp.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            Array.Clear(sHeld);
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>
    /// The engine's loop. A frame runs Awake once for every behaviour whose object is active (in
    /// creation order, before any Start), Start once before a behaviour's first update, then
    /// FixedUpdate and Update of active enabled MonoBehaviours, then clears the one-frame input.
    /// </summary>
    public static class EngineLoop
    {
        internal static List<GameObject> sObjects = new List<GameObject>();
        internal static List<Component> sComponents = new List<Component>();
        private static Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();

        public static void Frame(float deltaTime)
        {
            RealTime.deltaTime = deltaTime;
            List<Component> _components = new List<Component>(sComponents);
            foreach (Component _comp in _components)
            {
                if (_comp is MonoBehaviour && _comp && !_comp.mAwoken && _comp.gameObject.activeInHierarchy)
                {
                    _comp.mAwoken = true;
                    Call(_comp, "Awake");
                }
            }
            foreach (Component _comp in _components)
            {
                if (_comp is MonoBehaviour _behaviour && _behaviour.mAwoken && !_behaviour.mStarted && _behaviour.isActiveAndEnabled)
                {
                    _behaviour.mStarted = true;
                    Call(_behaviour, "Start");
                }
            }
            foreach (string _method in new[] { "FixedUpdate", "Update" })
            {
                foreach (Component _comp in _components)
                {
                    if (_comp is MonoBehaviour _behaviour && _behaviour && _behaviour.mStarted && _behaviour.isActiveAndEnabled)
                    {
                        Call(_behaviour, _method);
                    }
                }
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Destroys every object and makes a new physics world, so a run starts fresh.
        /// </summary>
        public static void ClearScene()
        {
            foreach (GameObject _obj in sObjects)
            {
                _obj.mDestroyed = true;
            }
            foreach (Component _comp in sComponents)
            {
                _comp.mDestroyed = true;
            }
            sObjects.Clear();
            sComponents.Clear();
            FSWorldComponent.PhysicsWorld = new FarseerPhysics.Dynamics.World();
            Input.Clear();
        }

        // An exception thrown by a component is logged and the frame goes on, as in Unity.
        private static void Call(Component comp, string method)
        {
            if (!sMethods.TryGetValue((comp.GetType(), method), out MethodInfo _info))
            {
                for (Type _type = comp.GetType(); _info == null && _type != typeof(MonoBehaviour); _type = _type.BaseType)
                {
                    _info = _type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                sMethods[(comp.GetType(), method)] = _info;
            }
            try
            {
                _info?.Invoke(comp, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + comp.GetType().Name + "." + method + ")");
            }
        }
    }
}
