/*
 * A serializable plain class, so instances can appear as Inspector fields of components. Each
 * instance describes one input field with its min and max limits, prompt objects and state flags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class InputFieldType
{
	public InputField inputField;

	public int minLimit;

	public int maxLimit;

	public bool isMobile;

	public GameObject redPrompt;

	public GameObject greenPrompt;

	public bool isFinish;

	public bool isAgree;

	public InputField isAgreeInputField;

	public Text promptText;

	public bool isGetUser;

	public bool isPassword;
}
