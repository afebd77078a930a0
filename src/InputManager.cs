using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues the actions of button clicks and runs them on its own update, outside the button's
/// callback.
/// </summary>
public class InputManager : MonoBehaviour
{
	private static InputManager _instance = null;
	public static InputManager Instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = SelveFenUtils.NewGameObject("InputManager", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
				_instance = go.AddComponent<InputManager>();
			}
			return _instance;
		}
	}

	private Queue<Action> _inputActions = new Queue<Action>();

	public void AddInputAction(Action action)
	{
		_inputActions.Enqueue(action);
	}

	void Update()
	{
		while(_inputActions.Count > 0)
		{
			_inputActions.Dequeue()();
		}
	}
}
