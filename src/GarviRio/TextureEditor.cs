/*
 * Rasterizes pixels, lines, rectangles and circles straight into a Texture2D's pixel data. Every
 * shape ends in DrawPixelToTexture, which drops coordinates outside the texture and blends toward
 * the colour, so callers may draw partly off the edge. The thin line steps in whole pixels along
 * its major axis. The one-pixel anti-aliased line splits coverage between two neighbouring pixels
 * at each step. The thick lines test every pixel in a padded bounding box against its distance
 * from the segment. None of these methods call Apply, so the writes stay in the texture's CPU-side
 * copy until the caller uploads them.
 */
using UnityEngine;

namespace GarviRio {
    public static class TextureEditor 
    {
        /// <summary>
        /// Debug test method to draw a single pixel, with optional alpha blending
        /// </summary>
        public static void DrawPixelToTexture(int x, int y, float a, Color color, Texture2D texture)
        {
			// Any coordinate off the texture is silently skipped, which is what lets the shape
			// routines run past the edges without their own clipping.
			if (x < 0 || y < 0 || x >= texture.width || y >= texture.height) return;

            Color originalColor = texture.GetPixel(x, y);
            // Color.Lerp clamps a to 0..1, so a is a plain blend weight: 0 keeps the old pixel, 1
            // replaces it, and 0.5 of white over black gives mid-grey.
            Color blendedColor = Color.Lerp(originalColor, color, a);

            texture.SetPixel(x, y, blendedColor);
        }

        /// <summary>
        /// Bresenham line algorithm, with clipping
        /// from http://en.wikipedia.org/wiki/Bresenham's_line_algorithm
        /// </summary>
        public static void DrawLineToTexture(Vector2 start, Vector2 end, Color color, Texture2D texture)
        {
            float firstPos_x = start.x;
            float firstPos_y = start.y;
            float secondPos_x = end.x;
            float secondPos_y = end.y;

            // find out what slope we are - x's are along the major axis
            bool steep = Mathf.Abs(secondPos_y - firstPos_y) > Mathf.Abs(secondPos_x - firstPos_x);

            // for steep lines, swap the x's and y's
            float temp;
            // Swapping x and y makes the loop below always step along the longer axis; the pixel
            // calls swap them back for steep lines.
            if (steep == true)
            {
                temp = firstPos_x;
                firstPos_x = firstPos_y;
                firstPos_y = temp;
                temp = secondPos_x;
                secondPos_x = secondPos_y;
                secondPos_y = temp;
            }

            // if we are orientated backwards
            if (firstPos_x > secondPos_x == true)
            {
                // swap both x's and y's
                temp = firstPos_x;
                // After this swap x always increases, so deltaX below is never negative and only
                // the y direction needs a sign.
                firstPos_x = secondPos_x;
                secondPos_x = temp;
                temp = firstPos_y;
                firstPos_y = secondPos_y;
                secondPos_y = temp;
            }

            // Starting error at half of deltaX centres the y step. Tracing (0,0) to (4,1): error
            // goes 2, 1, 0, -1, so y steps to 1 at x=3 and the pixels are (0,0), (1,0), (2,0),
            // (3,1).
            float deltaX = secondPos_x - firstPos_x;
            float deltaY = Mathf.Abs(secondPos_y - firstPos_y);
            float error = deltaX / 2.0f;
            int yStep = firstPos_y < secondPos_y ? 1 : -1;
            // The casts truncate toward zero, so fractional coordinates are dropped rather than
            // rounded.
            int y = (int)firstPos_y;

            int finishX = (int)secondPos_x;
            // x stops before finishX, so the pixel at the far end of the major axis is not drawn.
            for (int x = (int)firstPos_x; x < finishX; x++)
            {
                if (steep == true)
                {
                    // For steep lines x is really the row, so the arguments are swapped back into
                    // texture order.
                    DrawPixelToTexture(y, x, 1.0f, color, texture);
                }
                else
                {
                    DrawPixelToTexture(x, y, 1.0f, color, texture);
                }

                error -= deltaY;
                if (error < 0.0f)
                {
                    y += yStep;
                    error += deltaX;
                }
            }
        }

        /// <summary>
        /// Thick rasterized line, without blending
        /// </summary>
        public static void DrawLineToTexture(Vector2 start, Vector2 end, Color color, float thickness, Texture2D texture)
        {
            // With a blend thickness of 0, blendRegion equals halfThickness; every pixel that
            // passes the dist < halfThickness test falls below it, so all drawn pixels get full
            // weight and no division by zero happens.
            DrawAALineToTexture(start, end, color, thickness, 0.0f, texture);
        }

