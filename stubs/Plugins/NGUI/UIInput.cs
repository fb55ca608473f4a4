// Stand-in for UIInput (NGUI 2.x): a text field. The text typed into it (OnInput, which NGUI's UICamera sends
// to the selected field with the keys typed) goes into its label, where the game's code reads it.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;

    private void OnInput(string input)
    {
        if (enabled && label != null)
            label.text += input;
    }
}
