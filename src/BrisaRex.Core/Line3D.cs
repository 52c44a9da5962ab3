/*
 * A mutable segment between two points. It offers evenly spaced points, its length, points at a
 * given distance from either end, and in-place rotations of both ends in the XY and XZ planes.
 * GenerateLocalAxis in Handler.cs builds its axis vectors by rotating a unit segment with these
 * rotations.
 */
using System;
using System.Collections.Generic;
using System.Numerics;

namespace BrisaRex.CSI
{
    public class Line3D
    {
        /// <summary>
        /// Public fields rather than properties, so the rotation methods can assign Point1.X
        /// directly. With a property, assigning to a member of the returned Vector3 struct copy
        /// would not compile.
        /// </summary>
        public Vector3 Point1;
        public Vector3 Point2;

        public Line3D(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            this.Point1 = new Vector3(x1, y1, z1);
            this.Point2 = new Vector3(x2, y2, z2);
        }

        /// <summary>
        /// Returns number points evenly spaced from Point1 to Point2 inclusive, and a count below 2
        /// is raised to 2. For (0,0,0) to (10,0,0) with number 3 the step is 5, giving x = 0, 5,
        /// 10.
        /// </summary>
        public List<Vector3> GetPointsByCount(int number)
        {
            if(number < 2)
            {
                number = 2;
            }

            List<Vector3> points = new List<Vector3>();

            var dxn = (Point2.X - Point1.X) / (number - 1);
            var dyn = (Point2.Y - Point1.Y) / (number - 1);
            var dzn = (Point2.Z - Point1.Z) / (number - 1);

            for (int i = 0; i < number; i++)
            {
                points.Add(new Vector3(dxn * i + Point1.X, dyn * i + Point1.Y, dzn * i + Point1.Z));
            }
            return points;
        }

        public float GetLength()
        {
            return (float)Math.Sqrt(Math.Pow(Point1.X - Point2.X, 2) + Math.Pow(Point1.Y - Point2.Y, 2) + Math.Pow(Point1.Z - Point2.Z, 2));
        }

        /// <summary>
        /// Moves offset along the line from Point1 toward Point2; on a length-10 line, offset 2
        /// gives fact 0.2, a fifth of the way along.
        /// </summary>
        public Vector3 GetStartOffset(float offset)
        {
            var fact = offset / GetLength();
            var dx = Point2.X - Point1.X;
            var dy = Point2.Y - Point1.Y;
            var dz = Point2.Z - Point1.Z;

            return new Vector3(fact * dx + Point1.X, fact * dy + Point1.Y, fact * dz + Point1.Z);
        }

        /// <summary>
        /// Uses the same factor, measured back from Point2 toward Point1.
        /// </summary>
        public Vector3 GetEndOffset(float offset)
        {
            var fact = offset / GetLength();
            var dx = Point2.X - Point1.X;
            var dy = Point2.Y - Point1.Y;
            var dz = Point2.Z - Point1.Z;

            return new Vector3(Point2.X - fact * dx, Point2.Y - fact * dy, Point2.Z - fact * dz);
        }

        /// <summary>
        /// Rotates both ends counterclockwise by radangle radians about the vertical axis through
        /// (cx, cy), leaving Z alone. X and Y are saved first because X is overwritten before Y is
        /// computed from it.
        /// </summary>
        public void RotateAlongZ(float cx, float cy, float radangle)
        {
            float x0 = Point1.X;
            float y0 = Point1.Y;

            Point1.X = (float)(cx + (Math.Cos(radangle) * (x0 - cx)) - (Math.Sin(radangle) * (y0 - cy)));
            Point1.Y = (float)(cy + (Math.Sin(radangle) * (x0 - cx)) + (Math.Cos(radangle) * (y0 - cy)));

            x0 = Point2.X;
            y0 = Point2.Y;

            Point2.X = (float)(cx + (Math.Cos(radangle) * (x0 - cx)) - (Math.Sin(radangle) * (y0 - cy)));
            Point2.Y = (float)(cy + (Math.Sin(radangle) * (x0 - cx)) + (Math.Cos(radangle) * (y0 - cy)));
        }
        /// <summary>
        /// The same rotation in the XZ plane about (cx, cz), leaving Y alone; a positive angle
        /// turns +X toward +Z.
        /// </summary>
        public void RotateAlongY(float cx, float cz, float radangle)
        {
            float x0 = Point1.X;
            float z0 = Point1.Z;

            Point1.X = (float)(cx + (Math.Cos(radangle) * (x0 - cx)) - (Math.Sin(radangle) * (z0 - cz)));
            Point1.Z = (float)(cz + (Math.Sin(radangle) * (x0 - cx)) + (Math.Cos(radangle) * (z0 - cz)));

            x0 = Point2.X;
            z0 = Point2.Z;

            Point2.X = (float)(cx + (Math.Cos(radangle) * (x0 - cx)) - (Math.Sin(radangle) * (z0 - cz)));
            Point2.Z = (float)(cz + (Math.Sin(radangle) * (x0 - cx)) + (Math.Cos(radangle) * (z0 - cz)));
        }
    }
}
