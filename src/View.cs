using UnityEngine;

/// <summary>
/// Base of GameRoot and the panels. GameRoot.Start hands each panel the root; ChangeState shows
/// or hides the panel's GameObject.
/// </summary>
public class View : MonoBehaviour
{
    protected GameRoot root;

    public void Init(GameRoot root)
    {
        this.root = root;
    }

    public void ChangeState(bool b)
    {
        gameObject.SetActive(b);
    }
}
