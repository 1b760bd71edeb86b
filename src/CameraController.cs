using System;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The map camera. It moves up and down only, between the map's foot and its UpperBound: a pan of the gesture
/// moves it and raises OnPanUpdate, and LookAt brings it to a position's height.
/// </summary>
public class CameraController : MonoBehaviour
{
	public TransformGesture Gesture;
	public UnityEvent OnPanUpdate = new UnityEvent();

	void OnEnable()
	{
		if (Gesture != null)
			Gesture.Transformed += OnTransformed;
	}

	void OnDisable()
	{
		if (Gesture != null)
			Gesture.Transformed -= OnTransformed;
	}

	void OnTransformed(object sender, EventArgs e)
	{
		MoveTo(transform.position.y - Gesture.DeltaPosition.y);
		OnPanUpdate.Invoke();
	}

	public void LookAt(Vector3 position)
	{
		MoveTo(position.y);
	}

	void MoveTo(float y)
	{
		Vector3 position = transform.position;
		position.y = Mathf.Clamp(y, 0f, MapManager.GetMap().UpperBound);
		transform.position = position;
	}
}
