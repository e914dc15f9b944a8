/*
 * Groups a named Unity Camera with its Transform, read once in the constructor, and a border count
 * supplied by the caller. All fields are public and writable.
 */
using UnityEngine;

namespace SpriteTile
{
    //
    // Associated camera data.
    //

    public class TileCamera
    {
        public string               camName;
        public Camera               cam;
        public Transform            camTransform;
        public int                  addBorder;

        public TileCamera (string name, Camera camera, int border)
        {
            camName = name;
            cam = camera;
            camTransform = cam.transform;
            addBorder = border;
        }
    }
}
