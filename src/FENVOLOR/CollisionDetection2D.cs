/*
 * Pixel-exact 2D collision: two sprites touch wherever both have a pixel with non-zero alpha at
 * the same spot. One overload compares axis-aligned rectangles. The other walks A's pixels through
 * A's transform and B's inverse. CalculateBoundingRectangle gives the axis-aligned box around a
 * transformed rectangle, for a cheap test before the pixel one.
 */
using System;
using Microsoft.Xna.Framework;

namespace FENVOLOR.CollisionDetection2D
{
    public static class CollisionDetection2D
    {
        public static bool IntersectPixels(Rectangle rectangleA, Color[] dataA, Rectangle rectangleB, Color[] dataB)
        {
            // Without overlap this is an empty rectangle, so the loops never run and the result is
            // false.
            Rectangle overlap = Rectangle.Intersect(rectangleA, rectangleB);

            for (int y = overlap.Top; y < overlap.Bottom; y++)
            {
                for (int x = overlap.Left; x < overlap.Right; x++)
                {
                    // Both arrays are row-major with the rectangle's width as stride, so each
                    // rectangle must have its texture's size.
                    Color colorA = dataA[(x - rectangleA.Left) + (y - rectangleA.Top) * rectangleA.Width];
                    Color colorB = dataB[(x - rectangleB.Left) + (y - rectangleB.Top) * rectangleB.Width];

                    if (colorA.A != 0 && colorB.A != 0)
                        return true;
                }
            }

            return false;
        }

        public static bool IntersectPixels(Matrix transformA, int widthA, int heightA, Color[] dataA,
                                           Matrix transformB, int widthB, int heightB, Color[] dataB)
        {
            // Maps A's local pixel coordinates to world space and then into B's local pixel space.
            Matrix aToB = transformA * Matrix.Invert(transformB);

            // One pixel step in A moves by these vectors in B, so each pixel is reached by
            // addition instead of a full transform.
            Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, aToB);
            Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, aToB);
            Vector2 rowStart = Vector2.Transform(Vector2.Zero, aToB);

            for (int yA = 0; yA < heightA; yA++)
            {
                Vector2 posInB = rowStart;

                for (int xA = 0; xA < widthA; xA++)
                {
                    int xB = (int)Math.Round(posInB.X);
                    int yB = (int)Math.Round(posInB.Y);

                    if (xB >= 0 && xB < widthB && yB >= 0 && yB < heightB)
                    {
                        if (dataA[xA + yA * widthA].A != 0 && dataB[xB + yB * widthB].A != 0)
                            return true;
                    }

                    posInB += stepX;
                }

                rowStart += stepY;
            }

            return false;
        }

        public static Rectangle CalculateBoundingRectangle(Rectangle rectangle, Matrix transform)
        {
            Vector2[] corners =
            {
                new Vector2(rectangle.Left, rectangle.Top),
                new Vector2(rectangle.Right, rectangle.Top),
                new Vector2(rectangle.Left, rectangle.Bottom),
                new Vector2(rectangle.Right, rectangle.Bottom)
            };
            // Transforms the corners in place and boxes them, rounding outward: a 10 by 10 square
            // turned 45 degrees spans about 14.1, so the box is at least 15 wide.
            Vector2.Transform(corners, ref transform, corners);

            Vector2 min = Vector2.Min(Vector2.Min(corners[0], corners[1]), Vector2.Min(corners[2], corners[3]));
            Vector2 max = Vector2.Max(Vector2.Max(corners[0], corners[1]), Vector2.Max(corners[2], corners[3]));

            int left = (int)Math.Floor(min.X);
            int top = (int)Math.Floor(min.Y);

            return new Rectangle(left, top, (int)Math.Ceiling(max.X) - left, (int)Math.Ceiling(max.Y) - top);
        }
    }
}
