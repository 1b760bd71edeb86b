/*
 * Serializable UnityEvent types for GameView's events, so listeners with these argument lists can
 * be set in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

[Serializable]
public class GameViewEvent : UnityEvent<GameView> { }

[Serializable]
public class OnGameViewLoadStageTexture : UnityEvent<Texture2D> { }

[Serializable]
public class OnGameViewUpdateStep : UnityEvent<int, int> { }

[Serializable]
public class OnGameViewEnableTools : UnityEvent<bool, bool> { }
