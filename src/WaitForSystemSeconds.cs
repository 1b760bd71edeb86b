/*
 * A coroutine wait measured on the system UTC clock, so Time.timeScale and frame timing do not
 * affect it.
 */
using UnityEngine;
using System;

public class WaitForSystemSeconds : CustomYieldInstruction {
	private DateTime endTime;

	public WaitForSystemSeconds(double length) {
		endTime = DateTime.UtcNow.AddSeconds(length);
	}

	public override bool keepWaiting {
		get {
			return (System.DateTime.Compare(System.DateTime.UtcNow, endTime) < 0);
		}
	}
}
