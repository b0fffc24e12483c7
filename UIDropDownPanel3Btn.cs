// Drop-down panel of the three-button menus; it moves as UIDropDownPanel does.
public class UIDropDownPanel3Btn : UIDropDownPanel
{
}
