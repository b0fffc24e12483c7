/*
 * Keeps one instance of this card view controller reachable through Get; any later duplicate logs
 * a warning and destroys its own game object.
 */
using UnityEngine;

public class CardGalleryCardViewController : CardViewController
{
    private static CardGalleryCardViewController instance;
    public static CardGalleryCardViewController Get
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
            Destroy(gameObject);
        }
    }
}
