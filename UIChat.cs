/*
 * Chat panel that shows published lines in a text list and, on submit, hands the typed text to
 * sendChatMessage.
 */
using UnityEngine;

public class UIChat : MonoBehaviour {
    public System.Action<string> sendChatMessage;
    
    public UITextList textList;
    public UIInput ChatInput;
    
    void Start() {
        ChatInput.label.maxLineCount = 1;
    }
    
    void OnEnable() {
        // Waits half a second, then selects the input under the controller scheme.
        Invoke("SelectInput", 0.5f);
    }
    
    void SelectInput() {
        UICamera.currentScheme = UICamera.ControlScheme.Controller;
        UICamera.selectedObject = ChatInput.gameObject;
    }
    
    public void Publish(string text) {
        textList.Add(text);
    }
    
    public void Clear() {
        textList.Clear();
    }

    public void OnSubmit() {
        if(textList != null) {
            // Symbols are stripped first. If nothing is left, nothing is sent and the input is
            // kept; otherwise the input is cleared even when no listener is set.
            var text = NGUIText.StripSymbols(ChatInput.value);
            if(!string.IsNullOrEmpty(text)) {
                if(sendChatMessage != null) {
                    sendChatMessage(text);
                }
                
                ChatInput.value = string.Empty;
            }
        }
    }
}
