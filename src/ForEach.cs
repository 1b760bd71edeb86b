/*
 * Static helpers that call back with each visited value of a 2D array and its x, y coordinates.
 * They can visit a clamped rectangle, the ring of coordinates just outside the array, or the arms
 * of a cross around one cell.
 */
using UnityEngine;
using System;

public class ForEach {
    public static void InGrid<T>(T[,] grid, Action<T, int, int> call, int width = 0, int height = 0, int left = 0, int top = 0) {
        int xCount = grid.GetLength(0);
        int yCount = grid.GetLength(1);
        // A width or height below 1 means the full array size. The rectangle is computed before
        // clamping, so left -2 with width 5 visits only columns 0 to 2.
        if (width < 1) {
            width = xCount;
        }
        if (height < 1) {
            height = yCount;
        }

        int right = left + width;
        int bottom = top + height;
        if (left < 0)
        {
            left = 0;
        }
        if (top < 0)
        {
            top = 0;
        }
        if (right > xCount) {
            right = xCount;
        }
        if (bottom > yCount) {
            bottom = yCount;
        }

        for (int i = left; i < right; i++) {
            for (int j = top; j < bottom; j++) {
                call(grid[i, j], i, j);
            }
        }
    }

    public static void InOuterFrame<T>(T[,] grid, Action<T, int, int> call) {
        int xCount = grid.GetLength(0);
        int yCount = grid.GetLength(1);
        // These coordinates lie outside the array, so default(T) is passed. The two side loops
        // include the four corners, giving 2*(h+2)+2*w calls, for example 36 for an 8x8 array.
        for (int j = -1; j < yCount + 1; j++) {
            call(default(T), -1, j);
        }
        for (int j = -1; j < yCount + 1; j++) {
            call(default(T), xCount, j);
        }
        for (int i = 0; i < xCount; i++) {
            call(default(T), i, -1);
            call(default(T), i, yCount);
        }
    }

    public static void InGridAndOuterFrame<T>(T[,] grid, Action<T, int, int> call) {
        InGrid(grid, call);
        InOuterFrame(grid, call);
    }

    public static void InCross<T>(T[,] grid, Action<T, int, int> call, int x, int y, int xSpan = 1, int ySpan = 1) {
        T t;
        int xCount = grid.GetLength(0), yCount = grid.GetLength(1);
        // A span of 0 reaches to the far edge. The center cell itself is never visited.
        if (xSpan == 0) {
            xSpan = xCount - 1;
        }
        if (ySpan == 0) {
            ySpan = yCount - 1;
        }

        int pos;
        // Incrementing the span makes i run from 1 to the span inclusive. The arms are visited in
        // the order lower y, higher y, lower x, higher x, and each stops at the array edge.
        ++ySpan;
        for (int i = 1; i < ySpan; ++i) {
            pos = y - i;
            if (pos < 0) {
                break;
            }
            t = grid[x, pos];
            call(t, x, pos);
        }
        for (int i = 1; i < ySpan; ++i) {
            pos = y + i;
            if (pos >= yCount) {
                break;
            }
            t = grid[x, pos];
            call(t, x, pos);
        }

        ++xSpan;
        for (int i = 1; i < xSpan; ++i) {
            pos = x - i;
            if (pos < 0) {
                break;
            }
            t = grid[pos, y];
            call(t, pos, y);
        }
        for (int i = 1; i < xSpan; ++i) {
            pos = x + i;
            if (pos >= xCount) {
                break;
            }
            t = grid[pos, y];
            call(t, pos, y);
        }
    }
}
