/*
 * Pause actions: restart by reloading the game scene, or return to the start scene.
 */
using UnityEngine;

public class PausePanel : View
{
   public void ClickRestartGame()
   {
      StartCoroutine(GameRoot.instance.ClickStartGame());
   }

   public void ClickRetrunGame()
   {
      GameRoot.instance.ClickReturnGame();
   }
}
