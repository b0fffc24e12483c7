/*
 * Treats the human, AI and disabled buttons as a single choice for characterType. Each click sets
 * the other two idle and raises onChangePlayerMode with the matching mode; human maps to Local.
 */
using UnityEngine;

public class UIPlayerMode : MonoBehaviour
{
    public delegate void OnChangePlayerModeDelegate(Character.Type characterType, Character.PlayerMode playerMode);
    public event OnChangePlayerModeDelegate onChangePlayerMode;

    public UISelectButton human;
    public UISelectButton ai;
    public UISelectButton disabled;

    /// <summary>
    /// Sent with every change, so a listener can tell which character's setting changed.
    /// </summary>
    public Character.Type characterType;

    void OnEnable()
    {
        human.Init();
        ai.Init();
        disabled.Init();
        // Every enable selects human again, and the click handlers are attached only after that.
        human.DispatchSelected();

        human.onClick += OnHuman;
        disabled.onClick += OnDisabled;
        ai.onClick += OnAi;
    }

    void OnDisable()
    {
        human.onClick -= OnHuman;
        ai.onClick -= OnAi;
        disabled.onClick -= OnDisabled;
    }

    void OnDisabled()
    {
        human.DispatchIdle();
        ai.DispatchIdle();
        if (onChangePlayerMode != null)
        {
            onChangePlayerMode(characterType, Character.PlayerMode.Disabled);
        }

    }

    void OnAi()
    {
        human.DispatchIdle();
        disabled.DispatchIdle();
        if (onChangePlayerMode != null)
        {
            onChangePlayerMode(characterType, Character.PlayerMode.AI);
        }
    }

    void OnHuman()
    {
        disabled.DispatchIdle();
        ai.DispatchIdle();
        if (onChangePlayerMode != null)
        {
            onChangePlayerMode(characterType, Character.PlayerMode.Local);
        }
    }
}
