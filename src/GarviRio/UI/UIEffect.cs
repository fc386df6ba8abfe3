/*
 * Runs one timed animation on a UIElement, chosen by effectType. Begin caches the element and
 * resets the clock. For slide and scale-in effects it also records the original coordinate, moves
 * the element to its starting pose and works out a per-second velocity. Update adds deltaTime to
 * the clock, applies the effect only while the clock is strictly between start and finish, and
 * calls End once it reaches finish. End snaps the element to a final pose and sets the flag that
 * IsFinished reports. Begin must run before Update or End, because both use the cached element.
 */
using GarviRio;
using UnityEngine;

namespace GarviRio.UI
{
[System.Serializable]
public class UIEffect
{
    /// <summary>
    /// None and Delay have no case in Begin, Update or End, so they only wait until finish and then
    /// report finished.
    /// </summary>
    public enum EffectType
    {
        None,
        Delay,
        Bounce,
        SlideFromBottom,
        ScaleIn,
        ScaleOut,
        SlideToBottom,
        SlideFromTop,
        SlideToTop,
        SlideFromRight,
        SlideToRight,
    };

    // Properties
    public EffectType effectType = EffectType.None;
    /// <summary>
    /// start and finish are seconds since Begin. The effect moves only while time is strictly
    /// between them, and finish - start is the divisor for every velocity and progress value.
    /// </summary>
    public float start = 0.0f;
    public float finish = 1.0f;
    /// <summary>
    /// Distance in local units for the slides and peak extra scale for Bounce; the scale-in and
    /// scale-out effects ignore it.
    /// </summary>
    public float effectScale = 1.0f;

    protected UIElement element;
    protected float time;
    protected bool isFinished;

    /// <summary>
    /// Coordinate saved at Begin; the slide clamps in Update and the snap in End both measure from
    /// it.
    /// </summary>
    protected float originalY;
    /// <summary>
    /// Signed local units per second, so Update can add velocity * deltaTime to the position each
    /// frame.
    /// </summary>
    protected float velocityY;

    protected float originalX;
    protected float velocityX;

