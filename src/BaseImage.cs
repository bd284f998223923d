using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image of the splash sequence: play shows it for showTime, hide turns it off after hideTime.
/// </summary>
public class BaseImage : MonoBehaviour {

	public float showTime = 2f;
	public float hideTime = 0.5f;
	protected Image m_image;

	protected virtual void Awake () {
		m_image = GetComponent<Image>();
	}

	public virtual float play () {
		if (m_image) {
			m_image.enabled = true;
		}
		return showTime;
	}

	public virtual float hide () {
		Invoke("turnOff", hideTime);
		return hideTime;
	}

	void turnOff () {
		if (m_image) {
			m_image.enabled = false;
		}
	}
}
