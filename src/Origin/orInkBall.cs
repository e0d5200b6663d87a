using System.Collections.Generic;
using UnityEngine;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;

namespace Origin
{
    /// <summary>
    /// A ball of ink to draw with. It has a Collider, a Renderer and an FSBodyComponent; its ink
    /// prefab is an inactive object holding an Ink, an FSBodyComponent and a child "base" whose
    /// MeshRenderer has the normal and the highlight material.
    /// </summary>
    public class orInkBall : MonoBehaviour
    {
        public InkType m_Type = InkType.LIGHT;
        public float m_MaxLength = 10;
        public GameObject m_InkPrefab;
        public Ink m_Ink;

        /// <summary>
        /// Shows or hides the ball: its Renderer, its Collider and its body.
        /// </summary>
        public void ShowInkBall(bool show)
        {
            GetComponent<Renderer>().enabled = show;
            GetComponent<Collider>().enabled = show;
            GetComponent<FSBodyComponent>().PhysicsBody.Enabled = show;
        }

        /// <summary>
        /// Told the line's length while it is drawn; InkComponent keeps the length itself.
        /// </summary>
        public void Drawing(float length)
        {
        }

        /// <summary>
        /// Makes the ink object: one box a segment, reaching width to each side of it.
        /// </summary>
        public bool DrawDone(List<Vector2> points, float length, float width)
        {
            if (m_InkPrefab == null)
            {
                Debug.LogError("Error: orInkBall.m_InkPrefab == null, name: " + name);
                return false;
            }
            GameObject _inkObj = Instantiate(m_InkPrefab);
            _inkObj.SetActive(true);
            Body _body = _inkObj.GetComponent<FSBodyComponent>().PhysicsBody;
            Category _category = orGameObjRef.Instance().GetCollisionGroupDef().GetInkCategory();
            for (int i = 1; i < points.Count; i++)
            {
                FVector2 _start = new FVector2(points[i - 1].x, points[i - 1].y) - _body.Position;
                FVector2 _end = new FVector2(points[i].x, points[i].y) - _body.Position;
                FVector2 _dir = _end - _start;
                _dir.Normalize();
                if (_dir.Length() <= 0)
                {
                    continue;
                }
                FVector2 _side = MathUtils.Cross(_dir, width);
                Vertices _box = new Vertices();
                _box.Add(_start - _side);
                _box.Add(_end - _side);
                _box.Add(_end + _side);
                _box.Add(_start + _side);
                FixtureFactory.AttachPolygon(_box, 1, _body).CollisionCategories = _category;
            }
            m_Ink = _inkObj.GetComponent<Ink>();
            m_Ink.m_Type = m_Type;
            return true;
        }

        /// <summary>
        /// Takes the ink's body out of the world, destroys the ink and shows the ball again.
        /// </summary>
        public void KillInk()
        {
            if (m_Ink == null)
            {
                return;
            }
            FSWorldComponent.PhysicsWorld.RemoveBody(m_Ink.GetComponent<FSBodyComponent>().PhysicsBody);
            Destroy(m_Ink.gameObject);
            m_Ink = null;
            ShowInkBall(true);
        }

        public GameObject GetInkObj()
        {
            return (m_Ink != null) ? m_Ink.gameObject : null;
        }
    }
}
