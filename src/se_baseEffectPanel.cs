/*
 * Base for the effect editor panels; each subclass overrides SetData to load one effect into its
 * controls.
 */
using UnityEngine;

public class se_baseEffectPanel : MonoBehaviour {

    virtual public void SetData(storyBaseEffect data)
    {

    }
}
