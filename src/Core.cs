/*
 * Holds the board size and an in-place Fisher–Yates shuffle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Core {
    public const int GameWidth = 8;
    public const int GameHeight = 8;
    public static void RandomPermuteList<T>(IList<T> list) {
        for (int i = list.Count - 1; i > 0; i--) {
            // The int upper bound of Range is exclusive, so j falls in 0..i and an element may
            // stay where it is.
            int j = UnityEngine.Random.Range(0, i + 1);
            var tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }
}