        /// <summary>
        /// Floor rather than truncation, so IPart(-0.25) is -1 and FPart(-0.25) is 0.75; FPart
        /// therefore always lies in [0, 1).
        /// </summary>
        private static int IPart(float x)
        {
            return Mathf.FloorToInt(x);
        }

        private static int Round(float x)
        {
            return Mathf.RoundToInt(x);
        }

        private static float FPart(float x)
        {
            return x - IPart(x);
        }

        /// <summary>
        /// The complement of FPart, in (0, 1]; the two split one pixel's worth of coverage between
        /// a pair of neighbouring pixels.
        /// </summary>
        private static float RFPart(float x)
        {
            return 1.0f - FPart(x);
        }

        /// <summary>
        /// One-pixel anti-aliased line that walks the major axis and shares each step's coverage
        /// between the two pixels straddling the exact line position.
        /// </summary>
        public static void DrawAALineToTexture(Vector2 start, Vector2 end, Color color, Texture2D texture)
        {

            // The endpoints are cut to integers first, so every endpoint lies exactly on a whole
            // pixel coordinate.
            int x0 = (int)start.x;
            int y0 = (int)start.y;
            int x1 = (int)end.x;
            int y1 = (int)end.y;

            float deltaX = x1 - x0;
            float deltaY = y1 - y0;
            float s;

            // Ties, including vertical and zero-length lines, take the y-major branch.
            if (Mathf.Abs(deltaX) > Mathf.Abs(deltaY))
            {
                if (x1 < x0)
                {
                    int temp = x0;
                    x0 = x1;
                    x1 = temp;

                    temp = y0;
                    y0 = y1;
                    y1 = temp;
                }

                // s uses the deltas from before the swap; the swap negates both, so the ratio is
                // unchanged.
                s = deltaY / deltaX;
                int xend = Round(x0);
                float yend = y0 + s * (xend - x0);
                // x0 is already an integer, so x0 + 0.5 has fractional part 0.5 and xGap is 0.5;
                // each endpoint pair is drawn at half weight.
                float xGap = RFPart(x0 + 0.5f);

                int xpxl1 = xend; //this will be used in the main loop
                int ypxl1 = IPart(yend);

                // With integer endpoints yend equals y0 exactly, so the lower pixel gets 1 × 0.5
                // and the upper one gets 0.
                DrawPixelToTexture(xpxl1, ypxl1, RFPart(yend) * xGap, color, texture);
                DrawPixelToTexture(xpxl1, ypxl1 + 1, FPart(yend) * xGap, color, texture);

                // intery is the exact y at column xpxl1 + 1, where the main loop starts.
                float intery = yend + s; // first y-intersection for the main loop

                xend = Round(x1);
                yend = y1 + s * (xend - x1);
                xGap = FPart(x1 + 0.5f);

                int xpxl2 = xend; //this will be used in the main loop
                int ypxl2 = IPart(yend);

                DrawPixelToTexture(xpxl2, ypxl2, RFPart(yend) * xGap, color, texture);
                DrawPixelToTexture(xpxl2, ypxl2 + 1, FPart(yend) * xGap, color, texture);

                //The main loop
                for (int x = xpxl1 + 1; x < xpxl2; x++)
                {
                    // Coverage follows the fractional part of intery: with intery 3.25 the pixel
                    // at y 3 gets 0.75 and the one at y 4 gets 0.25.
                    DrawPixelToTexture(x, IPart(intery), RFPart(intery), color, texture);
                    DrawPixelToTexture(x, IPart(intery) + 1, FPart(intery), color, texture);
                    intery = intery + s;
                }
            }
            else
            {
                // Mirror of the branch above with x and y exchanged: the line is walked row by row
                // and coverage is split across columns.
                if (y1 < y0)
                {
                    int temp = x0;
                    x0 = x1;
                    x1 = temp;

                    temp = y0;
                    y0 = y1;
                    y1 = temp;
                }

                // s is x advance per row; for a line from (0,0) to (2,8), s is 0.25.
                s = deltaX / deltaY;
                int yend = Round(y0);
                float xend = x0 + s * (yend - y0);
                float yGap = RFPart(y0 + 0.5f);

                int ypxl1 = yend;
                int xpxl1 = IPart(xend);

                DrawPixelToTexture(xpxl1, ypxl1, RFPart(xend) * yGap, color, texture);
                DrawPixelToTexture(xpxl1, ypxl1 + 1, FPart(xend) * yGap, color, texture);

                float interx = xend + s;
                yend = Round(y1);
                xend = x1 + s * (yend - y1);
                yGap = FPart(y1 + 0.5f);

                int ypxl2 = yend;
                int xpxl2 = IPart(xend);

                DrawPixelToTexture(xpxl2, ypxl2, RFPart(xend) * yGap, color, texture);
                DrawPixelToTexture(xpxl2, ypxl2 + 1, FPart(xend) * yGap, color, texture);

                // Each row splits coverage between columns IPart(interx) and the next one, then
                // moves interx by s.
                for (int y = ypxl1 + 1; y < ypxl2; y++)
                {
                    DrawPixelToTexture(IPart(interx), y, RFPart(interx), color, texture);
                    DrawPixelToTexture(IPart(interx) + 1, y, FPart(interx), color, texture);
                    interx = interx + s;
                }
            }
        }

