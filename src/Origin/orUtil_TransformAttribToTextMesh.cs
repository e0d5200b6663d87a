/*
 * Shows the name and world position of each assigned transform in a TextMesh, rebuilding the whole
 * text every frame.
 */
using UnityEngine;

using Origin;

namespace Origin
{
    /// <summary>
    ///  将变换属性显示,目前只做了debug作用
    /// </summary>
    [AddComponentMenu("O/Utils/Transform Attrib To TextMesh")]
    public class orUtil_TransformAttribToTextMesh : MonoBehaviour
    {

        public Transform[] mT;
        public TextMesh mTextMesh;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            string text = string.Empty;
            for (int i = 0; i < mT.Length; i++)
            {
                if (mT[i] != null)
                {
                    // Each entry reads as [name:position] followed by two spaces; null slots add
                    // nothing to the text.
                    text += "[" + mT[i].name + ":" + mT[i].position + "]  ";
                }
            }
            if (mTextMesh != null)
            {
                mTextMesh.text = text;
            }
        }
    }
}
