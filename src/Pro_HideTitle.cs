/*
 * Property panel whose SetData only forwards the action to the base.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_HideTitle:Pro_BaseAction
{
    public override void SetData(SE_BaseAction actionData)
    {
        base.SetData(actionData);
    }
}
