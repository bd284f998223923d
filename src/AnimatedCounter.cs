using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the displayed integer up from 0 to a target after an optional delay.
/// </summary>
public class AnimatedCounter : MonoBehaviour {

	private float currentValue;
	private float targetValue;
    private float sleepTimer;
    public float Speed = 100;
    public float MaxTime = 4;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (sleepTimer > 0)
        {
            sleepTimer -= Time.deltaTime;
        }
        else
        {
		    currentValue += Speed * Time.deltaTime;
		    // Clamped so the last frame shows exactly the target value.
		    if(currentValue > targetValue){
			    currentValue = targetValue;
		    }
        }

        Text txt = this.GetComponent<Text>();
        if (txt)
		{
			txt.text = ((int)currentValue).ToString();
		}
	}
	
	public void Setup(int value, float delay = 0.0f){
        currentValue = 0;
		targetValue = value;
        sleepTimer = delay;

        //рассчитываем скорость, чтобы все не заняло больше времени, чем указано
        float newSpeed = value / (MaxTime - delay);
        if (newSpeed > Speed) Speed = newSpeed;
	}
}
