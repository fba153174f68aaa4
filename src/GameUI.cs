/*
 * Opens the pause panel from the game screen.
 */
using UnityEngine;

public class GameUI : View
{
    public void ClickPauseBtn()
    {
        GameRoot.instance.ChangePanel(Common.PausePanel);
    }
}
