/*
 * Splash entry that either sets SlideOut on a linked object's animator or, without an animator,
 * reveals its image by filling it over the time base.play returns.
 */
using UnityEngine;
using UnityEngine.UI;


public class SplashImage : BaseImage {

	public GameObject go;
	
	private Animator m_animator;
	private Image go_image;
	private float fadeTime = 0.0f;
	private float m_fadeTime = 0.0f;
	
	public void Start(){
		if(go) {
			m_animator = go.GetComponent<Animator>();
			go_image = go.GetComponent<Image>();
			go.SetActive( false);
		}
	}
	
	public override float play() {
		if(go) {
			go.SetActive( true);
		}
		if(m_image) {
			m_image.enabled = true;
		}
		if(m_animator) {
			m_animator.enabled = true;
			m_animator.SetBool("SlideOut", true);
		} else {
			// Without an animator this duration drives the fill in Update; clearing m_fadeTime
			// restarts it from zero.
			fadeTime = base.play();
			m_fadeTime = 0.0f;
			return fadeTime;
		}
		return base.play();
	}
	
	public override float hide () {
		if(m_animator) {
			m_animator.SetBool("SlideOut", false);
		}
		return base.hide();
	}
	
	public void Update() {
		if( (m_image != null) && (m_animator == null) && fadeTime > 0.0f ) {
			m_fadeTime += Time.deltaTime;
			// With fadeTime 2, after 1 s ratio is 0.5 and half is filled.
			float ratio = m_fadeTime / fadeTime;
			m_image.fillAmount = Mathf.Lerp(0.0f, 1.0f, ratio);
			if(ratio >= 1.0f) {
				fadeTime = 0.0f;
			}
		}
	}
}