        /// <summary>
        /// Projects P onto AB without normalizing: t is the raw dot product and is compared against
        /// the squared length, so division happens only in the middle case. When A equals B, t is 0
        /// and A is returned. Example: A (0,0), B (4,0), P (1,3) gives t 4, l2 16, so the result is
        /// (1,0).
        /// </summary>
        private static Vector2 ClosestPointOnSegment( Vector2 A, Vector2 B, Vector2 P )
        {
            // Return the point on line segment AB closest to point P
            Vector2 v_minus_w = ( B - A );

            float t = Vector2.Dot( P - A, v_minus_w );

            if ( t <= 0.0f ) // If t <= 0 then A is the closest point, 
            {
                return A;
            }
            else
            {
                float l2 = Vector2.Dot( v_minus_w, v_minus_w ); // i.e. |B-A|^2 -  avoid a sqrt

                if ( t >= l2 )  // If t >= l2 then B is the closest point, 
                {
                    return B;
                }
                else
                {
                    return A + ( t / l2 ) * v_minus_w; // Projection falls on the segment
                }
            }
        }

        /// <summary>
        /// Anti-aliased thick-rasterized line
        /// </summary>
        public static void DrawAALineToTexture(Vector2 start, Vector2 end, Color color, float thickness, Texture2D texture)
        {
            // default blend thickness is based on the thickness
            float halfThickness = thickness * 0.5f;
            // The fade band is 40% of the half thickness, capped at 1.5 pixels: thickness 4 gives
            // 0.8, thickness 10 would give 2.0 and is capped to 1.5. Because the band is always
            // less than halfThickness, blendRegion below stays positive.
            float blendThickness = Mathf.Min( 1.5f, halfThickness * 0.4f );
            DrawAALineToTexture( start, end, color, thickness, blendThickness, texture );
        }

        /// <summary>
        /// Anti-aliased thick-rasterized line
        /// </summary>
        public static void DrawAALineToTexture(Vector2 start, Vector2 end, Color color, float thickness, float blendThickness, Texture2D texture)
        {
            // Draws every pixel whose distance to the segment is under half the thickness. Pixels
            // within blendThickness of the edge are faded out.
            float halfThickness = thickness * 0.5f;
            Vector2 lineVector = ( end - start ).normalized;
            Vector2 perpVec = new Vector2( -lineVector.y, lineVector.x );

            // Line Bounds
            int pixelMinX = Mathf.FloorToInt( Mathf.Min( start.x, end.x ) ) - 1 - Mathf.CeilToInt( halfThickness );
            // The scan box is each endpoint's extent widened by one pixel plus the rounded-up half
            // thickness. For (2,2) to (8,5) with thickness 3 it covers x from -1 to 11 and y from
            // -1 to 8; off-texture cells are dropped when drawn.
            int pixelMaxX = Mathf.CeilToInt( Mathf.Max( start.x, end.x ) ) + 1 + Mathf.CeilToInt(halfThickness );
            int pixelMinY = Mathf.FloorToInt( Mathf.Min( start.y, end.y ) ) - 1 - Mathf.CeilToInt(halfThickness );
            int pixelMaxY = Mathf.CeilToInt( Mathf.Max( start.y, end.y ) ) + 1 + Mathf.CeilToInt( halfThickness );

            // Every pixel in the box does a full segment projection, so cost grows with box area,
            // not line length.
            for ( int y = pixelMinY; y <= pixelMaxY; ++y )
            {
                for ( int x = pixelMinX; x <= pixelMaxX; ++x )
                {
                    // The distance is measured from the integer coordinate itself, with no
                    // half-pixel offset.
                    Vector2 pixelPoint = new Vector2( x, y );

                    Vector2 closestPoint = ClosestPointOnSegment( start, end, pixelPoint );
                    float dist = Vector2.Distance( pixelPoint, closestPoint );

                    // Strict comparison: a pixel exactly halfThickness away is not drawn.
                    if ( dist < halfThickness )
                    {
                        float aaAmount = 1.0f;

                        // test distance for blending
                        float blendRegion = halfThickness - blendThickness;

                        // The fade is quadratic across the band. With halfThickness 2 and
                        // blendThickness 0.8, blendRegion is 1.2; a pixel at distance 1.6 gets x2
                        // = 0.5 and aaAmount 0.75.
                        if ( dist >= blendRegion )
                        {
                            float ex = dist - blendRegion;
                            float x2 = ex / blendThickness;
                            aaAmount = 1.0f - ( x2 * x2 );
                        }

                        DrawPixelToTexture( x, y, aaAmount, color, texture );
                    }
                }
            }
        }

