/*
 * A static wrapper that forwards screen views, events and stage results to Flurry analytics.
 * Initialize starts the session with both the iOS and the Android keys.
 */
using UnityEngine;
using System.Collections.Generic;
using Analytics;

public class Tracker {
    public static void Initialize() {   
        Flurry.Instance.StartSession(FlurryKeys.iOS, FlurryKeys.Android);
    }

    public static void LogScreen(string title) {
        // Each screen is logged as one "Screen" event, with the title in its Name parameter.
        Flurry.Instance.LogEvent("Screen", new Dictionary<string, string> { { "Name", title } });
    }

    public static void LogEvent(string name) {
        Flurry.Instance.LogEvent(name);
    }

    public static void LogEvent(string name, Dictionary<string, string> stringParams) {
        Flurry.Instance.LogEvent(name, stringParams);
    }

    public static void LogEvent(string name, Dictionary<string, string> stringParams, Dictionary<string, float> floatParams) {
        Flurry.Instance.LogEvent(name, stringParams, floatParams);
    }

    public static void LogStageResult(string stageName, string result, int maxCombo, int stars, int score, int steps) {
        // The text fields go in the string parameters, and the counts, converted to float, go in
        // the numeric ones.
        Flurry.Instance.LogEvent("Stage Result",
            new Dictionary<string, string> {
                { "Stage", stageName },
                { "Result", result },
            }, new Dictionary<string, float> {
                { "MaxCombo", maxCombo },
                { "Stars", stars },
                { "Score", score },
                { "Steps", steps },
            }
        );
    }
}