    public virtual void Begin(UIElement element)
    {
        // Cache
        this.element = element;
        // Resetting the clock and the flag lets the same instance be started again.
        time = 0.0f;
        isFinished = false;

        switch (effectType)
        {
            // The element jumps to its offset pose now, so it already sits there while the clock
            // is still before start.
            case EffectType.SlideFromBottom:
                {
                    Vector3 position = element.transform.localPosition;
                    originalY = position.y;
                    position.y = position.y - effectScale;
                    // Example: y 0, effectScale 1, start 0, finish 0.5 moves the element to -1 and
                    // gives velocityY = (0 - -1) / 0.5 = 2 units per second upward.
                    velocityY = ((originalY - position.y) / (finish - start));
                    element.transform.localPosition = position;
                }
                break;
            case EffectType.SlideFromTop:
                {
                    Vector3 position = element.transform.localPosition;
                    originalY = position.y;
                    position.y = position.y + effectScale;
                    // The offset is above the origin here, so velocityY comes out negative and the
                    // element moves down.
                    velocityY = ((originalY - position.y) / (finish - start));
                    element.transform.localPosition = position;
                }
                break;
            case EffectType.SlideFromRight:
                {
                    Vector3 position = element.transform.localPosition;
                    originalX = position.x;
                    // The element starts to the right, so velocityX is negative and Update moves
                    // it left.
                    position.x = position.x + effectScale;
                    velocityX = ((originalX - position.x) / (finish - start));
                    element.transform.localPosition = position;
                }
                break;
            case EffectType.ScaleIn:
                {
                    // A near-zero scale keeps the element almost invisible until ScaleIn starts
                    // growing it at start.
                    float scale = 0.01f;
                    element.transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            case EffectType.SlideToBottom:
                {
                    // Slides that move away leave the element where it is and only record the
                    // origin. Their velocity is the signed distance effectScale divided by the
                    // active span.
                    Vector3 position = element.transform.localPosition;
                    originalY = position.y;
                    velocityY = (-effectScale / (finish - start));
                }
                break;
            case EffectType.SlideToTop:
                {
                    Vector3 position = element.transform.localPosition;
                    originalY = position.y;
                    velocityY = (effectScale / (finish - start));
                }
                break;
                case EffectType.SlideToRight:
                {
                    Vector3 position = element.transform.localPosition;
                    originalX = position.x;
                    velocityX = (effectScale / (finish - start));
                }
                break;
        }
    }

    /// <summary>
    /// Update calls this on every frame once time reaches finish, so it must be repeatable. Each
    /// case writes an absolute pose rather than an offset.
    /// </summary>
    public virtual void End()
    {
        isFinished = true;

        switch (effectType)
        {
            case EffectType.Bounce:
                {
                    float scale = 1.0f;
                    element.transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            // Every vertical slide restores originalY, so a SlideToBottom or SlideToTop element
            // also ends where it began, not at its offset.
            case EffectType.SlideFromBottom:
            case EffectType.SlideToBottom:
            case EffectType.SlideFromTop:
            case EffectType.SlideToTop:
                {
                    Vector3 position = element.transform.localPosition;
                    position.y = originalY;
                    element.transform.localPosition = position;
                }
                break;
            case EffectType.ScaleIn:
                {
                    float scale = 1.0f;
                    element.transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            // ScaleOut also ends at full scale 1.
            case EffectType.ScaleOut:
                {
                    float scale = 1.0f;
                    element.transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            case EffectType.SlideFromRight:
            case EffectType.SlideToRight:
                {
                    Vector3 position = element.transform.localPosition;
                    position.x = originalX;
                    element.transform.localPosition = position;
                }
                break;
        }
    }

    public bool IsFinished()
    {
        return isFinished;
    }

    public virtual void Update(float deltaTime)
    {
        time += deltaTime;
        // End runs before the switch, but each case's time < finish test then skips motion, so the
        // pose End wrote is the one that stays.
        if (time >= finish)
        {
            End();
        }

        switch (effectType)
        {
            case EffectType.Bounce:
                if (time > start && time < finish)
                {
                    float t = time - start;
                    float d = finish - start;
                    // This is half a sine period. At t = 0 and t = d the scale is 1, and at t =
                    // d/2 it is 1 + effectScale; for example, effectScale 0.2 peaks at 1.2.
                    float scale = 1.0f + effectScale * Mathf.Sin(t * Mathf.PI * (1.0f / d));
                    element.transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            case EffectType.SlideFromBottom:
                if (time > start && time < finish)
                {
                    Vector3 position = element.transform.localPosition;                    position.y = position.y + (velocityY * deltaTime);
                    // Motion is added per frame, so a large deltaTime could step past originalY;
                    // the clamp stops the element there.
                    if (position.y > originalY) { position.y = originalY; }
                    element.transform.localPosition = position;
                }
                break;
            case EffectType.SlideFromTop:
                if (time > start && time < finish)
                {
                    Vector3 position = element.transform.localPosition;
                    position.y = position.y + (velocityY * deltaTime);
                    if (position.y < originalY) { position.y = originalY; }
                    element.transform.localPosition = position;
                }
                break;
            case EffectType.SlideFromRight:
                if (time > start && time < finish)
                {
                    Vector3 position = element.transform.localPosition;
                    position.x = position.x + (velocityX * deltaTime);
                    if (position.x < originalX) { position.x = originalX; }
                    element.transform.localPosition = position;
                }
                break;
            case EffectType.ScaleIn:
                if (time > start && time < finish)
                {
                    float t = time - start;
                    float d = finish - start;
                    // Growth is linear, from 0 at start to 1 at finish. Example: start 0, finish
                    // 0.5, time 0.25 gives scale 0.5.
                    float scale = t / d;
                    element.transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            case EffectType.ScaleOut:
                if (time > start && time < finish)
                {
                    float t = time - start;
                    float d = finish - start;
                    float scale = 1.0f - (t / d);
                    element.transform.localScale = new Vector3(scale, scale, scale);
                }
                break;
            case EffectType.SlideToBottom:
                if (time > start && time < finish)
                {
                    Vector3 position = element.transform.localPosition;
                    position.y = position.y + (velocityY * deltaTime);
                    // The clamp stops the element at originalY - effectScale, the far end of the
                    // slide.
                    if (position.y < (originalY - effectScale)) { position.y = originalY - effectScale; }
                    element.transform.localPosition = position;
                }
                break;
            case EffectType.SlideToTop:
                if (time > start && time < finish)
                {
                    Vector3 position = element.transform.localPosition;
                    position.y = position.y + (velocityY * deltaTime);
                    if (position.y > (originalY + effectScale)) { position.y = originalY + effectScale; }
                    element.transform.localPosition = position;
                }
                break;
            case EffectType.SlideToRight:
                if (time > start && time < finish)
                {
                    Vector3 position = element.transform.localPosition;
                    position.x = position.x + (velocityX * deltaTime);
                    if (position.x > (originalX + effectScale)) { position.x = originalX + effectScale; }
                    element.transform.localPosition = position;
                }
                break;
        }
    }
};
};
