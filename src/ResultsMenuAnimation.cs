/*
 * Animates the results panel into view with LeanTween and starts the score counters that go with
 * it. OpenMenu runs in waves: panel, header and the three buttons over one second, then the coin,
 * flag and cup icons and their labels staggered 0.2 s apart, each label's AnimatedCounter timed to
 * start once that label lands. CloseMenu slides the whole object off the top of the screen.
 */
using UnityEngine;

public class ResultsMenuAnimation : MonoBehaviour {

	public GameObject Panel;
	public GameObject Header;
	public GameObject BtnMenu;
	public GameObject BtnRestart;
	public GameObject BtnTicket;
	public GameObject Coin;
	public GameObject Flag;
	public GameObject Cup;
	public GameObject CoinText;
	public GameObject FlagText;
	public GameObject CupText;
	public GameObject SumText;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OpenMenu () 
	{
		// d_step is the length of the first wave; d_step2, half of it, is the length of each icon
		// and label tween.
		float d_step = 1.0f;
		float d_step2 = d_step * 0.5f;

		LeanTween.scale (Panel, new Vector3 (1.0f, 1.0f), d_step).setFrom (0.5f).setEase(LeanTweenType.easeOutBounce);
		
		Vector3 curPos = Header.transform.position;
		// Header is placed 100 units above the screen top, then tweened back down to the y read
		// just before, so it ends where the scene put it.
		Header.transform.position = new Vector3 (curPos.x,  Screen.height + 100.0f);
		LeanTween.moveY (Header, curPos.y, d_step).setEase(LeanTweenType.easeOutElastic);
		LeanTween.scale (Header, new Vector3 (1.0f, 1.0f), d_step).setFrom (0.9f).setEase(LeanTweenType.easeOutBounce);
		
		curPos = BtnMenu.transform.position;
		// setFrom makes each button start at y = -200, below the screen, and rise to its scene
		// position.
		LeanTween.moveY (BtnMenu, curPos.y, d_step).setFrom (-200.0f).setEase(LeanTweenType.easeOutElastic);
		
		curPos = BtnRestart.transform.position;
		LeanTween.moveY (BtnRestart, curPos.y, d_step).setFrom (-200.0f).setEase(LeanTweenType.easeOutElastic);
		
		curPos = BtnTicket.transform.position;
		LeanTween.moveY (BtnTicket, curPos.y, d_step).setFrom (-200.0f).setEase(LeanTweenType.easeOutElastic);
		
		LeanTween.scale (BtnMenu, new Vector3 (1.0f, 1.0f), d_step).setFrom (0.9f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.scale (BtnRestart, new Vector3 (1.0f, 1.0f), d_step).setFrom (0.9f).setEase(LeanTweenType.easeOutBounce);
		LeanTween.scale (BtnTicket, new Vector3 (1.0f, 1.0f), d_step).setFrom (0.9f).setEase(LeanTweenType.easeOutBounce);

		// Icons are zeroed at once so they stay hidden during the one-second delay before their
		// scale-in starts.
		Coin.transform.localScale = Vector3.zero;
		LeanTween.scale (Coin, new Vector3 (1.0f, 1.0f), d_step2).setFrom (0.0f).setDelay (d_step).setEase(LeanTweenType.easeOutElastic);
		
		Flag.transform.localScale = Vector3.zero;
		LeanTween.scale (Flag, new Vector3 (1.0f, 1.0f), d_step2).setFrom (0.0f).setDelay (d_step+0.2f).setEase(LeanTweenType.easeOutElastic);

		Cup.transform.localScale = Vector3.zero;
		LeanTween.scale (Cup, new Vector3 (1.0f, 1.0f), d_step2).setFrom (0.0f).setDelay (d_step+0.4f).setEase(LeanTweenType.easeOutElastic);

		curPos = CoinText.transform.position;
		// Each label is parked 100 units past the right screen edge and slides back to its scene x
		// with the same delay as its icon.
		CoinText.transform.position = new Vector3 (Screen.width+100.0f, curPos.y, curPos.z);
		LeanTween.moveX (CoinText, curPos.x, d_step2).setDelay (d_step).setEase(LeanTweenType.easeOutBounce);
		
		curPos = FlagText.transform.position;
		FlagText.transform.position = new Vector3 (Screen.width+100.0f, curPos.y, curPos.z);
		LeanTween.moveX (FlagText, curPos.x, d_step2).setDelay (d_step+0.2f).setEase(LeanTweenType.easeOutBounce);
		
		curPos = CupText.transform.position;
		CupText.transform.position = new Vector3 (Screen.width+100.0f, curPos.y, curPos.z);
		LeanTween.moveX (CupText, curPos.x, d_step2).setDelay (d_step+0.4f).setEase(LeanTweenType.easeOutBounce);


        // Counters are set up only when an object tagged player exists; its PlayerPhysics
        // component is then used without a null check.
        GameObject playerGo = GameObject.FindGameObjectWithTag("player");
        if (playerGo)
        {
            PlayerPhysics player = playerGo.GetComponent<PlayerPhysics>();

            AnimatedCounter animCounter = CoinText.GetComponent<AnimatedCounter>();
            if (animCounter)
            {
                // A delay of d_step + d_step2 = 1.5 s starts counting once the coin label has
                // landed. Setup raises the speed to value / (MaxTime - delay) if that is higher: a
                // score of 500 with MaxTime 4 gives 500 / 2.5 = 200 per second, so counting ends 4
                // s after OpenMenu.
                animCounter.Setup(player.Score, d_step + d_step2);
            }

            animCounter = FlagText.GetComponent<AnimatedCounter>();
            if (animCounter)
            {
                animCounter.Setup((int)player.Distance, d_step + d_step2 + 0.2f);
            }

            animCounter = CupText.GetComponent<AnimatedCounter>();
            if (animCounter)
            {
                animCounter.Setup(1, d_step + d_step2 + 0.4f);
            }

            animCounter = SumText.GetComponent<AnimatedCounter>();
            if (animCounter)
            {
                // Zero delay, so the total starts counting immediately.
                animCounter.Setup(player.TotalScore, 0f);
            }
        }
    }

	public void CloseMenu()
	{
		// Moves this object up to 1.5 screen heights, above the top edge, over 0.5 s; OpenMenu
		// does not move it back.
		LeanTween.moveY(this.gameObject, Screen.height * 1.5f, 0.5f).setEase(LeanTweenType.easeOutCubic);
	}

}
