using UnityEngine;

/// <summary>
/// Opened by GameManager through ChangePanel("relivePanel") when isGameOver is true. Its button
/// revives the game that GameRoot started.
/// </summary>
public class relivePanel : View
{
    public void ClickRelive()
    {
        GameRoot.instance.gm.Revive();
        ChangeState(false);
    }
}
