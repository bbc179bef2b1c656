// Replacement for the LeanTween tweening library, written from its callers (Hangar): moveLocalX and
// rotateAround run on scaled time, and each call's descriptor runs its setOnComplete action at the end.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal float time, elapsed;
    internal Action<float> apply;
    internal Action onComplete;

    /// <summary>
    /// Only setOnComplete exists on this stub's descriptor, whereas LeanTween's LTDescr also offers
    /// setters such as setEase and setDelay.
    /// </summary>
    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween runner;
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject target, float time, Action<float> apply)
    {
        if (runner == null)
        {
            tweens.Clear();
            GameObject go = new GameObject("~LeanTween");
            runner = go.AddComponent<LeanTween>();
            DontDestroyOnLoad(go);
        }
        LTDescr d = new LTDescr { target = target, time = time, apply = apply };
        tweens.Add(d);
        return d;
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        float from = gameObject.transform.localPosition.x;
        return Add(gameObject, time, k =>
        {
            Vector3 p = gameObject.transform.localPosition;
            p.x = from + (to - from) * k;
            gameObject.transform.localPosition = p;
        });
    }

    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Quaternion from = gameObject.transform.localRotation;
        return Add(gameObject, time, k => gameObject.transform.localRotation = from * Quaternion.AngleAxis(add * k, axis));
    }

    void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.target == null)
            {
                tweens.Remove(d);
                continue;
            }
            d.elapsed += Time.deltaTime;
            float k = d.time > 0 ? Mathf.Clamp01(d.elapsed / d.time) : 1;
            d.apply(k);
            if (k >= 1)
            {
                tweens.Remove(d);
                if (d.onComplete != null) d.onComplete();
            }
        }
    }
}
