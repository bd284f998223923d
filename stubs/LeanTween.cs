// A small working replacement for LeanTween, which no registry serves: scale, moveX and moveY tweens
// with a from value, a delay and three eases, advanced each frame by a behaviour on a hidden object.
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutCubic, easeOutBounce, easeOutElastic }

public class LTDescr
{
    internal GameObject target;
    internal int axis; // -1 scale, 0 moveX, 1 moveY
    internal Vector3 from, to;
    internal bool hasFrom, begun;
    internal float time, delay, passed;
    internal LeanTweenType ease;

    public LTDescr setFrom(float from) { this.from = new Vector3(from, from, from); hasFrom = true; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }

    // Nothing moves during the delay; returns true when the tween is done.
    internal bool Advance(float dt)
    {
        passed += dt;
        if (passed < delay) return false;
        Transform t = target.transform;
        if (!begun && !hasFrom) from = axis < 0 ? t.localScale : new Vector3(t.position[axis], 0, 0);
        begun = true;
        float p = time > 0 ? Mathf.Clamp01((passed - delay) / time) : 1f;
        Vector3 v = from + (to - from) * Ease(p);
        if (axis < 0) t.localScale = v;
        else t.position = axis == 0 ? new Vector3(v.x, t.position.y, t.position.z) : new Vector3(t.position.x, v.x, t.position.z);
        return p >= 1f;
    }

    float Ease(float p)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutCubic:
                return 1 - (1 - p) * (1 - p) * (1 - p);
            case LeanTweenType.easeOutElastic:
                return p <= 0 || p >= 1 ? p : Mathf.Sin((p * 10 - 0.75f) * 2.0944f) * (float)System.Math.Pow(2, -10 * p) + 1;
            case LeanTweenType.easeOutBounce:
                if (p < 1 / 2.75f) return 7.5625f * p * p;
                if (p < 2 / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
                if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
                p -= 2.625f / 2.75f;
                return 7.5625f * p * p + 0.984375f;
        }
        return p;
    }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween runner;
    readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr scale(GameObject go, Vector3 to, float time) => Add(go, -1, to, time);
    public static LTDescr moveX(GameObject go, float to, float time) => Add(go, 0, new Vector3(to, 0, 0), time);
    public static LTDescr moveY(GameObject go, float to, float time) => Add(go, 1, new Vector3(to, 0, 0), time);

    static LTDescr Add(GameObject go, int axis, Vector3 to, float time)
    {
        if (!runner) runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
        LTDescr tween = new LTDescr { target = go, axis = axis, to = to, time = time };
        runner.tweens.Add(tween);
        return tween;
    }

    void Update()
    {
        tweens.RemoveAll(t => !t.target || t.Advance(Time.deltaTime));
    }
}
