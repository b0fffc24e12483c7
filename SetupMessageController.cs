/*
 * Keeps at most one SetupMessage instance as a child of this object. Show replaces the current
 * message unless its hash matches the new body, and ShowOrUpdate relabels an existing message in
 * place. createMessage and createImportantMessage fill and return the same reused Body, so each
 * call overwrites what earlier callers hold.
 */
using System;
using UnityEngine;

public class SetupMessageController : MonoBehaviour
{

    public GameObject setupMessagePrefab;

    public Vector3 msgSpownOffset;
    
    private SetupMessage currentMessage;

    /// <summary>
    /// The single Body that every create call clears and refills.
    /// </summary>
    private SetupMessage.Body tmpMessageBody = new SetupMessage.Body();


    /// <summary>
    /// Returns early when the prefab is missing or the content is equal. Otherwise it hides the
    /// current message with its animation before checking the title, so an empty title just clears
    /// the panel.
    /// </summary>
    private void Show(SetupMessage.Body msg) 
    {

        Debug.LogWarning("#####\tSetupPanelShow: " + msg.msgTitle + "----------------------------------");

        if (setupMessagePrefab == null)
        {
            Debug.LogError("SetupPanelController::Show failed - setupMessagePrefab can not be null !!!");
            return;
        }

       

        if (currentMessage != null && currentMessage.Equals(msg))
        {
            return;
        }
        RemoveCurrentInfo();

        if (String.IsNullOrEmpty(msg.msgTitle))
        {
            return;
        }

        Debug.LogWarning("#####\tSetupPanelShow: render " + msg.msgTitle + "----------------------------------");
        // The new panel goes under this transform with unit scale, this object's layer and the
        // msgSpownOffset position.
        var newInfo = (GameObject.Instantiate(setupMessagePrefab) as GameObject).transform;
        newInfo.parent = transform;

        newInfo.localScale = Vector3.one;
        newInfo.gameObject.layer = gameObject.layer;
        newInfo.localPosition = msgSpownOffset;

        currentMessage = newInfo.GetComponent<SetupMessage>();
        currentMessage.SetMessage(msg);
		currentMessage.Show();
        
    }

    /// <summary>
    /// An existing message is relabelled without the equality check and without playing its open
    /// animation again.
    /// </summary>
    public void ShowOrUpdate(SetupMessage.Body msg)
    {
        if (currentMessage == null)
        {
            Show (msg);
        }
        else 
        {
            currentMessage.SetMessage (msg);
        }

    }
    /// <summary>
    /// force skips the close animation. The reference is cleared at once, so a new message can be
    /// created while the old one is still closing.
    /// </summary>
    private void RemoveCurrentInfo(bool force = false)
    {
        if (currentMessage != null)
        {
            currentMessage.Hide(force);
        }
        currentMessage = null;
    }

    public SetupMessage.Body createMessage(string msgTitle, bool isSpinner = false, string msgDescription = null, string msgHeadline = null)
    {  
        tmpMessageBody.Reset();
        tmpMessageBody.msgTitle = msgTitle;
        tmpMessageBody.isSpinner = isSpinner;
        tmpMessageBody.msgDescription = msgDescription;
        tmpMessageBody.msgHeadline = msgHeadline;
        return tmpMessageBody;
    }

    public SetupMessage.Body createImportantMessage(string msgTitle, string msgDescription = null, string msgHeadline = null, bool isSpinner = false)
    {

        createMessage(msgTitle, isSpinner, msgDescription, msgHeadline);
        tmpMessageBody.isImportant = true;
        return tmpMessageBody;
    }
    
    public void ShowMessage(string msgTitle, bool isSpinner = false, string msgDescription = null, string msgHeadline = null)
    {
        Show(createMessage(msgTitle, isSpinner, msgDescription, msgHeadline));
    }

    public void ShowImportantMessage(string msgTitle, string msgDescription = null, string msgHeadline = null, bool isSpinner = false)
    {

        Show(createImportantMessage(msgTitle, msgDescription, msgHeadline, isSpinner));
    }

    /// <summary>
    /// Forces an immediate destroy, with no close animation.
    /// </summary>
    public void Reset()
    {
		RemoveCurrentInfo(true);
    }
}
