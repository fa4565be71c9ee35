/*
 * A UIBaseItem subclass that adds no members and keeps all the base behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIColorItem : UIBaseItem
{

    public UIColorItem()
    {

    }
}
