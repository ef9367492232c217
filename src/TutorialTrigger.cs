/*
 * Shows a tutorial message while Kimo is inside this trigger and hides it on exit, choosing the
 * message by input device.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour, ITriggerWithKimo {
	[TextArea]
	public string[] messages;

	[TextArea]
	public string message;

	private TutorialManager tutorial;

	private void Awake() {
		tutorial = ServiceLocator.Resolve<TutorialManager>();
	}

	void ITriggerWithKimo.OnTriggerEnter(KimoController kimo, Vector2 sourcePoint) {
		// messages needs at least two entries: index 1 for gamepad, 0 otherwise.
		int id = IsGamepadDetected() ? 1 : 0;
		tutorial.ShowMessage(messages[id]);
	}

	void ITriggerWithKimo.OnTriggerExit(KimoController kimo) {
		tutorial.HideMessage();
	}

	void ITriggerWithKimo.OnTriggerStay(KimoController kimo, Vector2 sourcePoint) {
	}

	private bool IsGamepadDetected() {
		return InputDeviceManager.IsGamepadAvailable;
	}
}
