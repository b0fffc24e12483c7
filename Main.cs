/*
 * Keeps one Main object alive across scene loads. The first instance becomes Get and any later
 * copy destroys itself. Register parents objects under it, so they persist as well.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    private static Main instance;

    public static Main Get
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Register(GameObject go)
    {
        go.transform.parent = transform;
    }
}
