/*
 * Abstract base for a card's task part: four optional Task slots turned into Command chains, a
 * State with change notification, and a use counter. useCount is measured against maxUseCount, and
 * the part is deactivated once no uses remain. InitActive and InitMaxUseCount set the baseline
 * that Reset restores.
 */
using System;
using UnityEngine;

public abstract class TaskPanert
{
    [Serializable]
    public enum State
    {
        IDLE = 0,
        INPROGRESS = 1,
        FAILED = 2,
        DONE = 3
    }

    public delegate void TaskPanertDelegate(TaskPanert card);

    public TaskPanertDelegate onChargeChanged;

    public TaskPanertDelegate onStateChanged;

    public int chargeAmount = 1;

    public int removeChargeAmount = 1;

    public string id;

    public Task drawTask;

    public Task useTask;

    public Task completeTask;

    public Task discardTask;

    public bool triggerable;

    public bool dischargeOnUseLock;

    public bool chargeable;

    public int useCount;

    public int maxUseCount;

    private bool isActive;

    private State _state;

    private bool initActive;

    private int initMaxUseCount;

    protected TaskPanert()
    {
    }

    /// <summary>
    /// Copies configuration and counters but not the delegates, isActive, initActive or
    /// initMaxUseCount, so a copy starts inactive and a later Reset sets maxUseCount to 0 unless
    /// InitMaxUseCount is assigned.
    /// </summary>
    protected TaskPanert(TaskPanert other)
    {
        id = other.id;
        drawTask = other.drawTask;
        useTask = other.useTask;
        completeTask = other.completeTask;
        discardTask = other.discardTask;
        dischargeOnUseLock = other.dischargeOnUseLock;
        triggerable = other.triggerable;
        chargeable = other.chargeable;
        useCount = other.useCount;
        maxUseCount = other.maxUseCount;
        chargeAmount = other.chargeAmount;
        removeChargeAmount = other.removeChargeAmount;
        // Goes through the property, but onStateChanged is still null on the new object, so
        // nothing is notified.
        state = other.state;
    }

    public State state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            if (onStateChanged != null)
            {
                onStateChanged(this);
            }
        }
    }

    public Command createDrawCommand(Command next = null)
    {
        return createCommand(drawTask, next);
    }

    public virtual Command createUseCommand(Command next = null)
    {
        // The charge is spent when the command is created, not when it runs, and only when uses
        // are limited and dischargeOnUseLock is off.
        if (maxUseCount > 0 && !dischargeOnUseLock)
        {
            Charge(true);
        }
        // The use is registered with the character's AI only in AI mode without auto mode;
        // otherwise it goes to RollDiceController.
        if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
        {
            GameStateController.Get.currentCharacter.getAI().RegisterUse(getParentCard());
        }
        else
        {
            RollDiceController.Get.RegisterUse(getParentCard());
        }
        GameStateController.Get.currentCharacter.RegisterCardUseInTurn(getParentCard());
        return createCommand(useTask, next);
    }

    public Command createCompleteCommand(Command next = null)
    {
        return createCommand(completeTask, next);
    }

    public Command createDiscardCommand(Command next = null)
    {
        return createCommand(discardTask, next);
    }

    private Command createCommand(Task task, Command next = null)
    {
        // A missing task yields next unchanged and pushes nothing.
        if (task == null)
        {
            return next;
        }
        // This part is pushed as the currently played task, and the task's command chain ends in a
        // TerminateCommand wrapping next.
        GameStateController.Get.currentlyPlayedTask.Push(this);
        TerminateCommand terminateCommand = new TerminateCommand(next);
        return task.getCommand(terminateCommand);
    }

    public virtual bool IsActive
    {
        get
        {
            return isActive;
        }
        set
        {
            isActive = value;
        }
    }

    public abstract Card getParentCard();

    /// <summary>
    /// Removing adds removeChargeAmount to useCount, capped at maxUseCount; charging raises
    /// maxUseCount by chargeAmount. For example, max 3 and used 2, removing 1 gives 3, so IsCharge
    /// is false and the part is deactivated. Charging never reactivates it.
    /// </summary>
    protected virtual void Charge(bool removeCharge = false)
    {
        if (removeCharge)
        {
            useCount += removeChargeAmount;
            useCount = Mathf.Min(useCount, maxUseCount);
        }
        else
        {
            maxUseCount += chargeAmount;
        }
        if (onChargeChanged != null)
        {
            onChargeChanged(this);
        }
        if (!IsCharge)
        {
            IsActive = false;
        }
    }

    public bool InitActive
    {
        get
        {
            return initActive;
        }
        set
        {
            initActive = value;
            // Also applies the value through the virtual IsActive setter.
            IsActive = initActive;
        }
    }

    public int InitMaxUseCount
    {
        get
        {
            return initMaxUseCount;
        }
        set
        {
            initMaxUseCount = value;
            maxUseCount = initMaxUseCount;
        }
    }

    public virtual void Reset()
    {
        useCount = 0;
        // Writes the field directly, bypassing any IsActive override, while state goes through the
        // property so onStateChanged fires.
        isActive = initActive;
        maxUseCount = initMaxUseCount;
        state = State.IDLE;
    }

    public virtual bool IsCharge
    {
        get
        {
            return maxUseCount > useCount;
        }
    }

    public virtual int ChargeValue
    {
        get
        {
            // Remaining uses; for example, max 3 and used 1 leaves 2.
            return maxUseCount - useCount;
        }
    }

    public bool isDiscardTask()
    {
        return discardTask != null;
    }

    public bool isDone()
    {
        return state == State.DONE;
    }
}
