/*
 * Draws a smooth line through the StationManager's child transforms using a cubic spline on x and
 * y, keeping each station's own z. Start builds and solves the coefficients for each axis. Build
 * then samples each segment into the LineRenderer and into Points, keyed by station name. With
 * fewer than three stations it draws straight lines.
 */
#pragma warning disable IDE0018

using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
//cubic-spline curve
public class CubicSpline : MonoBehaviour
{
    public Dictionary<string, Vector3[]> Points { get; private set; }

    public int Section = 10; //must be at least 2
    private readonly int dimension = 2;

    private int N; // n of vertices

    private float[] Qs;

    private float[,] Bs,
        Cs,
        Ds,
        Ps,
        PPs;

    private Transform stationManager;

    // Use this for initialization
    private void Start()
    {
        bool proc = true;

        Points = new Dictionary<string, Vector3[]>();
        stationManager = StationManager.Instance.transform;

        N = stationManager.childCount;
        // Forcing Section to 1 makes Build emit only the station positions, so the unsolved
        // coefficient arrays are never read.
        if (N < 3 || Section < 2)
        {
            Section = 1;
            proc = false;
        }

        if (proc)
        {
            Qs = new float[N];
            Bs = new float[dimension, N];
            Cs = new float[dimension, N];
            Ds = new float[dimension, N];
            Ps = new float[dimension, N];
            PPs = new float[dimension, N];

            int j = 1;
            int k = -1;
            // Fills the right-hand side, clamped at both ends: Ps[0] = 3(p1 - p0), each interior
            // Ps[i] = 3(p[i+1] - p[i-1]), and Ps[N-1] = 3(p[N-1] - p[N-2]).
            while (j <= N)
            {
                Vector3 v1, v2;

                if (j > N - 1)
                {
                    v1 = stationManager.GetChild(N - 1).position;
                }
                else
                {
                    v1 = stationManager.GetChild(j).position;
                }

                if (k < 0)
                {
                    v2 = stationManager.GetChild(0).position;
                }
                else
                {
                    v2 = stationManager.GetChild(k).position;
                }

                for (int i = 0; i < dimension; i++)
                {
                    Ps[i, j - 1] = 3 * (v1[i] - v2[i]);
                }

                j++;
                k++;
            }

            Qs[0] = 0.5f;
            for (int i = 1; i < N; i++)
            {
                Qs[i] = 1f / (4f - Qs[i - 1]);
            }

            for (int i = 0; i < dimension; i++)
            {
                Solve(i);
            }
        }

        Build();
    }

    private void Solve(int axis)
    {
        // Solves the tridiagonal system with the Thomas algorithm. The forward sweep writes into
        // PPs, and its last row uses diagonal 2. Back substitution then gives the tangent Bs at
        // each station.
        PPs[axis, 0] = 0.5f * Ps[axis, 0];
        for (int i = 1; i < N - 1; i++)
        {
            PPs[axis, i] = (Ps[axis, i] - PPs[axis, i - 1]) / (4f - Qs[i - 1]);
        }
        PPs[axis, N - 1] = (Ps[axis, N - 1] - PPs[axis, N - 2]) / (2f - Qs[N - 2]);

        Bs[axis, N - 1] = PPs[axis, N - 1];
        for (int i = N - 2; i >= 0; i--)
        {
            Bs[axis, i] = PPs[axis, i] - Qs[i] * Bs[axis, i + 1];
        }

        for (int i = 0; i < N - 1; i++)
        {
            float pi = stationManager.GetChild(i).position[axis],
                pi1 = stationManager.GetChild(i + 1).position[axis];

            // Uses the Hermite form for each segment, C = 3(p1 - p0) - 2B0 - B1 and D = 2(p0 - p1)
            // + B0 + B1, so at t = 1 the curve reaches the next station.
            Cs[axis, i] = 3 * (pi1 - pi) - Bs[axis, i] - Bs[axis, i] - Bs[axis, i + 1];
            Ds[axis, i] = 2 * (pi - pi1) + Bs[axis, i] + Bs[axis, i + 1];
        }
    }

    //build the line
    private void Build()
    {
        int j = 0;

        var invSection = 1f / Section;
        var linerenderer = GetComponent<LineRenderer>();
        // Counts N stations plus Section - 1 samples inside each of the N - 1 segments, so 4
        // stations with Section 10 give 4 + 3 * 9 = 31 vertices.
        linerenderer.SetVertexCount(N + (N - 1) * (Section - 1));

        for (int i = 0; i < N; i++)
        {
            Transform stt = stationManager.GetChild(i);

            var varr = new Vector3[Section];
            // Station names must be unique because Dictionary.Add throws on a duplicate key. The
            // last station's array has only slot 0 filled.
            Points.Add(stt.name, varr);

            linerenderer.SetPosition(j++, stt.position);
            varr[0] = stt.position;

            if (i < N - 1)
            {
                // t runs from 1/Section up to (Section-1)/Section; the point at t = 1 comes from
                // the next station's own vertex.
                var p = invSection;
                for (int k = 1; k < Section; k++)
                {
                    Vector3 v = varr[0];

                    for (int x = 0; x < dimension; x++)
                    {
                        v[x] += Bs[x, i] * p + Cs[x, i] * p * p + Ds[x,i] * p * p * p;
                    }

                    linerenderer.SetPosition(j++, v);
                    varr[k] = v;
                    p += invSection;
                }
            }
        }

    }
}
