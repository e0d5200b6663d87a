/*
 * Holds the flag masks that tell inks, ink balls and no-draw areas apart in Farseer fixtures.
 */
using UnityEngine;
using FarseerPhysics.Dynamics;

namespace Origin
{
    /// <summary>
    /// The collision categories of inks, ink balls and no-draw areas.
    /// </summary>
    public class orCollisionGroupsDef : MonoBehaviour
    {
        public Category m_InkCategory = Category.Cat1;
        public Category m_InkBallCategory = Category.Cat2;
        public Category m_NoDrawInkCategory = Category.Cat3;

        public Category GetInkCategory()
        {
            return m_InkCategory;
        }

        public bool IsInkCategory(Category category)
        {
            // True when the masks share any bit. With the defaults, a fixture in Cat1 | Cat3
            // counts both as ink and as a no-draw area.
            return (category & m_InkCategory) != 0;
        }

        public bool IsInkBallCategory(Category category)
        {
            return (category & m_InkBallCategory) != 0;
        }

        public bool IsNoDrawInkCategory(Category category)
        {
            return (category & m_NoDrawInkCategory) != 0;
        }
    }
}
