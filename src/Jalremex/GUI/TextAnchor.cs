/*
 * Keeps this object a fixed gap to the right of a nearby text mesh, so it follows the text as the
 * text's width changes.
 */
using UnityEngine;

namespace Jalremex.GUI
{
    public class TextAnchor : MonoBehaviour
    {
        #region members

        private const float offset = 0.13f;

        private TextMesh pointsMesh;
        #endregion

        #region Unity methods

        void Awake()
        {
            pointsMesh = transform.parent.GetChild(0).GetChild(0).GetComponent<TextMesh>();
        }

        void Update()
        {
            // Each frame x becomes the text's right bounds edge plus 0.13; y and z stay where they
            // are.
            transform.position = new Vector3(pointsMesh.renderer.bounds.max.x + offset, transform.position.y, transform.position.z);
        }

        #endregion
    }
}
