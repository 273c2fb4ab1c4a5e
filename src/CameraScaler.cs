/*
 * Fits an orthographic camera so that the whole screenWidth by screenHeight area stays in view,
 * and refits whenever the camera's aspect ratio changes.
 */
using UnityEngine;
using TaldeTec;
[RequireComponent(typeof(Camera))]
public class CameraScaler : MonoBehaviour {
        public IntVariable screenWidth;
        public IntVariable screenHeight;
        private float camAspect;
        private float screenAspect;
        Camera cam;

        void Awake() {
                screenAspect = (float) screenWidth / (float) screenHeight;
                cam = GetComponent<Camera>();
        }

        void Update () {
                // camAspect starts at 0, so the first Update always fits the camera.
                if (camAspect != cam.aspect) {
                        camAspect = cam.aspect;
                        if (camAspect < screenAspect) {
                                // When the view is narrower than the screen area, the width sets
                                // the limit: for a 16 by 9 area at aspect 1.5, the size is
                                // 0.5*16/1.5 ≈ 5.33.
                                cam.orthographicSize = 0.5f * screenWidth / camAspect;
                        } else {
                                cam.orthographicSize = 0.5f * screenHeight;
                        }
                }
        }
}