        /// <summary>
        /// Basic rasterized rect, aligned to axes
        /// </summary>
        public static void DrawSquareToTexture(Vector2 topLeft, Vector2 bottomRight, Color color, Texture2D texture)
        {
            // The other two corners mix the inputs' coordinates; corner order does not matter
            // because the line routine reorders its endpoints.
            Vector2 topRight = new Vector2(bottomRight.x, topLeft.y);
            Vector2 bottomLeft = new Vector2(topLeft.x, bottomRight.y);

            DrawLineToTexture(topLeft, topRight, color, texture);
            DrawLineToTexture(topRight, bottomRight, color, texture);
            DrawLineToTexture(bottomLeft, bottomRight, color, texture);
            DrawLineToTexture(topLeft, bottomLeft, color, texture);
        }

        /// <summary>
        /// Basic rasterized circles, using http://en.wikipedia.org/wiki/Midpoint_circle_algorithm
        /// </summary>
        public static void DrawCircleToTexture(Vector2 centre, int radius, Color color, Texture2D texture)
        {
            int centrePosX = (int)centre.x;
            int centrePosY = (int)centre.y;
            // e is the midpoint decision value; dx and dy hold its running increments for x and y
            // moves.
            int e = 1 - radius;
            int dx = 0;
            int dy = -2 * radius;
            int x = 0;
            int y = radius;

            // The four axis points are drawn here because the loop starts at x = 1.
            DrawPixelToTexture(centrePosX, centrePosY + radius, 1.0f, color, texture);
            DrawPixelToTexture(centrePosX, centrePosY - radius, 1.0f, color, texture);
            DrawPixelToTexture(centrePosX + radius, centrePosY, 1.0f, color, texture);
            DrawPixelToTexture(centrePosX - radius, centrePosY, 1.0f, color, texture);

            // The loop walks one octant from the top toward 45 degrees and mirrors each point
            // eight ways. For radius 3, e goes -2 then 1 on the first step, giving (1,3); then y
            // drops and the point is (2,2), where x < y fails and the loop ends.
            while (x < y)
            {
                if (e >= 0)
                {
                    y--;
                    dy += 2;
                    e += dy;
                }
                x++;
                dx += 2;
                // After dx += 2 this adds 3, 5, 7 and so on, the change in x squared per step.
                e += dx + 1;
                DrawPixelToTexture(centrePosX + x, centrePosY + y, 1.0f, color, texture);
                DrawPixelToTexture(centrePosX - x, centrePosY + y, 1.0f, color, texture);
                DrawPixelToTexture(centrePosX + x, centrePosY - y, 1.0f, color, texture);
                DrawPixelToTexture(centrePosX - x, centrePosY - y, 1.0f, color, texture);
                DrawPixelToTexture(centrePosX + y, centrePosY + x, 1.0f, color, texture);
                DrawPixelToTexture(centrePosX - y, centrePosY + x, 1.0f, color, texture);
                DrawPixelToTexture(centrePosX + y, centrePosY - x, 1.0f, color, texture);
                DrawPixelToTexture(centrePosX - y, centrePosY - x, 1.0f, color, texture);
            }
        }

    }
}
