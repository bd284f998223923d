using UnityEngine;

public enum Swipe { None, Up, Down, Left, Right }

/// <summary>
/// Turns a drag from press to release into a swipe for that frame; touches arrive as mouse events.
/// </summary>
public class SwipeManager : MonoBehaviour {

	public static Swipe swipeDirection;
	public float minSwipeLength = 50f;
	private Vector3 pressPosition;

	void Update () {
		swipeDirection = Swipe.None;
		if (Input.GetMouseButtonDown(0)) {
			pressPosition = Input.mousePosition;
		}
		if (Input.GetMouseButtonUp(0)) {
			Vector3 drag = Input.mousePosition - pressPosition;
			if (drag.magnitude > minSwipeLength) {
				if (Mathf.Abs(drag.x) > Mathf.Abs(drag.y)) {
					swipeDirection = drag.x > 0 ? Swipe.Right : Swipe.Left;
				} else {
					swipeDirection = drag.y > 0 ? Swipe.Up : Swipe.Down;
				}
			}
		}
	}
}
