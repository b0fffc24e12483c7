/// <summary>
/// Holds a command chain open until a dialog answer arrives. Each On handler sets next to its own
/// branch, which may be null, and collapses the notification. Calling any Bind method marks the
/// dialog as waiting for hide, so a later button press leaves the command pending until OnHide sets
/// isDone; with no bindings, a press completes it at once. Each Bind method wires its handler only
/// when the matching branch exists and otherwise clears the listener's onClick, so a missing branch
/// leaves that button with no action.
/// </summary>
public class DialogCallbackCommand : CallbackCommand
	{
	Command submit;
	Command cancel;
	Command other;
	Command escape;
	bool waitForHide;

	public DialogCallbackCommand(Command submit, Command cancel = null, Command other = null, Command escape = null)
		{
		this.submit = submit;
		this.cancel = cancel;
		this.other = other;
		this.escape = escape;
		waitForHide = false;
		}
		
	public void OnHide(UnityEngine.GameObject go = null)
		{
		this.isDone = true;
		}

	private void Contiune()
		{
		HUDController.Get.notificationSystem.ManualColapse();
		if(!waitForHide)
			this.isDone = true;
		}
		
	public void OnCancel(UnityEngine.GameObject go = null)
		{
		next = cancel;
		Contiune();
		}
		
	public void OnSubmit(UnityEngine.GameObject go = null)
		{
		next = submit;
		Contiune();
		}

	public void OnOther(UnityEngine.GameObject go = null)
		{
		next = other;
		Contiune();
		}

	public void OnEscape(UnityEngine.GameObject go = null)
		{
		next = escape;
		Contiune();
		}

	public void BindOnSubmit(UIEventListener listener)
		{
		if(submit != null)
			listener.onClick = OnSubmit;
		else
			listener.onClick = null;
		waitForHide = true;
		}

	public void BindOnCancel(UIEventListener listener)
		{
		if(cancel != null)
			listener.onClick = OnCancel;
		else
			listener.onClick = null;
		waitForHide = true;
		}

	public void BindOnOther(UIEventListener listener)
		{
		if(other != null)
			listener.onClick = OnOther;
		else
			listener.onClick = null;
		waitForHide = true;
		}

	public void BindOnEscape(UIEventListener listener)
		{
		if(escape != null)
			listener.onClick = OnEscape;
		else
			listener.onClick = null;
		waitForHide = true;
		}
	}
