using UnityEngine;

namespace DorlaVia.ExtensionMethods
{
    /// <summary>
    /// Every method builds and returns a new vector. Vector2 and Vector3 are structs, so the vector
    /// passed in is never modified.
    /// </summary>
    public static class VectorExtensionMethods
    {
        /// <summary>
        /// Returns a copy of this vector, using only the x and y components.
        /// </summary>
        public static Vector2 xy(this Vector3 v)
        {
            // z is dropped, so (1, 2, 3) gives (1, 2).
            return new Vector2(v.x, v.y);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x component modified.
        /// </summary>
        /// <param name="v">The vector to copy.</param>
        /// <param name="x">The new x component for the vector.</param>
        public static Vector3 WithX(this Vector3 v, float x)
        {
            // Overloads share names across Vector2 and Vector3, so the receiver's type picks the
            // version and the return type. (1, 2, 3).WithX(9) gives (9, 2, 3).
            return new Vector3(x, v.y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y component modified.
        /// </summary>
        /// <param name="v">The vector to copy.</param>
        /// <param name="y">The new y component for the vector.</param>
        public static Vector3 WithY(this Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the z component modified.
        /// </summary>
        /// <param name="v">The vector to copy.</param>
        /// <param name="z">The new z component for the vector.</param>
        public static Vector3 WithZ(this Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x and y components modified.
        /// </summary>
        /// <param name="v">The vector to copy.</param>
        /// <param name="x">The new x component for the vector.</param>
        /// <param name="y">The new Y component for the vector.</param>
        public static Vector3 WithXY(this Vector3 v, float x, float y)
        {
            // Two-axis setters keep the third axis as is, so (1, 2, 3).WithXY(7, 8) gives (7, 8,
            // 3).
            return new Vector3(x, y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x and z components modified.
        /// </summary>
        /// <param name="v">The vector to copy.</param>
        /// <param name="x">The new x component for the vector.</param>
        /// <param name="z">The new Z component for the vector.</param>
        public static Vector3 WithXZ(this Vector3 v, float x, float z)
        {
            return new Vector3(x, v.y, z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y and z components modified.
        /// </summary>
        /// <param name="v">The vector to copy.</param>
        /// <param name="y">The new Y component for the vector.</param>
        /// <param name="z">The new Z component for the vector.</param>
        public static Vector3 WithYZ(this Vector3 v, float y, float z)
        {
            // (1, 2, 3).WithYZ(0, 0) gives (1, 0, 0). Only x is kept.
            return new Vector3(v.x, y, z);
        }



        /// <summary>
        /// Returns a copy of this vector, with the x component modified.
        /// </summary>
        /// <param name="v">The vector to copy.</param>
        /// <param name="x">The new x component for the vector.</param>
        public static Vector2 WithX(this Vector2 v, float x)
        {
            // The Vector2 version stays two-dimensional and adds no z.
            return new Vector2(x, v.y);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y component modified.
        /// </summary>
        /// <param name="v">The vector to copy.</param>
        /// <param name="y">The new y component for the vector.</param>
        public static Vector2 WithY(this Vector2 v, float y)
        {
            return new Vector2(v.x, y);
        }

        /// <summary>
        /// Returns this vector transformed into a Vector3
        /// </summary>
        public static Vector3 WithZ(this Vector2 v, float z)
        {
            // This is the only method here that widens a Vector2 to a Vector3: (1, 2).WithZ(5)
            // gives (1, 2, 5).
            return new Vector3(v.x, v.y, z);
        }


        /// <summary>
        /// Returns a copy of this vector, with the x component adjusted by adding the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="addedValue">The value being added to the current vector's x component</param>
        public static Vector3 WithXAdd(this Vector3 v, float addedValue)
        {
            // This adds an offset rather than setting a value: (1, 2, 3).WithXAdd(5) gives (6, 2,
            // 3). A negative value lowers the axis.
            return new Vector3(v.x + addedValue, v.y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y component adjusted by adding the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="addedValue">The value being added to the current vector's y component</param>
        public static Vector3 WithYAdd(this Vector3 v, float addedValue)
        {
            return new Vector3(v.x, v.y + addedValue, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the z component adjusted by adding the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="addedValue">The value being added to the current vector's z component</param>
        public static Vector3 WithZAdd(this Vector3 v, float addedValue)
        {
            return new Vector3(v.x, v.y, v.z + addedValue);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x and y components adjusted by adding the given values
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="addedX">The value being added to the current vector's x component</param>
        /// <param name="addedY">The value being added to the current vector's y component</param>
        public static Vector3 WithXYAdd(this Vector3 v, float addedX, float addedY)
        {
            // (1, 2, 3).WithXYAdd(1, -2) gives (2, 0, 3), and z is left as is.
            return new Vector3(v.x + addedX, v.y + addedY, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x and z components adjusted by adding the given values
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="addedX">The value being added to the current vector's x component</param>
        /// <param name="addedZ">The value being added to the current vector's z component</param>
        public static Vector3 WithXZAdd(this Vector3 v, float addedX, float addedZ)
        {
            return new Vector3(v.x + addedX, v.y, v.z + addedZ);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y and z components adjusted by adding the given values
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="addedY">The value being added to the current vector's y component</param>
        /// <param name="addedZ">The value being added to the current vector's z component</param>
        public static Vector3 WithYZAdd(this Vector3 v, float addedY, float addedZ)
        {
            // (1, 2, 3).WithYZAdd(1, 1) gives (1, 3, 4).
            return new Vector3(v.x, v.y + addedY, v.z + addedZ);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x component adjusted by adding the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="addedValue">The value being added to the current vector's x component</param>
        public static Vector2 WithXAdd(this Vector2 v, float addedValue)
        {
            // Vector2 offsets return a Vector2, so (1, 2).WithXAdd(3) gives (4, 2).
            return new Vector2(v.x + addedValue, v.y);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y component adjusted by adding the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="addedValue">The value being added to the current vector's y component</param>
        public static Vector2 WithYAdd(this Vector2 v, float addedValue)
        {
            return new Vector2(v.x, v.y + addedValue);
        }


        /// <summary>
        /// Returns a copy of this vector, with the x component modified by being multiplied by the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="multiplyBy">The value by which the original vector should be multiplied</param>
        public static Vector3 WithXMultiply(this Vector3 v, float multiplyBy)
        {
            // This scales one axis only: (2, 3, 4).WithXMultiply(0.5f) gives (1, 3, 4). A factor
            // of 0 flattens the axis and -1 mirrors it.
            return new Vector3(v.x * multiplyBy, v.y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y component modified by being multiplied by the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="multiplyBy">The value by which the original vector should be multiplied</param>
        public static Vector3 WithYMultiply(this Vector3 v, float multiplyBy)
        {
            return new Vector3(v.x, v.y * multiplyBy, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the z component modified by being multiplied by the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="multiplyBy">The value by which the original vector should be multiplied</param>
        public static Vector3 WithZMultiply(this Vector3 v, float multiplyBy)
        {
            return new Vector3(v.x, v.y, v.z * multiplyBy);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x and y components modified by being multiplied by the given values
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="multX">The value by which the original vector's x component should be multiplied</param>
        /// <param name="multY">The value by which the original vector's y component should be multiplied</param>
        public static Vector3 WithXYMultiply(this Vector3 v, float multX, float multY)
        {
            // Each factor applies to its own axis, so (2, 3, 4).WithXYMultiply(2, 0) gives (4, 0,
            // 4).
            return new Vector3(v.x * multX, v.y * multY, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x and z components modified by being multiplied by the given values
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="multX">The value by which the original vector's x component should be multiplied</param>
        /// <param name="multZ">The value by which the original vector's z component should be multiplied</param>
        public static Vector3 WithXZMultiply(this Vector3 v, float multX, float multZ)
        {
            return new Vector3(v.x * multX, v.y, v.z * multZ);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y and z components modified by being multiplied by the given values
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="multY">The value by which the original vector's y component should be multiplied</param>
        /// <param name="multZ">The value by which the original vector's z component should be multiplied</param>
        public static Vector3 WithYZMultiply(this Vector3 v, float multY, float multZ)
        {
            return new Vector3(v.x, v.y * multY, v.z * multZ);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x component modified by being multiplied by the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="multiplyBy">The value by which the original vector should be multiplied</param>
        public static Vector2 WithXMultiply(this Vector2 v, float multiplyBy)
        {
            // (4, 6).WithXMultiply(0.5f) gives (2, 6).
            return new Vector2(v.x * multiplyBy, v.y);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y component modified by being multiplied by the given value
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="multiplyBy">The value by which the original vector should be multiplied</param>
        public static Vector2 WithYMultiply(this Vector2 v, float multiplyBy)
        {
            return new Vector2(v.x, v.y * multiplyBy);
        }


        /// <summary>
        /// Returns a copy of this vector, with the x component clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="minX">The minimum value of the vector</param>
        /// <param name="maxX">The maximum value of the vector</param>
        public static Vector3 LimitX(this Vector3 v, float minX, float maxX)
        {
            // The lower bound is tested first. With minX greater than maxX, the result is minX for
            // inputs below minX and maxX for all others, never a value in between. Equal bounds
            // pin the axis to that value.
            float x = v.x;
            // A NaN component fails both comparisons and passes through unchanged. A NaN bound
            // switches off that side of the clamp.
            if (x < minX)
                x = minX;
            else if (x > maxX)
                x = maxX;
            return new Vector3(x, v.y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x component clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="limits">The limits of the vector, where the x component of the given Vector is the "minX" value and the y component is the "maxX" value</param>
        public static Vector3 LimitX(this Vector3 v, Vector2 limits)
        {
            // limits.x is the lower bound and limits.y the upper. An x of 7 with limits (0, 5)
            // gives 5, and an x of -2 gives 0.
            float x = v.x;
            if (x < limits.x)
                x = limits.x;
            else if (x > limits.y)
                x = limits.y;
            return new Vector3(x, v.y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y component clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="minY">The minimum value of the vector</param>
        /// <param name="maxY">The maximum value of the vector</param>
        public static Vector3 LimitY(this Vector3 v, float minY, float maxY)
        {
            // Same rules as LimitX: the lower bound is checked first and NaN passes through. x and
            // z are copied.
            float y = v.y;
            if (y < minY)
                y = minY;
            else if (y > maxY)
                y = maxY;
            return new Vector3(v.x, y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y component clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="limits">The limits of the vector, where the x component of the given Vector is the "minY" value and the y component is the "maxY" value</param>
        public static Vector3 LimitY(this Vector3 v, Vector2 limits)
        {
            // limits is read as (min, max) for y. A y of 9 with limits (-1, 4) gives 4.
            float y = v.y;
            if (y < limits.x)
                y = limits.x;
            else if (y > limits.y)
                y = limits.y;
            return new Vector3(v.x, y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the z component clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="minZ">The minimum value of the vector</param>
        /// <param name="maxZ">The maximum value of the vector</param>
        public static Vector3 LimitZ(this Vector3 v, float minZ, float maxZ)
        {
            // A z of 10 with minZ 0 and maxZ 3 gives 3, and x and y are copied.
            float z = v.z;
            if (z < minZ)
                z = minZ;
            else if (z > maxZ)
                z = maxZ;
            return new Vector3(v.x, v.y, z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the z component clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="limits">The limits of the vector, where the x component of the given Vector is the "minZ" value and the y component is the "maxZ" value</param>
        public static Vector3 LimitZ(this Vector3 v, Vector2 limits)
        {
            float z = v.z;
            if (z < limits.x)
                z = limits.x;
            else if (z > limits.y)
                z = limits.y;
            return new Vector3(v.x, v.y, z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x, y components clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp for a single part of the vector)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="minX">The minimum value of the vector's x component</param>
        /// <param name="maxX">The maximum value of the vector's x component</param>
        /// <param name="minY">The minimum value of the vector's y component</param>
        /// <param name="maxY">The maximum value of the vector's y component</param>
        public static Vector3 LimitXY(this Vector3 v, float minX, float maxX, float minY, float maxY)
        {
            // Each axis is clamped on its own with the same rules as LimitX. No axis reads
            // another, so their order does not matter, and z is copied as is.
            float x = v.x;
            if (x < minX)
                x = minX;
            else if (x > maxX)
                x = maxX;
            float y = v.y;
            if (y < minY)
                y = minY;
            else if (y > maxY)
                y = maxY;
            return new Vector3(x, y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x, y components clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp for a single part of the vector)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="xLimits">The limits of the vector's x component, where the x component of the given Vector is the "minX" value and the y component is the "maxX" value</param>
        /// <param name="yLimits">The limits of the vector's y component, where the x component of the given Vector is the "minY" value and the y component is the "maxY" value</param>
        public static Vector3 LimitXY(this Vector3 v, Vector2 xLimits, Vector2 yLimits)
        {
            // (6, -1, 2).LimitXY(new Vector2(0, 5), new Vector2(0, 5)) gives (5, 0, 2).
            float x = v.x;
            if (x < xLimits.x)
                x = xLimits.x;
            else if (x > xLimits.y)
                x = xLimits.y;
            float y = v.y;
            if (y < yLimits.x)
                y = yLimits.x;
            else if (y > yLimits.y)
                y = yLimits.y;
            return new Vector3(x, y, v.z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x, z components clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp for a single part of the vector)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="minX">The minimum value of the vector's x component</param>
        /// <param name="maxX">The maximum value of the vector's x component</param>
        /// <param name="minZ">The minimum value of the vector's z component</param>
        /// <param name="maxZ">The maximum value of the vector's z component</param>
        public static Vector3 LimitXZ(this Vector3 v, float minX, float maxX, float minZ, float maxZ)
        {
            // x and z are clamped independently, and y is never touched.
            float x = v.x;
            if (x < minX)
                x = minX;
            else if (x > maxX)
                x = maxX;
            float z = v.z;
            if (z < minZ)
                z = minZ;
            else if (z > maxZ)
                z = maxZ;
            return new Vector3(x, v.y, z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x, z components clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp for a single part of the vector)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="xLimits">The limits of the vector's x component, where the x component of the given Vector is the "minX" value and the y component is the "maxX" value</param>
        /// <param name="zLimits">The limits of the vector's z component, where the x component of the given Vector is the "minZ" value and the y component is the "maxZ" value</param>
        public static Vector3 LimitXZ(this Vector3 v, Vector2 xLimits, Vector2 zLimits)
        {
            // xLimits and zLimits each hold (min, max) in their x and y. The input's y is not
            // clamped.
            float x = v.x;
            if (x < xLimits.x)
                x = xLimits.x;
            else if (x > xLimits.y)
                x = xLimits.y;
            float z = v.z;
            if (z < zLimits.x)
                z = zLimits.x;
            else if (z > zLimits.y)
                z = zLimits.y;
            return new Vector3(x, v.y, z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y, z components clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp for a single part of the vector)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="minY">The minimum value of the vector's y component</param>
        /// <param name="maxY">The maximum value of the vector's y component</param>
        /// <param name="minZ">The minimum value of the vector's z component</param>
        /// <param name="maxZ">The maximum value of the vector's z component</param>
        public static Vector3 LimitYZ(this Vector3 v, float minY, float maxY, float minZ, float maxZ)
        {
            // y and z are clamped independently, and x is copied unchanged.
            float y = v.y;
            if (y < minY)
                y = minY;
            else if (y > maxY)
                y = maxY;
            float z = v.z;
            if (z < minZ)
                z = minZ;
            else if (z > maxZ)
                z = maxZ;
            return new Vector3(v.x, y, z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the y and z components clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp for a single part of the vector)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="yLimits">The limits of the vector's y component, where the x component of the given Vector is the "minY" value and the y component is the "maxY" value</param>
        /// <param name="zLimits">The limits of the vector's z component, where the x component of the given Vector is the "minZ" value and the y component is the "maxZ" value</param>
        public static Vector3 LimitYZ(this Vector3 v, Vector2 yLimits, Vector2 zLimits)
        {
            // yLimits and zLimits are each read as (min, max) and clamp only their own axis.
            float y = v.y;
            if (y < yLimits.x)
                y = yLimits.x;
            else if (y > yLimits.y)
                y = yLimits.y;
            float z = v.z;
            if (z < zLimits.x)
                z = zLimits.x;
            else if (z > zLimits.y)
                z = zLimits.y;
            return new Vector3(v.x, y, z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x, y and z components clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp for a single part of the vector)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="minX">The minimum value of the vector's x component</param>
        /// <param name="maxX">The maximum value of the vector's x component</param>
        /// <param name="minY">The minimum value of the vector's y component</param>
        /// <param name="maxY">The maximum value of the vector's y component</param>
        /// <param name="minZ">The minimum value of the vector's z component</param>
        /// <param name="maxZ">The maximum value of the vector's z component</param>
        public static Vector3 LimitXYZ(this Vector3 v, float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
        {
            // All three axes are clamped independently. A component already inside its range comes
            // back unchanged.
            float x = v.x;
            if (x < minX)
                x = minX;
            else if (x > maxX)
                x = maxX;
            float y = v.y;
            if (y < minY)
                y = minY;
            else if (y > maxY)
                y = maxY;
            float z = v.z;
            if (z < minZ)
                z = minZ;
            else if (z > maxZ)
                z = maxZ;
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Returns a copy of this vector, with the x, y and z components clamped within the given minimum and maximum values (value of 0 is more performant than Mathf.Clamp for a single part of the vector)
        /// </summary>
        /// <param name="v">The vector to copy</param>
        /// <param name="xLimits">The limits of the vector's x component, where the x component of the given Vector is the "minX" value and the y component is the "maxX" value</param>
        /// <param name="yLimits">The limits of the vector's y component, where the x component of the given Vector is the "minY" value and the y component is the "maxY" value</param>
        /// <param name="zLimits">The limits of the vector's z component, where the x component of the given Vector is the "minZ" value and the y component is the "maxZ" value</param>
        public static Vector3 LimitXYZ(this Vector3 v, Vector2 xLimits, Vector2 yLimits, Vector2 zLimits)
        {
            // Each limits vector is read as (min, max). One whose x exceeds its y follows the same
            // lower-bound-first rule as LimitX.
            float x = v.x;
            if (x < xLimits.x)
                x = xLimits.x;
            else if (x > xLimits.y)
                x = xLimits.y;
            float y = v.y;
            if (y < yLimits.x)
                y = yLimits.x;
            else if (y > yLimits.y)
                y = yLimits.y;
            float z = v.z;
            if (z < zLimits.x)
                z = zLimits.x;
            else if (z > zLimits.y)
                z = zLimits.y;
            return new Vector3(x, y, z);
        }


        /// <summary>
        /// Returns the position along the given axis direction orthogonally closest to the given point 
        /// </summary>
        /// <param name="axisDirection">The direction of the axis itself</param>
        /// <param name="point">The point in space</param>
        /// <param name="isNormalized">If the axis direction vector is already normalized, set to true for performance</param>
        public static Vector3 NearestPointOnAxis(this Vector3 axisDirection, Vector3 point, bool isNormalized = false)
        {
            // axisDirection is a by-value copy, so Normalize changes only the local copy. A zero
            // or near-zero direction normalizes to zero, and the result is then zero. Passing true
            // with a non-unit axis scales the result by its squared length: axis (2, 0, 0) and
            // point (3, 4, 0) give (12, 0, 0) instead of (3, 0, 0).
            if (!isNormalized)
                axisDirection.Normalize();

            // The axis passes through the origin, and d is the signed distance along it. Axis (0,
            // 2, 0) and point (3, 4, 5) give d = 4 and a result of (0, 4, 0).
            var d = Vector3.Dot(point, axisDirection);
            return axisDirection * d;
        }

        /// <summary>
        /// Returns the position along the given axis direction closest to the given point, where the axis passes through the given pointOnLine.
        /// </summary>
        /// <param name="lineDirection">The direction of the line to be nearest to the point</param>
        /// <param name="point">The point in space that the line positioned on the given pointOnLine should be orthogonally closest to</param>
        /// <param name="pointOnLine">A point on the line that should be relocated to be nearest to the point</param>
        /// <param name="isNormalized">If the line direction vector is already normalized, set to true for performance</param>
        public static Vector3 NearestPointOnLine(this Vector3 lineDirection, Vector3 point, Vector3 pointOnLine, bool isNormalized = false)
        {
            // Same rules as NearestPointOnAxis: only the local copy is normalized, and passing
            // true with a non-unit direction scales the offset from pointOnLine.
            if (!isNormalized)
                lineDirection.Normalize();

            // Subtracting pointOnLine makes the line pass through that point instead of the
            // origin. Direction (1, 0, 0), point (3, 4, 0) and pointOnLine (0, 1, 0) give d = 3
            // and a result of (3, 1, 0).
            var d = Vector3.Dot(point - pointOnLine, lineDirection);
            return pointOnLine + (lineDirection * d);
        }

        /// <summary>
        /// Projects a vector onto another vector.
        /// </summary>
        public static Vector2 ProjectOn(this Vector2 vector, Vector2 onNormal)
        {
            // Dividing by the squared length avoids normalizing onNormal, so its length does not
            // matter: (3, 4) onto (2, 0) gives d = 6 / 4 = 1.5 and a result of (3, 0). A zero
            // onNormal divides 0 by 0 and yields NaN components without throwing.
            float d = (vector.x * onNormal.x + vector.y * onNormal.y) / (onNormal.x * onNormal.x + onNormal.y * onNormal.y);
            return new Vector2(d * onNormal.x, d * onNormal.y);
        }
    }
}
