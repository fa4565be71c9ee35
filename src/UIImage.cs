/*
 * Adds nothing to UIBaseItem, so uiType still reports baseItem.
 */
using UnityEngine;

public class UIImage : UIBaseItem
{
    public UIImage()
    {
    }
}
