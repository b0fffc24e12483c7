/*
 * Watches UICamera.lastTouchPosition every 0.3 s while monitoring. Each change marks the user
 * active and reschedules TriggerInactive for delayTime seconds later, so it fires only after that
 * long without movement. Going inactive fades in tweenTarget and counts down from
 * GameStateController.Get.timeLimit once a second. At zero, monitoring stops and the callback from
 * StartMonitoring runs once.
 */
using System;
using UnityEngine;

public class InvactivityController : MonoBehaviour
{
    public float delayTime = 5f;

    public GameObject tweenTarget;

    private Action onTimeLimitReached;

    public Action<bool> onInactiveChange;

    public UILabel timeLabel;

    private float timeStart;

    private float currentTime;

    private Vector2 recordedPosition;

    private bool isInactive;

    private void Start()
    {
        Reset();
    }

    private void UpdateLabel()
    {
        timeLabel.text = Utils.FormatTime(currentTime);
    }

    /// <summary>
    /// Subtracts the time elapsed since the previous tick, clamped at zero; for example, a limit of
    /// 30 reads 29 after one second.
    /// </summary>
    private void Tick()
    {
        float now = Time.time;
        currentTime = Mathf.Max(0f, currentTime - (now - timeStart));
        timeStart = now;
        if (currentTime == 0f)
        {
            TriggerTimeLimit();
        }
        UpdateLabel();
    }

    public void StartMonitoring(Action onLimitReached)
    {
        Reset();
        onTimeLimitReached = onLimitReached;
        // Reset has zeroed recordedPosition, so the first sample counts as a change unless the
        // last touch was exactly at the origin.
        InvokeRepeating("MonitorPositionTick", 0f, 0.3f);
    }

    public void StopMonitoring(bool resetCalback = true)
    {
        if (resetCalback)
        {
            onTimeLimitReached = null;
        }
        // Cancels all three scheduled calls and fades tweenTarget out.
        CancelInvoke("MonitorPositionTick");
        CancelInvoke("TriggerInactive");
        CancelInvoke("Tick");
        SetActive(tweenTarget, false);
    }

    public void Reset()
    {
        recordedPosition = default(Vector2);
        StopMonitoring();
    }

    public void OnInactiveChange(bool isInactive, bool brodcast = true)
    {
        CancelInvoke("Tick");
        timeStart = Time.time;
        currentTime = GameStateController.Get.timeLimit;
        // Called at once so the label shows the full limit; becoming active also resets the
        // countdown without restarting it.
        Tick();
        if (isInactive)
        {
            InvokeRepeating("Tick", 1f, 1f);
        }
        SetActive(tweenTarget, isInactive);
        if (onInactiveChange != null && brodcast)
        {
            onInactiveChange(isInactive);
        }
        this.isInactive = isInactive;
    }

    private void SetActive(GameObject gameObject, bool isActive)
    {
        if (isActive)
        {
            NGUITools.SetActive(gameObject, true);
            TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, 0.2f, 1f);
            tweenAlpha.SetOnFinished(delegate
            {
            });
        }
        else
        {
            TweenAlpha tweenAlpha2 = TweenAlpha.Begin(gameObject, 0.2f, 0f);
            // Deactivation waits for the fade-out to finish so the fade stays visible.
            tweenAlpha2.SetOnFinished(delegate
            {
                NGUITools.SetActive(gameObject, false);
            });
        }
    }

    private void TriggerInactive()
    {
        OnInactiveChange(true);
    }

    private void TriggerActive()
    {
        if (isInactive)
        {
            OnInactiveChange(false);
        }
        // Any pending inactive trigger is cancelled so MonitorPositionTick can reschedule it from
        // now.
        CancelInvoke("TriggerInactive");
    }

    private void TriggerTimeLimit()
    {
        // Keeps the callback so it can be invoked here; it is then cleared so it fires only once.
        StopMonitoring(false);
        if (onTimeLimitReached != null)
        {
            onTimeLimitReached();
            onTimeLimitReached = null;
        }
    }

    private void MonitorPositionTick()
    {
        if (UICamera.lastTouchPosition != recordedPosition)
        {
            recordedPosition = UICamera.lastTouchPosition;
            TriggerActive();
            Invoke("TriggerInactive", delayTime);
        }
    }
}
