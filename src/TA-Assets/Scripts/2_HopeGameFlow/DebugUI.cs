/*
 * DebugItem is one button row in a debug menu: Init labels it with an action name and wires its
 * click to DebugAction, which receives that name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Hope.DebugUI;

public class DebugItem : MonoBehaviour 
{
	[SerializeField]
	TAButtonWithEvent actionButton;
	[SerializeField]
	Text actionText;

	public Action<string> DebugAction;
	
	private string actionName;

	public void Init(string action)
	{
		actionName = action;
		actionText.text = action;
		// Each call to Init subscribes again, so two calls run DebugAction twice per click.
		actionButton.ButtonClicked += OnButtonClicked;
	}

	private void OnButtonClicked()
	{
		// A click with no DebugAction assigned does nothing.
		if (DebugAction == null)
			return;
		DebugAction(actionName);
	}
}

namespace TaltaTix.Hope.DebugUI
{
public class DebugUIManager : MonoBehaviour 
{
	[SerializeField]
	GameObject debugPanel;
	[SerializeField]
	GameObject buttonContainer;
	[SerializeField]
	Transform contentPanel;
	[SerializeField]
	DebugItem itemPrefab;
	[SerializeField]
	DebugInputUI inputUIRef;
	[SerializeField]
	TaltaTix.UI.TAButtonWithEvent logButton;

	public static DebugUIManager Instance = null;

	void Awake()
	{
		Destroy(gameObject);
	}
}
}
