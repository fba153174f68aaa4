using UnityEngine;

/// <summary>
/// Opened by GameManager through ChangePanel("relivePanel") when isGameOver is true.
/// </summary>
public class relivePanel : View
{
}
