/*
 * A button that flips ButtonOn on each click and tints its image red when on and white when off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class ToggleButton : MonoBehaviour
{
 public bool ButtonOn;
 public Button MyButton;
    public void BeenClicked()
    {
      
      ButtonOn = !ButtonOn;
      if (ButtonOn)
      {
        MyButton.image.color = Color.red;
    }
    else
    {
        MyButton.image.color = Color.white;
    }
}
}
