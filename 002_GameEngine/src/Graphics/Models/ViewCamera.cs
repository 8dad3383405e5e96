/*
 * Holds a camera's position, facing and up vector, and builds the view and perspective projection
 * matrices from them for the renderer.
 */
using System;
using System.Numerics;

namespace GameEngine.Graphics.Models
{
    public class ViewCamera
    {
        private Matrix4x4 projection;
        private int projectionXResolution;
        private int projectionYResolution;
        private float projectionFieldOfView;
        private Matrix4x4 view;

        public Vector3 Up { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }

        public ViewCamera()
        {
            Up = new Vector3(0.0f, 0.0f, -1.0f);
            Position = new Vector3(0.0f, 0.0f, 0.0f);
            Direction = new Vector3(0.0f, 1.0f, 0.0f);

            projectionXResolution = 0;
            projectionYResolution = 0;
            projectionFieldOfView = 0;
        }

        public Matrix4x4 GetViewMatrix()
        {
            // CreateLookAt takes a target point, so the camera looks at the point one Direction
            // ahead of Position.
            view = Matrix4x4.CreateLookAt(Position, Position + Direction, Up);
            return view;
        }

        /// <summary>
        /// Field of view arrives in degrees and is turned into radians, so 90 gives π/2. The aspect
        /// ratio is width over height, with 1920 by 1080 giving about 1.78, and the clip range runs
        /// from 1 to 10000 units.
        /// </summary>
        public Matrix4x4 GetProjectionMatrix(int xResolution, int yResolution, float fieldOfView)
        {
            // The stored matrix is returned when all three arguments equal the stored resolution
            // and field of view.
            if ((projectionXResolution == xResolution) &&
                (projectionYResolution == yResolution) &&
                (projectionFieldOfView == fieldOfView))
            {
                return projection;
            }

            float aspectRatio = (float)xResolution / yResolution;
            float fovInRad = (fieldOfView / 180f) * (MathF.PI);

            projection = Matrix4x4.CreatePerspectiveFieldOfView(fovInRad, aspectRatio, 1f, 10000f);

            return projection;
        }
    }
}
