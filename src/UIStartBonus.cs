/*
 * Animates a start-of-level bonus icon. MoveFrom activates the object and, after one frame, moves
 * its first child from a source transform's screen point into place while shrinking it from double
 * size. Apply later waits, scales the child to zero, then deactivates the object and returns a
 * world point for it.
 */
using UnityEngine;
using System.Collections;
using Fx;

public class UIStartBonus : MonoBehaviour
{
    private RectTransform gr;

    public ItemManager.ItemType itemType;

    void Awake()
    {
        // The first child must be a RectTransform; it is the graphic that moves and scales.
        gr = transform.GetChild(0) as RectTransform;
    }

    public void MoveFrom(Transform from)
    {
        gameObject.SetActive(true);
        // The source is converted to a screen point with Camera.main before it becomes the move's
        // start.
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, from.position);
        StartCoroutine(_MoveFrom(screenPoint));
    }

    public Vector3 Apply(float delay)
    {
        // Returns Vector3.zero without queuing anything when the graphic is gone.
        if (!gr || !gr.gameObject)
            return Vector3.zero;
        EffectProc ep = FxManager.GetEffectProc(gr.gameObject);
        ep.DoneEffects();

        // A target-less effect lasting delay is queued ahead of the shrink, then one lasting 1
        // before deactivation.
        ep.AddEffect(new Effect(null, delay));
        ep.AddEffect(new FxScaleTo(gr.gameObject, 0.5f)
        {
            to = new Vector3(0, 0, 1),
            transitionFunction = Transitions.easeIn
        });
        ep.AddEffect(new Effect(null, 1));
        ep.AddEffect(new FxTurnActive(gameObject, 0) { active = false });
        return Camera.main.ScreenToWorldPoint(transform.position);
    }

    IEnumerator _MoveFrom(Vector2 from)
    {
        // The graphic stays hidden until the end of the frame, then reappears at scale 2, so the
        // scale tween runs from 2 to 1 over 0.5s.
        gr.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        gr.gameObject.SetActive(true);
        gr.localScale = Vector3.one * 2;
        EffectProc ep = FxManager.GetEffectProc(gameObject);
        ep.DoneEffects();
        ep.AddEffect(new FxMove(gr.gameObject, 0.5f)
        {
            from = from,
            to = gr.position,
            transitionFunction = Transitions.easeOut,
            isNext = true
        });
        ep.AddEffect(new FxScaleTo(gr.gameObject, 0.5f)
        {
            to = Vector3.one,
            transitionFunction = Transitions.easeOut
        });

        // Advances the queue by zero time so the starting state applies this frame.
        ep.UpdateEffects(0);
    }
}
