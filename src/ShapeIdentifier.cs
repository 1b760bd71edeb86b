/*
 * Maps the shape of cells inside a 3×3 window to a single pivot cell. Each window position has its
 * own bit, and a shape's mask is the sum of its cells' bits. The static constructor registers nine
 * L, T and plus shapes, with the cell marked 2 in each as the point to return. GetPointOfGrid
 * builds the mask for the given coordinates, looks it up, and shifts the stored point back into
 * grid coordinates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShapeIdentifier
{
    private static Hashtable pointTable = new Hashtable();

    /// <summary>
    /// One bit per window cell, row by row: (0,0)=1, (1,0)=2, (2,0)=4, up to (2,2)=256.
    /// </summary>
    private static int[,] gridValues = new int[3, 3];

    static ShapeIdentifier()
    {
        int value = 1;
        for (int y = 0; y < 3; y++)
            for (int x = 0; x < 3; x++) 
            {
                gridValues[x, y] = value;
                value *= 2;
            }

        AddPointOfGrid(new int[]{ 2, 1, 1
                                , 1, 0, 0
                                , 1, 0, 0 });

        AddPointOfGrid(new int[]{ 1, 1, 2
                                , 0, 0, 1
                                , 0, 0, 1 });

        AddPointOfGrid(new int[]{ 1, 0, 0
                                , 1, 0, 0
                                , 2, 1, 1 });

        AddPointOfGrid(new int[]{ 0, 0, 1
                                , 0, 0, 1
                                , 1, 1, 2 });

        AddPointOfGrid(new int[]{ 1, 2, 1
                                , 0, 1, 0
                                , 0, 1, 0 });

        AddPointOfGrid(new int[] { 0, 1, 0
                                , 0, 1, 0
                                , 1, 2, 1 });

        AddPointOfGrid(new int[] { 1, 0, 0
                                , 2, 1, 1
                                , 1, 0, 0 });

        AddPointOfGrid(new int[] { 0, 0, 1
                                , 1, 1, 2
                                , 0, 0, 1 });

        AddPointOfGrid(new int[] { 0, 1, 0
                                , 1, 2, 1
                                , 0, 1, 0 });
    }

    private static void AddPointOfGrid(int[] grid)
    {
        int value = 0;
        Tuple<int, int> newPoint = null;

        int valueIndex = 0;
        for (int y = 0; y < 3; y++)
            for (int x = 0; x < 3; x++)
            {
                // The array is read row by row. A 2 marks the returned point and, being above 0,
                // also counts in the mask.
                if (grid[valueIndex] > 1)
                {
                    newPoint = new Tuple<int, int>(x, y);
                }

                if (grid[valueIndex] > 0)
                {
                    value += gridValues[x, y];
                }

                valueIndex++;
            }

        if (newPoint != null)
        {
            // Hashtable.Add throws on a duplicate key, so every registered shape needs a distinct
            // mask.
            pointTable.Add(value, newPoint);
        }
    }

    public static Tuple<int, int> GetPointOfGrid(List<Tuple<int, int>> coords, int xMin, int yMin)
    {
        int value = 0;

        foreach(Tuple<int, int> coord in coords)
        {
            int dx = coord.Item1 - xMin;
            int dy = coord.Item2 - yMin;
            // Cells outside the window are ignored. A duplicate coordinate adds its bit twice,
            // which changes the sum.
            if (dx >= 0 && dx < 3 && dy >= 0 && dy < 3)
            {
                value += gridValues[dx, dy];
            }
        }

        // For example, cells (0,0), (1,0), (2,0), (0,1) and (0,2) sum to 1+2+4+8+64 = 79, which
        // matches the first L shape and returns (xMin, yMin).
        if (pointTable.ContainsKey(value))
        {
            Tuple<int, int> fromPoint = pointTable[value] as Tuple<int, int>;
            return new Tuple<int, int>(
                fromPoint.Item1 + xMin,
                fromPoint.Item2 + yMin
                );
        }
        else
        {
            return null;
        }
    }
}
