// Stand-in for the Unity port of the Farseer physics engine, which no package registry serves:
// only the members that the project's scripts and host call. Its collision geometry is real
// (point tests, boxes and segment casts against circles and convex polygons); there is no
// simulation, so bodies stay where they are put.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework
{
    public struct FVector2
    {
        public float X;
        public float Y;

        public FVector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static FVector2 Zero
        {
            get { return new FVector2(0, 0); }
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// A zero vector stays zero, so its Length() tells that it has no direction.
        /// </summary>
        public void Normalize()
        {
            float _length = Length();
            if (_length > 0)
            {
                X /= _length;
                Y /= _length;
            }
        }

        public static float Distance(FVector2 a, FVector2 b)
        {
            return (a - b).Length();
        }

        internal static float Dot(FVector2 a, FVector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static FVector2 operator +(FVector2 a, FVector2 b) { return new FVector2(a.X + b.X, a.Y + b.Y); }
        public static FVector2 operator -(FVector2 a, FVector2 b) { return new FVector2(a.X - b.X, a.Y - b.Y); }
        public static FVector2 operator *(FVector2 a, float s) { return new FVector2(a.X * s, a.Y * s); }
    }
}

namespace FarseerPhysics.Common
{
    public struct Transform
    {
        public FVector2 p;
    }

    public static class MathUtils
    {
        /// <summary>
        /// The cross product of a vector and a scalar: a perpendicular of a, s long for a unit a.
        /// </summary>
        public static FVector2 Cross(FVector2 a, float s)
        {
            return new FVector2(s * a.Y, -s * a.X);
        }
    }

    public class Vertices : List<FVector2>
    {
    }
}

namespace FarseerPhysics.Collision
{
    public struct AABB
    {
        public FVector2 LowerBound;
        public FVector2 UpperBound;

        public AABB(FVector2 min, FVector2 max)
        {
            LowerBound = min;
            UpperBound = max;
        }

        internal bool Overlaps(AABB other)
        {
            return LowerBound.X <= other.UpperBound.X && other.LowerBound.X <= UpperBound.X
                && LowerBound.Y <= other.UpperBound.Y && other.LowerBound.Y <= UpperBound.Y;
        }
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        public abstract bool TestPoint(ref Transform transform, ref FVector2 point);

        internal abstract AABB ComputeAABB(Transform transform);

        /// <summary>
        /// Where the segment p1-p2 enters the shape, as a fraction of its length; false when it
        /// starts inside or misses.
        /// </summary>
        internal abstract bool RayCast(Transform transform, FVector2 p1, FVector2 p2, out float fraction, out FVector2 normal);
    }

    public class CircleShape : Shape
    {
        public float Radius;

        public CircleShape(float radius)
        {
            Radius = radius;
        }

        public override bool TestPoint(ref Transform transform, ref FVector2 point)
        {
            return FVector2.Distance(point, transform.p) <= Radius;
        }

        internal override AABB ComputeAABB(Transform transform)
        {
            FVector2 _r = new FVector2(Radius, Radius);
            return new AABB(transform.p - _r, transform.p + _r);
        }

        internal override bool RayCast(Transform transform, FVector2 p1, FVector2 p2, out float fraction, out FVector2 normal)
        {
            // Solves |s + t d| = Radius for the smaller root t, in units of |d|^2.
            fraction = 0;
            normal = FVector2.Zero;
            FVector2 _s = p1 - transform.p;
            FVector2 _d = p2 - p1;
            float _b = FVector2.Dot(_s, _s) - Radius * Radius;
            float _c = FVector2.Dot(_s, _d);
            float _rr = FVector2.Dot(_d, _d);
            float _sigma = _c * _c - _rr * _b;
            if (_sigma < 0 || _rr <= 0)
            {
                return false;
            }
            float _a = -(_c + (float)Math.Sqrt(_sigma));
            if (_a < 0 || _a > _rr)
            {
                return false;
            }
            fraction = _a / _rr;
            normal = _s + _d * fraction;
            normal.Normalize();
            return true;
        }
    }

    /// <summary>
    /// A convex polygon; its vertices are put in counter-clockwise order.
    /// </summary>
    public class PolygonShape : Shape
    {
        public Vertices Vertices = new Vertices();
        private List<FVector2> mNormals = new List<FVector2>();

        public PolygonShape(Vertices vertices)
        {
            Vertices.AddRange(vertices);
            float _area = 0;
            for (int i = 0; i < Vertices.Count; i++)
            {
                FVector2 _a = Vertices[i];
                FVector2 _b = Vertices[(i + 1) % Vertices.Count];
                _area += _a.X * _b.Y - _b.X * _a.Y;
            }
            if (_area < 0)
            {
                Vertices.Reverse();
            }
            for (int i = 0; i < Vertices.Count; i++)
            {
                FVector2 _normal = MathUtils.Cross(Vertices[(i + 1) % Vertices.Count] - Vertices[i], 1);
                _normal.Normalize();
                mNormals.Add(_normal);
            }
        }

        public override bool TestPoint(ref Transform transform, ref FVector2 point)
        {
            FVector2 _local = point - transform.p;
            for (int i = 0; i < Vertices.Count; i++)
            {
                if (FVector2.Dot(mNormals[i], _local - Vertices[i]) > 0)
                {
                    return false;
                }
            }
            return true;
        }

        internal override AABB ComputeAABB(Transform transform)
        {
            AABB _box = new AABB(Vertices[0], Vertices[0]);
            foreach (FVector2 _v in Vertices)
            {
                _box.LowerBound = new FVector2(Math.Min(_box.LowerBound.X, _v.X), Math.Min(_box.LowerBound.Y, _v.Y));
                _box.UpperBound = new FVector2(Math.Max(_box.UpperBound.X, _v.X), Math.Max(_box.UpperBound.Y, _v.Y));
            }
            return new AABB(_box.LowerBound + transform.p, _box.UpperBound + transform.p);
        }

        internal override bool RayCast(Transform transform, FVector2 p1, FVector2 p2, out float fraction, out FVector2 normal)
        {
            // Clips the segment against each edge's half-plane; it enters where the last entering
            // edge cuts it.
            fraction = 0;
            normal = FVector2.Zero;
            FVector2 _start = p1 - transform.p;
            FVector2 _d = p2 - p1;
            float _lower = 0;
            float _upper = 1;
            int _index = -1;
            for (int i = 0; i < Vertices.Count; i++)
            {
                float _numerator = FVector2.Dot(mNormals[i], Vertices[i] - _start);
                float _denominator = FVector2.Dot(mNormals[i], _d);
                if (_denominator == 0)
                {
                    if (_numerator < 0)
                    {
                        return false;
                    }
                }
                else if (_denominator < 0 && _numerator < _lower * _denominator)
                {
                    _lower = _numerator / _denominator;
                    _index = i;
                }
                else if (_denominator > 0 && _numerator < _upper * _denominator)
                {
                    _upper = _numerator / _denominator;
                }
                if (_upper < _lower)
                {
                    return false;
                }
            }
            if (_index < 0)
            {
                return false;
            }
            fraction = _lower;
            normal = mNormals[_index];
            return true;
        }
    }
}

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// This stub has only three categories; Farseer's Category also has Cat4 to Cat31 and All.
    /// </summary>
    [Flags]
    public enum Category
    {
        None = 0,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
    }

    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }

    public class Fixture
    {
        public Shape Shape;
        public Body Body;
        public Category CollisionCategories = Category.None;
    }

    public class Body
    {
        public FVector2 Position;
        public BodyType BodyType = BodyType.Static;
        public bool Enabled = true;
        public bool Awake = false;
        public FSBodyComponent UserFSBodyComponent;
        public List<Fixture> FixtureList = new List<Fixture>();

        public void GetTransform(out Transform transform)
        {
            transform = new Transform { p = Position };
        }
    }

    public class World
    {
        public List<Body> BodyList = new List<Body>();

        public void RemoveBody(Body body)
        {
            BodyList.Remove(body);
        }

        private List<Fixture> EnabledFixtures()
        {
            List<Fixture> _fixtures = new List<Fixture>();
            foreach (Body _body in BodyList)
            {
                if (_body.Enabled)
                {
                    _fixtures.AddRange(_body.FixtureList);
                }
            }
            return _fixtures;
        }

        /// <summary>
        /// Calls back with the point, normal and fraction for each fixture whose shape the segment
        /// enters; a return of 0 ends the cast.
        /// </summary>
        public void RayCast(Func<Fixture, FVector2, FVector2, float, float> callback, FVector2 point1, FVector2 point2)
        {
            foreach (Fixture _fixture in EnabledFixtures())
            {
                _fixture.Body.GetTransform(out Transform _transform);
                // Here any callback return other than 0 is ignored and the cast goes on. In
                // Farseer, a returned fraction shortens the segment and -1 skips the fixture.
                if (_fixture.Shape.RayCast(_transform, point1, point2, out float _fraction, out FVector2 _normal)
                    && callback(_fixture, point1 + (point2 - point1) * _fraction, _normal, _fraction) == 0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Calls back for each fixture whose box overlaps aabb; a return of false ends the query.
        /// </summary>
        public void QueryAABB(Func<Fixture, bool> callback, ref AABB aabb)
        {
            foreach (Fixture _fixture in EnabledFixtures())
            {
                _fixture.Body.GetTransform(out Transform _transform);
                if (_fixture.Shape.ComputeAABB(_transform).Overlaps(aabb) && !callback(_fixture))
                {
                    return;
                }
            }
        }
    }
}

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateBody(World world, FVector2 position)
        {
            Body _body = new Body { Position = position };
            world.BodyList.Add(_body);
            return _body;
        }
    }

    /// <summary>
    /// This stub ignores density and gives bodies no mass; in Farseer, each fixture's density adds
    /// to its body's mass.
    /// </summary>
    public static class FixtureFactory
    {
        public static Fixture AttachCircle(float radius, float density, Body body)
        {
            return Attach(new CircleShape(radius), body);
        }

        public static Fixture AttachPolygon(Vertices vertices, float density, Body body)
        {
            return Attach(new PolygonShape(vertices), body);
        }

        public static Fixture AttachRectangle(float width, float height, float density, FVector2 offset, Body body)
        {
            Vertices _box = new Vertices();
            _box.Add(offset + new FVector2(-width / 2, -height / 2));
            _box.Add(offset + new FVector2(width / 2, -height / 2));
            _box.Add(offset + new FVector2(width / 2, height / 2));
            _box.Add(offset + new FVector2(-width / 2, height / 2));
            return AttachPolygon(_box, density, body);
        }

        private static Fixture Attach(Shape shape, Body body)
        {
            Fixture _fixture = new Fixture { Shape = shape, Body = body };
            body.FixtureList.Add(_fixture);
            return _fixture;
        }
    }
}

/// <summary>
/// The scene's physics world.
/// </summary>
public static class FSWorldComponent
{
    public static World PhysicsWorld = new World();
}

/// <summary>
/// The body of its object: made in the scene's world at the object's position on first use.
/// </summary>
public class FSBodyComponent : UnityEngine.MonoBehaviour
{
    private Body mBody = null;

    public Body PhysicsBody
    {
        get
        {
            if (mBody == null)
            {
                UnityEngine.Vector3 _pos = transform.position;
                mBody = BodyFactory.CreateBody(FSWorldComponent.PhysicsWorld, new FVector2(_pos.x, _pos.y));
                mBody.UserFSBodyComponent = this;
            }
            return mBody;
        }
    }
}
